/*
 * Defines the shared biome model and a static registry of the built-in biomes. Each constructor
 * fills in defaults (grass over dirt, mid climate and height, a decorator, and default creature
 * and monster spawn lists) and registers itself under its byte id. Subclass constructors then
 * override blocks and decorations, and the static fields chain setters for name, color, climate,
 * height and weather flags. Chunk generation reaches the decorator through Decorate, and spawning
 * reads the weighted lists through GetSpawnableList.
 */
using System;
using System.Collections.Generic;
using Map = Assets.Scripts.Map.Map;

/// <summary>
/// Biome representation in world
/// </summary>
public abstract class BiomeGenBase
{
    /// <summary>
    /// Must stay above the biome fields: static initializers run in text order and each biome
    /// constructor adds itself here, so placing this below them would hit a null dictionary.
    /// </summary>
    public static readonly Dictionary<int, BiomeGenBase> BiomeList = new Dictionary<int, BiomeGenBase>();

    /// <summary>
    /// Creating these fields registers ids 0 to 5, so any later biome built with one of these ids
    /// throws from Dictionary.Add.
    /// </summary>
    public static readonly BiomeGenBase None = (new BiomeGenNone(0)).SetBiomeName("None");

    public static readonly BiomeGenBase Plains = (new BiomeGenPlains(1)).SetColor(9286496).SetBiomeName("Plains").
        SetTemperatureRainfall(0.8f, 0.4f);

    public static readonly BiomeGenBase Desert = (new BiomeGenDesert(2)).SetColor(16421912).SetBiomeName("Desert").SetDisableRain().
        SetTemperatureRainfall(2.0f, 0.0f).SetMinMaxHeight(0.1F, 0.2F);

    public static readonly BiomeGenBase Savana = (new BiomeGenSavanna(3)).SetBiomeName("Savanna").SetDisableRain();

    public static readonly BiomeGenBase Forest = (new BiomeGenForest(4)).SetBiomeName("Forest").SetTemperatureRainfall(0.7f, 0.8F);

    public static readonly BiomeGenBase Taiga = (new BiomeGenTaiga(5)).SetColor(747097).SetBiomeName("Taiga").SetEnableSnow().
        SetTemperatureRainfall(0.05F, 0.8f).SetMinMaxHeight(0.1F, 0.4F);

    public string BiomeName;
    public int Color;

    public Block TopBlock;
    public Block FillerBlock;

    public float MinHeight;
    public float MaxHeight;
    public float Temperature;
    public float Rainfall;
    public float HeightScale;
    public readonly byte BiomeId;

    public int WaterColorMultiplier;

    public BiomeDecorator BiomeDecorator;
    protected SpawnList SpawnableMonsterList = new SpawnList();
    protected SpawnList SpawnableCreatureList = new SpawnList();
    protected SpawnList SpawnableWaterCreatureList = new SpawnList();
    protected SpawnList SpawnableCaveCreatureList = new SpawnList();
    private bool _enableSnow;
    private bool _enableRain = true;

    protected BiomeGenBase(int biomeId)
    {
        // BlockSet.Instance and EntityList.Instance are read during construction, so they must be
        // ready before BiomeGenBase is first used, since that runs every static biome constructor.
        this.TopBlock = BlockSet.Instance[(int)BaseBlocks.Grass];
        this.FillerBlock = BlockSet.Instance[(int)BaseBlocks.Dirt];
        this.HeightScale = 1f;
        this.MinHeight = 0.1f;
        this.MaxHeight = 0.3f;
        this.Temperature = 0.5f;
        this.Rainfall = 0.5f;
        // The id is stored as a byte, so larger ids wrap: 256 becomes 0 and collides with None in
        // BiomeList.
        BiomeId = (byte)biomeId;
        BiomeList.Add(BiomeId, this);

        // Every biome starts with a decorator; subclasses replace its Decorations list, and
        // BiomeGenNone sets it to null.
        this.BiomeDecorator = this.CreateBiomeDecorator();

        // Creature weights total 125 (25+35+25+10+10+5+5+10), so a cow is picked 35 times in 125;
        // the last two numbers are the minimum and maximum group counts.
        this.SpawnableCreatureList.Add(new SpawnListEntry(EntityList.Instance.MobPrefabs.Sheep, 25, 4, 4));
        this.SpawnableCreatureList.Add(new SpawnListEntry(EntityList.Instance.MobPrefabs.Cow, 35, 4, 4));
        this.SpawnableCreatureList.Add(new SpawnListEntry(EntityList.Instance.MobPrefabs.Pig, 25, 2, 4));
        this.SpawnableCreatureList.Add(new SpawnListEntry(EntityList.Instance.MobPrefabs.Turkey, 10, 3, 4));
        this.SpawnableCreatureList.Add(new SpawnListEntry(EntityList.Instance.MobPrefabs.Chicken, 10, 3, 4));
        this.SpawnableCreatureList.Add(new SpawnListEntry(EntityList.Instance.MobPrefabs.Dog, 5, 1, 4));
        this.SpawnableCreatureList.Add(new SpawnListEntry(EntityList.Instance.MobPrefabs.Cat, 5, 1, 1));
        this.SpawnableCreatureList.Add(new SpawnListEntry(EntityList.Instance.MobPrefabs.Horse, 10, 2, 4));

        // Monster weights total 229, so zombies (150) and pumpkin heads (75) take nearly all
        // weighted picks, while wolves and spiders get 2 each.
        this.SpawnableMonsterList.Add(new SpawnListEntry(EntityList.Instance.MobPrefabs.Wolf, 2, 2, 3));
        this.SpawnableMonsterList.Add(new SpawnListEntry(EntityList.Instance.MobPrefabs.Spider, 2, 1, 3));
        this.SpawnableMonsterList.Add(new SpawnListEntry(EntityList.Instance.MobPrefabs.Zombie, 150, 1, 2));
        this.SpawnableMonsterList.Add(new SpawnListEntry(EntityList.Instance.MobPrefabs.PumpkinHead, 75, 1, 1));
    }

