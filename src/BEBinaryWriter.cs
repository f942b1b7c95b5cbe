/*
 * Writes numbers in big-endian order, the mirror of BEBinaryReader. Each value becomes
 * machine-order bytes through BitConverter, is reversed, and goes to the base Write(byte[]). This
 * class doesn't override that method, so no override calls itself. Strings keep BinaryWriter's own
 * format and decimals are refused.
 */
using System;
using System.IO;
using System.Text;

using UnityEngine;

public class BEBinaryWriter : BinaryWriter
{
	public BEBinaryWriter()
	{
	}

	public BEBinaryWriter(Stream output) : base(output)
	{
	}

	public BEBinaryWriter(Stream output, Encoding encoding) : base(output, encoding)
	{
	}

	public override void Write(short value)
	{
		// On a little-endian machine 258 gives 0x02 0x01; reversing yields 0x01 0x02, the order
		// BEBinaryReader.ReadInt16 expects.
		var forSerilizing = BitConverter.GetBytes(value);
		Array.Reverse(forSerilizing, 0, 2);
		Write(forSerilizing);
	}

	public override void Write(ushort value)
	{
		var forSerilizing = BitConverter.GetBytes(value);
		Array.Reverse(forSerilizing, 0, 2);
		Write(forSerilizing);
	}

	public override void Write(int value)
	{
		var forSerilizing = BitConverter.GetBytes(value);
		Array.Reverse(forSerilizing, 0, 4);
		Write(forSerilizing);
	}

	public override void Write(uint value)
	{
		var forSerilizing = BitConverter.GetBytes(value);
		Array.Reverse(forSerilizing, 0, 4);
		Write(forSerilizing);
	}

	public override void Write(long value)
	{
		var forSerilizing = BitConverter.GetBytes(value);
		Array.Reverse(forSerilizing, 0, 8);
		Write(forSerilizing);
	}

	public override void Write(ulong value)
	{
		var forSerilizing = BitConverter.GetBytes(value);
		Array.Reverse(forSerilizing, 0, 8);
		Write(forSerilizing);
	}

	public override void Write(float value)
	{
		var forSerilizing = BitConverter.GetBytes(value);
		Array.Reverse(forSerilizing, 0, 4);
		Write(forSerilizing);
	}

	public override void Write(double value)
	{
		var forSerilizing = BitConverter.GetBytes(value);
		Array.Reverse(forSerilizing, 0, 8);
		Write(forSerilizing);
	}

	public override void Write(string value)
	{
		// The base format, a 7-bit encoded length followed by the encoded bytes, differs from
		// BufferUtils.writeStr's short-prefixed layout, and BEBinaryReader.ReadString throws
		// rather than read it.
		base.Write(value);
	}

	public override void Write(decimal value)
	{
		Logger.LogWarning("NotImplementedException");
		// Logs a warning first, then throws, so no bytes are written for a decimal.
		throw new NotSupportedException();
	}
}
