/*
 * Collects one chunk's compressed bytes in memory. Closing it passes the whole buffer, trimmed to
 * Length, to the owning processor's Write at the stored x and z, and then releases the stream.
 */
using System.IO;

namespace LibNbt
{
    public class ChunkBuffer : MemoryStream
    {
        private readonly int _x;
        private readonly int _z;
        private readonly NbtFileProcessor _parent;

        public ChunkBuffer(Vector2i pos, NbtFileProcessor parent)
            : base(8096)
        {
            _x = pos.X;
            _z = pos.Z;
            _parent = parent;
        }

        public override void Close()
        {
            _parent.Write(_x, _z, GetBuffer(), (int)Length);
            base.Close();
        }
    }
}
