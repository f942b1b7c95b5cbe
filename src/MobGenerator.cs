/*
 * Spawns mobs into loaded chunks on timer ticks and keeps creature and monster numbers under caps
 * derived from the chunk look radius; the file also holds a savanna tree decorator that writes
 * trunk and leaf blocks into a chunk's raw block array. MobGenerator subscribes its tick handlers
 * when constructed and must be disposed to unsubscribe them. Each handler compares a static
 * counter with its cap and, if below, runs Decorate on every chunk. Decorate picks a group, tests
 * candidate positions for space, light and player distance, and instantiates the survivors on the
 * main thread.
 */
using System;
using System.Linq;
using Assets.Scripts.Tools;
using UnityEngine;
using Random = System.Random;

public class MobGenerator : IDisposable
{
    /// <summary>
    /// Squared block distance, so mobs spawn only more than 16 blocks from the player.
    /// </summary>
    private const int _minMobGenerationDistanceSqr = 16 * 16;

    /// <summary>
    /// Caps set by the constructor; being static, the values from the last constructed instance
    /// apply to every caller.
    /// </summary>
    private static int _creatureMaxCount;
    private static int _monsterMaxCount;


    private readonly Map _map;

    /// <summary>
    /// Live population counters shared by all instances; apart from the reset in the constructor
    /// they change only through IncrementMobsCount and DecrementMobsCount.
    /// </summary>
    private static int _creaturesCount;

    private static int _monstersCount;
    
    private static int _mobIndex;

    public MobGenerator()
    {
        // Single throws unless exactly one active Map is found.
        _map = NGUITools.FindActive<Map>().Single();

        // Smaller look radii get a larger multiplier; any radius other than 1, 2 or 3 keeps 1.
        float reduceByDistance = 1;
        switch (OptionsStorage.ChunkletLookRadius)
        {
            case 3:
                reduceByDistance = 1.25f;
                break;
            case 2:
                reduceByDistance = 1.5f;
                break;
            case 1:
                reduceByDistance = 2.0f;
                break;
        }
        
        // Caps scale with the squared side of the loaded area over 256. For radius 3:
        // (4*2+1)^2/256 = 81/256 ≈ 0.316, and times 1.25 that gives about 7.9 creatures and 27.7
        // monsters before rounding.
        float fromRadius = Mathf.Pow(((OptionsStorage.ChunkletLookRadius + 1) * 2 + 1), 2) / (16 * 16);
        _creatureMaxCount = Vector3i.RoundToInt(20 * fromRadius * reduceByDistance);
        // Monsters get a nonzero cap, and a tick handler, only when the mob type is Normal.
        if (Globals.MobType == MobType.Normal)
        {
            _monsterMaxCount = Vector3i.RoundToInt(70 * fromRadius * reduceByDistance);
        }
        else
        {
            _monsterMaxCount = 0;
        }

        Logger.Log("Chunk Load: " + OptionsStorage.ChunkletLookRadius);
        Logger.Log(" Friendly Max: " + _creatureMaxCount);
        Logger.Log("_aggressiveMaxCount: " + _monsterMaxCount);

        // Creatures are checked every 400 ticks and monsters every 200; Dispose must pass the same
        // handler and interval to unsubscribe.
        TimeController.Instance.SubscribeToTicksCustom(OnGenerateCreatures, 20 * 20);
        if (Globals.MobType == MobType.Normal)
        {
            TimeController.Instance.SubscribeToTicksCustom(OnGenerateMonsters, 10 * 20);
        }
        
        // Zeroing here makes each new generator start counting from empty.
        _creaturesCount = 0;
        _monstersCount = 0;
    }

    public void Dispose()
    {
        // Skips unsubscription when the TimeController instance is already gone.
        if (TimeController.Instance != null)
        {
            TimeController.Instance.UnsubscribeFromTicksCustom(OnGenerateCreatures, 20 * 20);
            if (Globals.MobType == MobType.Normal)
            {
                TimeController.Instance.UnsubscribeFromTicksCustom(OnGenerateMonsters, 10 * 20);
            }
        }
    }


