/*
 * Reads and writes region files that hold up to 32 by 32 chunks, each stored as zlib-compressed
 * tag data in 4096-byte sectors. Sector 0 holds one big-endian int per chunk that packs the start
 * sector and the sector count, and sector 1 holds per-chunk timestamps. ReadOffsets rebuilds those
 * tables and a free-sector map from whichever stream is open. Loading fills NbtFiles, keyed by
 * each chunk's own coordinates. Saving opens the region file and sends each chunk through a
 * compressing writer whose ChunkBuffer calls Write on close; Write picks sectors, writes the data,
 * offset and timestamp, then closes the file. SaveCompressedFile instead concatenates one gzip
 * member per chunk.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;

using LibNbt.Tags;

using ICSharpCode.SharpZipLib.GZip;
using ICSharpCode.SharpZipLib.Zip;
using ICSharpCode.SharpZipLib.Zip.Compression.Streams;

namespace LibNbt
{
    ///<summary>
    ///Specialized NbtFile for clients that are positional
    ///</summary>
    public class NbtFileProcessor
    {
        /// <summary>
        /// These constants are largely irrelevant, but are defined here for clarity.
        /// </summary>
        private const int SectorBytes = 4096; //bytes per sector
        /// <summary>
        /// This is also the number of header slots, 1024, one per chunk in a 32 by 32 region,
        /// indexed as x + z * 32.
        /// </summary>
        private const int SectorInts = SectorBytes >> 2; //4-byte ints per sector
        private const int BufferSize = 4096; //The size of the buffer to use for streams

        /// <summary>
        /// These constants are used in reading and writing the region files.
        /// </summary>
        private const byte VersionDeflate = 2;
        /// <summary>
        /// Four length bytes plus one version byte come before each chunk's data, so they count
        /// toward the sectors a chunk needs.
        /// </summary>
        private const int ChunkHeaderSize = 5;

        public NbtFileProcessor()
        {
            NbtFiles = new Dictionary<Vector2i, NbtFile>();
            // Sized to one slot per chunk so GetOffset can index it before any header has been
            // read; an all-zero entry means no chunk is present.
            _offsets = new int[SectorInts];
        }

        /// <summary>
        /// Replaced as a whole by each LoadFile; loaded entries are keyed by the coordinates stored
        /// inside the chunk, not by the position that was asked for.
        /// </summary>
        public Dictionary<Vector2i, NbtFile> NbtFiles { get; private set; }
        #region Locking

        private readonly Dictionary<string, object> _fileNameLocker = new Dictionary<string, object>();

        /// <summary>
        /// Returns the <see cref="object">lock</see> associated with the given file name.
        /// </summary>
        /// <param name="position">The file name for which to retrieve the associated <see cref="object">lock</see>.</param>
        /// <returns>A <see cref="object">lock</see> unique to the given file name.</returns>
        public object GetFileLocker(Vector2i position)
        {
            string filename = position.ToString();
            // Positions with the same ToString share one lock object; the first request creates it
            // and later requests return that same instance.
            lock (_fileNameLocker)
            {
                if (!_fileNameLocker.ContainsKey(filename))
                {
                    _fileNameLocker[filename] = new object();
                }
                return _fileNameLocker[filename];
            }
        }

        #endregion

        #region Region file read

        //Empty sectors that comprise the region file header are written directly from this buffer
        private static readonly byte[] EmptySector = new byte[SectorBytes];

        /// <summary>
        /// Load a specified portion of a region file from the given path; create a new region file if none exists.
        /// </summary>
        /// <param name="stream">The stream from which to read the region file.</param>
        /// <param name="compressed"></param>
        /// <param name="pos"></param>
        public virtual void LoadFile(Stream stream, bool compressed, params Vector2i[] pos)
        {
            // Earlier results are dropped even if the load below throws partway.
            NbtFiles = new Dictionary<Vector2i, NbtFile>();
            // Passing no positions means every local position, 0..31 on both axes, 1024 in all,
            // which exactly fills an array of SectorInts length.
            if (pos.Length == 0)
            {
                pos = new Vector2i[SectorInts];
                int index = 0;
                for (int x = 0; x < 32; x++)
                {
                    for (int z = 0; z < 32; z++)
                    {
                        pos[index++] = new Vector2i(x, z);
                    }
                }
            }

            // Both branches copy the whole input into memory first, because the uncompressed path
            // seeks freely and ReadOffsets may append header bytes to the stream it gets; the
            // input's Length must be available to size the buffer.
            if (compressed)
            {
                // A compressed input is one gzip stream of tag data with no sector header.
                using (var zipStream = new GZipInputStream(stream))
                {
                    using (var memory = new MemoryStream((int) stream.Length))
                    {
                        var buffer = new byte[BufferSize];
                        int count;
                        while ((count = zipStream.Read(buffer, 0, buffer.Length)) != 0)
                        {
                            memory.Write(buffer, 0, count);
                        }
                        LoadFileInternal(memory, true, pos);
                    }
                }
            }
            else
            {
                using (var memory = new MemoryStream((int) stream.Length))
                {
                    var buffer = new byte[BufferSize];
                    int count;
                    while ((count = stream.Read(buffer, 0, buffer.Length)) != 0)
                    {
                        memory.Write(buffer, 0, count);
                    }
                    LoadFileInternal(memory, false, pos);
                }
            }
        }

        private void LoadFileInternal(Stream stream, bool compressed, params Vector2i[] positions)
        {
            // Both callers pass a freshly filled MemoryStream that sits at its end, so it is
            // rewound before reading.
            stream.Seek(0, SeekOrigin.Begin);
            if (!compressed)
            {
                // Fills _offsets, _chunkTimestamps and _sectorFree from the two header sectors;
                // the compressed form has no header to read.
                ReadOffsets(stream);
            }
            for (int i = 0; i < positions.Length; i++)
            {
                Vector2i pos = positions[i];
                // Only the low five bits pick the slot, so world positions map into their region;
                // for example (33, -1) becomes (1, 31).
                var localPos = new Vector2i(pos.X & 31, pos.Z & 31);

                Stream fileStream;
                if (!compressed)
                {
                    //get offset of file
                    int offset = GetOffset(localPos.X, localPos.Z);
                    // A zero header entry marks an empty slot, which is skipped without adding
                    // anything.
                    if (offset == 0) continue;

                    //Get sector where file starts
                    int sectorNumber = offset >> 8;

                    // The high 24 bits of the entry give the start sector; entry 0x302 starts at
                    // sector 3, which is byte 12288.
                    stream.Seek((long)sectorNumber * SectorBytes, SeekOrigin.Begin);
                    int length = ReadInt(stream);
                    // The stored length counts the version byte plus the data, so it must be at
                    // least 1 and must not run past the end of the buffer.
                    if (length < 1 || length > stream.Length - stream.Position)
                    {
                        throw new Exception("Chunk length is out of range");
                    }
                    stream.ReadByte(); //version uint8
                    // The version byte has already been read, which leaves length - 1 bytes of
                    // zlib data; ZInputStream inflates them as they are read.
                    var data = new byte[length - 1];
                    stream.Read(data, 0, data.Length);

                    var ms = new MemoryStream(data, true);
                    fileStream = new ZInputStream(ms);
                }
                else
                {
                    // In compressed mode every position reads the next tag from the same stream in
                    // order, so the positions only cap how many tags are read; the end of the
                    // stream ends the reading.
                    fileStream = stream;
                }
                // The first byte is the root tag's type id, and 0x0A, the compound id, is the only
                // one accepted.
                int rootTagType = fileStream.ReadByte();
                if (compressed && rootTagType == -1) break;

                if (rootTagType == 0x0A) //Compound
                {
                    var tag = new NbtCompound();
                    tag.ReadTag(fileStream);
                    var nbtFile = new NbtFile(tag);
                    // A later chunk with the same stored coordinates replaces an earlier one.
                    if (NbtFiles.ContainsKey(nbtFile.Coords))
                        NbtFiles[nbtFile.Coords] = nbtFile;
                    else NbtFiles.Add(nbtFile.Coords, nbtFile);
                }
                else
                {
                    throw new Exception("File format does not start with a TAG_Compound");
                }

            }


        }
        #endregion

        /// <summary>
        /// Packed header entries, one per slot: start sector in the high 24 bits, sector count in
        /// the low 8 bits.
        /// </summary>
        private readonly int[] _offsets;
        /// <summary>
        /// Per-slot timestamps read from sector 1; Write sets them in seconds since the Unix epoch.
        /// </summary>
        private int[] _chunkTimestamps;
        private int _sizeDelta;
        /// <summary>
        /// One flag per sector of the open region file; true means the sector can be given to a
        /// chunk.
        /// </summary>
        private List<bool> _sectorFree;

        private int GetOffset(int x, int z)
        {
            // Out-of-range slots read as 0, the same as an empty slot; for example x = 1, z = 2
            // reads index 65.
            int pos = x + z * 32;
            return (pos >= _offsets.Length || pos < 0) ? 0 : _offsets[pos];
        }

        private void ReadOffsets(Stream fileSteam)
        {
            // Each call rebuilds the timestamps and the free map for whichever stream is passed
            // in, and overwrites _offsets in place.
            _chunkTimestamps = new int[SectorInts];
            fileSteam.Seek(fileSteam.Length, SeekOrigin.Begin);
            // A stream shorter than one sector gets 8192 zero bytes appended at its end; for an
            // empty new file these become the offset table and the timestamp table.
            if (fileSteam.Length < SectorBytes)
            {
                for (int i = 0; i < SectorInts; i++)
                    WriteInt(0, fileSteam);

                for (int i = 0; i < SectorInts; i++)
                    WriteInt(0, fileSteam);
                _sizeDelta += SectorBytes * 2;
            }
            if ((fileSteam.Length & 0xfff) != 0)
            {
                for (int i = 0; i < (fileSteam.Length & 0xfff); i++)
                    WriteInt(0, fileSteam);
            }
            // Only whole sectors are counted; bytes past the last full sector are not tracked.
            int nSectors = (int)fileSteam.Length / SectorBytes;
            _sectorFree = new List<bool>(nSectors);

            for (int i = 0; i < nSectors; i++)
            {
                _sectorFree.Add(true);
            }

            // Sectors 0 and 1 hold the header, so they start out reserved.
            _sectorFree[0] = false;
            _sectorFree[1] = false;
            fileSteam.Seek(0, SeekOrigin.Begin);
            for (int i = 0; i < SectorInts; i++)
            {
                int offset = ReadInt(fileSteam);
                _offsets[i] = offset;
                // An entry marks its sectors as used only when the whole run fits in the file; for
                // example 0x302 reserves sectors 3 and 4. An entry pointing past the end stays in
                // _offsets but reserves nothing.
                if (offset != 0 && (offset >> 8) + (offset & 0xFF) <= _sectorFree.Count)
                {
                    for (int sectorNum = 0; sectorNum < (offset & 0xFF); sectorNum++)
                    {
                        _sectorFree[(offset >> 8) + sectorNum] = false;
                    }
                }
            }
            // Reading continues straight after the 1024 offsets, which is the start of sector 1.
            for (int i = 0; i < SectorInts; i++)
            {
                int lastModValue = ReadInt(fileSteam);
                _chunkTimestamps[i] = lastModValue;
            }

        }   //End of readOffsets

        //Helper functions to convert back and forth between signed/unsigned and byte arrays

        public int ReadInt(Stream file)
        {

            // Reads four bytes, most significant first. ReadByte gives -1 only at end of stream,
            // and the adjustments below turn that into 255.
            int ch1 = file.ReadByte();
            int ch2 = file.ReadByte();
            int ch3 = file.ReadByte();
            int ch4 = file.ReadByte();
            if (ch1 < 0) ch1 += 256;
            if (ch2 < 0) ch2 += 256;
            if (ch3 < 0) ch3 += 256;
            if (ch4 < 0) ch4 += 256;
            return ((ch1 << 24) + (ch2 << 16) + (ch3 << 8) + ch4);
        }

        public void WriteInt(int v, Stream file)
        {
            // Writes big-endian, so 0x302 becomes the bytes 00 00 03 02, the order ReadInt
            // expects.
            file.WriteByte((byte)((v >> 24) & 0xFF));
            file.WriteByte((byte)((v >> 16) & 0xFF));
            file.WriteByte((byte)((v >> 8) & 0xFF));
            file.WriteByte((byte)((v & 0xFF)));
        }
        /// <summary>
        /// Holds the serialized bytes of the chunk most recently prepared by either save path; each
        /// chunk overwrites it.
        /// </summary>
        protected byte[] FileContents { get; set; }

        #region Save
        public void SaveCompressedFile(string fileName)
        {
            // The whole output is built in memory first, then copied to the file, with the folder
            // created if it is missing.
            using (var fileStream = new MemoryStream())
            {
                SaveCompressedFile(fileStream);
                fileStream.Seek(0, SeekOrigin.Begin);
                var file = new FileInfo(fileName);
                if (file.Directory != null && !file.Directory.Exists)
                    file.Directory.Create();
                using (FileStream f = File.Create(fileName))
                {
                    var buffer = new byte[BufferSize];
                    int bytesRead;
                    while ((bytesRead = fileStream.Read(buffer, 0, buffer.Length)) != 0)
                    {
                        f.Write(buffer, 0, bytesRead);
                    }
                }
            }
        }

        public void SaveCompressedFile(Stream fileStream)
        {
            // Each chunk with a root tag becomes its own gzip member, written back to back with
            // nothing between them; chunks whose root is null are skipped.
            foreach (KeyValuePair<Vector2i, NbtFile> nbtFile in NbtFiles)
            {
                if (nbtFile.Value.RootTag != null)
                {
                    using (var memory = new MemoryStream())
                    {
                        var buffer = new byte[BufferSize];

                        nbtFile.Value.RootTag.WriteTag(memory);

                        memory.Seek(0, SeekOrigin.Begin);

                        using (var compressedMemory = new MemoryStream())
                        {
                            using (var zipStream = new GZipOutputStream(compressedMemory))
                            {
                                int bytesRead;
                                while ((bytesRead = memory.Read(buffer, 0, buffer.Length)) != 0)
                                {
                                    zipStream.Write(buffer, 0, bytesRead);
                                }
                            }
                            // This is read after the gzip stream is disposed so that its trailer
                            // is included; MemoryStream.ToArray still works even if that disposal
                            // closed the stream.
                            FileContents = compressedMemory.ToArray();
                        }
                    }
                    // Copies in BufferSize slices, and the last slice takes whatever remains.
                    for (int i = 0; i < FileContents.Length; i += BufferSize)
                    {
                        int length = FileContents.Length - i < BufferSize ? FileContents.Length - i : BufferSize;
                        fileStream.Write(FileContents, i, length);
                    }
                }
            }
        }

        /// <summary>
        /// Saves the file to the hard drive.
        /// </summary>
        ///<param name="dirName">File path to save as</param>
        public void SaveFile(string dirName)
        {
            // Kept for GetSaveStream, which joins it directly to the file name, so it needs a
            // trailing separator.
            _dirName = dirName;
            var directory = new DirectoryInfo(_dirName);
            if (! directory.Exists)
                directory.Create();
            foreach (KeyValuePair<Vector2i, NbtFile> nbtFile in NbtFiles)
            {
                Logger.Log(Logger.LogComponents.NBT, "NBT - SaveFile - _saveStream.Open();");
                string fileName = FileBase.GetFileName(FileBase.GetFileCoords(nbtFile.Key));
                // Lock the file for exclusive access
                lock ("FileLocker")
                {
                    Logger.Log(Logger.LogComponents.NBT, "SaveFile GetSaveStream fileName - locked: " + fileName);
                    // Opening the region file also reloads its header tables, which Write relies
                    // on, so this must happen before the chunk writer below is closed.
                    _saveStream = GetSaveStream(nbtFile.Key);
                    // Disposing the writer closes the stream chain down to ChunkBuffer. Its Close
                    // passes the compressed bytes to Write, which also closes _saveStream.
                    using (var outFile = GetChunkDataOutputStream(new Vector2i(nbtFile.Key.X & 0x1F, nbtFile.Key.Z & 0x1F)))
                    {
                        SaveFile(outFile, nbtFile.Value);
                    }
                    Logger.Log(Logger.LogComponents.NBT, "SaveFile GetSaveStream fileName - released: " + fileName);
                }
            }
        }

        private void SaveFile(BinaryWriter fileStream, NbtFile nbtFile)
        {
            if (nbtFile.RootTag != null)
            {
                using (var memory = new MemoryStream())
                {
                    nbtFile.RootTag.WriteTag(memory);
                    // The tag is written to memory and then copied into FileContents, so its
                    // length is known before anything reaches the writer.
                    FileContents = new byte[memory.Length];
                    var buffer = new byte[memory.Length];
                    int count;
                    int offset = 0;
                    int needsRead = buffer.Length;
                    memory.Seek(0, SeekOrigin.Begin);
                    while (offset < memory.Length && (count = memory.Read(buffer, offset, needsRead)) != 0)
                    {
                        Buffer.BlockCopy(buffer, 0, FileContents, offset, count);
                        offset += count;
                    }

                }
            }
            // Writes in BufferSize slices and shrinks the last one; 10000 bytes go out as 4096,
            // 4096 and 1808.
            for (int i = 0, length = BufferSize <= FileContents.Length ? BufferSize : FileContents.Length; i < FileContents.Length; i += BufferSize)
            {
                if (i + length > FileContents.Length)
                {
                    length = FileContents.Length - i;
                }
                fileStream.Write(FileContents, i, length);
            }
        }

        /// <summary>
        /// Writes a relative file to a specified position in a region file with the given arrays
        /// </summary>
        /// <param name="x"></param>
        /// <param name="z"></param>
        /// <param name="data"></param>
        /// <param name="length"></param>
        public void Write(int x, int z, byte[] data, int length)
        {
            Logger.Log(Logger.LogComponents.NBT, "NBT - Write - begin");
            int offset = GetOffset(x, z); // The offset in the region file
            int sectorNumber = offset >> 8; // The sector where the file is located
            int sectorsAllocated = offset & 0xFF;
            // Adds the five header bytes, then rounds up with integer division plus one: 5000 data
            // bytes need 5005 / 4096 + 1 = 2 sectors, and 4091 bytes also get 2 because an exact
            // multiple still adds a sector.
            int sectorsNeeded = (length + ChunkHeaderSize) / SectorBytes + 1;

            // The count must fit in the entry's low 8 bits, so a chunk needing 256 or more sectors
            // is not written at all.
            if (sectorsNeeded >= 256)
            {
                return;
            }

            // The current sectors are reused only when the count matches exactly; a chunk that
            // shrinks or grows is moved.
            if (sectorNumber != 0 && sectorsAllocated == sectorsNeeded)
            {
                // we have enough space to write directly to where this chunk already is
                WriteArray(sectorNumber, data, length);
            }
            else
            {

                // When no header has been read, this starts empty, so the search below finds
                // nothing and the chunk is appended.
                if (_sectorFree == null)
                    _sectorFree = new List<bool>(sectorsNeeded);
                if (_chunkTimestamps == null)
                    _chunkTimestamps = new int[SectorInts];
                // Mark the sectors used by this file as free
                for (int i = 0; i < sectorsAllocated; i++)
                    _sectorFree[sectorNumber + i] = true;

                // First-fit scan: runLength counts free sectors in a row and resets at a used one.
                // With flags F,F,T,F,T,T and 2 sectors needed, the run starting at 2 ends at 3, a
                // new run starts at 4 and reaches 2 at 5, so the chunk goes to sector 4.
                int runStart = _sectorFree.IndexOf(true); // Find the first free run
                int runLength = 0;

                if (runStart != -1)
                {
                    for (int i = runStart; i < _sectorFree.Count; i++)
                    {
                        if (runLength != 0)
                        {
                            if (_sectorFree[i]) runLength++;
                            else runLength = 0;
                        }
                        else if (_sectorFree[i])
                        {
                            runStart = i;
                            runLength = 1;
                        }
                        if (runLength >= sectorsNeeded)
                            break;
                    }
                }
                // Did we find a free segment?
                if (runLength >= sectorsNeeded)
                {
                    // The segment is big enough
                    sectorNumber = runStart;
                    // The start sector and the count are packed into one entry; sector 4 with 2
                    // sectors gives 0x402.
                    SetOffset(x, z, sectorNumber << 8 | sectorsNeeded);
                    for (int i = 0; i < sectorsNeeded; i++)
                        _sectorFree[sectorNumber + i] = false;

                    WriteArray(sectorNumber, data, length);
                }
                else
                {
                    // The segment is not big enough. Move the file to the end.
                    _saveStream.Seek(_saveStream.Length, SeekOrigin.Begin);
                    // The free map holds one flag per sector, so its count is the index of the
                    // first sector after the end of the file.
                    sectorNumber = _sectorFree.Count; // The sector at the end of the file
                    // Zeroed sectors are appended and marked as used before the chunk data
                    // overwrites their start.
                    for (int i = 0; i < sectorsNeeded; i++)
                    {
                        _saveStream.Write(EmptySector, 0, EmptySector.Length);
                        _sectorFree.Add(false);
                    }
                    _sizeDelta += SectorBytes * sectorsNeeded;

                    WriteArray(sectorNumber, data, length);
                    SetOffset(x, z, (sectorNumber << 8) | sectorsNeeded);
                }
            }
            // The timestamp is whole seconds since the Unix epoch in UTC, cast to int.
            SetTimestamp(x, z, (int)((DateTime.UtcNow - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).Ticks / TimeSpan.TicksPerSecond));
            // Each Write closes the region stream, so every chunk needs a fresh stream from
            // GetSaveStream first.
            _saveStream.Close();
            Logger.Log(Logger.LogComponents.NBT, "NBT - Write - _saveStream.Close();");
        }

        private string _dirName;
        private Stream _saveStream;

        private void SetTimestamp(int x, int z, int value)
        {
            _chunkTimestamps[x + z * 32] = value;
            // The timestamp table starts at byte 4096, four bytes per slot, so slot 65 is at byte
            // 4356.
            _saveStream.Seek(SectorBytes + (long)(x + z * 32) * 4, SeekOrigin.Begin);
            WriteInt(value, _saveStream);
        }

        private void SetOffset(int x, int z, int offset)
        {
            _offsets[x + z * 32] = offset;
            // The offset table fills sector 0, so slot 65 is stored at byte 260.
            _saveStream.Seek((long)(x + z * 32) * 4, SeekOrigin.Begin);
            WriteInt(offset, _saveStream);
        }

        private void WriteArray(int sectorNumber, byte[] data, int length)
        {
            _saveStream.Seek(sectorNumber * SectorBytes, SeekOrigin.Begin);
            // The stored length counts the version byte, which the loader subtracts again.
            WriteInt(length + 1, _saveStream);
            _saveStream.WriteByte(VersionDeflate);
            _saveStream.Write(data, 0, length);
        }

        public BinaryWriter GetChunkDataOutputStream(Vector2i pos)
        {

            // Only local slot positions, 0..31 on each axis, are accepted.
            if (OutOfBounds(pos))
            {
                throw new IndexOutOfRangeException("OutOfBounds");
            }

            // Bytes written to the BinaryWriter are compressed at zlib level 9 into the
            // ChunkBuffer, which sends them to Write when it is closed.
            return new BinaryWriter(
                new ZOutputStream(
                             new ChunkBuffer(pos, this), 9
                     ));
        }

        private static bool OutOfBounds(Vector2i pos)
        {
            return pos.X < 0 || pos.X >= 32 || pos.Z < 0 || pos.Z >= 32;
        }

        public NbtFile CreateFile(Vector2i coords = new Vector2i())
        {
            // Dictionary.Add throws if a file already exists at these coordinates.
            NbtFiles.Add(coords, new NbtFile());
            return NbtFiles[coords];
        }

        #endregion

        private FileStream GetSaveStream(Vector2i coords)
        {
            Vector2i fileCoords = FileBase.GetFileCoords(coords);
            string filename = FileBase.GetFileName(fileCoords);
            // The path is a plain concatenation of the saved folder and the file name.
            var fs = File.Open(_dirName + filename, FileMode.OpenOrCreate, FileAccess.ReadWrite);
            // Reloads the offset, timestamp and free-sector tables for this file; a new file, or
            // one shorter than a sector, gets header sectors appended.
            ReadOffsets(fs);
            return fs;
        }
    }
}
