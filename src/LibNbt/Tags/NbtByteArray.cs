/*
 * A named byte array, stored as a big-endian int count and the bytes.
 */
using System.IO;

namespace LibNbt.Tags
{
    public class NbtByteArray : NbtTag
    {
        public NbtByteArray(string name, byte[] value)
            : base(name)
        {
            Value = value;
        }

        public byte[] Value { get; set; }

        public override NbtTagType TagType { get { return NbtTagType.TAG_Byte_Array; } }

        internal override void ReadPayload(Stream stream)
        {
            // The length is read first and sets how many bytes follow, e.g. a length of 3 reads
            // exactly three bytes.
            Value = ReadBytes(stream, ReadInt(stream));
        }

        internal override void WritePayload(Stream stream)
        {
            // The count comes from Value.Length, so a null Value throws here before anything is
            // written.
            WriteInt(Value.Length, stream);
            stream.Write(Value, 0, Value.Length);
        }
    }
}
