/*
 * Supplies chunks to the map by loading known coordinates from disk and generating the rest with
 * the map generator. The set of saved coordinates decides which source serves each request. In
 * multiplayer or saved-map mode it is filled with every coordinate up to the stored map size;
 * otherwise it is read from the saved-chunk list. SaveChunks adds to the set, so a saved chunk is
 * later loaded rather than regenerated.
 */
using System.Collections.Generic;
using Assets.Scripts.Tools.FileProcessing;

/// <summary>
/// Singleton for loading chunks in singleplayer
/// </summary>
public class SinglePlayerChunkProvider : ChunkProviderBase
{
    private readonly MapGenerator _mapGenerator;
    private readonly FileProcessor _fileProcessor;

    /// <summary>
    /// Coordinates that must be read from file. It grows as chunks are saved.
    /// </summary>
    private readonly HashSet<Vector2i> _savedCoords;

    public SinglePlayerChunkProvider(MapGenerator mapGenerator, FileProcessor fileProcessor)
    {
        _mapGenerator = mapGenerator;
        _fileProcessor = fileProcessor;

        if (Globals.IsMultiplayerMode || Globals.MapType == MapType.Saved)
        {
            _savedCoords = new HashSet<Vector2i>();

            Vector2i size = _fileProcessor.ChunkProcessor.GetMapSize();
            // Bounds are inclusive on both axes. Example: a map size of (3,3) marks 16
            // coordinates, from (0,0) to (3,3).
            for (int i = 0; i <= size.X; i++)
            {
                for (int j = 0; j <= size.Z; j++)
                {
                    _savedCoords.Add(new Vector2i(i, j));
                }
            }
        }
        else
        {
            _savedCoords = fileProcessor.SavedChunks.Load();
        }
    }

    /// <summary>
    /// Gets the chunks for specified chunk list.
    /// </summary>
    public override List<Chunk> GetChunks(List<Vector2i> chunksCoords)
    {
        List<Vector2i> savedChunkCoords = new List<Vector2i>();
        List<Vector2i> notSavedChunkCoords = new List<Vector2i>();
        // Splits requests by source. The result lists all loaded chunks first and then the
        // generated ones, not in the input order.
        for (int i = 0; i < chunksCoords.Count; i++)
        {
            Vector2i chunkCoord = chunksCoords[i];
            if (_savedCoords.Contains(chunkCoord))
                savedChunkCoords.Add(chunkCoord);
            else
                notSavedChunkCoords.Add(chunkCoord);
        }

        List<Chunk> generatedList = new List<Chunk>();

        if (savedChunkCoords.Count > 0)
            generatedList.AddRange(_fileProcessor.ChunkProcessor.LoadChunks(savedChunkCoords));

        if (notSavedChunkCoords.Count > 0)
            generatedList.AddRange(_mapGenerator.GetChunks(notSavedChunkCoords));

        return generatedList;
    }

    public override Chunk GetChunk(Vector2i coords)
    {
        if (_savedCoords.Contains(coords)) {
            // Single-chunk form of GetChunks: a one-element request is sent to the matching source
            // and its first result is returned.
            return _fileProcessor.ChunkProcessor.LoadChunks(new Vector2i[] { coords })[0];
        } else {
            return _mapGenerator.GetChunks(new Vector2i[] { coords })[0];
        }
    }

    /// <summary>
    /// Saves the chunks.
    /// </summary>
    public override void SaveChunks(List<Chunk> chunks)
    {
        // A null list is ignored. An empty list still reaches the chunk processor as an empty
        // save.
        if (chunks == null)
            return;

        List<Chunk> chunksToSave = new List<Chunk>();
        for (int i = 0; i < chunks.Count; i++)
        {
            Chunk chunk = chunks[i];
            // Only real chunks that were changed or hold entities are saved. Stub chunks never
            // are.
            if (chunk != null && (chunk.WasChanged || chunk.Entities.Count > 0) && !(chunk is StubChunk)) {
                chunksToSave.Add(chunk);
            }
        }

        _fileProcessor.ChunkProcessor.SaveChunks(chunksToSave);
        for (int i = 0; i < chunksToSave.Count; i++)
        {
            // Recording the positions routes later requests for these chunks to the file loader.
            _savedCoords.Add(chunksToSave[i].Position);
        }
        _fileProcessor.SavedChunks.Add(chunksToSave);
    }
}
