/*
 * Holds the voxel world as a grid of chunk columns and is the entry point for reading blocks,
 * editing them with lighting and height-map upkeep, and answering collision, fluid and entity
 * queries. Block lookups turn world coordinates into a chunk position and a local position, then
 * read from the chunk, with a one-entry chunk cache in front. Missing or out-of-range chunks and
 * chunklets are answered by static stub objects that are moved to the requested position on each
 * miss. Edits go through SetBlock, rebuild the affected chunklets and fire the Block* events.
 * `Init` must run before any grid lookup.
 */
using System.Collections;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using Assets.Scripts.Tools;
using UnityEngine;

[AddComponentMenu("Map/Map")]
public class Map : MonoBehaviour, IEnumerable<Chunk>
{
    public const int MaxBlockY = 128;
    /// <summary>
    /// Chunklet index y is valid only from 0 to MaxChunkletY - 1. GetChunkletData and
    /// IsCorrectChunkletPosition both test this range.
    /// </summary>
    public const int MaxChunkletY = 8;

    /// <summary>
    /// Max entity radius.
    /// </summary>
    public const float MaxEntityRadius = 2.0f;

    public ItemSet ItemSet;

    /// <summary>
    /// Stays null until Init runs. GetChunk, IsChunkPresent, Clear, Resize and the enumerator call
    /// into it without a null check, so they need Init first.
    /// </summary>
    private Grid<Chunk> _chunks;

    /// <summary>
    /// One list is cleared and refilled by both collision queries. The list they return is this
    /// same object, so a caller must copy it before the next query.
    /// </summary>
    private readonly List<AABB> _collidingBoundingBoxes = new List<AABB>();

    /// <summary>
    /// Holds the last chunk position looked up and its chunk. The int.MinValue sentinel matches no
    /// real position, so the first lookup always fills the cache.
    /// </summary>
    private readonly Tuple<Vector2i, Chunk> _chunkCache = new Tuple<Vector2i, Chunk>(new Vector2i(int.MinValue, int.MinValue), null);
    private SurvivalController _survivalController;
    /// <summary>
    /// Scratch list that Resize passes to Bounds2i.Substract twice, so it is not reallocated on
    /// every resize.
    /// </summary>
    private List<Vector2i> _tempBoundsList = new List<Vector2i>();

    /// <summary>
    /// Backing delegates for the events below. They are read directly by the Do* raisers and by
    /// OnSetBlock.
    /// </summary>
    private SetBlockDelegate _setBlockEvent;

    private System.Action<Vector3i, BlockData> _blockAdded;

    private System.Action<Vector3i, BlockData> _blockRemoved;

    private System.Action<Vector3i, List<ItemStack>, byte> _blockHarvested;

    private System.Action<Vector3i, BlockData> _blockActioned;

    IEnumerator IEnumerable.GetEnumerator() {
        return GetEnumerator();
    }

    public Vector2i MinChunk
    {
        get { return new Vector2i(_chunks.MinX, _chunks.MinZ); }
    }

    public Vector2i MaxChunk
    {
        get { return new Vector2i(_chunks.MaxX, _chunks.MaxZ); }
    }

    /// <summary>
    /// Текущий экземпляр. [HACK]
    /// </summary>
    public static Map Instance { get; private set; }

    public int Seed { get; private set; }

    public Bounds2i Limits { get; private set; }

    /// <summary>
    /// One stub chunk is shared by every miss. SetPosition moves it to each new request, so a stub
    /// returned earlier reports the position of the latest miss.
    /// </summary>
    private static StubChunk _stubChunk;

    public delegate void SetBlockDelegate(Vector3i cursorPosition, byte blockId,
                                            byte prevBlockId, byte blockData, byte prevBlockData);

    /// <summary>
    /// Synchronized accessors lock on this Map instance, so concurrent subscribe and unsubscribe
    /// calls cannot lose a handler. The four events below follow the same pattern.
    /// </summary>
    public event SetBlockDelegate SetBlockEvent {
        [MethodImpl(MethodImplOptions.Synchronized)]
        add {
            _setBlockEvent += value;
        }
        [MethodImpl(MethodImplOptions.Synchronized)]
        remove {
            _setBlockEvent -= value;
        }
    }

    public event System.Action<Vector3i, BlockData> BlockAdded {
        [MethodImpl(MethodImplOptions.Synchronized)]
        add {
            _blockAdded += value;
        }
        [MethodImpl(MethodImplOptions.Synchronized)]
        remove {
            _blockAdded -= value;
        }
    }

    public event System.Action<Vector3i, BlockData> BlockRemoved {
        [MethodImpl(MethodImplOptions.Synchronized)]
        add {
            _blockRemoved += value;
        }
        [MethodImpl(MethodImplOptions.Synchronized)]
        remove {
            _blockRemoved -= value;
        }
    }

    public event System.Action<Vector3i, List<ItemStack>, byte> BlockHarvested {
        [MethodImpl(MethodImplOptions.Synchronized)]
        add {
            _blockHarvested += value;
        }
        [MethodImpl(MethodImplOptions.Synchronized)]
        remove {
            _blockHarvested -= value;
        }
    }

