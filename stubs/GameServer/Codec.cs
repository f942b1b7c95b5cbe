// Stand-in for the game's multiplayer server: its frame codec, written from the byte layouts the
// client uses (NetworkWriter/NetworkReader framing, ClientGameEvent header, ObjectCodec, BufferUtils,
// IOUtils). Everything is big-endian.
using System;
using System.IO;
using System.Text;

namespace GameServer
{
	/// <summary>One event as the client writes it (ClientGameEvent.Write).</summary>
	public sealed class Frame
	{
		public byte Type;
		public sbyte Error;
		public int PlayerId;
		public string Message;
		public byte[] Data;
	}

	public static class Codec
	{
		public const int PackageHeader = 28;

		/// <summary>Reads one client frame: i32 28, i32 bodyLen, body. Null when the connection ends.</summary>
		public static Frame Read(Stream stream)
		{
			var prefix = ReadExact(stream, 8);
			if (prefix == null) return null;
			var bodyLength = new PayloadReader(prefix, 4).Int32();
			if (bodyLength < 0) throw new InvalidDataException("negative body length " + bodyLength);
			var body = ReadExact(stream, bodyLength);
			if (body == null) return null;
			var r = new PayloadReader(body);
			var frame = new Frame { Type = r.Byte(), Error = (sbyte)r.Byte(), PlayerId = r.Int32(), Message = r.Latin1() };
			var dataLength = r.Int32();
			frame.Data = r.Bytes(Math.Max(dataLength, 0));
			return frame;
		}

		/// <summary>A server frame as NetworkReader/ClientGameEvent.ReadHeader read it: no header message.</summary>
		public static byte[] Encode(byte type, sbyte error, byte[] data)
		{
			data ??= Array.Empty<byte>();
			var w = new PayloadWriter();
			w.Int32(PackageHeader);
			w.Int32(1 + 1 + 4 + 2 + 4 + data.Length);
			w.Byte(type);
			w.Byte((byte)error);
			w.Int32(0);
			w.Int16(0);
			w.Int32(data.Length);
			w.Bytes(data);
			return w.ToArray();
		}

		static byte[] ReadExact(Stream stream, int count)
		{
			var buffer = new byte[count];
			var read = 0;
			while (read < count)
			{
				var n = stream.Read(buffer, read, count - read);
				if (n <= 0) return null;
				read += n;
			}
			return buffer;
		}
	}

	public sealed class PayloadReader
	{
		readonly byte[] _data;
		int _pos;

		public PayloadReader(byte[] data, int pos = 0)
		{
			_data = data ?? Array.Empty<byte>();
			_pos = pos;
		}

		public byte Byte() => _data[_pos++];

		public short Int16()
		{
			var v = (short)((_data[_pos] << 8) | _data[_pos + 1]);
			_pos += 2;
			return v;
		}

		public int Int32()
		{
			var v = (_data[_pos] << 24) | (_data[_pos + 1] << 16) | (_data[_pos + 2] << 8) | _data[_pos + 3];
			_pos += 4;
			return v;
		}

		public byte[] Bytes(int count)
		{
			var result = new byte[count];
			Array.Copy(_data, _pos, result, 0, count);
			_pos += count;
			return result;
		}

		/// <summary>BufferUtils.writeStr: i16 char count (-1 = null), one byte a char.</summary>
		public string Latin1()
		{
			var length = Int16();
			return length < 0 ? null : Encoding.Latin1.GetString(Bytes(length));
		}
	}

	public sealed class PayloadWriter
	{
		readonly MemoryStream _stream = new MemoryStream();

		public void Byte(byte v) => _stream.WriteByte(v);

		public void Bool(bool v) => Byte((byte)(v ? 1 : 0));

		public void Int16(short v)
		{
			Byte((byte)(v >> 8));
			Byte((byte)v);
		}

		public void Int32(int v)
		{
			Byte((byte)(v >> 24));
			Byte((byte)(v >> 16));
			Byte((byte)(v >> 8));
			Byte((byte)v);
		}

		public void Int64(long v)
		{
			Int32((int)(v >> 32));
			Int32((int)v);
		}

		public void Bytes(byte[] v) => _stream.Write(v, 0, v.Length);

		/// <summary>i16 byte length + UTF-8 bytes (IOUtils.getStr / getString, BufferUtils.ReadStr for ASCII).</summary>
		public void Str(string v)
		{
			var bytes = Encoding.UTF8.GetBytes(v ?? string.Empty);
			Int16((short)bytes.Length);
			Bytes(bytes);
		}

		public byte[] ToArray() => _stream.ToArray();
	}
}
