/*
 * Reads UTF-8 strings of a given or prefixed length from a BEBinaryReader, and closes a reader
 * without letting errors escape.
 */
using System;
using System.IO;
using System.Text;

/// <summary>
/// IO util for reading strings and closing input streams
/// </summary>
public class IOUtils
{

    public static void closeInputStream(BEBinaryReader inputStream)
    {
        if (inputStream != null)
        {
            try
            {
                inputStream.Close();
            }
            catch
            {
                // quiet
            }
        }
        inputStream = null;
    }

    public static String getStr(BEBinaryReader buff)
    {
        
        // Reads an int16 length prefix; zero or a negative value gives null rather than an empty
        // string.
        short length = buff.ReadInt16();
        if (length <= 0)
        {
            return null;
        }
        var bytes = readBytes(buff, length);
        return Encoding.UTF8.GetString(bytes, 0, bytes.Length);

    }

    public static String getString(BEBinaryReader inputStream, int length)
    {
        byte[] bufferByte_0 = readBytes(inputStream, length);
        
        return Encoding.UTF8.GetString(bufferByte_0, 0, bufferByte_0.Length);
    }

    private static byte[] readBytes(BEBinaryReader inputStream, int length)
    {
        var result = new MemoryStream();
        // Zero or negative lengths give an empty array, so getString returns an empty string.
        if (length <= 0)
        {
            return result.ToArray();
        }
        // Reads in chunks of up to 4096 bytes and stops early when the stream reports no more
        // data, so the result may be shorter than requested.
        var chunk = new byte[Math.Min(length, 4096)];
        int remaining = length;
        while (remaining > 0)
        {
            int read = inputStream.Read(chunk, 0, Math.Min(chunk.Length, remaining));
            if (read <= 0)
            {
                break;
            }
            result.Write(chunk, 0, read);
            remaining -= read;
        }
        return result.ToArray();
    }
}
