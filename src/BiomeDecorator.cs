/*
 * Decorates a freshly shaped chunk for one biome. Each DecoratorsPerChunk entry is tried Count
 * times at a random column, on the first free cell above the ground (the HeightMap value); the
 * decorator itself checks that the spot suits it. Then ore veins are laid under the surface
 * through WorldGenMinable, the same for every biome.
 */
using System;
using System.Collections.Generic;

public class BiomeDecorator
{
    /// <summary>
    /// One kind of ore: how many veins a chunk gets and below which height they start.
    /// </summary>
    private class OreVeins
    {
        public OreVeins(int count, int maxY, WorldGenMinable generator)
        {
            Count = count;
            MaxY = maxY;
            Generator = generator;
        }

        public readonly int Count;
        public readonly int MaxY;
        public readonly WorldGenMinable Generator;
    }

    private readonly List<OreVeins> _ores;

    /// <summary>
    /// The ores are the same for every biome, so the biome itself is not needed.
    /// </summary>
    public BiomeDecorator(BiomeGenBase biome)
    {
        Decorations = new List<DecoratorsPerChunk>();
        _ores = new List<OreVeins>
        {
            new OreVeins(20, 128, new WorldGenMinable(BlockSet.COAL_ORE_ID, 16)),
            new OreVeins(20, 64, new WorldGenMinable(BlockSet.IRON_ORE_ID, 8)),
            new OreVeins(2, 32, new WorldGenMinable(BlockSet.GOLD_ORE_ID, 8)),
            new OreVeins(8, 16, new WorldGenMinable(BlockSet.REDSTONE_ORE_ID, 7)),
            new OreVeins(1, 16, new WorldGenMinable(BlockSet.DIAMOND_ORE_ID, 7)),
            new OreVeins(1, 32, new WorldGenMinable(BlockSet.LAPIS_LAZULI_ORE_ID, 6))
        };
    }

    /// <summary>
    /// Replaced as a whole by the biome constructors; empty by default.
    /// </summary>
    public List<DecoratorsPerChunk> Decorations { get; set; }

    /// <summary>
    /// Decorators work on chunk-local x and z (0..15); chunkMapX and chunkMapZ are the chunk's first
    /// block coordinates, and the random source is the chunk's own, so a chunk always comes out the
    /// same.
    /// </summary>
    public void Decorate(Assets.Scripts.Map.Map.ChunkContent chunkContent, int chunkMapX, int chunkMapZ, Random random)
    {
        for (var i = 0; i < Decorations.Count; i++)
        {
            var decoration = Decorations[i];
            for (var j = 0; j < decoration.Count; j++)
            {
                var x = random.Next(Chunk.SIZE_X);
                var z = random.Next(Chunk.SIZE_Z);
                var y = chunkContent.HeightMap[x][z];
                decoration.Decorator.Decorate(chunkContent.Blocks, chunkContent.HeightMap, chunkContent.Biomes, random, x, y, z);
            }
        }

        for (var i = 0; i < _ores.Count; i++)
        {
            var ore = _ores[i];
            for (var j = 0; j < ore.Count; j++)
            {
                // WorldGenMinable centres a vein 8 blocks past the given x and z, so starting 8
                // blocks before a random column keeps the centre inside this chunk.
                var x = random.Next(Chunk.SIZE_X) - 8;
                var z = random.Next(Chunk.SIZE_Z) - 8;
                var y = random.Next(ore.MaxY);
                ore.Generator.Decorate(chunkContent.Blocks, chunkContent.HeightMap, chunkContent.Biomes, random, x, y, z);
            }
        }
    }
}
