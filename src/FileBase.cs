/*
 * Reads and writes whole files on disk and maps chunk coordinates to region file coordinates and
 * names, with the saved game kept in shared static state set by Init.
 */
using System.IO;
using Assets.Scripts.Tools.FileProcessing;
using ICSharpCode.SharpZipLib.GZip;
using UnityEngine;

public class FileBase : MonoBehaviour
{
    public enum FileType
    {
        Usual,
        StreamingAsset
    }

    private const int BufferSize = 4096;

    protected static SavedGame SavedGame { get; private set; }

    public FileBase()
    {
    }

    public static void Init(SavedGame savedGame)
    {
        SavedGame = savedGame;
    }

    public virtual FileContents LoadFile(string filePath)
    {
        return new FileContents(
            !File.Exists(filePath) ? null : File.ReadAllBytes(filePath), Vector2i.Zero);
    }

    public virtual void SaveFile(string filePath, FileContents fileContents)
    {
        var file = new FileInfo(filePath);

        // A missing directory is created; otherwise an existing file is deleted so OpenWrite does
        // not leave old trailing bytes.
        if (file.Directory != null && !file.Directory.Exists)
            file.Directory.Create();
        else if (file.Exists)
            file.Delete();
        
        using (Stream fs = File.OpenWrite(filePath))
        {
            int i = 0;

            // Writes in 4096-byte pieces, trimming the last one: a 10000-byte stream goes out as
            // 4096, 4096 and 1808 bytes.
            long size = BufferSize <= fileContents.Contents.Length ? BufferSize : fileContents.Contents.Length;
            for (; i < fileContents.Contents.Length; i += BufferSize)
            {
                if (i + size > fileContents.Contents.Length)
                    size = fileContents.Contents.Length - i;

                fs.Write(fileContents.Contents.GetBuffer(), i, (int) size);
            }
        }
    }

    public static Vector2i GetFileCoords(Vector2i coords)
    {
        // Shifting by 5 groups 32 chunks per file on each axis and floors negatives: (-1, 70) maps
        // to (-1, 2).
        return new Vector2i(coords.X >> 5, coords.Z >> 5);
    }

    public static string GetFileName(Vector2i fileCoords)
    {
        return string.Format("/r.{0}.{1}.mcr", fileCoords.X, fileCoords.Z);
    }
}
