/*
 * Stores one 16x128x16 column of blocks for the map, split into eight 16-block-high chunklets,
 * along with per-column height and biome bytes and the entities, tile entities, ticking items and
 * particle sources that live in it. A chunk is built either as a stub, which has no block array
 * and ignores every mutation, or from pooled ChunkContent, whose arrays it uses directly and hands
 * back to the pool in Dispose. The content constructor scans the blocks once to seed each
 * chunklet's solid and empty counts, and SetBlock then keeps those counts current. Changes to
 * items and tile entities reach other code through static events shared by all chunks. The static
 * Map must be set before any chunk is built.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using Assets.Scripts.Map.Map;
using UnityEngine;

[DebuggerDisplay("[Chunk({Position.X}, {Position.Z}), Entities={Entities.Count}]")]
public class Chunk
{
    #region Const Fields

    /// <summary>
    /// Bit widths of each axis. Block indices are built by shifting coordinates by these, so the
    /// sizes below stay powers of two.
    /// </summary>
    public const byte SIZE_X_BITS = 4;
    public const byte SIZE_Y_BITS = 7;
    public const byte SIZE_Z_BITS = 4;

    /// <summary>
    /// Shift for the outermost coordinate in a flat index: it skips one full Y-by-Z layer of 128*16
    /// = 2048 blocks.
    /// </summary>
    public const byte SIZE_YZ_BITS = SIZE_Y_BITS + SIZE_Z_BITS;
    
    public const byte SIZE_X = 1 << SIZE_X_BITS; // 16
    public const byte SIZE_Y = 1 << SIZE_Y_BITS; // 128
    public const byte SIZE_Z = 1 << SIZE_Z_BITS; // 16

    public const int BLOCKS_COUNT = SIZE_Y*SIZE_Z*SIZE_X; // 128*16*16 = 32768

    #endregion

    #region Static Fields

    /// <summary>
    /// Shared by all chunks. InitChunk throws while it is null, and the constructors read its Seed
    /// to derive chunk seeds.
    /// </summary>
    public static Map Map;

    #endregion

    #region Non-Public Fields

    /// <summary>
    /// Flat block storage, null for stubs. When built from ChunkContent it is the pooled array
    /// itself, so writes land in the content.
    /// </summary>
    private readonly BlockData[] _blocks;

    /// <summary>
    /// When true, the block, entity, item and tile-entity mutators return without effect, and
    /// GetBlock yields the stub block.
    /// </summary>
    private readonly bool _isStub;

    /// <summary>
    /// Pooled content to return in Dispose. It is null for chunks built with the first constructor.
    /// </summary>
    private ChunkContent _content;

    #endregion

    #region Construction and Destruction

    /// <summary>
    /// Builds a chunk with its own freshly allocated arrays. A stub gets no block array, eight
    /// ChunkletStub slices and both light flags set. A real chunk starts with the flags cleared and
    /// eight ChunkletReal slices at y indices 0..7.
    /// </summary>
    public Chunk(Vector2i pos, bool isStub = false)
    {
        InitChunk(pos, GenerateChunkSeed(Map.Seed, pos));

        _isStub = isStub;
        LightCalculated = RoughLightCalculated = isStub;

        if (!isStub)
            _blocks = new BlockData[BLOCKS_COUNT];

        HeightMap = new byte[SIZE_X][];
        Biomes = new byte[SIZE_X][];
        for (var x = 0; x < SIZE_X; x++)
        {
            HeightMap[x] = new byte[SIZE_Z];
            Biomes[x] = new byte[SIZE_Z];
        }

        for (var i = 0; i < 8; i++)
            Chunklets[i] = isStub
                ? (Chunklet) new ChunkletStub(this)
                : new ChunkletReal(new Vector3i(pos.X, i, pos.Z), this);
    }

    /// <summary>
    /// Uses the seed derived from Map.Seed and the position, as the first constructor does.
    /// </summary>
    public Chunk(Vector2i pos, ChunkContent content) : this(pos, content, GenerateChunkSeed(Map.Seed, pos))
    {
    }

    /// <summary>
    /// Adopts the arrays of the given content rather than copying them, then builds the eight
    /// chunklets. It registers every block whose type needs random ticks through
    /// NotifyAddInteractableItem. It also collects particle-emitting blocks into a list that
    /// InitializeParticlesBlocks publishes later; that collection is skipped in multiplayer mode.
    /// </summary>
    public Chunk(Vector2i pos, ChunkContent content, int seed)
    {
        if (content == null)
            throw new ArgumentNullException("content");
        if (content.Blocks == null)
            throw new ArgumentNullException("blocks");
        if (content.HeightMap == null)
            throw new ArgumentNullException("heights");
        if (content.Biomes == null)
            throw new ArgumentNullException("biomes");

        InitChunk(pos, seed);

        _content = content;
        _blocks = content.Blocks;
        HeightMap = content.HeightMap;
        Biomes = content.Biomes;

        _loadedParticlesBlockList.Clear();
        for (var i = 0; i < 8; i++)
        {
            var chunklet = new ChunkletReal(new Vector3i(pos.X, i, pos.Z), this);
            var emptyBlocksCount = 0;
            var solidBlocksCount = 0;

            for (var blockLocZ = 0; blockLocZ < SIZE_Z; blockLocZ++)
            for (var blockLocX = 0; blockLocX < SIZE_X; blockLocX++)
            {
                // Finds the height just above the topmost non-empty block in this column, or 0 if
                // the whole column is empty. This scan repeats for each of the eight chunklets.
                var highest = SIZE_Y;

                while (highest > 0 && _blocks[blockLocX + ((highest - 1) << SIZE_Z_BITS) + (blockLocZ << SIZE_YZ_BITS)].IsEmpty)
                    highest--;

                // Chunklet i covers y from 16*i to 16*i+15, and everything at or above the column
                // top counts as empty. With highest = 40, chunklet 2 (32..47) gets endY = 40 and
                // adds 8 empties. Chunklet 3 gets endY = 48 and adds all 16, and chunklet 1 gets
                // endY = 32 and adds none.
                var startY = i << 4;
                var endY = Mathf.Clamp(highest, startY, startY + 16);

                emptyBlocksCount += startY + 16 - endY;

                // Below the top, a block counts as solid when it is not transparent, or as empty
                // when it is transparent with id 0. Other transparent blocks count as neither.
                for (var blockLocY = startY; blockLocY < endY; blockLocY++)
                {
                    var block = _blocks[blockLocX + (blockLocY << SIZE_Z_BITS) + (blockLocZ << SIZE_YZ_BITS)];
                    var blockId = block.Id;

                    if (!block.IsTransparent)
                        solidBlocksCount++;
                    else if (blockId == 0)
                        emptyBlocksCount++;

                    var b = BlockSet.Instance[blockId];

                    // Raised while still inside the constructor, before Chunklets[i] is assigned,
                    // so handlers see a chunk whose chunklets are only partly filled.
                    if (blockId != 0 && b != null && b.NeedsRandomTicks)
                        this.OnAddInteractableItem(b, ToWorldPosition(this.Position, blockLocZ, blockLocY, blockLocX));

                    if (Globals.IsMultiplayerMode || blockId == 0 || b == null || !b.NeedGenerateParticles)
                        continue;

                    // Stored with X inverted and published later by InitializeParticlesBlocks.
                    _loadedParticlesBlockList.Add(new InteractableItem(b, ToWorldPosition(this.Position, blockLocZ, blockLocY, blockLocX).InvertX()));
                }
            }

            chunklet.EmptyBlocksCount = emptyBlocksCount;
            chunklet.SolidBlocksCount = solidBlocksCount;

            Chunklets[i] = chunklet;
        }
    }

    /// <summary>
    /// These events are static, so one subscription hears every chunk, and the chunk is passed as
    /// an argument.
    /// </summary>
    public static event Action<InteractableItem, Chunk> NotifyAddNeedParticlesBlock;

    public static event Action<InteractableItem, Chunk> NotifyRemoveNeedParticlesBlock;

    public static event Action<Block, Vector3i, Chunk> NotifyAddInteractableItem;

    public static event Action<InteractableItem, Chunk> NotifyRemoveInteractableItem;

    public static event Action<TileEntity, Chunk> NotifyRemoveTileEntity;

    public static event Action<TileEntity, Chunk, Vector3i> NotifyAddTileEntity;

    #endregion

    #region Public Properties

    /// <summary>
    /// Set by SetBlock, and by RemoveEntity once no Mob remains. SetBlockLite leaves it untouched.
    /// </summary>
    public bool WasChanged { get; set; }

    /// <summary>
    /// Indexed [x][z]. CanBlockSeeTheSky compares y against it, and Dispose zeroes it.
    /// </summary>
    public byte[][] HeightMap { get; private set; }

    public byte[][] Biomes { get; private set; }

    public Chunklet[] Chunklets { get; private set; }

    public Vector2i Position { get; protected set; }

    public int Seed { get; private set; }

    public System.Random Randomizer { get; private set; }

    public List<Entity> Entities
    {
        get { return _entities; }
    }

    public List<TileEntity> TileEntities
    {
        get { return _tileEntities; }
    }

    public List<InteractableItem> InteractableItems
    {
        get { return _interactableItems; }
    }

    public List<InteractableItem> NeedParticlesBlockList
    {
        get { return _needParticlesBlockList; }
    }

    public bool LightCalculated { get; set; }

    public bool RoughLightCalculated { get; set; }

    /// <summary>
    /// Dispose sets Chunklets to null, so this becomes true after the first real Dispose. Stubs
    /// never become disposed.
    /// </summary>
    public bool IsDisposed
    {
        get { return Chunklets == null; }
    }

    #endregion

    #region Non-Public Fields

    private readonly List<Entity> _entities = new List<Entity>();
    private readonly List<TileEntity> _tileEntities = new List<TileEntity>();
    private readonly List<InteractableItem> _interactableItems = new List<InteractableItem>();

    private readonly List<InteractableItem> _needParticlesBlockList = new List<InteractableItem>();
    private readonly List<InteractableItem> _loadedParticlesBlockList = new List<InteractableItem>();

    #endregion

    #region Initialization

    /// <summary>
    /// Shared setup for both constructors. It allocates the eight chunklet slots and seeds
    /// Randomizer, so the same seed and position always give the same random sequence.
    /// </summary>
    private void InitChunk(Vector2i pos, int seed)
    {
        if (ReferenceEquals(Map, null))
            throw new ArgumentNullException("map");

        Chunklets = new Chunklet[8];
        Position = pos;
        Seed = seed;

        Randomizer = new System.Random(seed);
    }

    #endregion

    #region Public Methods

    /// <summary>
    /// Publishes the particle blocks collected by the content constructor on a ThreadProcessor
    /// task, raising NotifyAddNeedParticlesBlock for each one. The task then empties the list, so a
    /// later call after it has run publishes nothing.
    /// </summary>
    public void InitializeParticlesBlocks()
    {
        if (_loadedParticlesBlockList.Count == 0)
        {
            return;
        }

        ThreadProcessor.AddTask(() =>
        {
            for (int i = 0; i < _loadedParticlesBlockList.Count; i++)
            {
                this.OnAddNeedParticlesBlock(_loadedParticlesBlockList[i]);
            }
            _loadedParticlesBlockList.Clear();
        });
    }

    /// <summary>
    /// The On* methods only raise the matching static event when it has subscribers. They do not
    /// change this chunk's lists.
    /// </summary>
    public void OnAddNeedParticlesBlock(InteractableItem interactableItem)
    {
        if (NotifyAddNeedParticlesBlock != null)
            NotifyAddNeedParticlesBlock(interactableItem, this);
    }

    public void OnRemoveNeedParticlesBlock(InteractableItem interactableItem)
    {
        if (NotifyRemoveNeedParticlesBlock != null)
            NotifyRemoveNeedParticlesBlock(interactableItem, this);
    }

    private void OnAddInteractableItem(Block block, Vector3i position)
    {
        if (NotifyAddInteractableItem != null)
            NotifyAddInteractableItem(block, position, this);
    }

    private void OnRemoveInteractableItem(InteractableItem interactableItem)
    {
        if (NotifyRemoveInteractableItem != null)
            NotifyRemoveInteractableItem(interactableItem, this);
    }

    private void OnRemoveTileEntity(TileEntity tileEntity)
    {
        if (NotifyRemoveTileEntity != null)
            NotifyRemoveTileEntity(tileEntity, this);
    }

    public void OnAddTileEntity(TileEntity tileEntity, Vector3i position)
    {
        if (NotifyAddTileEntity != null)
            NotifyAddTileEntity(tileEntity, this, position);
    }

    #endregion

    #region Non-Public Methods

    /// <summary>
    /// Stub chunks ignore entities. The stub check comes before the null check, so a null entity on
    /// a stub does not throw.
    /// </summary>
    public void AddEntity(Entity entity)
    {
        if (_isStub)
            return;

        if (entity == null)
            throw new ArgumentNullException("entity");

        _entities.Add(entity);
    }

    public void RemoveEntity(Entity entity)
    {
        if (_isStub)
            return;

        if (ReferenceEquals(entity, null))
            throw new ArgumentNullException("entity");

        // The chunk is marked changed only when no Mob remains after the removal. While any Mob is
        // still present, the flag keeps its previous value.
        _entities.Remove(entity);

        foreach (var localEntity in Entities)
            if (localEntity is Mob)
                return;

        WasChanged = true;
    }

    /// <summary>
    /// Removes the first existing item at the same position, if any, before appending the new one.
    /// </summary>
    public void AddInteractableItem(InteractableItem interactableItem)
    {
        if (_isStub)
            return;

        for (int i = 0; i < _interactableItems.Count; i++)
        {
            var item = _interactableItems[i];
            if (item.Position == interactableItem.Position)
            {
                this.RemoveInteractableItem(item);
                break;
            }
        }
        _interactableItems.Add(interactableItem);
    }

    public void RemoveInteractableItem(InteractableItem interactableItem)
    {
        if (_isStub)
            return;

        _interactableItems.Remove(interactableItem);
    }

    /// <summary>
    /// Like AddInteractableItem, but it searches from the end of the list for an item at the same
    /// position.
    /// </summary>
    public void AddNeedParticlesBlock(InteractableItem interactableItem)
    {
        if (_isStub)
            return;

        for (int i = _needParticlesBlockList.Count - 1; i >= 0; i--)
        {
            var item = _needParticlesBlockList[i];
            if (item.Position == interactableItem.Position)
            {
                this.RemoveNeedParticlesBlock(item);
                break;
            }
        }
        _needParticlesBlockList.Add(interactableItem);
    }

    public void RemoveNeedParticlesBlock(InteractableItem interactableItem)
    {
        if (_isStub)
            return;

        _needParticlesBlockList.Remove(interactableItem);
    }

    public void SetBlock(BlockData block, Vector3i pos)
    {
        this.SetBlock(block, pos.x, pos.y,pos.z);
    }

    /// <summary>
    /// Writes one block and keeps the owning chunklet's counts current. y selects the chunklet as y
    /// &gt;&gt; 4, and any y outside 0..127 is ignored; x and z are not range-checked. The flat
    /// index is z + 16*y + 2048*x, so (x=1, y=2, z=3) lands at 3 + 32 + 2048 = 2083.
    /// </summary>
    public void SetBlock(BlockData block, int x, int y, int z)
    {
        if (_isStub)
            return;

        var chunkletIndex = y >> 4;
        if (chunkletIndex < 0 || chunkletIndex >= 8)
            return;

        var chunklet = Chunklets[chunkletIndex];

        var index = z + (y << SIZE_Z_BITS) + (x << SIZE_YZ_BITS);

        var oldBlock = _blocks[index];

        // Counts move only when the transparency or emptiness class changes. Swapping one solid
        // block for another leaves them as they are.
        if (oldBlock.IsTransparent && !block.IsTransparent)
            chunklet.SolidBlocksCount++;
        else if (!oldBlock.IsTransparent && block.IsTransparent)
            chunklet.SolidBlocksCount--;

        if (oldBlock.IsEmpty && !block.IsEmpty)
            chunklet.EmptyBlocksCount--;
        else if (!oldBlock.IsEmpty && block.IsEmpty)
            chunklet.EmptyBlocksCount++;

        _blocks[index] = block;

        WasChanged = true;
    }

    /// <summary>
    /// Stores the block only, with no y range check, no chunklet count update and no WasChanged
    /// flag.
    /// </summary>
    public void SetBlockLite(BlockData block, int x, int y, int z)
    {
        if (_isStub)
            return;

        var index = z + (y << SIZE_Z_BITS) + (x << SIZE_YZ_BITS);

        _blocks[index] = block;
    }

    public void SetBlockLite(BlockData block,Vector3i position)
    {
        this.SetBlockLite(block,position.x,position.y,position.z);
    }

    public BlockData GetBlock(Vector3i pos)
    {
        return this.GetBlock(pos.x,pos.y,pos.z);
    }

    /// <summary>
    /// Heights outside 0..127, and any read on a stub, return ChunkletStub.StubBlockData. x and z
    /// go into the index unchecked, so they must be local (0..15).
    /// </summary>
    public BlockData GetBlock(int x, int y, int z)
    {
        return y < 0 || y >= 128 || _isStub
            ? ChunkletStub.StubBlockData
            : _blocks[z + (y << SIZE_Z_BITS) + (x << SIZE_YZ_BITS)];
    }

    #endregion

    #region Helper Methods

    public static bool IsCorrectLocalPosition(Vector3i local)
    {
        return IsCorrectLocalPosition(local.x, local.y, local.z);
    }

    /// <summary>
    /// Masking keeps only the low bits, so a value passes only when it already lies in 0..15 for x
    /// and z or 0..127 for y. A negative value such as -1 becomes 15 and fails.
    /// </summary>
    public static bool IsCorrectLocalPosition(int x, int y, int z)
    {
        return (x & 15) == x && (y & 127) == y && (z & 15) == z;
    }

    public static Vector2i ToChunkPosition(Vector3i worldPos)
    {
        return ToChunkPosition(worldPos.x, worldPos.z);
    }

    public static Vector2i ToChunkPosition(Vector2i worldPos)
    {
        return ToChunkPosition(worldPos.X, worldPos.Z);
    }

    /// <summary>
    /// Arithmetic shift floors toward negative infinity: x = 17 gives chunk 1, and x = -1 gives
    /// chunk -1 rather than 0.
    /// </summary>
    public static Vector2i ToChunkPosition(int x, int z)
    {
        int chunkX = x >> 4;
        int chunkZ = z >> 4;

        return new Vector2i(chunkX, chunkZ);
    }

    public static Vector3i ToLocalPosition(Vector3i worldPos)
    {
        return ToLocalPosition(worldPos.x, worldPos.y, worldPos.z);
    }

    /// <summary>
    /// Masking wraps negative coordinates into the chunk: x = -1 gives 15, matching chunk -1 from
    /// ToChunkPosition. y passes through unchanged.
    /// </summary>
    public static Vector3i ToLocalPosition(int x, int y, int z)
    {
        int lX = x & 15;
        int lZ = z & 15;

        return new Vector3i(lX, y, lZ);
    }

    public static Vector3i ToWorldPosition(Vector2i chunkPosition, Vector3i localPosition)
    {
        return ToWorldPosition(chunkPosition, localPosition.x, localPosition.y, localPosition.z);
    }

    /// <summary>
    /// Inverse of the two conversions above: chunk -1 with local 15 gives (-16) + 15 = -1.
    /// </summary>
    public static Vector3i ToWorldPosition(Vector2i chunkPosition, int localX, int localY, int localZ)
    {
        int worldX = (chunkPosition.X << 4) + localX;
        int worldZ = (chunkPosition.Z << 4) + localZ;

        return new Vector3i(worldX, localY, worldZ);
    }

    #endregion

    #region IDisposable

    /// <summary>
    /// Tears down a real chunk once. It disposes entities, raises removal events for tile entities,
    /// interactable items and particle blocks, disposes the chunklets, resets height and biome
    /// data, and returns pooled content. The lists themselves are not cleared here. Walking each
    /// list from the end keeps the remaining indices valid if a callee removes entries.
    /// </summary>
    public void Dispose()
    {
        if (IsDisposed || _isStub)
            return;

        for (int i = Entities.Count - 1; i >= 0; i--)
            Entities[i].Dispose();

        for (int i = TileEntities.Count - 1; i >= 0; i--)
        {
            var tileEntity = TileEntities[i];
            this.OnRemoveTileEntity(tileEntity);
        }

        for (int i = InteractableItems.Count - 1; i >= 0; i--)
        {
            var interactableItem = InteractableItems[i];
            this.OnRemoveInteractableItem(interactableItem);
        }

        for (int i = NeedParticlesBlockList.Count - 1; i >= 0; i--)
        {
            var interactableItem = NeedParticlesBlockList[i];
            this.OnRemoveNeedParticlesBlock(interactableItem);
        }

        foreach (var c in Chunklets)
            c.Dispose();

        // Resets heights to 0 and biomes to Plains. This matters because these arrays may belong
        // to pooled ChunkContent that the next chunk reuses, and OnGetFromPool clears only the
        // blocks.
        for (var x = 0; x < SIZE_X; x++)
            for (var z = 0; z < SIZE_Z; z++)
            {
                HeightMap[x][z] = 0;
                Biomes[x][z] = BiomeGenBase.Plains.BiomeId;
            }

        // Marks the chunk disposed, so a repeat call returns early.
        Chunklets = null;

        if (_content != null) // a chunk made for an empty map slot holds no pooled content
            ChunkContent.Dispose(_content);
        _content = null;
    }

    #endregion

    #region Get/Set TileEntity

    /// <summary>
    /// Converts a world position to local coordinates and returns the first tile entity stored
    /// there, or null.
    /// </summary>
    public TileEntity GetChunkBlockTileEntity(Vector3i position)
    {
        var local = ToLocalPosition(position);

        for (int i = 0; i < _tileEntities.Count; i++)
        {
            TileEntity tileEntity = _tileEntities[i];
            if (tileEntity.X == local.x && tileEntity.Y == local.y && tileEntity.Z == local.z)
            {
                return tileEntity;
            }
        }
        return null;
    }

    public T GetChunkBlockTileEntity<T>(Vector3i position) where T : TileEntity
    {
        return GetChunkBlockTileEntity(position) as T;
    }

    /// <summary>
    /// Binds the tile entity to this chunk and stores it at the local form of the world position.
    /// </summary>
    public void AddTileEntity(TileEntity tileEntity, Vector3i position)
    {
        if (_isStub)
            return;

        if (tileEntity == null)
            throw new ArgumentNullException("tileEntity");

        tileEntity.Chunk = this;

        var local = ToLocalPosition(position);

        this.SetChunkBlockTileEntity(local.x, local.y, local.z, tileEntity);
    }

    public void RemoveTileEntity(TileEntity tileEntity)
    {
        if (_isStub)
            return;

        if (ReferenceEquals(tileEntity, null))
            throw new ArgumentNullException("tileEntity");

        _tileEntities.Remove(tileEntity);
    }

    /// <summary>
    /// Always writes the local coordinates into the tile entity, but stores it only when the block
    /// there has a tile entity. The first existing one at the same coordinates is replaced.
    /// </summary>
    public void SetChunkBlockTileEntity(int x, int y, int z, TileEntity tileEntity)
    {
        tileEntity.X = x;
        tileEntity.Y = y;
        tileEntity.Z = z;

        var block = GetBlock(x, y, z);
        if (block.Block == null || !block.HasTileEntity)
            return;

        for (var i = 0; i < _tileEntities.Count; i++)
        {
            TileEntity tileEntity1 = _tileEntities[i];
            if (tileEntity1.X == x && tileEntity1.Y == y && tileEntity1.Z == z)
            {
                this.RemoveTileEntity(tileEntity1);
                break;
            }
        }

        _tileEntities.Add(tileEntity);
    }

    /// <summary>
    /// Packs the position above the map seed by OR: X offset by 512 is shifted to bit 21, and Z
    /// offset by 512 to bit 11. For position (0, 0) that ORs 512 &lt;&lt; 21 = 2^30 and 512
    /// &lt;&lt; 11 = 2^20 into the map seed.
    /// </summary>
    public static int GenerateChunkSeed(int mapSeed, Vector2i pos)
    {
        return mapSeed | ((512 + pos.X) << 21) | ((512 + pos.Z) << 11);
    }

    #endregion

    /// <summary>
    /// Only blocks whose squared distance to the player is below 256, that is within 16 blocks,
    /// emit a particle.
    /// </summary>
    public void GenerateParticles(Vector3i playerPos)
    {
        for (int index = 0; index < NeedParticlesBlockList.Count; index++)
        {
            InteractableItem pos = NeedParticlesBlockList[index];
            if (playerPos.DistanceSquared(pos.Position) < 256)
            {
                InteractableItem interactableItem = NeedParticlesBlockList[index];
                interactableItem.Block.GenerateParticle(Map, NeedParticlesBlockList[index].Position);
            }
        }
    }

    /// <summary>
    /// Ticks each interactable item in list order.
    /// </summary>
    public void UpdateTick()
    {
        for (var i = 0; i < InteractableItems.Count; i++)
            InteractableItems[i].OnTick();
    }

    /// <summary>
    /// Appends every enabled entity other than the given one whose bounding box intersects the box.
    /// The list is not cleared first.
    /// </summary>
    public void GetEntitiesWithinAABBForEntity(Entity entity, AABB entityAABB, List<Entity> boundingBoxesList)
    {
        for (var i = 0; i < Entities.Count; i++)
        {
            Entity currentEntity = Entities[i];
            if (currentEntity != entity && currentEntity.Enabled && currentEntity.BoundingBox.IntersectWith(entityAABB))
            {
                boundingBoxesList.Add(currentEntity);
            }
        }
    }

    /// <summary>
    /// The type test uses IsInstanceOfType, so subclasses of classType match, and the querying
    /// entity itself is not excluded.
    /// </summary>
    public void GetEntitiesOfTypeWithinAABB(Type classType, AABB entityAABB, List<Entity> boundingBoxesList)
    {
        for (var i = 0; i < Entities.Count; i++)
        {
            Entity currentEntity = Entities[i];
            if (classType.IsInstanceOfType(currentEntity) && currentEntity.Enabled && currentEntity.BoundingBox.IntersectWith(entityAABB))
            {
                boundingBoxesList.Add(currentEntity);
            }
        }
    }

    /// <summary>
    /// True when y is at or above the stored height for that column. x and z must be local.
    /// </summary>
    public bool CanBlockSeeTheSky(Vector3i position)
    {
        return position.y >= HeightMap[position.x][position.z];
    }

    /// <summary>
    /// Unlike GetEntitiesOfTypeWithinAABB, this matches only the exact runtime type, so subclasses
    /// are skipped.
    /// </summary>
    public void GetEntitiesOfTypeWithinAAAB(Type type, AABB aabb, List<Entity> list)
    {
        for (var j = 0; j < Entities.Count; ++j)
        {
            Entity entity = Entities[j];

            if (type == entity.GetType() && entity.Enabled && entity.BoundingBox.IntersectWith(aabb))
            {
                list.Add(entity);
            }
        }
    }
}
