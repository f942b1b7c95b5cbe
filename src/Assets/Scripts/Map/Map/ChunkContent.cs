/*
 * Holds the block, height and biome arrays for one chunk and recycles them through a shared object
 * pool, so chunks built from it reuse memory instead of allocating it. Create and Dispose lock the
 * pool so threads can fetch and return content, and each fetch resets every block to a default
 * BlockData.
 */
using Assets.Scripts.Tools;

namespace Assets.Scripts.Map.Map
{
    public class ChunkContent : IPoolable
    {
        public readonly BlockData[] Blocks;
        public readonly byte[][] HeightMap;
        public readonly byte[][] Biomes;

        public ChunkContent()
        {
            Blocks = new BlockData[Chunk.BLOCKS_COUNT];
            HeightMap = new byte[Chunk.SIZE_X][]; 
            Biomes = new byte[Chunk.SIZE_X][];
            for (int i = 0; i < Biomes.Length; i++)
            {
                HeightMap[i] = new byte[Chunk.SIZE_Z];
                Biomes[i] = new byte[Chunk.SIZE_Z];
            }
        }

        #region Caching

        /// <summary>
        /// Both pool sizes grow with the chunklet look radius, the second being twice the first.
        /// </summary>
        public static readonly ObjectPool<ChunkContent> Cache =
            new ObjectPool<ChunkContent>((uint)(OptionsStorage.ChunkletLookRadius + 4),
                (uint)((OptionsStorage.ChunkletLookRadius + 4) * 2));

        /// <summary>
        /// Runs on every fetch. Heights and biomes are not reset here.
        /// </summary>
        void IPoolable.OnGetFromPool()
        {
            var air = new BlockData();
            for (int i = 0; i < Blocks.Length; i++)
                Blocks[i] = air;
        }

        void IPoolable.OnPutToPool()
        {
        }

        public BiomeGenBase GetBiome(int x, int z)
        {
            // Falls back to Plains when the list holds no biome for the stored id.
            return BiomeGenBase.BiomeList[Biomes[x][z]] ?? BiomeGenBase.Plains;
        }

        #endregion

        public static ChunkContent Create()
        {
            lock (Cache)
                return Cache.Get();
        }

        public static void Dispose(ChunkContent me)
        {
            lock (Cache)
                Cache.Put(me);
        }
    }
}