    public event System.Action<Vector3i, BlockData> BlockActioned {
        [MethodImpl(MethodImplOptions.Synchronized)]
        add {
            _blockActioned += value;
        }
        [MethodImpl(MethodImplOptions.Synchronized)]
        remove {
            _blockActioned -= value;
        }
    }

    /// <summary>
    /// Public raiser for SetBlockEvent. It does nothing when no handler is subscribed. Nothing in
    /// Map itself calls it, so callers decide when the event fires.
    /// </summary>
    public void OnSetBlock(Vector3i cursorPosition, byte blockId, byte prevBlockId, byte blockData, byte prevBlockData)
    {
        if (_setBlockEvent != null) {
            _setBlockEvent(cursorPosition, blockId, prevBlockId, blockData, prevBlockData);
        }
    }

    public SurvivalController SurvivalController
    {
        get
        {
            // Only valid in survival mode. The first call adds the component to this GameObject
            // and caches it, and later calls return the same component.
            if (!Globals.IsSurvival)
                throw new System.InvalidOperationException("SurvivalController shouldn't be used in Creative mode!");

            return _survivalController ??
                   (_survivalController = gameObject.AddComponent<SurvivalController>());
        }
    }

    /// <summary>
    /// Enforces a single Map: a second Awake while Instance is set throws. It also hands this map
    /// to Entity, Chunk and Chunklet through their static Map fields. The shared stubs are created
    /// here, so every stub-returning lookup depends on Awake having run.
    /// </summary>
    private void Awake()
    {
        if (Instance == null)
        {
            Instance = this;
        }
        else
        {
            throw new System.InvalidOperationException();
        }

        Entity.Map = this;
        Chunk.Map = this;
        Chunklet.Map = this;
        _stubChunk = new StubChunk();
        _stubChunklet = new ChunkletStub(_stubChunk);
    }

    /// <summary>
    /// Coroutine that every second counts the visible chunklets across all chunks and writes the
    /// count into the GameObject name. It skips counting while the grid is not yet initialized.
    /// </summary>
    private IEnumerator MapStats()
    {
        while (true)
        {
            if (_chunks != null)
            {
                int visibles = 0;
                foreach (Chunk chunk in _chunks)
                {
                    for (int index = 0; index < chunk.Chunklets.Length; index++)
                    {
                        if (chunk.Chunklets[index].IsVisible)
                            visibles++;
                    }
                }

                name = string.Format("Map (visibles: {0})", visibles);
            }

            yield return new WaitForSeconds(1);
        }
    }

    private void OnDestroy()
    {
        // Clearing Instance lets a later Map pass the single-instance check in Awake.
        _chunks = null;
        Instance = null;
    }

    /// <summary>
    /// Initializes the map. Must be called once.
    /// </summary>
    public void Init(Bounds2i size, Bounds2i limits, int seed)
    {
        // The grid covers `size`, while Limits separately restricts which chunk positions count as
        // valid in IsCorrectChunkPosition and GetBlockData.
        _chunks = new Grid<Chunk>(size.Min, size.Max);
        Limits = limits;
        Seed = seed;
    }

    /// <summary>
    /// Fetches the chunklet (possibly a stub) and marks it dirty by priority, which is how edits
    /// queue chunklet rebuilds. The chunklet is returned so callers can flag its chunk as changed.
    /// </summary>
    private Chunklet Build(Vector3i chunkletPosition)
    {
        Chunklet chunklet = GetChunkletData(chunkletPosition);
        chunklet.SetPriorityDirty();
        return chunklet;
    }

    /// <summary>
    /// Gets the block data by specified location.
    /// </summary>
    /// <returns></returns>
    public BlockData GetBlockData(Vector3i pos)
    {
        return GetBlockData(pos.x, pos.y, pos.z);
    }

    /// <summary>
    /// Очистка состояния кэша чанка.
    /// </summary>
    public void ClearChunkCache()
    {
        // Resets the cache to the sentinel so the next GetBlockData re-fetches its chunk instead
        // of reusing the cached Chunk object.
        _chunkCache.First = new Vector2i(int.MinValue, int.MinValue);
        _chunkCache.Second = null;
    }

    /// <summary>
    /// Gets the block data by specified location.
    /// </summary>
    /// <returns></returns>
    public BlockData GetBlockData(int x, int y, int z)
    {
        // The lock serializes cache reads and updates, because First and Second must change
        // together.
        lock (_chunkCache)
        {
            var chunkPos = Chunk.ToChunkPosition(x, z);
            if (_chunkCache == null || chunkPos != _chunkCache.First)
            {
                // координаты отсутствуют в наборе карты
                if (!Limits.Contains(chunkPos))
                {
                    // Positions outside Limits return stub block data without updating the cache.
                    // The previously cached chunk stays cached.
                    return ChunkletStub.StubBlockData;
                }

                // Example: two lookups at x=3 and x=5 in the same chunk column find the cache hit
                // on the second call and skip GetChunk. A lookup in another column replaces the
                // entry.
                _chunkCache.First = chunkPos;
                _chunkCache.Second = GetChunk(chunkPos);
            }

            var localPos = Chunk.ToLocalPosition(x, y, z);
            return _chunkCache.Second.GetBlock(localPos);
        }
    }

    /// <summary>
    /// Gets the block by specified location.
    /// </summary>
    /// <returns></returns>
    public Block GetBlock(Vector3i pos)
    {
        return GetBlockData(pos).Block;
    }

