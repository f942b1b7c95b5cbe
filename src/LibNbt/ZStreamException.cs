/*
 * An IOException subtype that can be built with or without a message string.
 */
using System.IO;

namespace LibNbt
{
    public class ZStreamException : IOException
    {
        public ZStreamException() { }

        public ZStreamException(string s) : base(s) { }
    }
}
