/*
 * Puts a single TerrainGrass2 block in the given cell when y is not below the lowest decoration
 * height and the block under it matches the biome's top block. It overwrites the cell's previous
 * content.
 */
using System;
using UnityEngine;

public class GrassDecorator : IDecorator
{
    private readonly Block _grass;

    public GrassDecorator()
    {
        _grass = BlockSet.Instance[(byte) ItemId.TerrainGrass2];
    }

    public void Decorate(BlockData[] blocks, byte[][] heights, byte[][] biomes, System.Random random, int x, int y, int z)
    {
        if (y < GameConstants.LowestPossibleDecorationY)
        {
            return;
        }

        BlockData blockUnderTop = blocks[z + ((y - 1) << 4) + (x << 11)];
        var biome = BiomeGenBase.BiomeList[biomes[x][z]];
        var blockTop = biome.TopBlock;
        if (blockUnderTop.Id == blockTop.Id)
        {
            blocks[z + (y << 4) + (x << 11)] = new BlockData(_grass, 0, 15, 0);
        }
    }
}
