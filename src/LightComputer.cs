/*
 * Computes and stores per-block sky light and block light for a chunked voxel map held by
 * Map.Instance, on a 1 to 15 scale where 0 means unknown. Sky light starts from the column height
 * map: a block at or above the stored height counts as sunlit at 15. From there, light spreads
 * outward and loses one level per step. It spreads either as a raise-only flood from seeds
 * (Smooth, ComputeLightForChunk) or by re-deriving levels from neighbours within a Manhattan
 * distance of 15 after an edit (RecomputeLight, RecomputeBlockLight). Partly transparent blocks
 * copy their brightest neighbour and pass nothing on. Most passes collect the chunklets they
 * touched and mark each dirty once at the end, and the shared LightCoef table, rewritten in place
 * by the setters, turns a final level into a grey colour or an intensity.
 */
using System.Collections.Generic;
using System.Threading;
using Assets.Scripts.Tools;
using UnityEngine;
using Timer = Assets.Scripts.Tools.Tools.Timer;

/// <summary>
/// Light computing methods
/// </summary>
public class LightComputer
{
    /// <summary>
    /// Unlimited light
    /// </summary>
    public const byte MAX_LIGHT = 15;

    public const float MinLightLevelFrom = 0.8f;

    public const float MinLightLevelStep = 0.005f;

    public const float MinLightLevelTo = 0.845f;

    /// <summary>
    /// Limited light
    /// </summary>
    public const byte MIN_LIGHT = 1;

    /// <summary>
    /// Maximum smoothed smooth light - maximum light where actual smoothing functon is used
    /// </summary>
    public const int MAX_SMOOTH_LIGHT = 14;

    /// <summary>
    /// Light step used when smoothing
    /// </summary>
    public const byte STEP_LIGHT = 1;

    /// <summary>
    /// Brightness per light level, indexed 0 to 15. Levels 1 to 15 start evenly spaced by 0.055 up
    /// to 1 at full light. Index 0, used for unknown light, is overwritten by SetLightCoef and
    /// SetUnknownLightIntensity. The array is shared and rewritten in place, so later
    /// LightLevelToColor and GetLightIntensity calls see the latest settings.
    /// </summary>
    public readonly static float[] LightCoef = new float[]
                                             {
                                             0.582183f,
                                             0.23f,
                                             0.285f,
                                             0.34f,
                                             0.395f,
                                             0.45f,
                                             0.505f,
                                             0.56f,
                                             0.615f,
                                             0.67f,
                                             0.725f,
                                             0.78f,
                                             0.835f,
                                             0.89f,
                                             0.945f,
                                                 1f
                                           };

    /// <summary>
    /// Unknown light - used when checking out of map area
    /// </summary>
    public const byte UNKNOWN_LIGHT = 0;

    /// <summary>
    /// Returned by GetAlphaBlockLightLevel for opaque blocks, outside the 0 to 15 level range; the
    /// partial-light methods also skip any neighbour whose Id equals this value.
    /// </summary>
    public const byte AlphaBlockLight_SolidCase = 255;

    #region smooth light

    /// <summary>
    /// Chunklets touched by the current RecomputeBlockLight pass. It is also the lock object that
    /// keeps two callers from using it and BlocksSet at the same time.
    /// </summary>
    private static readonly HashSet<Vector3i> _chunkletsToDirtyBlockLight = new HashSet<Vector3i>();

    /// <summary>
    /// Work stack of positions still to be visited by RecomputeBlockLight, used in place of
    /// recursion.
    /// </summary>
    private static readonly Stack<Vector3i> BlocksSet = new Stack<Vector3i>();

    /// <summary>
    /// Averages the time spent in ComputeRoughLightForChunk.
    /// </summary>
    public static readonly Timer RoughLightTimer = new Timer();

    #endregion

    /// <summary>
    /// Sets the light coef.
    /// </summary>
    /// <param name="darkAreaBrightness">The dark area brightness.</param>
    public static void SetLightCoef(float darkAreaBrightness)
    {
        // Walks from index 14 down so each entry is scaled from its already updated upper
        // neighbour, giving powers of the factor below full light. With 0.9, index 15 stays 1, 14
        // becomes 0.9, 13 becomes 0.81, and index 1 becomes 0.9 to the 14th. Walking upward would
        // scale entries from stale values instead.
        for (int i = LightCoef.Length - 2; i > 0; i--)
        {
            LightCoef[i] = LightCoef[i + 1]*darkAreaBrightness;
        }
        // Unknown light (index 0) takes the brightness of level 12.
        LightCoef[0] = LightCoef[12];
    }