    private void OnGenerateCreatures()
    {
        CheckGenerationCondition(CreatureType.Creature);
    }

    private void OnGenerateMonsters()
    {
        CheckGenerationCondition(CreatureType.Monster);
    }

    private void CheckGenerationCondition(CreatureType type)
    {
        // Generation runs only while the current count is strictly below the cap.
        if (GetMobCountOnMap(type) < GetMaxMobCountOnMap(type))
        {
            GenerateMobs(type);
        }
    }

    private static int GetMobCountOnMap(CreatureType type)
    {
        return (type == CreatureType.Creature) ? _creaturesCount : _monstersCount;
    }

    private static int GetMaxMobCountOnMap(CreatureType type)
    {
        switch (type)
        {
            case CreatureType.Monster:
                return _monsterMaxCount;
            case CreatureType.Creature:
                return _creatureMaxCount;
            default:
                return 0;
        }
    }

    private void GenerateMobs(CreatureType type)
    {
        // The cap is rechecked before each chunk, so the walk stops once the count reaches it.
        // Null or disposed chunks are skipped, and each chunk's own Randomizer drives its spawn
        // rolls.
        foreach (Chunk chunk in _map)
        {
            if (GetMobCountOnMap(type) >= GetMaxMobCountOnMap(type))
            {
                return;
            }
            if (chunk != null && !chunk.IsDisposed)
            {
                Decorate(chunk, chunk.Randomizer, type);
            }
        }
    }

    /// <summary>
    /// Zero or negative once the count has reached or passed the cap; Decorate then makes no spawn
    /// attempts.
    /// </summary>
    private static int GetAvailableGenerationAmount(CreatureType type)
    {
        int count = GetMobCountOnMap(type);
        int maxCount = GetMaxMobCountOnMap(type);

        return maxCount - count;
    }

    /// <summary>
    /// Returns a spawn y for local column (x, z), or 0 when a wooden log is met, which Decorate
    /// treats as a rejected column. A one-in-three roll scans upward from y 1 for the first air
    /// block with air above it, so mobs can land in gaps below the surface. Otherwise it scans down
    /// from the column height. If neither scan returns, the stored column height is used.
    /// </summary>
    private int GetSpawnHeight(Chunk chunk, Random rnd, int x, int z)
    {
        // Height is read from the chunk's local height map before x and z are replaced with world
        // coordinates for map lookups.
        byte columnHeight = chunk.HeightMap[x][z];
        var column = Chunk.ToWorldPosition(chunk.Position, x, 0, z); // the map takes world columns
        x = column.x;
        z = column.z;
        
        if (rnd.Next(0, 3) == 0)
        {
            try
            {
                for (int y = 1; y < columnHeight; y++)
                {
                    Block block = _map.GetBlock(x, y, z);
                    if (block != null && block.Id == BlockIdentifier.WoodenLog)
                    {
                        return 0;
                    }

                    if (_map.GetBlock(x, y, z) == null)
                    {
                        if (_map.GetBlock(x, y + 1, z) == null)
                        {
                            return y;
                        }
                        continue;
                    }
                }
            }
            catch (InvalidOperationException e)
            {
                // If a block lookup throws InvalidOperationException, the message is logged and
                // the column height is returned instead.
                Debug.LogError(e.Message);
                return columnHeight;
            }
        }
        else
        {
            // Tests the block beneath each y. Air and leaves are passed over, so the result is the
            // first cell resting on a non-leaf block, below any canopy.
            for (int y = columnHeight; y > 1; y--)
            {
                Block block = _map.GetBlock(x, y - 1, z);
                if (block == null)
                {
                    continue;
                }

                if (
                    block.Id != BlockIdentifier.DenseLeaves &&
                    block.Id != BlockIdentifier.SparseLeaves)
                {
                    
                    if (block.Id == BlockIdentifier.WoodenLog)
                    {
                        return 0;
                    }
                    return y;
                }
            }
        }

        return columnHeight;
    }
    
