/*
 * A named long, stored as eight big-endian bytes.
 */
using System.Buffers.Binary;
using System.IO;

namespace LibNbt.Tags
{
    public class NbtLong : NbtTag
    {
        public NbtLong(string name, long value)
            : base(name)
        {
            Value = value;
        }

        public long Value { get; set; }

        public override NbtTagType TagType { get { return NbtTagType.TAG_Long; } }

        internal override void ReadPayload(Stream stream)
        {
            // ReadBytes returns exactly eight bytes or throws EndOfStreamException, so the decode
            // never sees a short buffer.
            Value = BinaryPrimitives.ReadInt64BigEndian(ReadBytes(stream, 8));
        }

        internal override void WritePayload(Stream stream)
        {
            // Fills a fresh eight-byte buffer most significant byte first, so 1 becomes seven zero
            // bytes then 1; only the payload is written here.
            var bytes = new byte[8];
            BinaryPrimitives.WriteInt64BigEndian(bytes, Value);
            stream.Write(bytes, 0, bytes.Length);
        }
    }
}