    /// <summary>
    /// Sets the intensity of the unknown light.
    /// </summary>
    /// <param name="skyLightOffset">The sky light offset.</param>
    public static void SetUnknownLightIntensity(int skyLightOffset)
    {
        // Unknown light copies the level two below full light after the offset, floored at index
        // 1: offset 0 gives index 13, and offset -14 gives max(1, -1) = 1.
        LightCoef[0] = LightCoef[Mathf.Max(1, 15 + skyLightOffset - 2)];
    }

    /// <summary>
    /// Reads the column height for a world position. Outside the valid chunk range it reports 128,
    /// the same upper bound ComputeLightForChunk loops to, so such positions count as sunlit only
    /// from y = 128 up.
    /// </summary>
    public static byte GetHeightFromHeightMap(Vector3i worldPos)
    {
        Vector2i chunkPos = Chunk.ToChunkPosition(worldPos);
        if (!Map.Instance.IsCorrectChunkPosition(chunkPos))
        {
            return 128;
        }
        Vector3i localPos = Chunk.ToLocalPosition(worldPos);
        Chunk chunk = Map.Instance.GetChunk(chunkPos);
        return chunk.HeightMap[localPos.x][localPos.z];
    }


    /// <summary>
    /// A block is sunlit when it lies at or above its column's stored height.
    /// </summary>
    public static bool IsSunLight(Vector3i pos)
    {
        return GetHeightFromHeightMap(pos) <= pos.y;
    }

    /// <summary>
    /// Recomputes light around pos 
    /// </summary>
    /// <param name="pos">The pos.</param>
    public static void RecomputeNearestLights(Vector3i pos)
    {
        // Each neighbour is passed as its own start, so the distance limit in
        // RecomputeLightInternal is measured from that neighbour. The shared set lets a chunklet
        // reached from several neighbours be marked dirty only once.
        HashSet<Vector3i> chunkletsToDirty = new HashSet<Vector3i>();
        for (int i = 0; i < Vector3i.Directions.Length; i++)
        {
            Vector3i newPos = pos + Vector3i.Directions[i];
            RecomputeLightInternal(newPos, newPos, chunkletsToDirty);
        }
        foreach (Vector3i chunkletPosition in chunkletsToDirty)
        {
            Map.Instance.GetChunkletData(chunkletPosition).SetLightDirty();
        }
    }

    /// <summary>
    /// Recomputes sky light from pos outward, bounded to a Manhattan distance of 15 from startPos,
    /// then marks each touched chunklet light-dirty once.
    /// </summary>
    public static void RecomputeLight(Vector3i startPos, Vector3i pos)
    {
        HashSet<Vector3i> chunkletsToDirty = new HashSet<Vector3i>();
        RecomputeLightInternal(startPos, pos, chunkletsToDirty);
        foreach (Vector3i chunkletPosition in chunkletsToDirty)
        {
            Map.Instance.GetChunkletData(chunkletPosition).SetLightDirty();
        }
    }

