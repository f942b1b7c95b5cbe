/*
 * Pairs a file's bytes, wrapped in a MemoryStream, with the file's coordinates; null bytes leave
 * Contents null, and SetContents can supply a stream later.
 */
using System.IO;

namespace Assets.Scripts.Tools.FileProcessing
{
    public class FileContents
    {
        public Vector2i Coordinates { get; private set; }

        public MemoryStream Contents { get; protected set; }

        public FileContents(byte[] contents, Vector2i fileCoords)
        {
            Coordinates = fileCoords;
            if (contents != null)
                Contents = new MemoryStream(contents);
        }

        public FileContents()
        {
        }

        public void SetContents(MemoryStream stream)
        {
            Contents = stream;
        }
    }
}
