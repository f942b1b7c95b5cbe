/*
 * Computes which faces of a flowing water block are drawn, returning a mask with bit i set for
 * direction i.
 */
using UnityEngine;

public class FlowingWaterBlock : FlowingBlock
{
    public FlowingWaterBlock(byte id, BlockMaterial material)
        : base(id, material)
    {
    }

    public override byte GetVisibleFaces(BlockData blockData, Vector3i worldPos, Map map, CubeFace? onlyFace = null)
    {
        byte b = 0;

        // 转换为局部坐标
        Vector3i localPos = Chunk.ToLocalPosition(worldPos);

        // 获取区块坐标
        Vector2i chunkPosition = Chunk.ToChunkPosition(worldPos);
        Chunk chunk = map.GetChunk(chunkPosition);

        // 遍历六个面
        for (int i = 0; i < 6; i++)
        {
            // When onlyFace is given, only that face's bit can be set.
            if (onlyFace.HasValue && (int)onlyFace.Value != i)
            {
                continue;
            }

            BlockData blockDataNeighbor;

            // 计算相邻位置
            Vector3i neighborPos = localPos + Vector3i.Directions[i];

            // 检查是否在区块内
            if (neighborPos.x >= 0 && neighborPos.x < 16 &&
                neighborPos.y >= 0 && neighborPos.y < 128 &&
                neighborPos.z >= 0 && neighborPos.z < 16)
            {
                // Neighbours inside this chunk's 16 by 128 by 16 bounds are read from the chunk
                // directly; all others go through the map.
                blockDataNeighbor = chunk.GetBlock(neighborPos);
            }
            else
            {
                blockDataNeighbor = map.GetBlockData(worldPos + Vector3i.Directions[i]);
            }

            // A neighbour with id 255 never exposes a face.
            if (blockDataNeighbor.Id == 255)
                continue;

            // A face shows against id 0, or against a transparent block with a different id.
            // Neighbouring blocks with this same id therefore hide the shared face.
            if (blockDataNeighbor.Id == 0 || (blockDataNeighbor.IsTransparent && blockDataNeighbor.Id != blockData.Id))
            {
                b |= (byte)(1 << i);
            }
        }

        return b;
    }
}
