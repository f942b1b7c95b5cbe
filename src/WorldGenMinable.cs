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
        float num = (float)random.NextDouble() * Mathf.PI;
        float blockDelta = Mathf.Sin(num) * _numberOfBlocks / 8.0f;
        float d1 = (float)(x + 8.0F + blockDelta);
        float d2 = (float)(x + 8.0F - blockDelta);
        float num2 = Mathf.Cos(num) * _numberOfBlocks / 8.0f;
        float d3 = (float)(z + 8.0F + num2);
        float d4 = (float)(z + 8.0F - num2);
        float d5 = (float)(y + random.Next(3) - 2);
        float d6 = (float)(y + random.Next(3) - 2);

        for (int i = 0; i <= _numberOfBlocks; ++i)
        {
            float d7 = d1 + (d2 - d1) * i / _numberOfBlocks;
            float d8 = d5 + (d6 - d5) * i / _numberOfBlocks;
            float d9 = d3 + (d4 - d3) * i / _numberOfBlocks;
            float d10 = (float)random.NextDouble() * _numberOfBlocks / 16.0f;
            float num3 = ((Mathf.Sin(i * Mathf.PI / _numberOfBlocks) + 1.0F) * d10 + 1.0F) / 2.0f;
            int blockMinX = Mathf.FloorToInt((float)(d7 - num3));
            int blockMinY = Mathf.Max(Mathf.FloorToInt((float)(d8 - num3)), 1);
            int blockMinZ = Mathf.FloorToInt((float)(d9 - num3));
            int blockMaxX = Mathf.FloorToInt((float)(d7 + num3));
            int blockMaxY = Mathf.FloorToInt((float)(d8 + num3));
            int blockMaxZ = Mathf.FloorToInt((float)(d9 + num3));

            for (int d13 = blockMinX; d13 <= blockMaxX; ++d13)
            {
                float d14 = (d13 + 0.5F - d7) / num3;
                d14 *= d14;

                if (d14 >= 1.0F) continue;
                for (int d15 = blockMinZ; d15 <= blockMaxZ; ++d15)
                {
                    float d16 = (d15 + 0.5F - d9) / num3;
                    d16 *= d16;

                    if (d14 + d16 >= 1.0F) continue;

                    for (int d17 = blockMinY; d17 <= blockMaxY; ++d17)
                    {
                        Vector3i localPos = Chunk.ToLocalPosition(d13, d17, d15);
                        if (d17 >= heights[localPos.x][localPos.z] - 1)
                        {
                            continue;
                        }
                        float d18 = (d17 + 0.5F - d8) / num3;
                        d18 *= d18;

                        int index = localPos.z + (localPos.y << 4) + (localPos.x << 11);
                        BlockData tempData = blocks[index];
                        if (!(d14 + d18 + d16 < 1.0F) || tempData.Id == BlockSet.AIR_ID || tempData.Id == (byte) ItemId.TerrainBedrock)
                            continue;
                        blocks[index] = new BlockData(_minableBlockId, 0, 1, 1);
                    }
                }
            }
        }
    }
}
