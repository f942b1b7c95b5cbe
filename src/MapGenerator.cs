/*
 * Builds chunks for the active Map. For each requested position it fills biome ids from the seeded
 * biome layer (skipped for the flat type), lets the chosen terrain generator write the blocks, and
 * decorates with the main biome using a per-chunk seeded random. The result is wrapped in a Chunk.
 * After a batch, mob spawning is queued to the main thread when a mob generator exists; the
 * shorter constructor supplies one only in survival games.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.Map;
using static Assets.Scripts.Tools.Tools;

public class MapGenerator
{
    /// <summary>
    /// Shared by all instances; it times only single-position requests.
    /// </summary>
    public static readonly Timer GenerationTimer = new Timer();

    public enum GeneratorType
    {
        Flat,
        CavesAndWood
    }

    private readonly ITerrainGenerationMethod _generator;
    private readonly Map _map;
    private readonly int _noiseBlockOffset;
    private readonly bool _setChangedFlag;

    private readonly MobGenerator _mobs;

    private readonly GenLayer _biomeGenLayer;
    private GeneratorType _generatorType;

    public MapGenerator(GeneratorType generatorType, int seed, bool setChangedFlag, MobGenerator mobGenerator)
    {
        _map = NGUITools.FindActive<Map>().Single();
        // The world seed also serves as the noise offset passed to every GenerateTerrain call.
        _noiseBlockOffset = seed;
        _setChangedFlag = setChangedFlag;
        _biomeGenLayer = GenLayer.InitAllBiomeGenerators(seed);
        _generatorType = generatorType;
        switch (generatorType)
        {
            case GeneratorType.Flat:
                _generator = new FlatTerrainGenerator(_map);
                break;

            case GeneratorType.CavesAndWood:
                _generator = new StandardTerrainMediumCaves();
                break;
        }
        _mobs = mobGenerator;
    }

    public MapGenerator(GeneratorType generatorType, int seed, bool setChangedFlag)
        : this(generatorType, seed, setChangedFlag, Globals.GameType != GameType.Survival ? null : new MobGenerator())
    {
    }

    private Chunk GenerateChunk(Vector2i pos, int noiseBlockOffset)
    {
        var chunkContent = Assets.Scripts.Map.Map.ChunkContent.Create();
        int[] ints = _biomeGenLayer.GetInts(pos.X * Chunk.SIZE_X, pos.Z * Chunk.SIZE_X, Chunk.SIZE_X,
            Chunk.SIZE_X);

        byte mainBiomeId = BiomeGenBase.None.BiomeId;

        if (_generatorType != GeneratorType.Flat)
        {
            for (int i = 0; i < Chunk.SIZE_X; i++)
            {
                for (int j = 0; j < Chunk.SIZE_X; j++)
                {
                    // The layer returns a row-major grid with z as the row, so ints[z * SIZE_X +
                    // x] goes to Biomes[x][z].
                    int index = (j*Chunk.SIZE_X) + i;
                    chunkContent.Biomes[i][j] = (byte) ints[index];
                }
            }

            // + binds tighter than &, so this is (pos.X + SIZE_X) & (SIZE_X - 1). For a
            // power-of-two size such as 16, that is pos.X modulo 16 even when pos.X is negative:
            // -20 gives -4 & 15 = 12.
            mainBiomeId = chunkContent.Biomes[pos.X + Chunk.SIZE_X & (Chunk.SIZE_X - 1)][
                pos.Z + Chunk.SIZE_X & (Chunk.SIZE_X - 1)];
        }

        // With the flat type the id stays None. A null list entry falls back to Plains.
        var biome = BiomeGenBase.BiomeList[mainBiomeId] ?? BiomeGenBase.Plains;

        _generator.GenerateTerrain(pos, noiseBlockOffset, chunkContent);

        int seed = Chunk.GenerateChunkSeed(_map.Seed, pos);
        var chunkRandom = new Random(seed);

        biome.Decorate(chunkContent, pos.X << GameConstants.ChunkPositionShift,
            pos.Z << GameConstants.ChunkPositionShift, chunkRandom);

        return new Chunk(pos, chunkContent, seed)
        {
            WasChanged = _setChangedFlag
        };
    }

    public List<Chunk> GetChunks(IList<Vector2i> newCoords)
    {
        if (newCoords.Count == 1)
        {
            GenerationTimer.StartAverageTimer();
        }
        // Select is lazy; the chunks are generated when ToList runs below, inside the timed span.
        IEnumerable<Chunk> chunkData = newCoords.Select(newCoord => GenerateChunk(newCoord, _noiseBlockOffset));

        var chunks = chunkData.Where(c => !ReferenceEquals(c, null)).ToList();

        ThreadProcessor.AddTask(() =>
        {
            if (_mobs != null)
            {
                for (int i = 0; i < chunks.Count; i++)
                {
                    Chunk chunk = chunks[i];
                    // The task runs later on the main thread, and by then a chunk may have been
                    // disposed.
                    if (chunk != null && !chunk.IsDisposed)
                    {
                        _mobs.Decorate(chunk, chunk.Randomizer, CreatureType.Creature);
                    }
                }
            }
        }, ThreadProcessor.Priority.MainThread, null, ThreadProcessor.TaskType.Default);
        if (newCoords.Count == 1)
        {
            GenerationTimer.StopAverageTimer();
        }

        return chunks;
    }
}
