/*
 * Fills every column of a chunk with a flat profile: bedrock at y 0, dirt from 1 to 48, grass at
 * GroundHeight 49, and the height map set to 50. Every cell above the grass gets Light 31. Nothing
 * is written unless the map accepts the chunk position.
 */
using System;
using System.Collections.Generic;
using Assets.Scripts.Map;
using UnityEngine;

public class FlatTerrainGenerator : ITerrainGenerationMethod
{
    public const int GroundHeight = 49;

    private readonly Map _map;

    private readonly Block _bedrock;
    private readonly Block _dirtWithGrass;
    private readonly Block _dirt;

    public FlatTerrainGenerator(Map map)
    {
        if (map == null)
        {
            throw new ArgumentNullException("map");
        }

        _map = map;

        _bedrock = BlockSet.Instance[(byte) ItemId.TerrainBedrock];
        _dirtWithGrass = BlockSet.Instance[(byte) ItemId.TerrainGrass];
        _dirt = BlockSet.Instance[(byte) ItemId.TerrainDirt];
    }

    public void GenerateTerrain(Vector2i chunkPos, int noiseBlockOffset, Assets.Scripts.Map.Map.ChunkContent chunkContent)
    {
        if (!_map.IsCorrectChunkPosition(chunkPos))
        {
            return;
        }

        for (int j = 0; j < Chunk.SIZE_X; j++)
        {
            // j is x, shifted by 11. k is z, in the low four bits. i or l is y, shifted by 4. So
            // cell (x 1, y 49, z 2) is 2 + 784 + 2048 = 2834.
            int location = j << 11;

            for (int k = 0; k < Chunk.SIZE_X; k++)
            {
                bool isTopBlock = true;

                BlockData bottomBlockData = new BlockData(_bedrock, 0, 1, 1)
                {
                    SkyLight = 1
                };
                chunkContent.Blocks[k + location] = bottomBlockData;

                // Cells above ground only get their Light set here; no block is placed in them.
                for(int i = Chunk.SIZE_Y - 1; i > GroundHeight; i--)
                {
                    chunkContent.Blocks[k + (i << 4) + location].Light = 31;
                }

                // The loop starts at GroundHeight, so its first pass takes the grass branch. Later
                // passes lay dirt down to y 1, leaving y 0 to the bedrock written earlier.
                for (int l = GroundHeight; l > 0; l--)
                {
                    Block block;
                    if (l < GroundHeight)
                    {
                        block = _dirt;
                    }
                    else
                    {
                        isTopBlock = false;
                        block = _dirtWithGrass;
                        // The stored height is one above the grass, the first open cell. The tree
                        // decorators use the same convention when they raise a column's height.
                        chunkContent.HeightMap[j][k] = GroundHeight + 1;
                    }

                    BlockData tempBlockData = new BlockData(block, 0, 1, 1)
                    {
                        SkyLight = isTopBlock ? (byte) 15 : (byte)1,
                        BlockLight = 1
                    };
                    chunkContent.Blocks[k + (l << 4) + location] = tempBlockData;
                }
            }
        }
    }

    /// <summary>
    /// Decoration list exposed on the generator; nothing in this class reads it.
    /// </summary>
    public List<ProbabilityItemF<IDecorator>> Decorations { get; set; }

    private void GenerateStandardTerrain(int x, int z, BlockData[, ,] blocks, byte[,] heights)
    {
        if (blocks == null)
        {
            throw new ArgumentNullException("blocks");
        }

        if (heights == null)
        {
            throw new ArgumentNullException("heights");
        }

        bool isTopBlock = true;

        BlockData bottomBlockData = new BlockData(_bedrock, 0, 1, 1)
        {
            SkyLight = 1
        };
        blocks[z, 0, x] = bottomBlockData;

        for(int i = 63; i > 0; i--)
        {
            Block block;
            if (i > 62)
            {
                block = null;
            }
            else if (i < 62)
            {
                block = _dirt;
            }
            else
            {
                isTopBlock = false;
                block = _dirtWithGrass;
                heights[x, z] = 63;
            }

            BlockData tempBlockData = new BlockData(block, 0, 1, 1)
            {
                SkyLight = isTopBlock ? (byte) 15 : (byte)1,
                BlockLight = 1
            };

            blocks[z, i, x] = tempBlockData;
        }
    }
}