    public BiomeDecorator CreateBiomeDecorator()
    {
        return new BiomeDecorator(this);
    }

    public BiomeGenBase SetTemperatureRainfall(float temperature, float rainfall)
    {
        // Rejects only temperatures strictly between 0.1 and 0.2: both ends are allowed, and
        // Taiga's 0.05 passes. Nothing is stored when it throws.
        if (temperature > 0.1f && temperature < 0.2f)
        {
            throw new Exception("Please avoid temperatures in the range 0.1 - 0.2 because of snow");
        }
        this.Temperature = temperature;
        this.Rainfall = rainfall;
        return this;
    }

    /// <summary>
    /// Returns this, as every setter here does, so the calls chain in the static fields.
    /// </summary>
    public BiomeGenBase SetMinMaxHeight(float minHeight, float maxHeight)
    {
        this.MinHeight = minHeight;
        this.MaxHeight = maxHeight;
        return this;
    }

    public BiomeGenBase SetHeightScale(float scale)
    {
        this.HeightScale = scale;
        return this;
    }

    public BiomeGenBase SetDisableRain()
    {
        this._enableRain = false;
        return this;
    }

    public BiomeGenBase SetEnableSnow()
    {
        this._enableSnow = true;
        return this;
    }

    public BiomeGenBase SetBiomeName(string par1Str)
    {
        this.BiomeName = par1Str;
        return this;
    }

    public BiomeGenBase SetColor(int par1)
    {
        this.Color = par1;
        return this;
    }

    /// <summary>
    /// Returns the biome's own list, not a copy, so a caller's changes affect later spawns;
    /// creature types not listed yield null.
    /// </summary>
    public SpawnList GetSpawnableList(CreatureType creatureType)
    {
        switch (creatureType)
        {
            case CreatureType.Monster: return this.SpawnableMonsterList;
            case CreatureType.Creature: return this.SpawnableCreatureList;
            case CreatureType.WaterCreature: return this.SpawnableWaterCreatureList;
            case CreatureType.Ambient: return this.SpawnableCaveCreatureList;
            default: return null;
        }
    }

    public bool GetEnableSnow()
    {
        return this._enableSnow;
    }

    /// <summary>
    /// False when snow is on or rain is off, so Desert, Savanna and Taiga report false while Plains
    /// and Forest report true.
    /// </summary>
    public bool CanSpawnLightningBolt()
    {
        return !this._enableSnow && this._enableRain;
    }

    /// <summary>
    /// Strictly above 0.85, so Forest's 0.8 gives false.
    /// </summary>
    public bool IsHighHumidity()
    {
        return this.Rainfall > 0.85F;
    }

    public float GetSpawningChance()
    {
        return 0.1F;
    }

    public float GetFloatRainfall()
    {
        return this.Rainfall;
    }

    public float GetFloatTemperature()
    {
        return Temperature;
    }

    /// <summary>
    /// Does nothing when the decorator is null, as for BiomeGenNone; otherwise it passes the chunk,
    /// its map coordinates and the random source straight through.
    /// </summary>
    public void Decorate(Assets.Scripts.Map.Map.ChunkContent chunkContent, int chunkMapX, int chunkMapZ, Random random)
    {
        if (this.BiomeDecorator != null)
        {
            this.BiomeDecorator.Decorate(chunkContent, chunkMapX, chunkMapZ, random);
        }
    }
}
