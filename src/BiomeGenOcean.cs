/*
 * Ocean biome with the base defaults and no passive creatures; its monster list stays.
 */
using Assets.Scripts.DataStructures;

public class BiomeGenOcean : BiomeGenBase
{
    public BiomeGenOcean(int biomeId) : base(biomeId)
    {
        this.SpawnableCreatureList.Clear();
    }
}