    /// <summary>
    /// Recursive sky light update: derives a block's level from its surroundings and, only if that
    /// level changed, revisits every neighbour. Recursion ends when levels settle or the distance
    /// limit is reached.
    /// </summary>
    private static void RecomputeLightInternal(Vector3i startPos, Vector3i pos, HashSet<Vector3i> chunkletsToDirty)
    {
        BlockData blockData = Map.Instance.GetBlockData(pos.x, pos.y, pos.z);
        if (blockData.IsStub)
        {
            return;
        }
        // Only chunklets holding a non-empty visited block are collected for dirtying.
        if (!blockData.IsEmpty)
        {
            chunkletsToDirty.Add(Chunklet.ToChunkletPosition(pos.x, pos.y, pos.z));
        }

        // A partly transparent block takes its light from its neighbours but never passes a change
        // on.
        if (blockData.IsPartlyTransparent)
        {
            ComputePartialSkyLight(pos, blockData);
            return;
        }

        if (!blockData.IsTransparent)
        {
            return;
        }

        // Blocks farther than a Manhattan distance of 15 from startPos are left unchanged, which
        // bounds the flood.
        if (Vector3i.ManhattanDistance(startPos, pos)>15)
        {
            return;
        }

        byte currentLight = blockData.SkyLight;
        byte newLigth;

        // Sunlit blocks get full light straight from the height map, whatever their neighbours
        // hold.
        if (GetHeightFromHeightMap(pos) <= pos.y)
        {
            newLigth = 15;
        }
        else
        {
            // Otherwise the level is the brightest neighbour minus one, floored at MIN_LIGHT. A
            // sunlit neighbour counts as 15, while stub and opaque neighbours count as MIN_LIGHT.
            int light = MIN_LIGHT;
            for (int i = 0; i < Vector3i.Directions.Length; i++)
            {
                Vector3i newPos = pos + Vector3i.Directions[i];
                byte dirLight;
                if (GetHeightFromHeightMap(newPos) <= newPos.y)
                {
                    dirLight = 15;
                }
                else
                {
                    BlockData dirBlockData = Map.Instance.GetBlockData(newPos.x, newPos.y, newPos.z);
                    dirLight = dirBlockData.IsStub ? MIN_LIGHT :
                                 dirBlockData.IsTransparent ? dirBlockData.SkyLight : MIN_LIGHT;
                }

                // The subtraction is done in int, so a neighbour at 0 yields -1 and is absorbed by
                // the floor. Example: neighbours at 9, at 12 and one sunlit give max(1, 8, 11, 14)
                // = 14.
                light = Mathf.Max(light, dirLight - STEP_LIGHT);
                // 14 is what a neighbour at 15 yields after the step, so further neighbours can
                // raise the result no higher.
                if (light == MAX_SMOOTH_LIGHT)
                    break;
            }
            newLigth = (byte) light;
        }
        // Writing and recursing only on change is what ends the recursion; an unchanged block does
        // not disturb its neighbours.
        if (currentLight != newLigth)
        {
            blockData.SkyLight = newLigth;
            Map.Instance.SetBlockLite(blockData, pos);
            for (int i = 0; i < Vector3i.Directions.Length; i++)
            {
                RecomputeLightInternal(startPos, pos + Vector3i.Directions[i], chunkletsToDirty);
            }
        }
    }

    /// <summary>
    /// Marks the chunklet containing the given block as needing a light update.
    /// </summary>
    private static void SetLightDirty(int blockX, int blockY, int blockZ)
    {
        Chunklet chunklet = Map.Instance.GetChunkletData(Chunklet.ToChunkletPosition(blockX, blockY, blockZ));
        chunklet.SetLightDirty();
    }

    /// <summary>
    /// Raise-only sky light write: returns true only when the stored level was lower and has been
    /// replaced. Sunlit blocks are left alone and report false, so smoothing neither alters them
    /// nor continues through them.
    /// </summary>
    public static bool SetMaxLight(byte light, BlockData blockData, Vector3i worldPos)
    {
        if (IsSunLight(worldPos))
        {
            return false;
        }
        if (blockData.SkyLight < light)
        {
            blockData.SkyLight = light;
            Map.Instance.SetBlockLite(blockData, worldPos);
            return true;
        }
        return false;
    }

    /// <summary>
    /// Smooths the light - changes apparent light level
    /// </summary>
    /// <param name="x">The x position of block.</param>
    /// <param name="y">The y position of block.</param>
    /// <param name="z">The z position of block.</param>
    /// <param name="light">The light level.</param>
    public static void Smooth(int x, int y, int z, byte light, Chunklet.DirtyStatus? dirty)
    {
        // A null dirty status means no chunklet collection and no dirty marking at all.
        HashSet<Vector3i> chunkletsToDirty = null;
        if (dirty.HasValue)
        {
            chunkletsToDirty = new HashSet<Vector3i>();
        }
        SmoothInternal(new Vector3i(x, y, z), light, chunkletsToDirty);
        if (chunkletsToDirty != null)
        {
            foreach (Vector3i chunkletsToPosition in chunkletsToDirty)
            {
                Chunklet chunklet = Map.Instance.GetChunkletData(chunkletsToPosition);
                // LightDirty marks chunklets light-dirty; any other status marks them fully dirty.
                if (dirty.Value == Chunklet.DirtyStatus.LightDirty)
                {
                    chunklet.SetLightDirty();
                }
                else
                {
                    chunklet.SetDirty();
                }
            }
        }
    }