    /// <summary>
    /// Gets the block by specified location.
    /// </summary>
    /// <returns></returns>
    public Block GetBlock(int x, int y, int z)
    {
        return GetBlockData(x, y, z).Block;
    }

    public BlockSet GetBlockSet()
    {
        return BlockSet.Instance;
    }

    #region Chunks

    /// <summary>
    /// Shared stub returned for any chunklet index outside 0..MaxChunkletY-1, repositioned on each
    /// such request.
    /// </summary>
    private static ChunkletStub _stubChunklet;

    public Chunklet GetChunkletData(Vector3i pos)
    {
        // Y outside the chunklet range takes the chunklet stub. A chunk outside grid or Limits, or
        // an empty slot, takes the stub chunk's chunklet at that y. Otherwise the real chunklet is
        // returned, or the chunklet stub if the chunk has no Chunklets array.
        if (pos.y < 0 || pos.y >= MaxChunkletY)
        {
            _stubChunklet.SetPosition(pos);
            return _stubChunklet;
        }

        if (!IsCorrectChunkPosition((Vector2i) pos) || _chunks.Get(pos.x, pos.z) == null)
        {
            _stubChunk.SetPosition((Vector2i) pos);
            return _stubChunk.Chunklets[pos.y];
        }

        return _chunks.Get(pos.x, pos.z).Chunklets != null ? 
            _chunks.Get(pos.x, pos.z).Chunklets[pos.y] : 
            _stubChunklet;
    }

    public bool IsCorrectChunkPosition(Vector2i position)
    {
        // A position is valid only when the grid exists, the index lies in the grid, and the
        // position is inside Limits.
        return _chunks != null && (_chunks.IsCorrectIndex(position) && Limits.Contains(position));
    }

    public bool IsCorrectChunkletPosition(Vector3i position)
    {
        return IsCorrectChunkPosition((Vector2i) position) && position.y >= 0 && position.y < MaxChunkletY;
    }

    /// <summary>
    /// Read-only lookup that never creates a chunk: an index off the grid or an empty slot gets the
    /// repositioned stub. Unlike IsCorrectChunkPosition, it does not consult Limits.
    /// </summary>
    public Chunk GetChunk(Vector2i chunkPos)
    {
        if (!_chunks.IsCorrectIndex(chunkPos))
        {
            _stubChunk.SetPosition(chunkPos);
            return _stubChunk;
        }

        var chunk = _chunks.Get(chunkPos.X, chunkPos.Z);
        if (chunk == null)
        {
            _stubChunk.SetPosition(chunkPos);
            return _stubChunk;
        }

        return chunk;
    }

    public bool IsChunkPresent(Vector2i position)
    {
        // True only for an in-grid slot that already holds a chunk. The entity and acceleration
        // queries use it to skip unloaded columns.
        return _chunks.IsCorrectIndex(position) && _chunks.Get(position) != null;
    }

    /// <summary>
    /// Creating lookup used by SetBlock: an empty in-range slot gets a new Chunk stored in the
    /// grid, so writes materialize chunks. Positions outside grid or Limits still get the stub
    /// chunk, so writes there land on the shared stub.
    /// </summary>
    public Chunk GetChunkInstance(Vector2i chunkPos)
    {
        if (!IsCorrectChunkPosition(chunkPos))
        {
            _stubChunk.SetPosition(chunkPos);
            return _stubChunk;
        }

        var chunk = _chunks.Get(chunkPos.X, chunkPos.Z);
        if (chunk == null)
        {
            chunk = new Chunk(chunkPos, false);
            _chunks.Set(chunk, chunkPos);
        }

        return chunk;
    }

    #endregion Chunks