    /// <summary>
    /// Throws NotImplementedException for any type other than Creature or Monster.
    /// </summary>
    public static void IncrementMobsCount(CreatureType type)
    {
        switch (type)
        {
            case CreatureType.Creature:
                _creaturesCount++;
                break;
            case CreatureType.Monster:
                _monstersCount++;
                break;
            default:
                throw new NotImplementedException();
        }
    }

    /// <summary>
    /// Each mob counted with IncrementMobsCount needs a matching call here, or the caps drift.
    /// </summary>
    public static void DecrementMobsCount(CreatureType type)
    {
        switch (type)
        {
            case CreatureType.Creature:
                _creaturesCount--;
                break;
            case CreatureType.Monster:
                _monstersCount--;
                break;
            default:
                throw new NotImplementedException();
        }
    }

    public virtual void Decorate(Chunk chunk, Random rnd, CreatureType type = CreatureType.Creature)
    {
        if (chunk == null)
        {
            return;
        }
        
        // The biome is fixed to Plains. The group size is drawn from MinGroupCount to
        // MaxGroupCount inclusive, since Random.Next excludes its upper bound.
        BiomeGenBase biome = BiomeGenBase.Plains;

        SpawnList possibleCreatures = biome.GetSpawnableList(type);
        SpawnListEntry listItem = possibleCreatures.GetRandomItemWeighted(rnd);
        int numberToSpawn = rnd.Next(listItem.MinGroupCount, listItem.MaxGroupCount + 1);
        
        // The call proceeds only with probability 1/(10 × group size): a group of 4 passes when
        // the roll is at most 0.025, so larger groups are rarer. A group size of 0 makes the
        // threshold infinite, so it always passes.
        double rndNumber = rnd.NextDouble();
        if (rndNumber > 1 / (10f * numberToSpawn))
        {
            return;
        }
        
        var spawnList = new System.Collections.Generic.List<Assets.Scripts.Tools.Tuple<Mob, Vector3>>();

        // The number of attempts is the group size plus one, clamped to the remaining allowance: a
        // group of 4 with 3 slots left gives 3 attempts. An attempt can still fail the checks
        // below, so fewer mobs than attempts may result.
        for (int n = 0; n < Mathf.Clamp(numberToSpawn + 1, 0, GetAvailableGenerationAmount(type)); n++)
        {
            Mob creature = listItem.MobPrefab;
            if (creature == null)
            {
                continue;
            }

            // Local column in 0–15. A column rejected by GetSpawnHeight is re-rolled once, and the
            // second result is used as is.
            int generationX = rnd.Next(0, 16);
            int generationZ = rnd.Next(0, 16);

            int height = GetSpawnHeight(chunk, rnd, generationX, generationZ);

            if (height == 0)
            {
                generationX = rnd.Next(0, 16);
                generationZ = rnd.Next(0, 16);
                height = GetSpawnHeight(chunk, rnd, generationX, generationZ);
            }
            
            var localPos = new Vector3i(generationX, height, generationZ);

            Vector3 worldPositionUnity = Vector3i.Map2UnityPosition(Chunk.ToWorldPosition(chunk.Position, localPos));
            // The mob's bounding box is moved to the candidate world position for the collision
            // and light tests.
            AABB aabb = creature.BoundingBox.TranslateEntityBB(worldPositionUnity);
            
            var entityBoundingBoxes = _map.GetCollidingBoundingBoxes(creature, aabb);

            bool isSpaceClear = true;
            // Space counts as blocked only by a colliding box whose top is above the mob's feet
            // and whose centre matches the mob's in x and z.
            for (int i = 0; i < entityBoundingBoxes.Count; i++)
            {
                AABB boundingBox = entityBoundingBoxes[i];
                Vector3 boundingBoxCenter = boundingBox.Center;
                if (boundingBox.MaxY > aabb.MinY &&
                    Mathf.Approximately(boundingBoxCenter.x, aabb.Center.x) &&
                    Mathf.Approximately(boundingBoxCenter.z, aabb.Center.z))
                {
                    isSpaceClear = false;
                    break;
                }
            }

            bool isLightSuitable = false;
            if (isSpaceClear)
            {
                Vector3i boundingBoxCenter = Vector3i.Unity2MapPosition(aabb.Center);
                BlockData localBlock = _map.GetBlockData(boundingBoxCenter);

                // Effective light is the larger of block light and sky light shifted by the
                // current sun offset, floored at 1. The block at the box centre must be air, and
                // the light must lie within the mob's min and max.
                int spawnLight = Mathf.Max(1, 
                    localBlock.SkyLight + SunLightController.CurrentLightLevelOffset, localBlock.BlockLight);

                if (localBlock.Block == null &&
                    spawnLight >= creature.GetMinRequiredSpawnLight() &&
                    spawnLight <= creature.GetMaxRequiredSpawnLight() &&
                    spawnLight != 0)
                {
                    isLightSuitable = true;
                }
            }

            // Distance is measured between block positions and compared with the squared 16-block
            // limit.
            bool isFarFromPlayer = Vector3i.DistanceSquared(Chunk.ToWorldPosition(chunk.Position, localPos), Player.Instance.Position3i)
                            > _minMobGenerationDistanceSqr;

            if (isSpaceClear && isLightSuitable && isFarFromPlayer)
            {
                spawnList.Add(new Assets.Scripts.Tools.Tuple<Mob, Vector3>(
                    creature,
                    Vector3i.Map2UnityPosition(Chunk.ToWorldPosition(chunk.Position, localPos))));
            }
        }

        // Instantiation is held in this action so it runs on the main thread. When Decorate is
        // called from another thread, the action is queued with ThreadProcessor at main-thread
        // priority.
        Action spawnAction = delegate
                            {
                                for (int i = 0; i < spawnList.Count; i++)
                                {
                                    Assets.Scripts.Tools.Tuple<Mob, Vector3> tuple = spawnList[i];
                                    Mob mob = EntityList.Instantiate(tuple.First, tuple.Second);
                                    if (mob != null)
                                    {
                                        mob.SetPosition(chunk, tuple.Second);
                                    }
                                }
                            };

        if (ThreadProcessor.IsMainThread)
        {
            spawnAction();
        }
        else
        {
            ThreadProcessor.AddTask(
                spawnAction,
                ThreadProcessor.Priority.MainThread);
        }
    }

