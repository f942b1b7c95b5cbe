/*
 * Taiga biome with dark grass over the default dirt, decorated only by fir trees. Snow, cold
 * climate and height come from its BiomeGenBase registration.
 */
using System.Collections.Generic;

public class BiomeGenTaiga : BiomeGenBase
{
    public BiomeGenTaiga(int biomeId) : base(biomeId)
    {
        TopBlock = BlockSet.Instance[(byte)BlocksEnum.Grass_Dark];
        this.BiomeDecorator.Decorations =
            new List<DecoratorsPerChunk>
                {
                    new DecoratorsPerChunk(5, new FirtreeDecorator())
                };
    }
}
