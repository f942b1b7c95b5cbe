/*
 * A named double, stored as its eight IEEE bytes, big-endian.
 */
using System.Buffers.Binary;
using System.IO;

namespace LibNbt.Tags
{
    public class NbtDouble : NbtTag
    {
        public NbtDouble(string name, double value)
            : base(name)
        {
            Value = value;
        }

        public double Value { get; set; }

        public override NbtTagType TagType { get { return NbtTagType.TAG_Double; } }

        internal override void ReadPayload(Stream stream)
        {
            // BinaryPrimitives reads the eight bytes as big-endian whatever the machine's byte
            // order, so the value is decoded the same way on every platform.
            Value = BinaryPrimitives.ReadDoubleBigEndian(ReadBytes(stream, 8));
        }

        internal override void WritePayload(Stream stream)
        {
            // A new buffer is made for each write, and WriteDoubleBigEndian puts the most
            // significant byte first, e.g. 1.0 becomes 3F F0 00 00 00 00 00 00.
            var bytes = new byte[8];
            BinaryPrimitives.WriteDoubleBigEndian(bytes, Value);
            stream.Write(bytes, 0, bytes.Length);
        }
    }
}
