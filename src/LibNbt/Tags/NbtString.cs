/*
 * A named string, stored as a big-endian ushort byte count and the UTF-8 bytes.
 */
using System.IO;

namespace LibNbt.Tags
{
    public class NbtString : NbtTag
    {
        public NbtString(string name, string value)
            : base(name)
        {
            Value = value;
        }

        public string Value { get; set; }

        public override NbtTagType TagType { get { return NbtTagType.TAG_String; } }

        internal override void ReadPayload(Stream stream)
        {
            Value = ReadString(stream);
        }

        internal override void WritePayload(Stream stream)
        {
            WriteString(Value, stream);
        }
    }
}