    /// <summary>
    /// Removes the block with chunk update and neighbors.
    /// </summary>
    public bool RemoveBlock(Vector3i pos)
    {
        // Undestroyable blocks are left untouched and yield false. Otherwise the block becomes air
        // that keeps the old sky light and has block light 1.
        BlockData prev = GetBlockData(pos);

        if (prev.IsUndestroyable)
            return false;

        // Setting air block for destroyed block
        SetBlock(new BlockData { SkyLight = prev.SkyLight, BlockLight = 1 }, pos);
        // Fires after the write, so BlockRemoved listeners read the new air block but receive the
        // old data as an argument.
        DoBlockRemoved(pos, prev);

        for (int i = 0, count = Vector3i.Directions.Length; i < count; i++)
        {
            Vector3i direction = Vector3i.Directions[i];
            BlockData data = GetBlockData(pos + direction);
            // Neighbours whose Id is 255 are skipped entirely: they are neither marked nor
            // rebuilt.
            if (data.Id == 255)
                continue;

            if (!data.IsEmpty)
            {
                // WasModified
                data.FacesMask |= 1 << 6;
                // The modified FacesMask is written back with SetBlockLite rather than SetBlock.
                SetBlockLite(data, pos + direction);
            }

            // Each neighbour's chunklet is marked for rebuild even when the neighbour is empty,
            // since the removed block may sit on a chunklet border.
            Build(Chunklet.ToChunkletPosition(pos + direction));
        }

        // Rebuilds the chunklet holding the removed block and flags its chunk as changed.
        // SinglePlayerChunkProvider.SaveChunks uses that flag to decide what to save.
        Chunklet currentChunklet = Build(Chunklet.ToChunkletPosition(pos));
        currentChunklet.Chunk.WasChanged = true;

        Chunk chunk = GetChunk(Chunk.ToChunkPosition(pos));
        Vector3i inChunkPosition = Chunk.ToLocalPosition(pos);
        if (chunk != null)
        {
            //Update HeightMap
            byte heightMap = chunk.HeightMap[inChunkPosition.x][inChunkPosition.z];
            int yUp = pos.y - 1;

            if (pos.y + 1 == heightMap) //to prevent moving up if removed block isn't higher block in a column
            {
                // Example: with height 10 and the block at y=9 removed, yUp starts at 8. If y 8
                // and 7 are transparent and 6 is solid, the walk stops at 6 and the height becomes
                // 7. Light is then smoothed and recomputed for y 7 to 9.
                while (GetBlockData(pos.x, yUp, pos.z).IsTransparent)
                {
                    --yUp;
                }

                if (!GetBlockData(pos.x, yUp, pos.z).IsTransparent)
                    ++yUp;

                chunk.HeightMap[inChunkPosition.x][inChunkPosition.z] = (byte) yUp;

                // Every cell between the new and old column height is now open to the sky, so each
                // one is smoothed and recomputed.
                for (int y = yUp; y < heightMap; y++)
                {
                    LightComputer.Smooth(pos.x, y, pos.z, 14,
                        Chunklet.DirtyStatus.LightDirty);
                    Vector3i p = new Vector3i(pos.x, y, pos.z);
                    LightComputer.RecomputeLight(p, p);
                }
            }
            else
            {
                // When the removed block was not the top of its column, only the light at the
                // removed position and its nearby lights are recomputed.
                LightComputer.RecomputeLight(pos, pos);
                LightComputer.RecomputeNearestLights(pos);
            }
        }

        // Block light is recomputed later on the thread processor at below-normal priority. The
        // lambda captures `pos`.
        ThreadProcessor.AddTask(() => LightComputer.RecomputeBlockLight(pos),
            ThreadProcessor.Priority.BelowNormal);

        return true;
    }

    public void GetPositions(Ray worldRay, out Vector3i? point, out Vector3i? pointOut) {
        // Two raycasts that differ only by the boolean flag. PerformActionOnBlock and the first
        // result here use opposite settings.
        point = RayBoxCollision.Raycast(this, false, worldRay);
        pointOut = RayBoxCollision.Raycast(this, true, worldRay);
    }

    public void UseItem(Ray worldRay, ItemStack itemStack) {
        itemStack.OnItemUse(this, worldRay);
    }
        
    /// <summary>
    /// If nighbor blocks should return to regular live after pasting, digging a block.
    /// </summary>
    public void NotifyBlockChange(Vector3i position)
    {
        for (int count = 0, pCount = Vector3i.Directions.Length; count < pCount; count++)
        {
            Vector3i direction = Vector3i.Directions[count];

            Vector3i posDir = position + direction;
            Block block = GetBlock(posDir);
            if (block != null)
            {
                block.OnNeighborBlockChange(this, posDir);
            }
        }
    }

    /// <summary>
    /// Performs the player action on block.
    /// </summary>
    /// <returns><c>true</c>, if on block was performed, <c>false</c> otherwise.</returns>
    /// <param name="worldRay">World ray.</param>
    public bool PerformActionOnBlock(Ray worldRay)
    {
        Player player = Player.Instance;
        // Activation fails with false when nothing is hit or the hit has no Block.
        Vector3i? actionPosition = RayBoxCollision.Raycast(this, true, worldRay);

        if (actionPosition != null)
        {
            BlockData actionData = GetBlockData(actionPosition.Value);
            Block actionBlock = actionData.Block;

            if (actionBlock != null)
            {
                AABB actionBoxed = actionBlock.GetCollisionBoundingBox(actionData, actionPosition.Value, this);

                // A block whose collision box overlaps the player's bounding box is not activated.
                // Otherwise the block's own OnBlockActivated result is returned.
                if (!player.BoundingBox.IntersectWith(actionBoxed))
                {
                    return actionBlock.OnBlockActivated(this, actionPosition.Value, actionData.Data);
                }   
            }
        }

        return false;
    }

    /// <summary>
    /// Sets the block in world space.
    /// </summary>
    public Chunk SetBlock(BlockData block, Vector3i pos)
    {
        return SetBlock(block, pos.x, pos.y, pos.z);
    }

    /// <summary>
    /// Sets the block in world space.
    /// </summary>
    public Chunk SetBlock(BlockData block, int x, int y, int z)
    {
        // gets chunk
        Vector2i chunkPos = Chunk.ToChunkPosition(x, z);
        // Uses GetChunkInstance, so setting a block in an empty in-range slot creates the chunk.
        // The returned chunk may be the shared stub.
        Chunk chunk = GetChunkInstance(chunkPos);
        chunk.SetBlock(block, Chunk.ToLocalPosition(x, y, z));

        return chunk;
    }

