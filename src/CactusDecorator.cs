/*
 * Stacks zero to three cactus blocks upward from the given cell when the block beneath it is the
 * top block of that column's biome. Cells are addressed as z + y*16 + x*2048.
 */
using System;
using UnityEngine;

public class CactusDecorator : IDecorator
{
    private readonly Block _cactus;

    public CactusDecorator()
    {
        _cactus = BlockSet.Instance[(byte) ItemId.TerrainCactus];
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

        // This value is drawn before the surface check, so the random sequence advances even when
        // nothing is placed.
        int randomNumber = random.Next(4);

        if (blockUnderTop.Id == blockTop.Id)
        {
            for (int i = 0; i < randomNumber; i++)
            {
                blocks[z + ((y + i) << 4) + (x << 11)] = new BlockData(_cactus, 0, 15, 0);
            }
        }
    }
}
