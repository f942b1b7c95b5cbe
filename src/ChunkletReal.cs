/*
 * A concrete chunklet with no added behaviour; its blocks are read from its Chunk through the base
 * class.
 */
using ProtoBuf;
using Assets.Scripts.Tools;

// Чанклет реальный, содержит блоки.
public class ChunkletReal : Chunklet
{
	#region serialization
	public ChunkletReal(Vector3i position, Chunk chunk)
		: base(position, chunk)
	{
	}
	#endregion
}
