/*
 * Forest biome that keeps the base defaults for blocks, climate and spawns. Its constructor swaps
 * in a decoration list of high trees, standard trees and flowers, passed the counts 5, 5 and 2.
 */
using System.Collections.Generic;

public class BiomeGenForest : BiomeGenBase
{
    public BiomeGenForest(int biomeId) : base(biomeId)
    {
        // Replaces the whole list on the decorator that the base constructor created, so it
        // depends on base(biomeId) having run first.
        this.BiomeDecorator.Decorations = new List<DecoratorsPerChunk>()
                                              {
                                                  new DecoratorsPerChunk(5, new HighTreeDecorator()),
                                                  new DecoratorsPerChunk(5, new StandardTreeDecorator()), 
                                                  new DecoratorsPerChunk(2, new FlowerDecorator())
                                              };
    }
}
