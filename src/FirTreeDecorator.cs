/*
 * Grows a fir tree. It first checks that the block below is the biome's top block, that x and z
 * lie from 4 to 11, and that y is below 108. It then writes a log trunk of 5 to 7 blocks and a
 * stepped square crown above the trunk top. Crown layers are built from the top down and widen by
 * one after each odd layer. Each leaf at or above its column's recorded height raises that height
 * and clears the sky light of the cells beneath it.
 */
using System;
using UnityEngine;

public class FirtreeDecorator : IDecorator
{
    private const int TreeBorderPlace = 4;

    private readonly Block _leaves;
    private readonly Block _trunk;

    public FirtreeDecorator()
    {
        _leaves = BlockSet.Instance[(byte) ItemId.TerrainLeaves];
        _trunk = BlockSet.Instance[(byte) ItemId.TerrainLog];
    }

    public void Decorate(BlockData[] blocks, byte[][] heights, byte[][] biomes, System.Random random, int blockX, int blockY, int blockZ)
    {
        BlockData blockUnderTop = blocks[blockZ + ((blockY - 1) << 4) + (blockX << 11)];
        var biome = BiomeGenBase.BiomeList[biomes[blockX][blockZ]];
        var blockTop = biome.TopBlock;
        if (blockUnderTop.Id != blockTop.Id)
        {
            return;
        }
        if (!IsAValidLocationForDecoration(blockX, blockY, blockZ))
        {
            return;
        }
        // random.Next(4, 7) gives 4 to 6, and the inclusive loop below writes topLayer + 1 logs.
        int topLayer = random.Next(4, 7);

        BlockData blockUnderlog = new BlockData(_trunk, 0, 1, 1)
        {
            SkyLight = 1,
            BlockLight = 1
        };

        for (int posY = blockY; posY <= blockY + topLayer; posY++)
        {
            Vector3i pos = Chunk.ToLocalPosition(blockX, posY, blockZ);
            blocks[pos.z + (pos.y << 4) + (pos.x << 11)] = blockUnderlog;
        }
        GenerateLeaves(blocks, heights, random, blockX, blockY, blockZ, topLayer);
    }

    private void GenerateLeaves(BlockData[] blocks, byte[][] heights, System.Random random, int blockX, int blockY, int blockZ, int trunkHeight)
    {
        // Example: blockY 60, topLayer 5 and a draw of 8 give crown layers 73 down to 65. Their
        // half-widths are 0,1,1,2,2,3,3,4,4, so the lowest layer is 9 by 9.
        int maxHeight = blockY + trunkHeight + random.Next(8, 10);
        int offsetX = 0;
        BlockData blockLeaves = new BlockData(_leaves, 0, 1, 1)
        {
            SkyLight = 1,
            BlockLight = 1
        };

        //Generate pyramidal crown.
        for (int offsetY = maxHeight; offsetY >= blockY + trunkHeight; offsetY--)
        {
            for (int i = blockX - offsetX; i <= blockX + offsetX; i++)
            {
                for (int j = blockZ - offsetX; j <= blockZ + offsetX; j++)
                {
                    int index = j + (offsetY << 4) + (i << 11);
                    // Cells outside the 0 to 15 range in x and z are skipped, not wrapped.
                    if (index >= blocks.Length || index < 0 || i < 0 || i >= 16 || j < 0 || j >= 16)
                    {
                        continue;
                    }
                    
                    blocks[index] = blockLeaves;
                    Vector3i localPos = Chunk.ToLocalPosition(i, 0, j);
                    byte height = heights[localPos.x][localPos.z];
                    if (offsetY >= height)
                    {
                        int location = localPos.x << 11;
                        for (int k = height; k < offsetY; k++)
                        {
                            blocks[localPos.z + (k << 4) + location].SkyLight = 0;
                        }
                        heights[localPos.x][localPos.z] = (byte) (offsetY + 1);
                    }
                }
            }
            offsetX += offsetY % 2;
        }
    }

    private bool IsAValidLocationForDecoration(int blockX, int blockY, int blockZ)
    {
        // Keeping y below 108 holds the highest crown layer, at most 107 + 6 + 9 = 122, inside the
        // 128 rows the y << 4 index can address.
        return blockY < 108 && blockX >= TreeBorderPlace && blockZ >= TreeBorderPlace && blockX < 16 - TreeBorderPlace &&
               blockZ < 16 - TreeBorderPlace && blockY >= GameConstants.LowestPossibleDecorationY;
    }
}