    public bool SetBlockAndRecompute(BlockData blockDataToBuild, Vector3i pos, bool updateData = true)
    {
        // Same undestroyable guard as RemoveBlock.
        BlockData orig = GetBlockData(pos);

        if (orig.IsUndestroyable)
            return false;

        // Placing over empty doesn't change
        byte blockLight = 1;
        byte skyLight = 1;
        // Light values carry over only when both the old and the new block are transparent. Any
        // other pairing starts from 1 and 1 before the luminous override.
        if (orig.IsTransparent && blockDataToBuild.IsTransparent)
        {
            skyLight = orig.SkyLight;
            blockLight = orig.BlockLight;
        }

        Block block = blockDataToBuild.Block;
        if (block == null)
            return false;

        // A luminous block id replaces block light with its table value. The same value drives
        // SmoothBlockLight below.
        bool luminancable = BlockSet.Luminous.ContainsKey(blockDataToBuild.Id);
        if (luminancable)
        {
            blockLight = BlockSet.Luminous[blockDataToBuild.Id];
        }

        blockDataToBuild.BlockLight = blockLight;
        blockDataToBuild.SkyLight = skyLight;
        // The block is written before the events fire, so listeners read the new state. Placing
        // the same id counts as an action, and any other id counts as an addition. Passing
        // `updateData` false suppresses both events.
        Chunk chunk = SetBlock(blockDataToBuild, pos);
        if (updateData)
        {
            if (orig.Id == blockDataToBuild.Id)
                DoBlockActioned(pos, blockDataToBuild);
            else
                DoBlockAdded(pos, blockDataToBuild);
        }

        // Build current
        Chunklet currentChunklet = Build(Chunklet.ToChunkletPosition(pos));
        if (currentChunklet != null)
        {
            currentChunklet.Chunk.WasChanged = true;
        }

        for (int i = 0, count = Vector3i.Directions.Length; i < count; i++)
        {
            Vector3i direction = Vector3i.Directions[i];
            // Each neighbour's chunklet is rebuilt, because the new block can change faces visible
            // across chunklet borders.
            Build(Chunklet.ToChunkletPosition(pos + direction));
        }

        // Lighting and HeightMap
        if (chunk == null)
            return false;

        Vector3i inChunkPosition = Chunk.ToLocalPosition(pos);
        byte heightMap = chunk.HeightMap[inChunkPosition.x][inChunkPosition.z];
        int yUp = pos.y + 1;
        // An opaque block at or above the column height raises it to pos.y + 1. Example: height 5
        // and a solid block at y=7 give height 8, and light is recomputed for y 4 through 8.
        // Otherwise only nearby lights around `pos` are recomputed.
        if (!blockDataToBuild.IsTransparent && heightMap <= yUp) {
            chunk.HeightMap[inChunkPosition.x][inChunkPosition.z] = (byte) yUp;

            for (int y = heightMap - 1; y <= yUp; y++) {
                Vector3i p = new Vector3i(pos.x, y, pos.z);
                LightComputer.RecomputeLight(p, p);
                LightComputer.RecomputeNearestLights(p);
            }
        } else {
            LightComputer.RecomputeNearestLights(pos);
        }

        // A luminous block spreads its light outward starting at one below its own level. Other
        // blocks recompute light at `pos` and the surrounding block lights.
        if (luminancable) {
            LightComputer.SmoothBlockLight(pos, (byte) (blockLight - 1));
        } else {
            LightComputer.RecomputeLight(pos, pos);
            LightComputer.RecomputeNearestBlockLights(pos);
        }

        return true;
    }

    public void SetBlockLite(BlockData block, Vector3i pos)
    {
        // gets chunk
        Vector2i chunkPos = Chunk.ToChunkPosition(pos);
        // Uses GetChunk, so unlike SetBlock it never creates a chunk and writes to the stub for
        // missing ones.
        Chunk chunk = GetChunk(chunkPos);
        Vector3i localPosition = Chunk.ToLocalPosition(pos);

        chunk.SetBlockLite(block, localPosition.x, localPosition.y, localPosition.z);
    }

    public void SetChunk(Chunk chunk)
    {
        // Chunks outside grid or Limits are dropped without error. Particle blocks are initialized
        // only for stored chunks.
        if (IsCorrectChunkPosition(chunk.Position))
        {
            _chunks.Set(chunk, chunk.Position);
            chunk.InitializeParticlesBlocks();
        }
    }

    public void Clear()
    {
        _chunks.Clear();
    }

    public class ResizeResult
    {
        public List<Vector2i> New;

        public List<Chunk> Old;

        public ResizeResult()
        {
            New = new List<Vector2i>();
            Old = new List<Chunk>();
        }
    }

    public ResizeResult Resize(Vector2i min, Vector2i max)
    {
        Bounds2i oldBounds = new Bounds2i {Min = MinChunk, Max = MaxChunk};
        Bounds2i newBounds = new Bounds2i {Min = min, Max = max};

        // Only moving the window is supported: a different size throws before any state changes.
        if (oldBounds.Size != newBounds.Size)
        {
            throw new System.NotSupportedException("Change map size unsupported for now");
        }

        ResizeResult result = new ResizeResult();

        // Old chunks are read with GetChunk before _chunks.Resize runs, while the grid still holds
        // them. Doing this after the resize would return stubs or other chunks.
        oldBounds.Substract(newBounds, ref _tempBoundsList);
        for (int i = 0; i < _tempBoundsList.Count; i++)
        {
            result.Old.Add(GetChunk(_tempBoundsList[i]));
        }

        // The same scratch list is reused for the reverse difference, so the Old pass must finish
        // reading it first.
        newBounds.Substract(oldBounds, ref _tempBoundsList);
        for (int i = 0; i < _tempBoundsList.Count; i++)
        {
            result.New.Add(_tempBoundsList[i]);
        }

        _chunks.Resize(newBounds);

        return result;
    }

