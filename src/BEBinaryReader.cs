/*
 * Reads big-endian numbers by pulling raw bytes through the virtual Read and reversing them before
 * BitConverter, which uses the machine's order, so results are right on little-endian hosts.
 * Because Read is virtual, a subclass that overrides it, such as BEBinaryParser, sees every
 * numeric read. ReadString and ReadDecimal throw; strings are read with BufferUtils.ReadStr.
 */
using System;
using System.IO;
using System.Text;

public class BEBinaryReader : BinaryReader
{
	// Methods
	public BEBinaryReader(Stream stream) : base(stream)
	{
	}

	public BEBinaryReader(Stream input, Encoding encoding) : base(input, encoding)
	{
	}

	public override short ReadInt16()
	{
		var data = new byte[2];
		// Bytes that Read doesn't fill stay zero, so under BEBinaryParser a read past the package
		// end decodes as 0.
		Read(data, 0, 2);
		// Swapping turns wire order 0x01 0x02 into 0x02 0x01, which a little-endian BitConverter
		// reads as 0x0102 = 258.
		var temp = data[0];
		data[0] = data[1];
		data[1] = temp;
		return BitConverter.ToInt16(data, 0);
	}

	public override ushort ReadUInt16()
	{
		var data = new byte[2];
		Read(data, 0, 2);
		var temp = data[0];
		data[0] = data[1];
		data[1] = temp;
		return BitConverter.ToUInt16(data, 0);
	}

	public override int ReadInt32()
	{
		var data = new byte[4];
		Read(data, 0, 4);
		// Swapping the outer pair, then the inner pair, fully reverses the four bytes, the same
		// effect as the Array.Reverse used for eight-byte values.
		var temp = data[0];
		data[0] = data[3];
		data[3] = temp;
		temp = data[1];
		data[1] = data[2];
		data[2] = temp;
		return BitConverter.ToInt32(data, 0);
	}

	public override uint ReadUInt32()
	{
		var data = new byte[4];
		Read(data, 0, 4);
		var temp = data[0];
		data[0] = data[3];
		data[3] = temp;
		temp = data[1];
		data[1] = data[2];
		data[2] = temp;
		return BitConverter.ToUInt32(data, 0);
	}

	public override long ReadInt64()
	{
		var data = new byte[8];
		Read(data, 0, 8);
		Array.Reverse(data);
		return BitConverter.ToInt64(data, 0);
	}

	public override ulong ReadUInt64()
	{
		var data = new byte[8];
		Read(data, 0, 8);
		Array.Reverse(data);
		return BitConverter.ToUInt64(data, 0);
	}

	public override float ReadSingle()
	{
		var data = new byte[4];
		Read(data, 0, 4);
		var temp = data[0];
		data[0] = data[3];
		data[3] = temp;
		temp = data[1];
		data[1] = data[2];
		data[2] = temp;
		return BitConverter.ToSingle(data, 0);
	}

	public override double ReadDouble()
	{
		var data = new byte[8];
		Read(data, 0, 8);
		Array.Reverse(data);
		return BitConverter.ToDouble(data, 0);
	}

	public override string ReadString()
	{
		throw new NotSupportedException();
	}

	public override decimal ReadDecimal()
	{
		throw new NotSupportedException();
	}
}
