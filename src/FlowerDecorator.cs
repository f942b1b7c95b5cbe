/*
 * Places one yellow flower in the given cell when y is not below the lowest decoration height and
 * the block beneath is the column biome's top block. The flower overwrites whatever the cell held.
 */
using UnityEngine;

public class FlowerDecorator : IDecorator
{
    private readonly Block _flower;

    public FlowerDecorator()
    {
        _flower = BlockSet.Instance[(byte) ItemId.TerrainYellowFlower];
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
            blocks[z + (y << 4) + (x << 11)] = new BlockData(_flower, 0, 15, 0);
        }
    }
}
