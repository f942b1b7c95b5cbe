/*
 * A named short, stored as two big-endian bytes.
 */
using System.IO;

namespace LibNbt.Tags
{
    public class NbtShort : NbtTag
    {
        public NbtShort(string name, short value)
            : base(name)
        {
            Value = value;
        }

        public short Value { get; set; }

        public override NbtTagType TagType { get { return NbtTagType.TAG_Short; } }

        internal override void ReadPayload(Stream stream)
        {
            // Reads exactly two bytes as a signed big-endian value, so bytes FF FE give -2; a
            // stream that ends first throws EndOfStreamException.
            Value = ReadShort(stream);
        }

        internal override void WritePayload(Stream stream)
        {
            // Writes the two payload bytes only; the type id and name come from WriteTag.
            WriteShort(Value, stream);
        }
    }
}
