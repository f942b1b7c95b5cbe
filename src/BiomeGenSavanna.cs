/*
 * Savanna biome that puts dirt on top of the default dirt filler, so it has no grass surface. It
 * replaces the decoration list with savanna trees, flowers and grass, given 1, 4 and 40.
 */
using System.Collections.Generic;

public class BiomeGenSavanna : BiomeGenBase
{
    public BiomeGenSavanna(int biomeId) : base(biomeId)
    {
        this.TopBlock = BlockSet.Instance[(int) BaseBlocks.Dirt];
        this.BiomeDecorator.Decorations = new List<DecoratorsPerChunk>()
                                              {
                                                  new DecoratorsPerChunk(1, new SavannaTreeDecorator()),
                                                  new DecoratorsPerChunk(4, new FlowerDecorator()),
                                                  new DecoratorsPerChunk(40, new GrassDecorator())
                                              };
    }
}
