/*
 * Writes and reads length-prefixed strings and byte arrays, and frames an outgoing event in a
 * buffer together with its byte count.
 */
using System;
using System.IO;
using System.Net.Sockets;
using System.Text;

/// <summary>
/// NIO util for writing to or reading from a connection stream
/// </summary>
public class NIOUtils
{
    /// <summary>
    /// prepares a byte buffer
    /// </summary>
    public static void prepBuffer(ClientGameEvent @event, BEBinaryWriter writeBuffer)
    {
        writeBuffer.Flush();
        // Writes an int zero ahead of the length field.
        writeBuffer.Write(0);

        long end = writeBuffer.BaseStream.Position;

        // Placeholder for the event's length, filled in once Write reports how many bytes it
        // added.
        writeBuffer.Write((int)0);

        int written = @event.Write(writeBuffer);

        writeBuffer.BaseStream.Seek(end, System.IO.SeekOrigin.Begin);
        writeBuffer.Write(written);

        // Rewinds to the start so the framed bytes can be read out: the leading zero, the int32
        // length, then the event.
        writeBuffer.BaseStream.Position = (int)0;
    }

    public static void putStr(BEBinaryWriter buff, String str)
    {
        if (str == null)
        {
            // Null and empty strings both write length 0, which getStr turns back into null.
            buff.Write((short)0);
        }
        else
        {
            var strBytes = Encoding.UTF8.GetBytes(str);
            buff.Write((short)strBytes.Length);
            buff.Write(strBytes);
        }
    }

    public static String getStr(BEBinaryReader buff)
    {

        short length = buff.ReadInt16();
        if (length <= 0)
        {
            return null;
        }
        var bytes = buff.ReadBytes(length);
        return Encoding.UTF8.GetString(bytes, 0, bytes.Length);

    }

    public static void putByteArray(BEBinaryWriter buff, byte[] byteArray)
    {
        // Null and empty arrays both write length 0, which getByteArray returns as null.
        if (byteArray == null)
        {
            buff.Write((int)0);
        }
        else
        {
            buff.Write(byteArray.Length);
            buff.Write(byteArray);
        }
    }

    public static byte[] getByteArray(BEBinaryReader buff)
    {
        int length = buff.ReadInt32();
        if (length <= 0)
        {
            return null;
        }
        var result = new MemoryStream();
        var chunk = new byte[Math.Min(length, 4096)];
        int remaining = length;
        while (remaining > 0)
        {
            // Reads in chunks of up to 4096 bytes and stops early at end of stream, so the array
            // may be shorter than the declared length.
            int read = buff.Read(chunk, 0, Math.Min(chunk.Length, remaining));
            if (read <= 0)
            {
                break;
            }
            result.Write(chunk, 0, read);
            remaining -= read;
        }
        var bytes = result.ToArray();
        return bytes;
    }
}
