/*
 * Reads and writes length-prefixed strings and byte arrays on the big-endian reader and writer.
 * Strings carry a short length and byte arrays an int length. The readers return null for both
 * null and empty input.
 */
using System;
using System.IO;

using UnityEngine;

public class BufferUtils
{
	public static void writeStr(BEBinaryWriter targetBuffer, string str, bool prependLength)
	{
		// A null string becomes length -1, so the loop is skipped and only -1 is written when the
		// prefix is on.
		var length = str == null ? -1 : str.Length;
		if (prependLength)
		{
			targetBuffer.Write((short)length);
		}

		for (var i = 0; i < length; i++)
		{
			// Each char is cast to byte, keeping only its low eight bits, one byte per char.
			targetBuffer.Write((byte)str[i]);
		}
	}

	public static string ReadStr(BEBinaryReader sourceBuffer)
	{
		var buffSize = sourceBuffer.ReadInt16();
		// Lengths 0 and -1 both give null, so an empty string written by writeStr comes back as
		// null.
		if (buffSize <= 0)
			return null;

		var buf = new char[buffSize];

		try
		{
			// Reads buffSize chars through the reader's encoding; on ArgumentException the
			// remaining stream length is logged before rethrowing.
			sourceBuffer.Read(buf, 0, buffSize);
		}

		catch (ArgumentException)
		{
			Logger.Log("buf size ", buffSize.ToString(), ", stream lenght ", (sourceBuffer.BaseStream.Length - sourceBuffer.BaseStream.Position).ToString());
			throw;
		}

		return new string(buf);
	}

	public static string byteBufferToString(BEBinaryReader sourceBuffer)
	{
		// Uses the whole stream length, not what remains after Position, and builds the string
		// from only the chars actually read.
		var lenght = sourceBuffer.BaseStream.Length;
		if (lenght <= 0)
			return null;

		var buf = new char[lenght];
		var read = sourceBuffer.Read(buf, 0, (int)lenght);
		return new string(buf, 0, read);
	}

	public static void writeByteArray(BEBinaryWriter targetBuffer, byte[] byteArray)
	{
		if (null == byteArray)
		{
			targetBuffer.Write((int)0);
		}
		else
		{
			targetBuffer.Write(byteArray.Length);
			targetBuffer.Write(byteArray);
		}
	}

	public static byte[] readByteArray(BEBinaryReader sourceBuffer)
	{
		var len = sourceBuffer.ReadInt32();
		// A null array is written as length 0, so null and empty arrays both read back as null.
		if (0 == len) return null;

		if (len < 0)
			throw new InvalidDataException("Negative byte array length " + len);

		var stream = sourceBuffer.BaseStream;
		// Only seekable streams can report what remains, so the bound check is skipped for other
		// streams.
		if (stream.CanSeek && len > stream.Length - stream.Position)
			throw new EndOfStreamException("Byte array length " + len + " exceeds remaining data " + (stream.Length - stream.Position));

		var res = new byte[len];
		sourceBuffer.Read(res, 0, len);
		return res;
	}
}
