/*
 * Declares the abstract contract for loading chunks by coordinate, singly or in batches, and for
 * saving a batch of chunks.
 */
using System.Collections.Generic;

public abstract class ChunkProviderBase
{
    public abstract List<Chunk> GetChunks(List<Vector2i> chunksCoords);

    public abstract void SaveChunks(List<Chunk> chunks);

    public abstract Chunk GetChunk(Vector2i coords);
}
