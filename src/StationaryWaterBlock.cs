/*
 * A flowing-block variant whose face culling shows a side only against air or against a
 * transparent block of a different id. Neighbouring cells of the same liquid therefore draw no
 * faces between them.
 */
using UnityEngine;

public class StationaryWaterBlock : FlowingBlock
{
    public StationaryWaterBlock(byte id, BlockMaterial material) : base(id, material)
    {
    }

    public override byte GetVisibleFaces(BlockData blockData, Vector3i worldPos, Map map, CubeFace? onlyFace = null)
    {
        byte visibleFaces = 0;
        Vector3i localPos = Chunk.ToLocalPosition(worldPos);
        Vector2i chunkPos = Chunk.ToChunkPosition(worldPos);
        Chunk chunk = map.GetChunk(chunkPos);
        // Bit i of the result marks face (CubeFace)i as visible. A non-null onlyFace restricts the
        // check to that face alone.
        for (int i = 0; i < 6; i++)
        {
            if (onlyFace != null && onlyFace != (CubeFace) i)
            {
                continue;
            }

            BlockData neighBlockData;
            Vector3i neighborPos = localPos + Vector3i.Directions[i];

            // A neighbour inside the 16×128×16 chunk bounds is read from the chunk. Otherwise the
            // map resolves the world position across the chunk border.
            if (neighborPos.x >= 0 && neighborPos.x < 16 &&
                neighborPos.y >= 0 && neighborPos.y < 128 &&
                neighborPos.z >= 0 && neighborPos.z < 16)
            {
                neighBlockData = chunk.GetBlock(neighborPos);
            }
            else
            {
                neighBlockData = map.GetBlockData(worldPos + Vector3i.Directions[i]);
            }

            // A neighbour with id byte.MaxValue leaves that face hidden.
            if (neighBlockData.Id == byte.MaxValue)
            {
                continue;
            }

            if (neighBlockData.Id == 0 || (neighBlockData.IsTransparent && neighBlockData.Id != blockData.Id))
            {
                visibleFaces |= (byte) (1 << i);
            }
        }
        return visibleFaces;
    }
}