    private void DoBlockAdded(Vector3i pos, BlockData block)
    {
        if (_blockAdded != null) {
            _blockAdded(pos, block);
        }
    }

    private void DoBlockRemoved(Vector3i pos, BlockData block)
    {
        if (_blockRemoved != null) {
            _blockRemoved(pos, block);
        }
    }

    public void DoBlockHarvested(Vector3i pos, List<ItemStack> itemStacks, byte id)
    {
        if (_blockHarvested != null) {
            _blockHarvested(pos, itemStacks, id);
        }
    }

    private void DoBlockActioned(Vector3i pos, BlockData block)
    {
        if (_blockActioned != null) {
            _blockActioned(pos, block);
        }
    }

    public Chunk[,] Chunks {
        get {
            // Exposes the grid's backing array directly. Changes through it bypass SetChunk's
            // position checks.
            return _chunks.GridArray;
        }
    }

    public IEnumerator<Chunk> GetEnumerator() {
        return _chunks.GetEnumerator();
    }

    public List<AABB> GetAllCollidingBoundingBoxes(AABB entityAABB)
    {
        _collidingBoundingBoxes.Clear();
        // The X range is taken from the negated AABB X extents. Example: MinX -3.2 and MaxX -1.5
        // give minX 1 and maxX 4.
        int minX = Mathf.FloorToInt(-entityAABB.MaxX);
        int maxX = Mathf.FloorToInt(-entityAABB.MinX + 1f);
        // The +1 on each maximum includes a partially covered cell. Example: MinY 2.5 and MaxY 4.2
        // give minY 2 and maxY 5, and the loop starts one layer lower at 1.
        int minY = Mathf.FloorToInt(entityAABB.MinY);
        int maxY = Mathf.FloorToInt(entityAABB.MaxY + 1f);
        int minZ = Mathf.FloorToInt(entityAABB.MinZ);
        int maxZ = Mathf.FloorToInt(entityAABB.MaxZ + 1f);

        for (int ix = minX; ix <= maxX; ix++)
        {
            for (int iz = minZ; iz <= maxZ; iz++)
            {
                for (int iy = minY - 1; iy <= maxY; iy++)
                {
                    Block block = GetBlock(ix, iy, iz);

                    if (block != null)
                    {
                        // A null entity is passed here. GetCollidingBoundingBoxes is the same scan
                        // but forwards the querying entity.
                        block.AddCollisionBoxesToList(this, ix, iy, iz, entityAABB, _collidingBoundingBoxes, null);
                    }
                }
            }
        }

        return _collidingBoundingBoxes;
    }

    public List<AABB> GetCollidingBoundingBoxes(Entity entity, AABB entityAABB)
    {
        _collidingBoundingBoxes.Clear();
        // Same ranges as GetAllCollidingBoundingBoxes, including the mirrored X and the extra
        // layer below minY.
        int minX = Mathf.FloorToInt(-entityAABB.MaxX);
        int maxX = Mathf.FloorToInt(-entityAABB.MinX + 1f);
        int minY = Mathf.FloorToInt(entityAABB.MinY);
        int maxY = Mathf.FloorToInt(entityAABB.MaxY + 1f);
        int minZ = Mathf.FloorToInt(entityAABB.MinZ);
        int maxZ = Mathf.FloorToInt(entityAABB.MaxZ + 1f);

        for (int ix = minX; ix <= maxX; ix++)
        {
            for (int iz = minZ; iz <= maxZ; iz++)
            {
                for (int iy = minY - 1; iy <= maxY; iy++)
                {
                    Block block = GetBlock(ix, iy, iz);

                    if (block != null)
                    {
                        block.AddCollisionBoxesToList(this, ix, iy, iz, entityAABB, _collidingBoundingBoxes, entity);
                    }
                }
            }
        }

        return _collidingBoundingBoxes;
    }

    public List<Entity> GetEntitiesWithinAABBExcludingEntity(Entity entity, AABB entityAABB)
    {
        List<Entity> outList = new List<Entity>();
        // The box is widened by MaxEntityRadius on X and Z, so entities stored in a neighbouring
        // chunk can still be found. Block coordinates are then turned into chunk positions through
        // Chunk.ToChunkPosition.
        int chunkMinX = Mathf.FloorToInt(-entityAABB.MaxX - MaxEntityRadius);
        int chunkMaxX = Mathf.FloorToInt(-entityAABB.MinX + MaxEntityRadius);
        int chunkMinZ = Mathf.FloorToInt(entityAABB.MinZ - MaxEntityRadius);
        int chunkMaxZ = Mathf.FloorToInt(entityAABB.MaxZ + MaxEntityRadius);

        Vector2i chunkMinPosition = Chunk.ToChunkPosition(chunkMinX, chunkMinZ);
        Vector2i chunkMaxPosition = Chunk.ToChunkPosition(chunkMaxX, chunkMaxZ);

        Vector2i position = new Vector2i();
        for (int i = chunkMinPosition.X; i <= chunkMaxPosition.X; i++)
        {
            for (int j = chunkMinPosition.Z; j <= chunkMaxPosition.Z; j++)
            {
                position.Set(i, j);

                // Chunks not already in the grid are skipped, so entities are never looked up on
                // the stub chunk.
                if (IsChunkPresent(position))
                {
                    Chunk chunk = GetChunk(position);
                    chunk.GetEntitiesWithinAABBForEntity(entity, entityAABB, outList);
                }
            }
        }

        return outList;
    }

