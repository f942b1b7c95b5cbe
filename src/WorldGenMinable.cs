/*
 * Carves a vein of one block type. A segment through (x + 8, z + 8) runs in a random horizontal
 * direction, with both ends 0 to 2 blocks below y. The segment is swept by numberOfBlocks + 1
 * spheres whose radii peak midway. Every non-air, non-bedrock cell inside them that lies below its
 * column's surface becomes the minable block.
 */
using System;
using UnityEngine;

public class WorldGenMinable : IDecorator
{
    private readonly byte _minableBlockId;
    private readonly int _numberOfBlocks;

    public WorldGenMinable(byte minableBlockId, int numberOfBlocks)
    {
        _minableBlockId = minableBlockId;
        _numberOfBlocks = numberOfBlocks;
    }

    public void Decorate(BlockData[] blocks, byte[][] heights, byte[][] biomes, System.Random random, int x, int y, int z)
    {
        float angle = (float)random.NextDouble() * Mathf.PI;
        // Example: numberOfBlocks 8 and an angle of π/2 give blockDelta 1 and blockDeltaZ about 0,
        // so the segment runs from x + 9 to x + 7 at z + 8.
        float blockDelta = Mathf.Sin(angle) * _numberOfBlocks / 8.0f;
        float startX = x + 8.0F + blockDelta;
        float endX = x + 8.0F - blockDelta;
        float blockDeltaZ = Mathf.Cos(angle) * _numberOfBlocks / 8.0f;
        float startZ = z + 8.0F + blockDeltaZ;
        float endZ = z + 8.0F - blockDeltaZ;
        // random.Next(3) - 2 is -2, -1 or 0.
        float startY = (float)(y + random.Next(3) - 2);
        float endY = (float)(y + random.Next(3) - 2);

        for (int i = 0; i <= _numberOfBlocks; ++i)
        {
            float centerX = startX + (endX - startX) * i / _numberOfBlocks;
            float centerY = startY + (endY - startY) * i / _numberOfBlocks;
            float centerZ = startZ + (endZ - startZ) * i / _numberOfBlocks;
            float d10 = (float)random.NextDouble() * _numberOfBlocks / 16.0f;
            // sin(i·π/n) is 0 at both ends and 1 midway. With n 8, d10 lies in [0, 0.5), so the
            // radius is under 0.75 at the ends and under 1 in the middle.
            float radius = ((Mathf.Sin(i * Mathf.PI / _numberOfBlocks) + 1.0F) * d10 + 1.0F) / 2.0f;
            int blockMinX = Mathf.FloorToInt(centerX - radius);
            // Clamping to 1 leaves y 0 untouched.
            int blockMinY = Mathf.Max(Mathf.FloorToInt(centerY - radius), 1);
            int blockMinZ = Mathf.FloorToInt(centerZ - radius);
            int blockMaxX = Mathf.FloorToInt(centerX + radius);
            int blockMaxY = Mathf.FloorToInt(centerY + radius);
            int blockMaxZ = Mathf.FloorToInt(centerZ + radius);

            for (int blockX = blockMinX; blockX <= blockMaxX; ++blockX)
            {
                float xDistSq = (blockX + 0.5F - centerX) / radius;
                xDistSq *= xDistSq;

                if (xDistSq >= 1.0F) continue;
                for (int blockZ = blockMinZ; blockZ <= blockMaxZ; ++blockZ)
                {
                    float zDistSq = (blockZ + 0.5F - centerZ) / radius;
                    zDistSq *= zDistSq;

                    if (xDistSq + zDistSq >= 1.0F) continue;

                    for (int blockY = blockMinY; blockY <= blockMaxY; ++blockY)
                    {
                        Vector3i localPos = Chunk.ToLocalPosition(blockX, blockY, blockZ);
                        // The stored height is one above the surface block, so this skips the
                        // surface block and everything above it.
                        if (blockY >= heights[localPos.x][localPos.z] - 1)
                        {
                            continue;
                        }
                        float yDistSq = (blockY + 0.5F - centerY) / radius;
                        yDistSq *= yDistSq;

                        int index = localPos.z + (localPos.y << 4) + (localPos.x << 11);
                        BlockData tempData = blocks[index];
                        if (!(xDistSq + yDistSq + zDistSq < 1.0F) || tempData.Id == BlockSet.AIR_ID || tempData.Id == (byte) ItemId.TerrainBedrock)
                            continue;
                        blocks[index] = new BlockData(_minableBlockId, 0, 1, 1);
                    }
                }
            }
        }
    }
}