    /// <summary>
    /// Spawns regardless of caps or checks, and returns null for a null prefab. The position is
    /// snapped to its block by converting it to a map position and back, and the chunk is looked up
    /// from that block.
    /// </summary>
    public static Mob ForceSpawnMob(Mob mob, Vector3 position)
    {
        if (mob == null)
        {
            return null;
        }

        Mob spawnedMob = EntityList.Instantiate(mob, position);
        Vector3i blockPos = Vector3i.Unity2MapPosition(position);
        Map map = NGUITools.FindActive<Map>().First();
        spawnedMob.SetPosition(map.GetChunk(Chunk.ToChunkPosition(blockPos)), Vector3i.Map2UnityPosition(blockPos));
        return spawnedMob;
    }

    public static bool CanInstantiateMob(string id)
    {
        // ToDictionary throws ArgumentException if two entities share an Id. Unknown ids and
        // non-mob entities are always allowed; a mob is allowed only while its type's cap has
        // room.
        var entitiesById = EntityList.Instance.AllEntities.ToDictionary(x => x.Id);

        if (!entitiesById.ContainsKey(id))
        {
            return true;
        }

        var mobPrefab = entitiesById[id] as Mob;

        if (mobPrefab == null)
        {
            return true;
        }

        return GetAvailableGenerationAmount(mobPrefab.CreatureType) > 0;
    }
}
/// <summary>
/// Places one tree per call into a chunk's block array. The array is laid out with z fastest, then
/// y in steps of 16, then x in steps of 2048 (16 × 128), so each column holds 128 cells.
/// </summary>
public class SavannaTreeDecorator : IDecorator
{
    public SavannaTreeDecorator()
    {
        _leaves = BlockSet.Instance[BlockIdentifier.SparseLeaves];
        _trunk = BlockSet.Instance[BlockIdentifier.WoodenLog];
    }

