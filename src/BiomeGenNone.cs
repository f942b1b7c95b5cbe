/*
 * Biome with no decorator and empty spawn lists, so Decorate does nothing and any weighted pick
 * from its lists throws.
 */

public class BiomeGenNone : BiomeGenBase
{
    public BiomeGenNone(int biomeId) : base(biomeId)
    {
        this.BiomeDecorator = null;
        this.SpawnableMonsterList.Clear();
        this.SpawnableCreatureList.Clear();
        this.SpawnableWaterCreatureList.Clear();
        this.SpawnableCaveCreatureList.Clear();
    }
}
