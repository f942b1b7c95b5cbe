/*
 * Fills one chunk's block array with solid terrain and no caves. Each column's surface height
 * comes from 2D noise, with bedrock at y 0, stone up to one below the surface, dirt with grass at
 * the surface and air above it. The chunk's height map records the cell just above the grass.
 */
using System;
using System.Collections.Generic;
using Assets.Scripts.Map;
using UnityEngine;

public class StandardTerrainMethodNoCaves : ITerrainGenerationMethod
{
    public StandardTerrainMethodNoCaves()
    {
        _bedrock = BlockSet.Instance[BlockIdentifier.Bedrock];
        _dirtWithGrass = BlockSet.Instance[BlockIdentifier.DirtGrass];
        _stone = BlockSet.Instance[BlockIdentifier.Stone];
    }

    public void GenerateTerrain(Vector2i chunkPos, int noiseBlockOffset, Assets.Scripts.Map.Map.ChunkContent chunkContent)
    {
        _blocks = chunkContent.Blocks;

        int blockChunkX = chunkPos.X * 16;
        int blockChunkZ = chunkPos.Z * 16;

        for (int x = 0; x < 16; x++)
        {
            int blockXWithOffset = blockChunkX + x + noiseBlockOffset;
            int xBlock = x << 11;

            for (int z = 0; z < 16; z++)
            {
                int blockZ = blockChunkZ + z;
                // Truncated to a byte: a noise of −0.25 gives 58. Values over 128 are replaced by
                // 96.
                byte level = (byte) GetBlockNoise(blockXWithOffset, blockZ);

                if (level < 1)
                {
                    level = 1;
                }
                else if (level > 128)
                {
                    level = 96;
                }
                var blockBedrock = new BlockData(_bedrock, 0, 1, 1);
                var blockDirtWithGrass = new BlockData(_dirtWithGrass, 0, 1, 1);
                var blockAir = new BlockData(null, 0, 1, 1) { SkyLight = 15 };

                // The air block is written before the loop below, so that loop's Light 31 on every
                // cell above the surface is not replaced.
                SetBlock(x, level, z, blockDirtWithGrass);
                SetBlock(x, level + 1, z, blockAir);
                SetBlock(x, 0, z, blockBedrock); //bedrock - 7
                chunkContent.HeightMap[x][z] = (byte) (level + 1);

                for (int y = 127; y > level; y--)
                {
                    _blocks[z + (y << 4) + xBlock].Light = 31;
                }

                // Stone fills from level − 1 down to 1, leaving y 0 to bedrock.
                for (int y = level - 1; y > 0; y--)
                {
                    var blockStone = new BlockData(_stone, 0, 1, 1) { SkyLight = 15, BlockLight = 1 };
                    _blocks[z + (y << 4) + xBlock] = blockStone; //stone - 1
                }
            }
        }
    }

    private void SetBlock(int x, int y, int z, BlockData block)
    {
        // Flat index z + y×16 + x×2048, the same layout the loops use.
        _blocks[z + (y << 4) + (x << 11)] = block;
    }

    public List<ProbabilityItemF<IDecorator>> Decorations { get; set; }
    
    /// <summary>
    /// Same column fill, written into a 3D array indexed [z, y, x] with heights indexed [x, z].
    /// Throws ArgumentNullException for either array being null.
    /// </summary>
    private void GenerateStandardTerrain(int x, int z, int blockX,
        int blockZ, int noiseBlockOffset, BlockData[,,] blocks, byte[,] heights)
    {
        if (blocks == null)
        {
            throw new ArgumentNullException("blocks");
        }

        if (heights == null)
        {
            throw new ArgumentNullException("heights");
        }

        int x1 = blockX + noiseBlockOffset;
        byte l = (byte) GetBlockNoise(x1, blockZ);

        if (l < 1)
        {
            l = 1;
        }
        else if (l > 128)
        {
            l = 96;
        }

        var blockBedrock = new BlockData(_bedrock, 0, 1, 1);
        var blockDirtWithGrass = new BlockData(_dirtWithGrass, 0, 1, 1);
        var blockAir = new BlockData(null, 0, 1, 1) { SkyLight = 15 };
                
        blocks[z, (int) l, x] = blockDirtWithGrass;
        blocks[z, l + 1, x] = blockAir;
        blocks[z, 0, x] = blockBedrock; //bedrock - 7
        heights[x, z] = (byte) (l + 1);

        ////Generate stone
        for (int y1 = l - 1; y1 > 0; y1--)
        {
            var block = _stone;
            var blockStone = new BlockData(block, 0, 1, 1) { SkyLight = 15, BlockLight = 1 };
            blocks[z, y1, x] = blockStone;
        }
    }

    private readonly Block _bedrock;
    private readonly Block _dirtWithGrass;
    private readonly Block _stone;

    BlockData[] _blocks;
    
    private float GetBlockNoise(int blockX, int blockY)
    {
        // Samples noise at a 1/80 scale, then scales by 16 and centres on 62.
        float valPerlin = PerlinSimplexNoise.noise(blockX / 80.0f, blockY / 80.0f);

        float t = valPerlin * 16;
        return t + 62f;
    }
}
