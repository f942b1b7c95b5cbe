/*
 * Plain value holding two data bytes and a direction; [Optional] lets callers omit any argument,
 * leaving it at its default.
 */
using System.Runtime.InteropServices;

public struct BlockMetaData
{
	public BlockMetaData([Optional] byte dataLo, [Optional] byte dataHi, [Optional] Vector3i direction)
	{
		DataLo = dataLo;
		DataHi = dataHi;
		Direction = direction;
	}

	public byte DataLo { get; set; }

	public byte DataHi { get; set; }

	public Vector3i Direction { get; set; }
}