    /// <summary>
    /// Spreads sky light outward from pos. Each transparent neighbour is raised to light and, if it
    /// rose, becomes a new source one level lower. Seeding 14 sets the neighbours to 14, theirs to
    /// 13, and so on, until a source at 2 sets its neighbours to 2 and the call with 1 returns. A
    /// block is re-entered only when its level rises, so the flood terminates.
    /// </summary>
    private static void SmoothInternal(Vector3i pos, byte light, HashSet<Vector3i> chunkletsToDirty)
    {
        if (light <= MIN_LIGHT)
        {
            return;
        }
        // Only the source's own height is checked; neighbours one step outside the range are still
        // looked up.
        if (pos.y < 0 || pos.y >= Chunk.SIZE_Y)
        {
            return;
        }
        for (int i = 0; i < Vector3i.Directions.Length; i++)
        {
            Vector3i worldPos = pos + Vector3i.Directions[i];
            BlockData blockData = Map.Instance.GetBlockData(worldPos.x, worldPos.y, worldPos.z);
            if (blockData.IsStub)
            {
                continue;
            }


            // Partly transparent neighbours are recomputed from their own surroundings rather than
            // raised, and the flood does not continue through them.
            if (blockData.IsPartlyTransparent)
            {
                ComputePartialSkyLight(worldPos, blockData);
            }
            else if (blockData.IsTransparent && SetMaxLight(light, blockData, worldPos))
            {
                SmoothInternal(worldPos, (byte)(light - STEP_LIGHT), chunkletsToDirty);
            }
            // Collected even when the neighbour was not raised, so every non-empty block next to a
            // source has its chunklet marked.
            if (!blockData.IsEmpty && chunkletsToDirty != null)
            {
                chunkletsToDirty.Add(Chunklet.ToChunkletPosition(worldPos.x, worldPos.y, worldPos.z));
            }
        }
    }

    /// <summary>
    /// Smooths the light - changes apparent light level
    /// </summary>
    /// <param name="pos">Block position</param>
    /// <param name="light">The light.</param>	  
    public static void SmoothBlockLight(Vector3i pos, byte light)
    {
        // Block light counterpart of SmoothInternal, raising BlockLight through SetMaxBlockLight
        // with no sunlight check. It marks each non-empty neighbour's chunklet light-dirty on the
        // spot instead of collecting a set, so one chunklet may be marked many times.
        if (light <= MIN_LIGHT)
        {
            return;
        }
        if (pos.y < 0 || pos.y >= Chunk.SIZE_Y)
        {
            return;
        }
        for (int i = 0; i < Vector3i.Directions.Length; i++)
        {
            Vector3i worldPos = pos + Vector3i.Directions[i];
            BlockData blockData = Map.Instance.GetBlockData(worldPos.x, worldPos.y, worldPos.z);
            if (blockData.IsStub)
            {
                continue;
            }

            if (blockData.IsPartlyTransparent)
            {
                ComputePartialBlockLight(worldPos, blockData);
            }
            else if (blockData.IsTransparent && SetMaxBlockLight(light, blockData, worldPos))
            {
                SmoothBlockLight(worldPos, (byte)(light - STEP_LIGHT));
            }
            if (!blockData.IsEmpty)
            {
                SetLightDirty(worldPos.x, worldPos.y, worldPos.z);
            }
        }
    }

    /// <summary>
    /// Raise-only block light write straight into the owning chunk: returns true only when the
    /// level increased. Unlike SetMaxLight, it does not skip sunlit blocks.
    /// </summary>
    public static bool SetMaxBlockLight(byte light, BlockData blockData, Vector3i pos)
    {
        if (blockData.BlockLight < light)
        {
            blockData.BlockLight = light;
            Chunk chunk = Map.Instance.GetChunk(Chunk.ToChunkPosition(pos));
            chunk.SetBlockLite(blockData, Chunk.ToLocalPosition(pos));
            chunk.WasChanged = true;// для отложенного саверного вызова
            return true;
        }
        return false;
    }

