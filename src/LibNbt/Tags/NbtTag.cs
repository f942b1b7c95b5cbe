/*
 * The base of every tag: a name, the type id, and path queries. A named tag is stored as its type
 * id byte, its name (a big-endian ushort byte count, then UTF-8) and its payload, all numbers
 * big-endian. ReadTag is called once the type id has been read, so it reads the name and the
 * payload; WriteTag writes all three. A query that names a tag that is not there throws
 * KeyNotFoundException, and one that finds a tag of another type throws InvalidCastException.
 */
using System.Buffers.Binary;
using System.Collections.Generic;
using System.IO;
using System.Text;

using LibNbt.Queries;

namespace LibNbt.Tags
{
    public abstract class NbtTag
    {
        protected NbtTag(string name)
        {
            Name = name;
        }

        public string Name { get; set; }

        public abstract NbtTagType TagType { get; }

        #region Queries

        public T Query<T>(string query) where T : NbtTag
        {
            return Query<T>(new TagQuery(query));
        }

        /// <summary>
        /// Only a compound has tags below it, so here a query with names left finds nothing.
        /// </summary>
        public virtual T Query<T>(TagQuery query) where T : NbtTag
        {
            TagQueryToken token = query.Next();
            if (token != null)
            {
                throw new KeyNotFoundException("No tag " + token.Name + " below " + Name);
            }
            return (T)this;
        }

        ///<summary>
        ///Askes whether a specified query returns a tag of that type
        ///</summary>
        public bool Contains<T>(string query) where T : NbtTag
        {
            try
            {
                Query<T>(query);
                return true;
            }
            catch { return false; }
        }

        #endregion

        #region Read and write

        public void ReadTag(Stream stream)
        {
            Name = ReadString(stream);
            ReadPayload(stream);
        }

        public void WriteTag(Stream stream)
        {
            stream.WriteByte((byte)TagType);
            WriteString(Name, stream);
            WritePayload(stream);
        }

        internal abstract void ReadPayload(Stream stream);

        internal abstract void WritePayload(Stream stream);

        /// <summary>
        /// A blank tag of the given type, which ReadTag or ReadPayload then fills.
        /// </summary>
        internal static NbtTag Create(NbtTagType tagType)
        {
            switch (tagType)
            {
                case NbtTagType.TAG_Byte: return new NbtByte(string.Empty, 0);
                case NbtTagType.TAG_Short: return new NbtShort(string.Empty, 0);
                case NbtTagType.TAG_Int: return new NbtInt(string.Empty, 0);
                case NbtTagType.TAG_Long: return new NbtLong(string.Empty, 0);
                case NbtTagType.TAG_Float: return new NbtFloat(string.Empty, 0);
                case NbtTagType.TAG_Double: return new NbtDouble(string.Empty, 0);
                case NbtTagType.TAG_Byte_Array: return new NbtByteArray(string.Empty, new byte[0]);
                case NbtTagType.TAG_String: return new NbtString(string.Empty, string.Empty);
                case NbtTagType.TAG_List: return new NbtList(string.Empty);
                case NbtTagType.TAG_Compound: return new NbtCompound(string.Empty);
                default: throw new InvalidDataException("Unknown tag type " + (int)tagType);
            }
        }

        #endregion

        #region Big-endian helpers

        /// <summary>
        /// Reads exactly count bytes; a stream such as an inflater may hand them out in parts.
        /// </summary>
        protected static byte[] ReadBytes(Stream stream, int count)
        {
            var bytes = new byte[count];
            int offset = 0;
            while (offset < count)
            {
                int read = stream.Read(bytes, offset, count - offset);
                if (read == 0)
                {
                    throw new EndOfStreamException();
                }
                offset += read;
            }
            return bytes;
        }

        protected static short ReadShort(Stream stream)
        {
            return BinaryPrimitives.ReadInt16BigEndian(ReadBytes(stream, 2));
        }

        protected static int ReadInt(Stream stream)
        {
            return BinaryPrimitives.ReadInt32BigEndian(ReadBytes(stream, 4));
        }

        protected static void WriteShort(short value, Stream stream)
        {
            var bytes = new byte[2];
            BinaryPrimitives.WriteInt16BigEndian(bytes, value);
            stream.Write(bytes, 0, bytes.Length);
        }

        protected static void WriteInt(int value, Stream stream)
        {
            var bytes = new byte[4];
            BinaryPrimitives.WriteInt32BigEndian(bytes, value);
            stream.Write(bytes, 0, bytes.Length);
        }

        protected static string ReadString(Stream stream)
        {
            int length = (ushort)ReadShort(stream);
            return Encoding.UTF8.GetString(ReadBytes(stream, length));
        }

        protected static void WriteString(string value, Stream stream)
        {
            byte[] bytes = Encoding.UTF8.GetBytes(value);
            WriteShort((short)bytes.Length, stream);
            stream.Write(bytes, 0, bytes.Length);
        }

        #endregion
    }
}
