/*
 * Tracks the set of chunk coordinates the player has changed and keeps it in a compressed NBT file
 * whose root holds a Data compound with a Coords list of [x, z] int pairs. Awake creates the
 * processor and the set, so it has to run before Load, Add, Save or Contains. Load fills the set
 * from disk, or with a default grid for saved maps. Add merges changed chunks into the set, and
 * Save writes the whole set back.
 */
using System.Collections.Generic;
using Assets.Scripts.Tools.FileProcessing;
using LibNbt;
using LibNbt.Tags;

public class SavedChunks : FileBase
{
    public SavedChunks()
    {
    }

    private NbtFileProcessor _nbtFileProcessor;
    private HashSet<Vector2i> _savedChunks;

    private void Awake()
    {
        _nbtFileProcessor = new NbtFileProcessor();
        _savedChunks = new HashSet<Vector2i>();
    }

    /// <summary>
    /// Adds to the existing set without clearing it and returns that same set, so callers share
    /// live state with later Add calls.
    /// </summary>
    public HashSet<Vector2i> Load()
    {
        if (Exists)
        {
            var fileContent = LoadFile(SavedGame.SavedChunks.FullName);
            _nbtFileProcessor.LoadFile(fileContent.Contents, true);

            var nbtFile = _nbtFileProcessor.NbtFiles[Vector2i.Zero];
            var coordList = nbtFile.Query<NbtList>("//Data/Coords");

            foreach (var nbtTag in coordList.Tags)
            {
                var xInt = (NbtInt) ((NbtList) nbtTag).Tags[0];
                var zInt = (NbtInt) ((NbtList) nbtTag).Tags[1];
                _savedChunks.Add(new Vector2i(xInt.Value, zInt.Value));
            }
        }
        else if (Globals.MapType == MapType.Saved)
        {
            // With no file yet for a saved map, every chunk in the 10 by 10 block from (0, 0) to
            // (9, 9) counts as saved, which is 100 coordinates.
            for (int x = 0; x < 10; x++)
            {
                for (int z = 0; z < 10; z++)
                {
                    _savedChunks.Add(new Vector2i(x, z));
                }
            }
        }

        return _savedChunks;
    }

    public void Save()
    {
        var coordList = new NbtList("Coords");
        foreach (var chunk in _savedChunks)
        {
            coordList.Tags.Add(new NbtList(null, new List<NbtTag>
            {
                new NbtInt(null, chunk.X),
                new NbtInt(null, chunk.Z)
            }, NbtTagType.TAG_Int));
        }

        NbtFile nbtFile;
        // A file loaded earlier under key Vector2i.Zero is reused with its Coords replaced;
        // otherwise a fresh file with a Data compound is built around the list.
        if (!_nbtFileProcessor.NbtFiles.TryGetValue(Vector2i.Zero, out nbtFile))
        {
            nbtFile = _nbtFileProcessor.CreateFile();
            nbtFile.RootTag.Tags.Add(new NbtCompound("Data", new List<NbtTag>
            {
                coordList
            }));
        }
        else
        {
            nbtFile.RootTag.Query<NbtCompound>("//Data").Set("Coords", coordList);
        }

        _nbtFileProcessor.SaveCompressedFile(SavedGame.SavedChunks.FullName);
    }

    public void Add(List<Chunk> changedChunks)
    {
        for (int i = 0; i < changedChunks.Count; i++)
        {
            _savedChunks.Add(changedChunks[i].Position);
        }
    }

    public bool Contains(Vector2i coord)
    {
        return _savedChunks.Contains(coord);
    }

    public bool Exists { get { return SavedGame.SavedChunks.Exists; } }
}
