/*
 * Decorate changes a block array using the height and biome grids, a shared System.Random and an
 * x, y, z block position.
 */
using System;

public interface IDecorator
{
	void Decorate(BlockData[] blocks, byte[][] heights, byte[][] biomes, System.Random random, int blockX, int blockY, int blockZ);
}
