/*
 * A named float, stored as its four IEEE bytes, big-endian.
 */
using System.Buffers.Binary;
using System.IO;

namespace LibNbt.Tags
{
    public class NbtFloat : NbtTag
    {
        public NbtFloat(string name, float value)
            : base(name)
        {
            Value = value;
        }

        public float Value { get; set; }

        public override NbtTagType TagType { get { return NbtTagType.TAG_Float; } }

        internal override void ReadPayload(Stream stream)
        {
            // BinaryPrimitives reads the four bytes as big-endian whatever the machine's byte
            // order, so the value decodes the same everywhere.
            Value = BinaryPrimitives.ReadSingleBigEndian(ReadBytes(stream, 4));
        }

        internal override void WritePayload(Stream stream)
        {
            // A new buffer is made for each write, and WriteSingleBigEndian puts the most
            // significant byte first, e.g. 1.0f becomes 3F 80 00 00.
            var bytes = new byte[4];
            BinaryPrimitives.WriteSingleBigEndian(bytes, Value);
            stream.Write(bytes, 0, bytes.Length);
        }
    }
}
