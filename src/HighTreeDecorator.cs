/*
 * Grows a tall tree with a tapering square canopy. It builds only where x and z lie from 3 to 12,
 * y is below 108 and not below the lowest decoration height, and the block beneath is the biome's
 * top block. The 5 by 5 column above must also hold nothing but air, leaves or logs. The trunk is
 * 16 to 21 logs high, capped so its top stays at y 127, and a leaf replaces its top block. Leaf
 * layers hang below that top.
 */
using System;
using UnityEngine;

public class HighTreeDecorator : IDecorator
{
    private const int TreeBorderPlace = 3;

    private readonly Block _leaves;
    private readonly Block _trunk;

    /// <summary>
    /// Set at the start of each Decorate call and read by the helpers. They reference the caller's
    /// arrays, so every write goes straight into the chunk.
    /// </summary>
    private BlockData[] _blocks;
    private byte[][] _heights;
    private byte[][] _biomes;

    public HighTreeDecorator()
    {
        _leaves = BlockSet.Instance[(byte) ItemId.TerrainLeaves];
        _trunk = BlockSet.Instance[(byte) ItemId.TerrainLog];
    }

    public void Decorate(BlockData[] blocks, byte[][] heights, byte[][] biomes, System.Random random, int blockX, int blockY, int blockZ)
    {
        _blocks = blocks;
        _heights = heights;
        _biomes = biomes;

        if (IsAValidLocationForDecoration(blockX, blockY, blockZ))
        {
            CreateDecorationAt(blockX, blockY, blockZ, random);
        }
    }

    private bool IsAValidLocationForDecoration(int blockX, int blockY, int blockZ)
    {
        if (blockY >= 108 || blockX < TreeBorderPlace || blockZ < TreeBorderPlace ||
            blockX >= 16 - TreeBorderPlace || blockZ >= 16 - TreeBorderPlace || 
            blockY < GameConstants.LowestPossibleDecorationY)
        {
            return false;
        }

        return SpaceAboveIsEmpty(blockX, blockY, blockZ, 2, 2, 20);
    }

    private void CreateDecorationAt(int blockX, int blockY, int blockZ, System.Random random)
    {
        // Example: blockY 107 and a draw of 21 give min(21, 20) = 20, which puts the top at y 127,
        // the last row the y << 4 index can hold.
        int trunkLengthAbove = Math.Min(random.Next(16, 22), 127 - blockY);

        Vector3i pos = Chunk.ToLocalPosition(blockX, 0, blockZ);
        // The height is read before the trunk is written, so the check below compares the top leaf
        // with the column's earlier height.
        int height = _heights[pos.x][pos.z];

        for (int posY = blockY; posY <= blockY + trunkLengthAbove; posY++)
        {
            BlockData blockTrunk = new BlockData(_trunk, 0, 1, 1)
            {
                SkyLight = 1,
                BlockLight = 1
            };

            Vector3i localPos = Chunk.ToLocalPosition(blockX, posY, blockZ);
            _blocks[localPos.z + (localPos.y << 4) + (localPos.x << 11)] = blockTrunk;
        }

        BlockData blockTopLeaves = new BlockData(_leaves, 0, 1, 1)
        {
            SkyLight = 1,
            BlockLight = 1
        };

        Vector3i localPosLeaves = Chunk.ToLocalPosition(blockX, blockY + trunkLengthAbove, blockZ);
        _blocks[localPosLeaves.z + (localPosLeaves.y << 4) + (localPosLeaves.x << 11)] = blockTopLeaves;
        if (blockY + trunkLengthAbove >= height)
        {
            _heights[pos.x][pos.z] = (byte) (blockY + trunkLengthAbove + 1);
        }

        CreateSquareLeaves(blockX, blockY, blockZ, 1, trunkLengthAbove);
    }

    private BlockData GetBlock(int x, int y, int z)
    {
        return _blocks[z + (y << 4) + (x << 11)];
    }

    private void CreateSquareLeaves(int blockX, int blockY, int blockZ, int radius, int trunkLength)
    {
        int z = 0;
        // Layers run from one under the trunk top down to, but not including, blockY + trunkLength
        // / 3 in integer division.
        for (int offsetY = blockY + trunkLength - 1; offsetY > blockY + (trunkLength/3); offsetY--)
        {
            int posY = offsetY << 4;
            for (int i = blockX - radius; i <= blockX + radius; i++)
            {
                int locationX = i << 11;
                for (int j = blockZ - radius; j <= blockZ + radius; j++)
                {
                    Vector3i localPos = Chunk.ToLocalPosition(i, 0, j);
                    int index = j + posY + locationX;
                    // Occupied cells, such as the trunk, are left as they are.
                    if (!_blocks[index].IsEmpty)
                    {
                        continue;
                    }

                    BlockData blockLeaves = new BlockData(_leaves, 0, 1, 1)
                    {
                        SkyLight = 1,
                        BlockLight = 1
                    };
                    _blocks[index] = blockLeaves;

                    byte height = _heights[localPos.x][localPos.z];
                    if (offsetY >= height)
                    {
                        locationX = localPos.x << 11;
                        for (int k = height; k < offsetY; k++)
                        {
                            _blocks[localPos.z + (k << 4) + locationX].SkyLight = 0;
                        }
                        _heights[localPos.x][localPos.z] = (byte)(offsetY + 1);
                    }
                }
            }

            // Above two thirds of the trunk the half-width grows by one every third layer; below
            // that it shrinks the same way. With trunkLength 18, layers 17 down to 7 above blockY
            // use half-widths 1,1,1,2,2,2,3,3,3,2,2. The 3-block border keeps these inside x and z
            // 0 to 15.
            if (offsetY < blockY + 2 * trunkLength / 3)
            {
                radius -= (++z) % 3 != 0 ? 0 : 1;
            }
            else
            {
                radius += (++z) % 3 != 0 ? 0 : 1;
            }
        }
    }

    private bool SpaceAboveIsEmpty(int blockX, int blockY, int blockZ, int depthAround, int widthAround, int heightAbove)
    {
        BlockData dirtBlock = GetBlock(blockX, blockY - 1, blockZ);
        if (dirtBlock.Id == BlockSet.AIR_ID ||
            dirtBlock.Id != BiomeGenBase.BiomeList[_biomes[blockX][blockZ]].TopBlock.Id)
        {
            return false;
        }

        for (int z = blockZ - depthAround; z <= blockZ + depthAround; z++)
        {
            for (int x = blockX - widthAround; x <= blockX + widthAround; x++)
            {
                int location = x << 11;
                // The scan starts one above blockY and stops before blockY + heightAbove, so the
                // 20 passed in checks 19 layers.
                for (int y = blockY + 1; y < blockY + heightAbove; y++)
                {
                    BlockData block = _blocks[z + (y << 4) + location];
                    // Existing logs and leaves do not stop placement, so a tree may be placed
                    // where another tree already stands.
                    if (!block.IsEmpty && !ReferenceEquals(block.Block, _leaves) &&
                        !ReferenceEquals(block.Block, _trunk))
                    {
                        return false;
                    }
                }
            }
        }

        return true;
    }

    public override string ToString()
    {
        return "High Tree";
    }
}
