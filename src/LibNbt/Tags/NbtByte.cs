/*
 * A named byte, stored as the one byte.
 */
using System.IO;

namespace LibNbt.Tags
{
    public class NbtByte : NbtTag
    {
        public NbtByte(string name, byte value)
            : base(name)
        {
            Value = value;
        }

        public byte Value { get; set; }

        public override NbtTagType TagType { get { return NbtTagType.TAG_Byte; } }

        internal override void ReadPayload(Stream stream)
        {
            // The payload is the single byte with no length prefix, taken as the first element of
            // the array that ReadBytes returns.
            Value = ReadBytes(stream, 1)[0];
        }

        internal override void WritePayload(Stream stream)
        {
            // The same single byte is written back, so a read and a write give the same payload.
            stream.WriteByte(Value);
        }
    }
}
