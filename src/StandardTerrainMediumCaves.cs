/*
 * Fills one chunk's block array with terrain whose surface height comes from 2D noise, with solids
 * carved into caves by 3D noise interpolated between coarse samples. GenerateTerrain first samples
 * 3D noise at the chunk's four corner columns every 16 blocks of height. For each column it then
 * lays bedrock, lights the cells above the surface and fills downward, choosing top, filler, stone
 * or air per cell. It records the first solid's height in the chunk's height map.
 */
using System;
using System.Collections.Generic;
using Assets.Scripts.Map;
using UnityEngine;
using Random = System.Random;

public class StandardTerrainMediumCaves : ITerrainGenerationMethod
{
    public StandardTerrainMediumCaves()
    {
        _bedrock = BlockSet.Instance[BlockIdentifier.Bedrock];
        _stone = BlockSet.Instance[BlockIdentifier.Stone];
    }

    public void GenerateTerrain(Vector2i chunkPos, int noiseBlockOffset, Assets.Scripts.Map.Map.ChunkContent chunkContent)
    {
        _blocks = chunkContent.Blocks;

        int blockChunkX = chunkPos.X * 16;
        int blockChunkZ = chunkPos.Z * 16;

        int blockXWithOffset = blockChunkX + noiseBlockOffset;
        // 128 / 16 rounded up, plus one, gives 9 layers, so each y up to 127 has a layer below it
        // and a layer above it.
        int interpolators = Mathf.CeilToInt(128 / (float)PivotPointsFrequency) + 1;
        
        float[][] heightMap = new float[interpolators][];
        for (int i = 0; i < interpolators; i++)
        {
            // Layer i samples at i × 16 × 2/3 in noise space. The four entries are the corners at
            // local x 0 and 15 by local z 0 and 15; only x carries noiseBlockOffset.
            float blockInterShift = i * PivotPointsFrequency * NoiseYScale;
            heightMap[i] = new[]
            {
                PerlinSimplexNoise.noise(blockXWithOffset * NoiseXZScale, blockChunkZ * NoiseXZScale, blockInterShift),
                PerlinSimplexNoise.noise(blockXWithOffset * NoiseXZScale, (blockChunkZ + PivotPointsFrequency - 1) * NoiseXZScale, blockInterShift),

                PerlinSimplexNoise.noise((blockXWithOffset + PivotPointsFrequency - 1) * NoiseXZScale, blockChunkZ * NoiseXZScale, blockInterShift),
                PerlinSimplexNoise.noise((blockXWithOffset + PivotPointsFrequency - 1) * NoiseXZScale, (blockChunkZ + PivotPointsFrequency - 1) * NoiseXZScale, blockInterShift)    
            };
        }

        for (int blockX = 0; blockX < 16; blockX++)
        {
            int width = blockChunkX + blockX;
            int blockXLocal = blockX << 11;

            for (int blockZ = 0; blockZ < 16; blockZ++)
            {
                int depth = blockChunkZ + blockZ;

                int blockXYOffset = width + noiseBlockOffset;
                float noise = PerlinSimplexNoise.noise(blockXYOffset / 80.0f, depth / 80.0f);
                
                float blockNoise = noise * 16f;
                // Surface height is 2D noise scaled by 16 around 62: a noise of 0.5 gives 70.
                // Values over 128 drop to 96.
                byte height = (byte)(blockNoise + 62f);

                if (height < 1)
                {
                    height = 1;
                }
                else if (height > 128)
                {
                    height = 96;
                }

                bool aboveSurface = true;

                var indexBedrock = new BlockData(_bedrock, 0, 1, 1) { SkyLight = 1 };
                _blocks[blockZ + blockXLocal] = indexBedrock;
                // Cells above the surface get Light 31 without their block being replaced.
                for (int y = 127; y > height; y--)
                {
                    _blocks[blockZ + (y << 4) + blockXLocal].Light = 31;
                }

                Block blockFill = BiomeGenBase.BiomeList[chunkContent.Biomes[blockX][blockZ]].FillerBlock;
                Block blockTop = BiomeGenBase.BiomeList[chunkContent.Biomes[blockX][blockZ]].TopBlock;

                for (int y = height; y > 0; y--)
                {
                    int index = y / PivotPointsFrequency;
                    int currentPivotPoints = y / PivotPointsFrequency;
                    int currentPivotPointsPlus1 = currentPivotPoints + 1;

                    float before1 = heightMap[index][0];
                    // Interpolates linearly across x with factor blockX/15 between corner samples,
                    // then across z, then across y between pivot layers. For example, y = 40 lies
                    // between layer 2 (y 32) and layer 3 (y 48) and takes half of each.
                    float after1 = before1 - blockX * (before1 - heightMap[index][2]) * Fftn;
                    float before2 = heightMap[currentPivotPointsPlus1][0];
                    float after2 = before2 - blockX * (before2 - heightMap[currentPivotPointsPlus1][2]) * Fftn;
                    float before3 = heightMap[index][1];
                    float after3 = before3 - blockX * (before3 - heightMap[index][3]) * Fftn;
                    float before4 = heightMap[currentPivotPointsPlus1][1];
                    float after4 = before4 - blockX * (before4 - heightMap[currentPivotPointsPlus1][3]) * Fftn;
                    float interpolated1 = after1 - blockZ * (after1 - after3) * Fftn;
                    float interpolated2 = after2 - blockZ * (after2 - after4) * Fftn;

                    int yPoint1 = currentPivotPoints * PivotPointsFrequency;
                    int yPoint2 = currentPivotPointsPlus1 * PivotPointsFrequency;

                    float noise2 = ((yPoint2 - (float)y) * interpolated1 +
                                    (y - (float)yPoint1) * interpolated2) / (yPoint2 - yPoint1);

                    Block indexBlocks = null;
                    // A cell is solid only where the interpolated noise is below 0.5; elsewhere it
                    // stays air, which forms the caves. The first solid from the top becomes the
                    // top block and sets the height map to y + 1. Later solids are filler within 3
                    // of the 2D surface height and stone below that.
                    if (noise2 < 0.5f)
                    {
                        if (!aboveSurface)
                        {
                            indexBlocks = y >= (height - 3) ? blockFill : _stone;
                        }
                        else
                        {
                            aboveSurface = false;
                            indexBlocks = blockTop;

                            chunkContent.HeightMap[blockX][blockZ] = (byte)(y + 1);
                        }
                    }

                    // Cells before the first solid get sky light 15, and every later cell gets 1.
                    var blockC = new BlockData(indexBlocks, 0, 1, 1)
                    {
                        SkyLight = aboveSurface ? (byte)15 : (byte)1,
                        BlockLight = 1
                    };
                    _blocks[blockZ + (y << 4) + blockXLocal] = blockC;
                }
            }
        }
    }
    public List<ProbabilityItemF<IDecorator>> Decorations { get; set; }

    private const int PivotPointsFrequency = 16;
    private const float NoiseXZScale = 1.0f / 75.0f;
    private const float NoiseYScale = 2.0f / 3.0f;
    /// <summary>
    /// 1/15 maps local coordinates 0–15 onto 0–1, so local 15 lands exactly on the far corner
    /// sample.
    /// </summary>
    public const float Fftn = 1.0f / 15.0f;
    
    private readonly Block _bedrock;
    private readonly Block _stone;

    BlockData[] _blocks;

    /// <summary>
    /// Same surface formula as in GenerateTerrain, returned as a float without the byte cast or
    /// clamping.
    /// </summary>
    private float GetBlockNoise(int blockX, int blockY)
    {
        float blockXYOffset = PerlinSimplexNoise.noise(blockX / 80.0f, blockY / 80.0f);

        float blockNoise = blockXYOffset * 16f;
        return blockNoise + 62f;
    }
}
