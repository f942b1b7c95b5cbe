/*
 * Plains biome that keeps the default grass, dirt and spawns. It replaces the decoration list with
 * grass and flower decorators, given 10 and 4.
 */
using System.Collections.Generic;

public class BiomeGenPlains : BiomeGenBase
{
    public BiomeGenPlains(int biomeId) : base(biomeId)
    {
        this.BiomeDecorator.Decorations = new List<DecoratorsPerChunk>()
                                              {
                                                  new DecoratorsPerChunk(10, new GrassDecorator()), 
                                                  new DecoratorsPerChunk(4, new FlowerDecorator())
                                              };
    }
}