    /// <summary>
    /// Recomputes block light after an edit at startPos, using an explicit stack instead of
    /// recursion. A block's level is the best of its own emission and each neighbour's level minus
    /// one, and a change pushes all its neighbours. The lock serialises callers because the stack
    /// and the dirty set are static.
    /// </summary>
    public static void RecomputeBlockLight(Vector3i startPos)
    {
        lock (_chunkletsToDirtyBlockLight)
        {
            BlocksSet.Clear();
            BlocksSet.Push(startPos);
            _chunkletsToDirtyBlockLight.Clear();
            // Caches the last chunk looked up; the int.MinValue key matches no real chunk
            // position, so the first lookup always loads.
            Tuple<Vector2i, Chunk> currentChunk = new Tuple<Vector2i, Chunk>(new Vector2i(int.MinValue, int.MinValue), null);
            while (BlocksSet.Count > 0)
            {
                Vector3i pos = BlocksSet.Pop();
                BlockData blockData;
                Vector2i chunkPos = Chunk.ToChunkPosition(pos.x, pos.z);
                // Columns outside the map limits read as stubs and are skipped.
                if (!Map.Instance.Limits.Contains(chunkPos))
                {
                    blockData = ChunkletStub.StubBlockData;
                }
                else
                {
                    if (chunkPos != currentChunk.First)
                    {
                        currentChunk.First = chunkPos;
                        currentChunk.Second = Map.Instance.GetChunk(chunkPos);
                    }
                    blockData = currentChunk.Second.GetBlock(Chunk.ToLocalPosition(pos.x, pos.y, pos.z));
                }
                if (blockData.IsStub)
                {
                    continue;
                }
                if (!blockData.IsEmpty)
                {
                    _chunkletsToDirtyBlockLight.Add(Chunklet.ToChunkletPosition(pos.x, pos.y, pos.z));
                }

                if (blockData.IsPartlyTransparent)
                {
                    ComputePartialBlockLight(pos, blockData);
                    continue;
                }

                if (!blockData.IsTransparent)
                {
                    continue;
                }

                if (Mathf.Abs(pos.x - startPos.x) + Mathf.Abs(pos.y - startPos.y) + Mathf.Abs(pos.z - startPos.z) > 15)
                {
                    continue;
                }

                byte currentLight = blockData.BlockLight;
                byte light = MIN_LIGHT;
                // A non-empty luminous block starts from its own emission, so its neighbours
                // cannot pull it below that.
                if (!blockData.IsEmpty && BlockSet.Luminous.ContainsKey(blockData.Id))
                {
                    light = BlockSet.Luminous[blockData.Id];
                }
                for (int i = 0; i < Vector3i.Directions.Length; i++)
                {
                    Vector3i otherPos = pos + Vector3i.Directions[i];
                    BlockData otherBlockData;
                    chunkPos = Chunk.ToChunkPosition(otherPos.x, otherPos.z);
                    if (!Map.Instance.Limits.Contains(chunkPos))
                    {
                        otherBlockData = ChunkletStub.StubBlockData;
                    }
                    else
                    {
                        if (chunkPos != currentChunk.First)
                        {
                            currentChunk.First = chunkPos;
                            currentChunk.Second = Map.Instance.GetChunk(chunkPos);
                        }
                        otherBlockData = currentChunk.Second.GetBlock(Chunk.ToLocalPosition(otherPos.x, otherPos.y, otherPos.z));
                    }
                    int dirLight;
                    // An opaque neighbour contributes only if it is luminous, at its emission
                    // minus one; a transparent neighbour contributes its stored block light minus
                    // one.
                    if (!otherBlockData.IsTransparent)
                    {
                        dirLight = !BlockSet.Luminous.ContainsKey(otherBlockData.Id)
                                     ? MIN_LIGHT
                                     : BlockSet.Luminous[otherBlockData.Id] - STEP_LIGHT;
                    }
                    else
                    {
                        dirLight = otherBlockData.BlockLight - STEP_LIGHT;
                    }
                    light = (byte)Mathf.Max(light, dirLight);
                    // Stops scanning neighbours once the level reaches 13.
                    if (light >= 13)
                        break;
                }
                // Example: a transparent neighbour at 10 and a luminous opaque one emitting 12
                // give max(1, 9, 11) = 11. If the block held 7, it is rewritten and all its
                // neighbours are queued to be re-derived.
                if (currentLight != light)
                {
                    blockData.BlockLight = light;
                    Chunk chunk = Map.Instance.GetChunk(Chunk.ToChunkPosition(pos));
                    chunk.SetBlockLite(blockData, Chunk.ToLocalPosition(pos));
                    chunk.WasChanged = true;// для отложенного саверного вызова
                    for (int i = 0; i < Vector3i.Directions.Length; i++)
                    {
                        BlocksSet.Push(pos + Vector3i.Directions[i]);
                    }
                }
            }
            // Each chunklet holding a non-empty visited block is marked light-dirty once, after
            // the whole flood.
            foreach (Vector3i chunkletPosition in _chunkletsToDirtyBlockLight)
            {
                Map.Instance.GetChunkletData(chunkletPosition).SetLightDirty();
            }
        }
    }

