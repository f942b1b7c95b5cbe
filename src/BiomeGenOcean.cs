/*
 * Ocean biome with the base defaults and no passive creatures; its monster list stays.
 */

public class BiomeGenOcean : BiomeGenBase
{
    public BiomeGenOcean(int biomeId) : base(biomeId)
    {
        this.SpawnableCreatureList.Clear();
    }
}