    public List<Entity> GetEntitiesWithinAABB(System.Type classType, AABB entityAABB)
    {
        List<Entity> outList = new List<Entity>();
        // Same chunk range as GetEntitiesWithinAABBExcludingEntity, but each chunk filters by type
        // rather than excluding an entity.
        int chunkMinX = Mathf.FloorToInt(-entityAABB.MaxX - MaxEntityRadius);
        int chunkMaxX = Mathf.FloorToInt(-entityAABB.MinX + MaxEntityRadius);
        int chunkMinZ = Mathf.FloorToInt(entityAABB.MinZ - MaxEntityRadius);
        int chunkMaxZ = Mathf.FloorToInt(entityAABB.MaxZ + MaxEntityRadius);

        Vector2i chunkMinPosition = Chunk.ToChunkPosition(chunkMinX, chunkMinZ);
        Vector2i chunkMaxPosition = Chunk.ToChunkPosition(chunkMaxX, chunkMaxZ);

        Vector2i position = new Vector2i();
        for (int i = chunkMinPosition.X; i <= chunkMaxPosition.X; i++)
        {
            for (int j = chunkMinPosition.Z; j <= chunkMaxPosition.Z; j++)
            {
                position.Set(i, j);

                if (IsChunkPresent(position))
                {
                    Chunk chunk = GetChunk(position);
                    chunk.GetEntitiesOfTypeWithinAABB(classType, entityAABB, outList);
                }
            }
        }

        return outList;
    }

    public bool CheckAverageLength(int x, int y, int z)
    {
        BlockData blockData = GetBlockData(x, y, z);
        if (blockData.Block == null)
            return false;

        AABB blockAABB = blockData.Block.GetCollisionBoundingBox(blockData, x, y, z, this);
        // True only when the block exists, has a collision box, and that box's average edge length
        // is at least 1.
        return blockAABB != null && blockAABB.GetAverageEdgeLength() >= 1.0f;
    }

    internal bool IsAnyLiquid(AABB entityAABB)
    {
        // Bounds here are rounded rather than floored. When MinX, MinY or MinZ is negative, the
        // matching lower bound is widened by one.
        int minX = Vector3i.RoundToInt(-entityAABB.MaxX);
        int maxX = Vector3i.RoundToInt(-entityAABB.MinX);
        int minY = Vector3i.RoundToInt(entityAABB.MinY);
        int maxY = Vector3i.RoundToInt(entityAABB.MaxY);
        int minZ = Vector3i.RoundToInt(entityAABB.MinZ);
        int maxZ = Vector3i.RoundToInt(entityAABB.MaxZ);

        if (entityAABB.MinX < 0.0f) minX--;
        if (entityAABB.MinY < 0.0f) minY--;
        if (entityAABB.MinZ < 0.0f) minZ--;

        for (int ix = minX; ix <= maxX; ix++)
        {
            for (int iy = minY; iy <= maxY; iy++)
            {
                for (int iz = minZ; iz <= maxZ; iz++)
                {
                    Block block = GetBlock(ix, iy, iz);
                    // Returns on the first block whose material is liquid.
                    if (block != null && block.Material.Liquid)
                        return true;
                }
            }
        }

        return false;
    }

    public bool IsMaterialInAABB(AABB entityAABB, BlockMaterial blockMaterial)
    {
        // Same rounded bounds as IsAnyLiquid, but without the extra widening for negative
        // minimums.
        int minX = Vector3i.RoundToInt(-entityAABB.MaxX);
        int maxX = Vector3i.RoundToInt(-entityAABB.MinX);
        int minY = Vector3i.RoundToInt(entityAABB.MinY);
        int maxY = Vector3i.RoundToInt(entityAABB.MaxY);
        int minZ = Vector3i.RoundToInt(entityAABB.MinZ);
        int maxZ = Vector3i.RoundToInt(entityAABB.MaxZ);

        for (int ix = minX; ix <= maxX; ix++)
        {
            for (int iy = minY; iy <= maxY; iy++)
            {
                for (int iz = minZ; iz <= maxZ; iz++)
                {
                    Block block = GetBlock(ix, iy, iz);

                    if (block != null && block.Material == blockMaterial)
                    {
                        return true;
                    }
                }
            }
        }

        return false;
    }