    /// <summary>
    /// Sets a partly transparent block's sky light to the brightest level among its neighbours in
    /// every Vector3i.Directions entry except the last. The level takes no one-step loss and is
    /// floored at MIN_LIGHT. Opaque neighbours and those whose Id equals AlphaBlockLight_SolidCase
    /// are ignored. The result is written even if unchanged and is not passed on.
    /// </summary>
    public static void ComputePartialSkyLight(Vector3i pos, BlockData blockData)
    {
        byte light = MIN_LIGHT;
        for (int i = 0; i < Vector3i.Directions.Length - 1; i++)
        {
            BlockData dirBlockData = Map.Instance.GetBlockData(pos + Vector3i.Directions[i]);
            if (dirBlockData.Id == AlphaBlockLight_SolidCase || !dirBlockData.IsTransparent)
            {
                continue;
            }
            light = (byte)Mathf.Max(light, dirBlockData.SkyLight);
        }
        blockData.SkyLight = light;
        Map.Instance.SetBlockLite(blockData, pos);
    }

    /// <summary>
    /// Block light version of ComputePartialSkyLight, with the same neighbour selection and floor.
    /// </summary>
    public static void ComputePartialBlockLight(Vector3i pos, BlockData blockData)
    {
        byte light = MIN_LIGHT;
        for (int i = 0; i < Vector3i.Directions.Length - 1; i++)
        {
            BlockData dirBlockData = Map.Instance.GetBlockData(pos + Vector3i.Directions[i]);
            if (dirBlockData.Id == AlphaBlockLight_SolidCase || !dirBlockData.IsTransparent)
            {
                continue;
            }
            light = (byte)Mathf.Max(light, dirBlockData.BlockLight);
        }
        blockData.BlockLight = light;
        Map.Instance.SetBlockLite(blockData, pos);
    }

    /// <summary>
    /// Runs a separate RecomputeBlockLight from each neighbour of pos. Each neighbour is its own
    /// distance origin, and each run takes the lock and dirties its chunklets on its own.
    /// </summary>
    public static void RecomputeNearestBlockLights(Vector3i pos)
    {
        for (int i = 0; i < Vector3i.Directions.Length; i++)
        {
            Vector3i newPos = pos + Vector3i.Directions[i];
            RecomputeBlockLight(newPos);
        }
    }

    /// <summary>
    /// Full sky light pass for one chunk, done once thanks to LightCalculated. Every block from
    /// each column's stored height up to y = 127 seeds a raise-only flood at 14, so light also
    /// spreads sideways and down into neighbouring chunks. Chunk X 2 maps to world x from 32, and
    /// both loops cover local 0 to Chunk.SIZE_X - 1.
    /// </summary>
    public static void ComputeLightForChunk(Vector2i pos, Chunklet.DirtyStatus? dirty)
    {
        Chunk chunk = Map.Instance.GetChunkInstance(pos);
        if (chunk.LightCalculated)
        {
            return;
        }
        HashSet<Vector3i> chunkletsToDirty = null;
        if (dirty.HasValue)
        {
            chunkletsToDirty = new HashSet<Vector3i>();
        }
        int x;
        int z;

        x = pos.X*16;
        z = pos.Z*16;
        for (int i = 0; i < Chunk.SIZE_X; i++)
        {
            for (int j = 0; j < Chunk.SIZE_X; j++)
            {
                for(int k = chunk.HeightMap[i][j]; k < 128; k++)
                {
                    SmoothInternal(new Vector3i(x + i, k, z + j), MAX_SMOOTH_LIGHT, chunkletsToDirty);
                }
            }
        }
        // With a dirty status, collected chunklets are marked light-dirty for LightDirty and fully
        // dirty otherwise.
        if(chunkletsToDirty!=null)
        {
            if (dirty.Value == Chunklet.DirtyStatus.LightDirty)
            {
                foreach (var p in chunkletsToDirty)
                {
                    var c = Map.Instance.GetChunkletData(p);
                    c.SetLightDirty();
                }
            }
            else
            {
                foreach (var p in chunkletsToDirty)
                {
                    var c = Map.Instance.GetChunkletData(p);
                    c.SetDirty();
                }
            }
        }
        // Set only after the pass finishes, so a chunk is not flagged as done before its light has
        // been spread.
        chunk.LightCalculated = true;
    }

