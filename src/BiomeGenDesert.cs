/*
 * Desert biome with sand as both top and filler block. It has a decoration list of cactus and
 * flower decorators (5 and 2) that replaces the base list. Its climate, height range and disabled
 * rain come from its registration in BiomeGenBase.
 */
using System.Collections.Generic;

public class BiomeGenDesert : BiomeGenBase
{
    public BiomeGenDesert(int biomeId) : base(biomeId)
    {
        this.TopBlock = BlockSet.Instance[(int) BaseBlocks.Sand];
        this.FillerBlock = BlockSet.Instance[(int) BaseBlocks.Sand];
        this.BiomeDecorator.Decorations = new List<DecoratorsPerChunk>
                                              {
                                                  new DecoratorsPerChunk(5, new CactusDecorator()),
                                                  new DecoratorsPerChunk(2, new FlowerDecorator())
                                              };
    }
}