    public void Decorate(BlockData[] blocks, 
        byte[][] heights, byte[][] biomes,
        Random random, int blockX, int blockY, int blockZ)
    {
        // Index of the block under (blockX, blockY, blockZ); the tree grows only on the biome's
        // top block.
        BlockData block = blocks[blockZ + ((blockY - 1) << 4) + (blockX << 11)];
        var currentBiome = BiomeGenBase.BiomeList[biomes[blockX][blockZ]];

        if (block.Id != currentBiome.TopBlock.Id)
        {
            return;
        }

        
        
        // Keeps x and z in 4–11 so the radius-3 canopy stays inside the 16-wide chunk. Keeps y in
        // 2–107 so the highest leaves, at blockY + 11, stay at or below 118.
        if (!IsAValidLocationForDecoration(blockX, blockY, blockZ))
        {
            return;
        }

        // Next(8, 10) yields 8 or 9; the trunk then spans trunkHeight + 1 blocks from blockY
        // upward.
        int trunkHeight = random.Next(8, 10);
        
        block = new BlockData(_trunk, 0, 1, 1)
        {
            SkyLight = 1,
            BlockLight = 1
        };

        // Build up tree trunk
        for (int y = blockY; y <= blockY + trunkHeight; y++)
        {
            var localPos = Chunk.ToLocalPosition(blockX, y, blockZ);
            blocks[localPos.z + (localPos.y << 4) + (localPos.x << 11)] = block;

        }

        GenerateLeaves(blocks, heights, blockX, blockY, blockZ, trunkHeight);
    }

    private void GenerateLeaves(BlockData[] blocks, byte[][] heights,
        int blockX, int blockY, int blockZ, int trunkHeight)
    {
        // Three leaf layers run from the trunk top up two more, with the radius dropping 3, 2, 1:
        // a 7×7, then a 5×5, then a 3×3 square. The first layer overwrites the top trunk block.
        int foliageCoord = blockY + trunkHeight + 2;

        int radius = 3;

        BlockData block = new BlockData(_leaves, 0, 1, 1)
        {
            SkyLight = 1,
            BlockLight = 1
        };

        for (int y = blockY + trunkHeight; y <= foliageCoord; y++)
        {
            for (int x = blockX - radius; x <= blockX + radius; x++)
            {
                for (int z = blockZ - radius; z <= blockZ + radius; z++)
                {
                    int blockIndex = z + (y << 4) + (x << 11);

                    // Only whole-array bounds are checked here; the placement check already keeps
                    // x inside the chunk.
                    if (blockIndex < blocks.Length && blockIndex >= 0)
                    {
                        blocks[blockIndex] = block; //Create leaves blocks
                    }

                    var localPos = Chunk.ToLocalPosition(x, 0, z);
                    int index = localPos.x;
                    byte height = heights[index][localPos.z];

                    // When a leaf sits at or above a column's recorded height, the cells from the
                    // old height up to just below the leaf lose sky light. The height then becomes
                    // the leaf's y plus one, so each higher layer extends the shade.
                    if (y >= height)
                    {
                        int location = index << 11;
                        for (int h = height; h < y; h++)
                        {
                            blocks[localPos.z + (h << 4) + location].SkyLight = 0; //Darken blocks under the tree
                        }

                        heights[index][localPos.z] = (byte) (y + 1); // Update height data
                    }
                }
            }
            radius--;
        }
    }

    private bool IsAValidLocationForDecoration(int blockX, int blockY, int blockZ)
    {
        if (
            blockY >= 108 ||
            blockX < TreeBorderPlace ||
            blockZ < TreeBorderPlace ||
            blockX >= 16 - TreeBorderPlace ||
            blockZ >= 16 - TreeBorderPlace ||
            blockY < 2)
        {            
            return false;
        }

        return true;
    }

    private readonly Block _leaves;
    private readonly Block _trunk;

    private const int TreeBorderPlace = 4;
}
