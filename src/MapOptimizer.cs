/*
 * Keeps the world around the player loaded, visible and lit as the player moves or turns. Init
 * sizes the map and starts the InitialBuild coroutine, which loads chunks, picks a spawn point,
 * builds nearby chunklet meshes and reports progress; Update then calls Rebuild whenever
 * IsPlayerTransformChanged says the player crossed into another chunklet or turned more than 30
 * degrees. Rebuild queues ThreadProcessor work that resizes the map, saves and disposes chunks
 * left behind, enables and builds chunklets in the camera frustum nearest first, disables those in
 * the outer load ring, and queues lighting. Queued work compares its PlayerTransform snapshot with
 * the live player and stops once that snapshot is stale. _prevTransform and _cameraPlanes carry
 * state from Update to that work.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using static Assets.Scripts.Tools.Tools;
using System.Collections;
using UnityEngine;

public class MapOptimizer : MonoBehaviour
{
    /// <summary> Distance of loading/unloading </summary>
    private int _loadDistance;

    /// <summary> Distance of visibility </summary>
    private int _lookDistance;

    /// <summary>
    /// True when the map has finite limits; GetLoadBounds then returns the whole limit area instead
    /// of a square around the player.
    /// </summary>
    private bool _isLoadAllMap;

    private Map _map;
    private Player _player;
    /// <summary>
    /// Snapshot of the last transform passed to Rebuild; Update compares the live player against it
    /// to decide whether to rebuild again.
    /// </summary>
    private PlayerTransform _prevTransform;
    /// <summary>
    /// Camera frustum planes, recomputed just before each Rebuild and read by IsInCameraFrustrum
    /// inside the queued work.
    /// </summary>
    private Plane[] _cameraPlanes;

    public event Action InitialBuildCompleted;
    public event Action<int> InitialBuildProgressChanged;

    private Bounds2i _mapLimits;
    /// <summary>
    /// Static, so every MapOptimizer shares one average timer around the rebuild task.
    /// </summary>
    private static readonly Timer RebuildTimer = new Timer();
    /// <summary>
    /// Base percentage reported before lighting starts; InitialBuild adds up to _additiveProgress
    /// on top, capped at 95.
    /// </summary>
    private int _startOptimizerProgress;
    private int _additiveProgress;
    /// <summary>
    /// Reusable buffer that GetVectorsIntoList fills by ref, so chunk-position lists are not
    /// reallocated on every call.
    /// </summary>
    private List<Vector2i> _tempBoundsList = new List<Vector2i>();
    /// <summary>
    /// Spawn position in map coordinates, used whenever no start position is supplied.
    /// </summary>
    private readonly Vector3i _defaultPlayerPosition = new Vector3i(58, 80, 68);
    private List<Vector3i> _chunkletBoundsList = new List<Vector3i>();
    
    public ChunkProviderBase ChunkProvider { get; private set; }

    /// <summary>
    /// The map must be initialised with its load bounds before InitialBuild runs, because the
    /// coroutine immediately places chunks into it.
    /// </summary>
    public void Init(ChunkProviderBase chunkProvider, int seed, Vector3? playerStartPos, Bounds2i mapLimits)
    {
        _startOptimizerProgress = 20;
        _additiveProgress = 75;
        ChunkProvider = chunkProvider;
        // Any finite limit switches to loading the whole limited map at once.
        _isLoadAllMap = mapLimits != Bounds2i.Infinite;
        _loadDistance = OptionsStorage.ChunkletLookRadius + 1;
        _lookDistance = OptionsStorage.ChunkletLookRadius;

        // Map X is mirrored in Unity space, so the X range is negated and Min/Max swap. Each chunk
        // spans 16 units: with Min.X = -2 and Max.X = 3 this gives min.x = -4*16+0.6 = -63.4 and
        // max.x = 2*16+0.4 = 32.4; with Min.Z = 0 and Max.Z = 3, z runs from -0.4 to 63.4.
        PlayerLimit = new Bounds
                      {
                          //distanceOfLoadining * 16 - smal value for border
                          min =
                              new Vector3(-(mapLimits.Max.X + 1) * 16 + 0.6f,
                                          0f,
                                          mapLimits.Min.Z * 16 - 0.4f),
                          max =
                              new Vector3(-mapLimits.Min.X * 16 + 0.4f,
                                          126f,
                                          (mapLimits.Max.Z + 1) * 16 - 0.6f)
                      };
        _mapLimits = mapLimits;
        _map.Init(GetLoadBounds(!playerStartPos.HasValue ? _defaultPlayerPosition : Vector3i.Unity2MapPosition(playerStartPos.Value)), mapLimits, seed);
        StartCoroutine(InitialBuild(playerStartPos));

    }

    /// <summary>
    /// Re-reads the look radius from the options and rebuilds around the last known transform, so a
    /// changed view distance takes effect without moving.
    /// </summary>
    public void Reinit()
    {
        // The load radius is always one more than the look radius, leaving a ring of loaded
        // chunklets that HideChunklets keeps disabled.
        _loadDistance = OptionsStorage.ChunkletLookRadius + 1;
        _lookDistance = OptionsStorage.ChunkletLookRadius;
        Rebuild(_prevTransform);
    }

    /// <summary>
    /// Clears pending default tasks and waits for the queue to drain before touching the map, so no
    /// queued rebuild runs against chunks that are about to be disposed.
    /// </summary>
    private IEnumerator RespawnCoroutine(Vector3? playerStartPos)
    {
        ThreadProcessor.Instance.Clear(ThreadProcessor.TaskType.Default);
        while (ThreadProcessor.Instance.QueuedTasksCount > 0)
        {
            yield return new WaitForSeconds(.1f);
        }

        var startPosition = !playerStartPos.HasValue ? _defaultPlayerPosition : (Vector3i)playerStartPos.Value;

        // clear map

        #region Save Old Chunks

        var oldChunks = new List<Chunk>();

        // Covers every chunk position the map currently holds, not just the area around the old
        // player position.
        var oldBounds = new Bounds2i { Min = _map.MinChunk, Max = _map.MaxChunk };

        oldBounds.GetVectorsIntoList(ref _tempBoundsList);
        for (var i = 0; i < _tempBoundsList.Count; i++)
        {
            oldChunks.Add(_map.GetChunk(_tempBoundsList[i]));
        }

        // Chunks are saved before disposal; positions with no chunk give null entries, which the
        // dispose loop skips.
        ChunkProvider.SaveChunks(oldChunks);
        for (var i = 0; i < oldChunks.Count; i++)
        {
            var chunk = oldChunks[i];
            if (chunk != null)
            {
                chunk.Dispose();
            }
        }
        #endregion

        SetChunks(GetLoadBounds(startPosition));
        // The respawn position is resolved only after SetChunks, so the player queries the newly
        // loaded area.
        startPosition = _player.GetRespawnPosition(startPosition);

        // Waits again for any work queued during loading before the player is placed.
        while (ThreadProcessor.Instance.QueuedTasksCount > 0)
        {
            yield return new WaitForSeconds(.1f);
        }

        _player.RestorePlayerPosition(startPosition);

        // Frustum planes must be fresh before Rebuild, because the queued work culls chunklets
        // against them.
        _cameraPlanes = GeometryUtility.CalculateFrustumPlanes(Camera.main);
        Rebuild(new PlayerTransform { Position = _player.Position3i, Rotation = _player.Rotation });
        _player.DoPlayerRespawn();
    }

    /// <summary>
    /// Replaces the map contents with the chunks of loadBounds; StubChunk results are dropped, so
    /// their positions stay empty.
    /// </summary>
    private void SetChunks(Bounds2i loadBounds)
    {
        _map.Clear();
        _map.Resize(loadBounds.Min, loadBounds.Max);

        loadBounds.GetVectorsIntoList(ref _tempBoundsList);
        var chunks = ChunkProvider.GetChunks(_tempBoundsList);
        for (var i = 0; i < chunks.Count; i++)
        {
            if (!(chunks[i] is StubChunk))
            {
                _map.SetChunk(chunks[i]);
            }
        }
    }

    public void LoadRespawnChunks(Vector3? playerStartPos)
    {
        StartCoroutine(RespawnCoroutine(playerStartPos));
    }

    /// <summary>
    /// Runs over several frames: it loads chunks, chooses and corrects the spawn point, computes
    /// rough light while reporting progress, builds the visible chunklets and then signals
    /// completion.
    /// </summary>
    private IEnumerator InitialBuild(Vector3? playerStartPos)
    {
        var startPosition = !playerStartPos.HasValue ? _defaultPlayerPosition : Vector3i.Unity2MapPosition(playerStartPos.Value);
        var bounds = GetLoadBounds(startPosition);
        bounds.GetVectorsIntoList(ref _tempBoundsList);
        var chunks = ChunkProvider.GetChunks(_tempBoundsList);
        for (var i = 0; i < chunks.Count; i++)
        {
            if (!(chunks[i] is StubChunk))
            {
                _map.SetChunk(chunks[i]);
            }
        }

        // Only a default spawn needs a ground search; a supplied position is used as given and
        // only corrected below.
        if (!playerStartPos.HasValue)
        {
            Vector2i startChunkPosition = Chunk.ToChunkPosition(startPosition);
            Chunk startChunk = _map.GetChunk(startChunkPosition);
            Vector3i localStartPos = Chunk.ToLocalPosition(startPosition);

            // CalculateYPos returns 0 when no standable ground is found in the column, so 0
            // triggers the search of neighbouring columns.
            int posY = CalculateYPos(startPosition);
            if (posY == 0)
            {
                for (int i = 0; i < Vector2i.Directions.Length; i++)
                {
                    Vector3i aroundArea = startPosition + (Vector3i)Vector2i.Directions[i];
                    posY = CalculateYPos(aroundArea);
                    if (posY > 0)
                    {
                        startPosition.x = aroundArea.x;
                        startPosition.z = aroundArea.z;
                        break;
                    }
                }
            }

            // If every nearby column failed, fall back to the raw height map value of the original
            // column.
            if (posY == 0)
            {
                posY = startChunk.HeightMap[localStartPos.x][localStartPos.z];
            }

            startPosition.y = posY;
            playerStartPos = Vector3i.Map2UnityPosition(startPosition);
            // Spawn world position stores Unity X negated back to map orientation; the bed
            // position of all -1 is set alongside it.
            _player.SpawnWorldPosition = new Vector3i(-(int)playerStartPos.Value.x, (int)playerStartPos.Value.y, (int)playerStartPos.Value.z);
            _player.SpawnBedPosition = new Vector3i(-1, -1, -1);
        }

        var playerStartPosCopy = playerStartPos.Value;
        var v3iPos = Vector3i.Unity2MapPosition(playerStartPosCopy);
        // Raises the position in 0.125 steps until the block and the one above it are transparent.
        // If y reaches 127 first, the adjusted position is discarded and the original is kept.
        while (!CheckPosition(v3iPos) && v3iPos.y < 127)
        {
            playerStartPosCopy += new Vector3(0, 0.125f);
            v3iPos = Vector3i.Unity2MapPosition(playerStartPosCopy);
        }
        if (v3iPos.y < 127)
        {
            playerStartPos = playerStartPosCopy;
        }

        // v3iPos is reused as the rounded integer position for the collision check below, even
        // when the upward search was abandoned.
        v3iPos.Set(Vector3i.RoundToInt(playerStartPosCopy.x),
            Vector3i.RoundToInt(playerStartPosCopy.y),
            Vector3i.RoundToInt(playerStartPosCopy.z));
        _player.SetPosition(playerStartPos.Value);


        // If any of the first four neighbouring blocks is an obstacle whose collision box overlaps
        // the player's box, the player is snapped to the rounded integer position.
        for (int i = 0; i < 4; i++)
        {
            Vector3i pos = v3iPos + Vector3i.Directions[i];
            BlockData block = _map.GetBlockData(pos);
            if (block.IsObstacle && _player.BoundingBox.IntersectWith(block.Block.GetCollisionBoundingBox(block, pos, _map)))
            {
                playerStartPos = (Vector3)v3iPos;
                _player.SetPosition(playerStartPos.Value);
                break;
            }
        }

        var startChunkletPos = Chunklet.ToChunkletPosition(startPosition);
        
        var lookBounds = new ChunkletsBounds3i(startChunkletPos, _lookDistance);
        var loadBounds = new Bounds2i((Vector2i)startChunkletPos, _lookDistance);
         // Rotation is carried over from the earlier snapshot; only the position is replaced.
         _prevTransform = new PlayerTransform { Position = (Vector3i)playerStartPos.Value, Rotation = _prevTransform.Rotation };

        yield return null;
        OnInitialBuildProgressChanged(_startOptimizerProgress);
        yield return null;

        var counter = 1;
        var processedPercent = 0;
        loadBounds.GetVectorsIntoList(ref _tempBoundsList);
        for (var i = 0; i < _tempBoundsList.Count; i++)
        {
            if (!Globals.IsMultiplayerMode)
            {
                LightComputer.ComputeRoughLightForChunk(_map.GetChunk(_tempBoundsList[i]));
            }
            // Progress fires only when the rounded-up percentage lands on a multiple of 25. With 9
            // chunks the percentages are 12, 23, 34 ... 89, 100, so only 100 is reported.
            int percent = Mathf.CeilToInt((float)counter++ / _tempBoundsList.Count * 100);
            if (percent != processedPercent && percent % 25 == 0)
            {
                processedPercent = percent;
                // Integer arithmetic: 25% gives 20 + 75/4 = 38, 50% gives 57, 75% gives 76 and
                // 100% gives 95; the cap keeps the value at 95 or below.
                int newProgress = _startOptimizerProgress + (_additiveProgress * percent / 25) / 4;
                if (newProgress > 95)
                {
                    OnInitialBuildProgressChanged(95);
                }
                else
                {
                    OnInitialBuildProgressChanged(newProgress);
                }
                yield return null;
            }
        }

        lookBounds.GetVectorsIntoList(ref _chunkletBoundsList);
        // Every non-stub chunklet in the look bounds is enabled and built synchronously, without
        // the frustum culling that Rebuild applies.
        for (var i = 0; i < _chunkletBoundsList.Count; i++)
        {
            var chunklet = _map.GetChunkletData(_chunkletBoundsList[i]);
            if (chunklet is ChunkletStub)
            {
                continue;
            }
            chunklet.Enable();
            chunklet.BuildSync(CardinalDirections.None);
        }

        ProgressBar.Instance.SetProgress(ProgressBar.Instance.Progress, Language.Get("MapGenerator_BUILDING_WORLD"));
        yield return new WaitForSeconds(2.0f);
        OnInitialBuildProgressChanged(100);
        // Resets the progress fields to their Init values for the next build.
        _startOptimizerProgress = 20;
        _additiveProgress = 75;
        yield return null;
        if (Globals.IsMultiplayerMode)
        {
            OnInitialBuildCompleted();
        }
        else
        {
            // In single player, completion is posted back to the main thread from a queued task,
            // and initial lighting is queued from that same task.
            ThreadProcessor.AddTask(
                () =>
                {
                    ThreadProcessor.AddTask(OnInitialBuildCompleted, ThreadProcessor.Priority.MainThread);
                    CalculateInitialLight((Vector2i)startChunkletPos);
                });
        }

        // Counts chunklet kinds in the look area for the log line below; the counts do not affect
        // loading.
        int solids = 0;
        int empties = 0;
        int surrBySolids = 0;
        int total = 0;

        lookBounds.GetVectorsIntoList(ref _chunkletBoundsList);
        for (var i = 0; i < _chunkletBoundsList.Count; i++)
        {
            var chunkletPos = _chunkletBoundsList[i];
            total ++;
            if (_map.GetChunkletData(chunkletPos).IsSolid)
            {
                solids ++;
            }
            if (_map.GetChunkletData(chunkletPos).IsEmpty)
            {
                empties ++;
            }
            if (_map.GetChunkletData(chunkletPos).IsSurroundedBySolids)
            {
                surrBySolids ++;
            }
        }
        Logger.Log(new[] {"Total: ", total.ToString(), ", empty: ", empties.ToString(), ", solids: ", solids.ToString(), ", surr: ", surrBySolids.ToString()});
    }

    /// <summary>
    /// Walks down the column from the height map top until the block below is the biome's top
    /// block, then requires the block at that height and the one above to be free of obstacles.
    /// Returns that height, or 0 when the column holds a wooden log, reaches the bottom, or has no
    /// room.
    /// </summary>
    private int CalculateYPos(Vector3i startPosition)
    {
        Vector2i startChunkPosition = Chunk.ToChunkPosition(startPosition);
        Chunk startChunk = _map.GetChunk(startChunkPosition);
        Vector3i localStartPos = Chunk.ToLocalPosition(startPosition);
        int posY = startChunk.HeightMap[localStartPos.x][localStartPos.z];
        while (posY > 0)
        {
            var blockData = startChunk.GetBlock(localStartPos.x, posY - 1, localStartPos.z);
            Block topBlock =
                BiomeGenBase.BiomeList[(int)startChunk.Biomes[localStartPos.x][localStartPos.z]].TopBlock;
            if (blockData.Id == BlockIdentifier.WoodenLog)
            {
                return 0; // not correct  startPosition !!!
            }
            if (blockData.IsEmpty)
            {
                posY--;
                continue;
            }
            // Any non-empty block other than the biome's top block, for example foliage, is
            // skipped so the player stands on real ground.
            if (topBlock != blockData.Block)
            {
                posY--;
                continue;
            }
            break;
        }

        if (posY > 0)
        {
            var curBlockData = startChunk.GetBlock(localStartPos.x, posY, localStartPos.z);
            if (!curBlockData.IsObstacle)
            {
                var upBlockData = startChunk.GetBlock(localStartPos.x, posY + 1, localStartPos.z);
                if (!upBlockData.IsObstacle)
                {
                    return posY;
                }
            }
        }
        return 0;
    }

    /// <summary>
    /// A position is usable when both the block and the one above it are transparent, which gives a
    /// two-block-high space.
    /// </summary>
    private bool CheckPosition(Vector3i pos)
    {
        var blockData = _map.GetBlockData(pos);
        var blockAboveData = _map.GetBlockData(pos + Vector3i.Up);
        return blockData.IsTransparent && blockAboveData.IsTransparent;
    }

    /// <summary>
    /// Disables every chunklet inside the load cube but outside the look cube. With the load radius
    /// one larger than the look radius, that is the outer one-chunklet shell.
    /// </summary>
    private void HideChunklets(PlayerTransform transform)
    {
        if (IsPlayerTransformChanged(transform))
        {
            return;
        }
        Vector3i centerPos = Chunklet.ToChunkletPosition(transform.Position);
        var lookBounds = new ChunkletsBounds3i(centerPos, _lookDistance);
        var loadBounds = new ChunkletsBounds3i(centerPos, _loadDistance);
        // Runs on the worker while InitialBuild may still walk _chunkletBoundsList on the main thread.
        var hiddenChunklets = new List<Vector3i>();
        loadBounds.Substract(lookBounds, ref hiddenChunklets);
        for (int i = 0; i < hiddenChunklets.Count; i++)
        {
            var chunklet = _map.GetChunkletData(hiddenChunklets[i]);
            chunklet.NearPlayer = false;
            chunklet.Disable();
        }
    }

    /// <summary>
    /// Returns null as soon as the player has moved on. Otherwise it returns visible chunklet
    /// positions in the order they were visited, nearest shell first, after loading their chunks,
    /// enabling them and building any empty mesh.
    /// </summary>
    private IEnumerable<Vector3i> VisualiseChunklets(PlayerTransform playerTransform)
    {
        if (IsPlayerTransformChanged(playerTransform))
        {
            return null;
        }
        Vector3i centerPos = Chunklet.ToChunkletPosition(playerTransform.Position);
        var visibleOrder = new List<Vector3i>();
        var lookBounds = new ChunkletsBounds3i(centerPos, _lookDistance);
        foreach (var chunkletPos in GetVisibleChunklets(playerTransform, lookBounds))
        {
            if (IsPlayerTransformChanged(playerTransform))
            {
                return null;
            }
            Load4ChunksAround((Vector2i)chunkletPos, playerTransform);
            if (IsPlayerTransformChanged(playerTransform))
            {
                return null;
            }
            visibleOrder.Add(chunkletPos);
            var chunklet = _map.GetChunkletData(chunkletPos);
            chunklet.Enable();

            // Only visible chunklets with no mesh that are not already building get a synchronous
            // build, so one chunklet is not built twice.
            if (chunklet.IsVisible && chunklet.IsMeshEmpty && !chunklet.IsBuilding)
            {
                if (IsPlayerTransformChanged(playerTransform))
                {
                    return null;
                }
                chunklet.BuildSync(CardinalDirections.None);
            }
        }
        return visibleOrder;
    }


    /// <summary>
    /// False as soon as any neighbour lies outside the map or is not loaded.
    /// </summary>
    private bool IsSurroundedByChunks(Vector2i chunkPosition)
    {
        for (int i = 0; i < Vector2i.Directions.Length; i++)
        {
            var dir = Vector2i.Directions[i];
            if (!_map.IsCorrectChunkPosition(chunkPosition + dir) || !_map.IsChunkPresent(chunkPosition + dir))
            {
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// Returns early when the transform is stale, and checks again before each neighbour, so
    /// outdated requests stop loading chunks.
    /// </summary>
    private void Load4ChunksAround(Vector2i position, PlayerTransform playerTransform)
    {
        if (IsPlayerTransformChanged(playerTransform))
        {
            return;
        }

        // load chunk if needed
        if (_map.IsCorrectChunkPosition(position) && !_map.IsChunkPresent(position))
        {
            var chunk = ChunkProvider.GetChunk(position);
            _map.SetChunk(chunk);
        }

        // load chunks around need for lightning
        for (int j = 0; j < Vector2i.Directions.Length; j++)
        {
            if (IsPlayerTransformChanged(playerTransform))
            {
                return;
            }

            var pos = position + Vector2i.Directions[j];
            if (_map.IsCorrectChunkPosition(pos) && !_map.IsChunkPresent(pos))
            {
                var chunk = ChunkProvider.GetChunk(pos);
                _map.SetChunk(chunk);
            }
        }
    }

    /// <summary>
    /// Loads the direct neighbours first, then the diagonals, giving the full ring around the
    /// chunk.
    /// </summary>
    private void Load8ChunksAround(Vector2i position, PlayerTransform playerTransform)
    {
        if (IsPlayerTransformChanged(playerTransform))
        {
            return;
        }
        Load4ChunksAround(position, playerTransform);
        for (int j = 0; j < Vector2i.DiagonalDirections.Length; j++)
        {
            if (IsPlayerTransformChanged(playerTransform))
            {
                return;
            }

            var pos = position + Vector2i.DiagonalDirections[j];
            if (_map.IsCorrectChunkPosition(pos) && !_map.IsChunkPresent(pos))
            {
                var chunk = ChunkProvider.GetChunk(pos);
                _map.SetChunk(chunk);
            }
        }
    }

    /// <summary>
    /// Walks hollow cube shells of growing distance around the player's chunklet, so nearer
    /// chunklets come first. Positions outside lookBounds or outside the frustum are skipped. The
    /// maximum distance is the Z extent plus one, so a 7-chunklet extent walks distances 0 through
    /// 8.
    /// </summary>
    private IEnumerable<Vector3i> GetVisibleChunklets(PlayerTransform playerTransform, ChunkletsBounds3i lookBounds)
    {
        int maxDistance = lookBounds.Max.Z - lookBounds.Min.Z + 1;
        var center = Chunklet.ToChunkletPosition(playerTransform.Position);
        for (var distance = 0; distance <= maxDistance; distance++)
        {
            if (IsPlayerTransformChanged(playerTransform))
            {
                break;
            }

            foreach (var chunkletPos in GetSurroundings(center, distance))
            {
                if (IsPlayerTransformChanged(playerTransform))
                {
                    break;
                }

                // A cube of half-size SIZE_X/2 around the chunklet centre is used for the frustum
                // test.
                var bounds = new Bounds3i(Chunklet.ToChunkletBounds(chunkletPos).Center, Chunklet.SIZE_X / 2);
                if (!lookBounds.Contains(chunkletPos) 
                    || !IsInCameraFrustrum(bounds))
                {
                    continue;
                }

                yield return chunkletPos;
            }
        }
    }

    /// <summary>
    /// Yields the centre, then square rings of growing level in the plane normal to axis
    /// normalIndex, filtered by bounds. The level-L ring holds 2(2L+1) + 2(2L-1) = 8L points; for
    /// example level 1 gives 8.
    /// </summary>
    private static IEnumerable<Vector3i> GetPlane(Vector3i center, int distance, int normalIndex, ChunkletsBounds3i bounds)
    {
        int indexA, indexB;
        if (normalIndex == 0)       // x
        {
            indexA = 1;
            indexB = 2;
        }
        else if (normalIndex == 1)  // y
        {
            indexA = 2;
            indexB = 0;
        }
        else                        // z
        {
            indexA = 0;
            indexB = 1;
        }

        yield return center;

        for (var level = 1; level <= distance; level++)
        {
            // top & bottom lines
            for (var a = -level; a <= level; a++)
            {
                Vector3i v = center;
                v[indexA] += a;
                v[indexB] += -level;

                if (bounds.Contains(v))
                {
                    yield return v;
                }

                v[indexB] += level * 2;
                if (bounds.Contains(v))
                {
                    yield return v;
                }
            }

            // left & right lines
            for (var a = -level + 1; a <= level - 1; a++)
            {
                Vector3i v = center;
                v[indexB] += a;
                v[indexA] += -level;

                if (bounds.Contains(v))
                {
                    yield return v;
                }

                v[indexA] += level * 2;
                if (bounds.Contains(v))
                {
                    yield return v;
                }
            }
        }
    }

    /// <summary>
    /// Tests the eight box corners, with X negated into Unity space. A corner counts only if it is
    /// on the positive side of every plane, and one such corner makes the box visible.
    /// </summary>
    private bool IsInCameraFrustrum(Bounds3i bound)
    {
        var points = new[]
        {
            new Vector3 { [0] = -bound.Min.x, [1] = bound.Min.y, [2] = bound.Min.z },
            new Vector3 { [0] = -bound.Min.x, [1] = bound.Min.y, [2] = bound.Max.z },
            new Vector3 { [0] = -bound.Min.x, [1] = bound.Max.y, [2] = bound.Min.z },
            new Vector3 { [0] = -bound.Min.x, [1] = bound.Max.y, [2] = bound.Max.z },
            new Vector3 { [0] = -bound.Max.x, [1] = bound.Min.y, [2] = bound.Min.z },
            new Vector3 { [0] = -bound.Max.x, [1] = bound.Min.y, [2] = bound.Max.z },
            new Vector3 { [0] = -bound.Max.x, [1] = bound.Max.y, [2] = bound.Min.z },
            new Vector3 { [0] = -bound.Max.x, [1] = bound.Max.y, [2] = bound.Max.z }
        };

        for (int i = 0; i < points.Length; i++)
        {
            bool shouldDisplay = true;

            // check point with each plane
            for (int j = 0; j < _cameraPlanes.Length; j++)
            {
                if (_cameraPlanes[j].GetSide(points[i]) == false)
                {
                    shouldDisplay = false;
                    break;
                }
            }

            if (shouldDisplay)
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Returns every position at exactly Chebyshev distance `distance`: two full Z faces, then X
    /// faces without their Z edges, then Y faces without either. For distance 1 that is 18 + 6 + 2
    /// = 26 = 3^3 - 1^3, which the final count check confirms.
    /// </summary>
    private static IEnumerable<Vector3i> GetSurroundings(Vector3i position, int distance)
    {
        if (distance < 0)
        {
            throw new ArgumentException("position");
        }
        if (distance == 0)
        {
            return new[] { position };
        }
        var list = new List<Vector3i>();
        for (var x = position.x - distance; x <= position.x + distance; x++)
        {
            for (var y = position.y - distance; y <= position.y + distance; y++)
            {
                list.Add(new Vector3i(x, y, position.z - distance));
                list.Add(new Vector3i(x, y, position.z + distance));
            }
        }
        for (var z = position.z - distance + 1; z <= position.z + distance - 1; z++)
        {
            for (var y = position.y - distance; y <= position.y + distance; y++)
            {
                list.Add(new Vector3i(position.x - distance, y, z));
                list.Add(new Vector3i(position.x + distance, y, z));
            }
        }
        for (var z = position.z - distance + 1; z <= position.z + distance - 1; z++)
        {
            for (var x = position.x - distance + 1; x <= position.x + distance - 1; x++)
            {
                list.Add(new Vector3i(x, position.y - distance, z));
                list.Add(new Vector3i(x, position.y + distance, z));
            }
        }
        var positionsCount = distance * 2 + 1;
        if (list.Count != positionsCount * positionsCount * positionsCount - (positionsCount - 2) * (positionsCount - 2) * (positionsCount - 2))
        {
            throw new InvalidOperationException("Surroundings count is incorrect");
        }
        return list;
    }

    /// <summary>
    /// _prevTransform is updated before queuing, so Update measures later movement from this point
    /// and does not queue the same rebuild again.
    /// </summary>
    private void Rebuild(PlayerTransform playerTransform)
    {
        _prevTransform = playerTransform;
        ThreadProcessor.AddTask(() =>
                                {
                                    RebuildTimer.StartAverageTimer();
                                    var loadBounds = GetLoadBounds(playerTransform.Position);
                                    // Resize returns the chunks that fell outside the new bounds;
                                    // saving them (single player only) and disposing them is
                                    // deferred to a BelowNormal task.
                                    var resizeMap = _map.Resize(loadBounds.Min, loadBounds.Max);
                                    if (resizeMap.Old.Count > 0)
                                    {
                                        ThreadProcessor.AddTask(() =>
                                                                {
                                                                    var count = 0;
                                                                    if (!Globals.IsMultiplayerMode)
                                                                    {
                                                                        ChunkProvider.SaveChunks(resizeMap.Old);
                                                                    }
                                                                    for (var i = 0; i < resizeMap.Old.Count; i++)
                                                                    {
                                                                        var chunk = resizeMap.Old[i];
                                                                        if (chunk != null)
                                                                        {
                                                                            chunk.Dispose();
                                                                            count++;
                                                                        }
                                                                    }
                                                                }, ThreadProcessor.Priority.BelowNormal);
                                    }

                                    // Hiding runs after visualising, and lighting runs only when
                                    // visualising finished without seeing a stale transform.
                                    var visibleOrder = VisualiseChunklets(playerTransform);
                                    HideChunklets(playerTransform);
                                    if (!Globals.IsMultiplayerMode && visibleOrder != null)
                                    {
                                        CalculateLight(playerTransform, visibleOrder);
                                    }
                                    RebuildTimer.StopAverageTimer();
                                });
    }

    /// <summary>
    /// Reduces the visible chunklets to distinct chunk columns and queues one Low priority lighting
    /// task per column. Each task re-checks staleness and loads all eight neighbours before
    /// lighting.
    /// </summary>
    private void CalculateLight(PlayerTransform transform, IEnumerable<Vector3i> visibleOrder)
    {
        if (IsPlayerTransformChanged(transform))
        {
            return;
        }

        var chunksPositions = (from pos in visibleOrder select(Vector2i)pos).Distinct();

        foreach (var chunkPosLocal in chunksPositions)
        {
            var local = chunkPosLocal;
            ThreadProcessor.AddTask(() =>
                                    {
                                        if (IsPlayerTransformChanged(transform))
                                        {
                                            return;
                                        }
                                        Load8ChunksAround(local, transform);
                                        LightComputer.ComputeLightForChunk(local, Chunklet.DirtyStatus.LightDirty);
                                    }, ThreadProcessor.Priority.Low);
        }
    }

    private Bounds PlayerLimit { get; set; }

    #region Callbacks

    private void OnInitialBuildCompleted()
    {
        ProgressBar.Instance.SetLabel("loading...");
        // invoke event for subscribers
        if (InitialBuildCompleted != null)
        {
            InitialBuildCompleted();
        }
    }

    #endregion

    #region Monobehaviour methods

    private void Awake()
    {
        _player = Player.Instance;
        // Single throws unless exactly one active Map is found.
        _map = NGUITools.FindActive<Map>().Single();
    }

    public void Start()
    {
        _prevTransform = new PlayerTransform
                         {
                             Position = _player.Position3i,
                             Rotation = _player.Rotation
                         };
    }

    /// <summary>
    /// Skipped while the player is missing or disabled. Otherwise a rebuild is started only when
    /// IsPlayerTransformChanged reports enough movement or rotation.
    /// </summary>
    private void Update()
    {
        if (_player == null || !_player.Enabled)
        {
            return;
        }
        var pos = _player.transform.position;
        pos.Set(Mathf.Clamp(_player.transform.position.x, PlayerLimit.min.x, PlayerLimit.max.x),
                Mathf.Clamp(_player.transform.position.y, PlayerLimit.min.y, PlayerLimit.max.y),
                Mathf.Clamp(_player.transform.position.z, PlayerLimit.min.z, PlayerLimit.max.z));

        if (!IsPlayerTransformChanged(_prevTransform))
        {
            return;
        }

        // Planes are refreshed here because the queued rebuild reads them later, on its own
        // schedule.
        _cameraPlanes = GeometryUtility.CalculateFrustumPlanes(Camera.main);
        Rebuild(new PlayerTransform
        {
            Position = _player.Position3i,
            Rotation = _player.Rotation
        });
    }

    /// <summary>
    /// Draws the look cube in green and the load area in yellow; the white player limit box is
    /// drawn only when the map is limited.
    /// </summary>
    private void OnDrawGizmos()
    {
        if (!Application.isPlaying)
        {
            return;
        }
        Gizmos.color = Color.green;
        var lookBounds = new ChunkletsBounds3i(Chunklet.ToChunkletPosition(_prevTransform.Position), _lookDistance);
        var min = Chunklet.ToChunkletBounds(lookBounds.Min);
        var max = Chunklet.ToChunkletBounds(lookBounds.Max);
        var unityBounds = Bounds3i.MapToUnityBounds(new Bounds3i(min.Min, max.Max));
        Gizmos.DrawWireCube(unityBounds.center, unityBounds.size);

        var loadBounds = GetLoadBounds(_player.Position3i);
        {
            var min1 = Chunklet.ToChunkletBounds((Vector3i)loadBounds.Min);
            var max1 = Chunklet.ToChunkletBounds(new Vector3i(loadBounds.Max.X, 7, loadBounds.Max.Z));
            var unityBounds1 = Bounds3i.MapToUnityBounds(new Bounds3i(min1.Min, max1.Max));
            Gizmos.color = Color.yellow;
            Gizmos.DrawWireCube(unityBounds1.center, unityBounds1.size);
        }

        if (_map != null && _map.Limits != Bounds2i.Infinite)
        {
            Gizmos.color = Color.white;
            var bounds = PlayerLimit;
            Gizmos.DrawWireCube(bounds.center, PlayerLimit.size);
        }
    }

    #endregion

    #region Private methods

    
    /// <summary>
    /// &amp;&amp; binds tighter than ||, so the result is true when the position differs and lands
    /// in another chunklet, or when the rotation differs by more than 30 degrees. Walking inside
    /// one chunklet, or turning 20 degrees, gives false.
    /// </summary>
    private bool IsPlayerTransformChanged(PlayerTransform playerTransform)
    {
        return playerTransform.Position != _player.Position3i &&
               Chunklet.ToChunkletPosition(playerTransform.Position) != Chunklet.ToChunkletPosition(_player.Position3i) ||
               playerTransform.Rotation != _player.Rotation && Quaternion.Angle(playerTransform.Rotation, _player.Rotation) > 30;
    }

    /// <summary>
    /// Queues lighting for the centre, then for each ring i from 1 to the look distance queues four
    /// positions per m in [-i, i): (i,m), (-i,-m), (m,-i), (-m,i). That covers the 8i cells of each
    /// ring once; for i = 1 those are all 8 neighbours.
    /// </summary>
    private void CalculateInitialLight(Vector2i chunkPos)
    {
        ThreadProcessor.AddTask(() =>
                                {
                                    LightComputer.ComputeLightForChunk(chunkPos, Chunklet.DirtyStatus.LightDirty);
                                }, ThreadProcessor.Priority.Low);

        for (int i = 1; i <= _lookDistance; i++)
        {
            for (int m = -i; m < i; m++)
            {
                // Copies of the loop variables, because a for-loop variable is shared by all
                // closures and the queued tasks would otherwise see its final value.
                int i1 = i;
                int m1 = m;
                ThreadProcessor.AddTask(() => {
                    LightComputer.ComputeLightForChunk(chunkPos + new Vector2i(i1, m1), Chunklet.DirtyStatus.LightDirty);
                }, ThreadProcessor.Priority.Low);
                ThreadProcessor.AddTask(() => {
                    LightComputer.ComputeLightForChunk(chunkPos + new Vector2i(-i1, -m1), Chunklet.DirtyStatus.LightDirty);
                }, ThreadProcessor.Priority.Low);
                ThreadProcessor.AddTask(() => {
                    LightComputer.ComputeLightForChunk(chunkPos + new Vector2i(m1, -i1), Chunklet.DirtyStatus.LightDirty);
                }, ThreadProcessor.Priority.Low);
                ThreadProcessor.AddTask(() => {
                    LightComputer.ComputeLightForChunk(chunkPos + new Vector2i(-m1, i1), Chunklet.DirtyStatus.LightDirty);
                }, ThreadProcessor.Priority.Low);
            }
        }
    }

    #endregion

    #region Other methods

    /// <summary>
    /// Returns a square of chunk positions with radius _loadDistance around the player's chunk, or
    /// the full map limits when the map is limited.
    /// </summary>
    private Bounds2i GetLoadBounds(Vector3i playerPos)
    {
        return !_isLoadAllMap ?
            new Bounds2i(Chunk.ToChunkPosition(playerPos), _loadDistance) :
            _mapLimits;
    }

    protected virtual void OnInitialBuildProgressChanged(int progress)
    {
        if (InitialBuildProgressChanged != null)
        {
            InitialBuildProgressChanged(progress);
        }
    }

    #endregion

    /// <summary>
    /// Snapshot of the player's integer position and rotation, compared with the live player to
    /// find out whether queued work is still current.
    /// </summary>
    private struct PlayerTransform
    {
        public Vector3i Position;

        public Quaternion Rotation;

        public override string ToString()
        {
            return string.Format("(PlayerTransform Pos = {0}, Rot = {1})", Position, Rotation);
        }
    }
}
