/*
 * A named int, stored as four big-endian bytes.
 */
using System.IO;

namespace LibNbt.Tags
{
    public class NbtInt : NbtTag
    {
        public NbtInt(string name, int value)
            : base(name)
        {
            Value = value;
        }

        public int Value { get; set; }

        public override NbtTagType TagType { get { return NbtTagType.TAG_Int; } }

        internal override void ReadPayload(Stream stream)
        {
            // Reads exactly four bytes, looping over short reads and throwing EndOfStreamException
            // if the stream ends early, then decodes them big-endian.
            Value = ReadInt(stream);
        }

        internal override void WritePayload(Stream stream)
        {
            // Writes only the four value bytes; WriteTag writes the type id and name before this.
            WriteInt(Value, stream);
        }
    }
}