    public bool HandleMaterialAcceleration(AABB aabb, BlockMaterial blockMaterial, Entity entity)
    {
        int minX = Vector3i.RoundToInt(-aabb.MaxX);
        int maxX = Vector3i.RoundToInt(-aabb.MinX);
        int minY = Vector3i.RoundToInt(aabb.MinY);
        int maxY = Vector3i.RoundToInt(aabb.MaxY);
        int minZ = Vector3i.RoundToInt(aabb.MinZ);
        int maxZ = Vector3i.RoundToInt(aabb.MaxZ);
        bool isInMaterial = false;
        Vector3 velocity = new Vector3();

        for (int ix = minX; ix <= maxX; ix++)
        {
            for (int iy = minY; iy <= maxY; iy++)
            {
                for (int iz = minZ; iz <= maxZ; iz++)
                {
                    // Cells whose chunk column is not loaded are skipped before any block lookup.
                    if (!IsChunkPresent(Chunk.ToChunkPosition(ix, iz)))
                    {
                        continue;
                    }

                    Block block = GetBlock(ix, iy, iz);

                    if (block != null && block.Material == blockMaterial)
                    {
                        isInMaterial = true;
                        // Each matching block adds its own push to the running velocity sum.
                        block.VelocityToAddToEntity(this, ix, iy, iz, entity, ref velocity);
                    }
                }
            }
        }

        // Only the direction of the summed push is used. Example: a sum of (3,0,4) normalizes to
        // (0.6,0,0.8) and adds (0.0084,0,0.0112) to Motion. The result is true if any block
        // matched, even when the pushes cancel to zero.
        if (velocity.magnitude > 0.0f)
        {
            velocity = velocity.normalized;
            entity.Motion += velocity * 0.014f * 1.0f;
        }

        return isInMaterial;
    }

    public PathEntity GetEntityPathToXYZ(Entity entity, int x, int y, int z, float searchRange,
        bool canPassOpenWoodenDoors, bool canPassClosedWoodenDoors, bool avoidsWater, bool canSwim)
    {
        // A fresh PathFinder is built per request, so the movement flags apply only to this
        // search.
        PathFinder pathFinder = new PathFinder(this, canPassOpenWoodenDoors, canPassClosedWoodenDoors, avoidsWater, canSwim);
        PathEntity pathEntity = pathFinder.CreateEntityPathTo(entity, x, y, z, searchRange);
        return pathEntity;
    }

    public PathEntity GetPathEntityToEntity(Entity fromEntity, Entity toEntity, float searchRange, bool canPassOpenWoodenDoors,
        bool canPassClosedWoodenDoors, bool avoidsWater, bool canSwim)
    {
        PathFinder pathFinder = new PathFinder(this, canPassOpenWoodenDoors, canPassClosedWoodenDoors, avoidsWater, canSwim);
        PathEntity pathEntity = pathFinder.CreateEntityPathTo(fromEntity, toEntity, searchRange);
        return pathEntity;
    }

    public Entity FindNearestEntityWithinAABB(System.Type classType, AABB aabb, Entity entity)
    {
        List<Entity> entityList = this.GetEntitiesWithinAABB(classType, aabb);
        Entity nearestEntity = null;
        float nearestEntityDistanceSq = float.MaxValue;

        for (int i = 0; i < entityList.Count; i++)
        {
            Entity tempEntity = entityList[i];

            if (tempEntity != entity)
            {
                // The querying entity is skipped. Using <= means a tie goes to the later list
                // entry, and the result is null when no other entity is found.
                float distnaceSq = entity.GetDistanceSqrToEntity(tempEntity);

                if (distnaceSq <= nearestEntityDistanceSq)
                {
                    nearestEntity = tempEntity;
                    nearestEntityDistanceSq = distnaceSq;
                }
            }
        }

        return nearestEntity;
    }

    public bool CanBlockSeeTheSky(int x, int y, int z)
    {
        // Delegates to the owning chunk. A column without a chunk is answered by the stub chunk.
        return GetChunk(Chunk.ToChunkPosition(x, z)).CanBlockSeeTheSky(Chunk.ToLocalPosition(x, y, z));
    }

    public bool CanBlockSeeTheSky(Vector3i position)
    {
        return CanBlockSeeTheSky(position.x, position.y, position.z);
    }

    public List<Entity> SelectEntitiesWithinAABB(System.Type type, AABB aabb)
    {
        // Pads the box by MaxEntityRadius, scales X and Z by 1/16 and floors to get chunk indices.
        // Only chunks already present in that range are queried.
        int chunkMinX = Mathf.FloorToInt((-aabb.MaxX - MaxEntityRadius) / 16.0f);
        int chunkMaxX = Mathf.FloorToInt((-aabb.MinX + MaxEntityRadius) / 16.0f);
        int chunkMinZ = Mathf.FloorToInt((aabb.MinZ - MaxEntityRadius) / 16.0f);
        int chunkMaxZ = Mathf.FloorToInt((aabb.MaxZ + MaxEntityRadius) / 16.0f);
        List<Entity> outList = new List<Entity>();

        for (int _x = chunkMinX; _x <= chunkMaxX; _x++)
        {
            for (int _z = chunkMinZ; _z <= chunkMaxZ; _z++)
            {
                Vector2i chunkPosition = new Vector2i(_x, _z);

                if (IsChunkPresent(chunkPosition))
                {
                    Chunk chunk = GetChunk(chunkPosition);
                    chunk.GetEntitiesOfTypeWithinAAAB(type, aabb, outList);
                }
            }
        }

        return outList;
    }
}