    /// <summary>
    /// Cheaper once-only pass: seeds a single flood at level 14 from each column's height-map
    /// block, so height 60 gives a source at (x, 60, z). It marks no chunklets dirty because no
    /// status is passed.
    /// </summary>
    public static void ComputeRoughLightForChunk(Chunk chunk)
    {
        if (chunk.RoughLightCalculated)
        {
            return;
        }

        RoughLightTimer.StartAverageTimer();
        int x;
        int z;

        x = chunk.Position.X * 16;
        z = chunk.Position.Z * 16;
        for (int i = 0; i < Chunk.SIZE_X; i++)
        {
            for (int j = 0; j < Chunk.SIZE_X; j++)
            {
                LightComputer.Smooth(x + i, chunk.HeightMap[i][j], z + j, MAX_SMOOTH_LIGHT, null);
            }
        }
        chunk.RoughLightCalculated = true;
        RoughLightTimer.StopAverageTimer();
    }

    /// <summary>
    /// Effective light for rendering a block. A sunlit block with no sun offset is full light at
    /// once; otherwise it is the largest of MIN_LIGHT, the sky light shifted by the current sun
    /// offset, and the block light. Example: sky 10, offset -4 and block 8 give max(1, 6, 8) = 8.
    /// </summary>
    public static byte GetBlockLightLevel(Vector3i position)
    {
        byte lightLevel = MAX_LIGHT;
        if (SunLightController.CurrentLightLevelOffset != 0 || !LightComputer.IsSunLight(position))
        {
            BlockData blockData = Map.Instance.GetBlockData(position.x, position.y, position.z);
            lightLevel =
                (byte)
                Mathf.Max(new int[]
                              {
                                  MIN_LIGHT, blockData.SkyLight + SunLightController.CurrentLightLevelOffset,
                                  blockData.BlockLight
                              });
        }
        return lightLevel;
    }

    /// <summary>
    /// Like GetBlockLightLevel, except past the sunlit shortcut: opaque blocks return
    /// AlphaBlockLight_SolidCase, and a sky light of 0 (unknown) returns 0, which LightLevelToColor
    /// maps to the unknown brightness in LightCoef[0].
    /// </summary>
    public static byte GetAlphaBlockLightLevel(Vector3i position)
    {
        byte lightLevel = MAX_LIGHT;
        if (SunLightController.CurrentLightLevelOffset != 0 || !LightComputer.IsSunLight(position))
        {
            BlockData blockData = Map.Instance.GetBlockData(position.x, position.y, position.z);
            if (!blockData.IsTransparent)
            {
                return AlphaBlockLight_SolidCase;
            }
            lightLevel = (byte)
                (blockData.SkyLight == MIN_LIGHT-1? MIN_LIGHT-1 : Mathf.Max(new int[]
                              {
                                  MIN_LIGHT, blockData.SkyLight + SunLightController.CurrentLightLevelOffset,
                                  blockData.BlockLight
                              }));
        }
        return lightLevel;
    }
    

    /// <summary>
    /// Grey, fully opaque colour whose channels all take the table brightness for the level.
    /// </summary>
    public static Color LightLevelToColor(byte lightLevel)
    {
        float light = LightCoef[lightLevel];
        return new Color(light, light, light, 1);
    }

    /// <summary>
    /// Offsets full light and clamps the index into the table: offset -3 reads LightCoef[12], and
    /// offset -20 clamps to index 0.
    /// </summary>
    public static float GetLightIntensity(int lightLevelOffset)
    {
        return LightCoef[Mathf.Clamp(MAX_LIGHT + lightLevelOffset, 0, LightCoef.Length - 1)];
    }
}
