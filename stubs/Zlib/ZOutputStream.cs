// Stand-in for the zlib stream port's ZOutputStream (LibNbt): only what NbtFileProcessor calls.
// Deflates what is written into the stream it is given, through .NET's
// System.IO.Compression.ZLibStream; closing it ends the zlib data and closes that stream.
using System;
using System.IO;
using System.IO.Compression;

namespace LibNbt
{
    public class ZOutputStream : Stream
    {
        private readonly ZLibStream _deflater;

        // level is the zlib level, 0 (stored) to 9 (smallest).
        public ZOutputStream(Stream output, int level)
        {
            CompressionLevel compressionLevel = level == 0 ? CompressionLevel.NoCompression
                : level >= 9 ? CompressionLevel.SmallestSize
                : level <= 3 ? CompressionLevel.Fastest
                : CompressionLevel.Optimal;
            _deflater = new ZLibStream(output, compressionLevel);
        }

        public override bool CanRead { get { return false; } }
        public override bool CanSeek { get { return false; } }
        public override bool CanWrite { get { return true; } }
        public override long Length { get { throw new NotSupportedException(); } }
        public override long Position
        {
            get { throw new NotSupportedException(); }
            set { throw new NotSupportedException(); }
        }

        public override void Write(byte[] buffer, int offset, int count)
        {
            _deflater.Write(buffer, offset, count);
        }

        public override void Flush()
        {
            _deflater.Flush();
        }

        public override int Read(byte[] buffer, int offset, int count) { throw new NotSupportedException(); }
        public override long Seek(long offset, SeekOrigin origin) { throw new NotSupportedException(); }
        public override void SetLength(long value) { throw new NotSupportedException(); }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
                _deflater.Dispose();
            base.Dispose(disposing);
        }
    }
}
