/*
 * Describes one kind of block in a voxel map: physical properties, per-face texture rectangles
 * from an atlas, what it drops, how it breaks, which faces need drawing, its collision box and ray
 * hits. A block is built with the constructor and configured through chainable setters.
 * Init(ItemSet) then picks the atlas that SetFaces converts tile coordinates against. SetFaces
 * fills the six face rectangles that GetFace returns. The collision box negates the X coordinate,
 * and BreakBlock matches particle entries by an X-inverted position.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class Block
{
    /// <summary>
    /// Texture rectangles for each cube face, filled through SetFace by SetFaces and returned by
    /// GetFace; each stays a default Rect until SetFaces runs.
    /// </summary>
    private Rect _forward;
    private Rect _back;
    private Rect _right;
    private Rect _left;
    private Rect _up;
    private Rect _down;

    /// <summary>
    /// Transparent comes from the material and Translucent from whether the material is liquid;
    /// together they choose the atlas in Init.
    /// </summary>
    public Block(byte id, BlockMaterial material)
    {
        Id = id;
        Material = material;
        Transparent = material.Transparent;
        Slipperiness = 0.6F;
        CanProvidePower = false;
        Collidable = true;
        BlockContainer = false;
        Translucent = material.Liquid;
        IsCube = true;
        IconLocalYScale = 1.0f;
    }

    /// <summary>
    /// Padding added to the block size so the cursor outline sits slightly outside the block, e.g.
    /// a full cube gives a 1.01 cursor on each axis.
    /// </summary>
    private static readonly Vector3 DefaultCursorSize = new Vector3(0.01F, 0.01F, 0.01F);
    protected static readonly BlockSet BlockSet = BlockSet.Instance;

    /// <summary>
    /// Raised by OnBlockClicked with the block id, position and metadata; nothing is raised when no
    /// handler is attached.
    /// </summary>
    public static event Action<byte, Vector3i, byte> Clicked;

    /// <summary>
    ///     Id of 8 bit, up to Id 255 (0...255)
    /// </summary>
    public byte Id { get; private set; }

    public Atlas Atlas { get; protected set; }
    public int AtlasId { get; protected set; }

    public string Name { get; private set; }

    public BlockMaterial Material { get; private set; }

    public bool Transparent { get; protected set; }
    public bool Translucent { get; private set; }

    public float BlockHardness { get; protected set; }

    public float BlockResistance { get; protected set; }

    public bool BlockContainer { get; protected set; }

    public float Slipperiness { get; set; }
    public bool Collidable { get; private set; }
    public bool CanProvidePower { get; protected set; }
    public bool IsCube { get; protected set; }

    /// <summary>
    /// True when the runtime type implements ITileEntityProvider; HasTileEntity and
    /// CreateTileEntity depend on this.
    /// </summary>
    public bool TileProvider { get { return this is ITileEntityProvider; } }
    public bool NeedsRandomTicks { get; protected set; }

    public bool NeedGenerateParticles { get; protected set; }

    public Vector3[][] Vertices { get; private set; }

    public float IconLocalYScale { get; protected set; }

    public bool DontAddToPalette { get; private set; }

    /// <summary>
    ///     Setup the block after registering
    /// </summary>
    public virtual void Init(ItemSet itemSet)
    {
        // Translucent is checked first, so a liquid material goes to the translucent atlas
        // whatever its transparency.
        if (Translucent)
            Atlas = itemSet.AtlasTranslucent;
        else Atlas = Transparent ? itemSet.AtlasTransparent : itemSet.AtlasOpaque;
        // Index of the chosen atlas in the item set's atlas array, or -1 if it is not found there.
        AtlasId = Array.IndexOf(itemSet.GetAtlases(), Atlas);

        // Subclasses override InitVertices to supply non-cubic geometry; the base returns the
        // shared cube vertices.
        Vertices = InitVertices();
    }

    public Block SetResistance(float resistance)
    {
        // Stored value is three times the argument, and a later SetHardness can raise it again.
        BlockResistance = resistance*3.0F;
        return this;
    }

    public Block SetHardness(float hardness)
    {
        BlockHardness = hardness;

        // Resistance is raised to at least five times the hardness, so call order matters:
        // SetResistance(10) then SetHardness(2) keeps 30, while SetHardness(2) then
        // SetResistance(1) ends at 3.
        if (BlockResistance < hardness*5.0F)
            BlockResistance = hardness*5.0F;

        return this;
    }

    public Block SetBlockUnbreakable()
    {
        // A hardness of -1 is the unbreakable marker that CanBlockBreak and BreakBlock test.
        SetHardness(-1.0F);
        return this;
    }

    public Block SetName(string name)
    {
        Name = name;
        return this;
    }

    public virtual byte IdDropped(byte blockMetaData)
    {
        return Id;
    }

    public virtual int QuantityDropped()
    {
        return 1;
    }

    public virtual bool CanBePlaced(Map map, CardinalDirections side, Vector3i hitPosition)
    {
        // The target cell is the neighbour of the hit block on the given side; placement is
        // allowed when that cell holds no block or a replaceable material.
        Vector3i blockPos = hitPosition + side;

        Block block = map.GetBlock(blockPos);

        return block == null || block.Material.Replaceable;
    }

    public virtual void OnBlockAdded(Map map, int x, int y, int z)
    {
    }

    protected virtual void OnBlockClicked(byte blockId, Vector3i position, byte metadata)
    {
        if (Clicked != null)
            Clicked(blockId, position, metadata);
    }

    public virtual bool OnBlockActivated(Map map, Vector3i position, byte metadata)
    {
        return false;
    }

    public virtual void OnNeighborBlockChange(Map map, Vector3i position)
    {
    }

    public virtual List<ItemStack> GetDropBlocks(byte blockMetaData)
    {
        var result = new List<ItemStack>();
        // The dropped item is looked up by IdDropped, so a subclass that drops another id changes
        // the lookup; with no such item the list stays empty.
        Item itemDropped = ItemSet.Instance[IdDropped(blockMetaData)];

        if (itemDropped == null)
            return result;

        // Metadata is kept only for items with subtypes and is zeroed otherwise.
        byte meta = !itemDropped.HasSubtypes ? (byte)0 : blockMetaData;
        // Produces QuantityDropped separate stacks of size one, each built from this block.
        for (int i = 0; i < QuantityDropped(); i++)
        {
            var stackDropped = new ItemStack(this, 1, meta);
            result.Add(stackDropped);
        }

        return result;
    }

    public virtual void DropBlockAsItem(Map map, Vector3i position)
    {
        // Drops are computed from the metadata stored at the position and passed to the map
        // together with this block's id.
        map.DoBlockHarvested(position, GetDropBlocks(map.GetBlockData(position).Data), Id);
    }

    public void HarvestBlock(Map map, Vector3i position)
    {
        DropBlockAsItem(map, position);
    }

    /// <summary>
    ///     Ticks the block if it's been scheduled
    /// </summary>
    /// <param name="map">The world to execute all actions in</param>
    /// <param name="pos">Block position</param>
    public virtual void UpdateTick(Map map, Vector3i pos)
    {
    }

    public virtual void GenerateParticle (Map map, Vector3i pos)
    {
    }

    public virtual CubeFace TransformFace(CubeFace localFace, CardinalDirections dir)
    {
        return localFace;
    }

    public virtual Vector3i GetAlphaCoords(CubeFace face)
    {
        // Transparent blocks return zero; opaque blocks return the unit direction of the face,
        // taken by the face's numeric value from Vector3i.Directions.
        return Transparent ? Vector3i.Zero : Vector3i.Directions[(int) face];
    }

    public virtual Vector3 GetSize(BlockData blockData)
    {
        return Vector3.one;
    }

    /// <summary>
    /// The map-aware overloads fall back to the data-only ones, so a subclass can override either
    /// level.
    /// </summary>
    public virtual Vector3 GetSize(BlockData blockData, Map map, Vector3i position)
    {
        return GetSize(blockData);
    }

    public virtual Vector3 GetCollisionSize(BlockData blockData, Map map, Vector3i position)
    {
        return GetSize(blockData);
    }

    public virtual Vector3 GetCursorSize(BlockData blockData)
    {
        return GetSize(blockData) + DefaultCursorSize;
    }

    public virtual Vector3 GetCursorSize(BlockData blockData, Map map, Vector3i position)
    {
        return GetCursorSize(blockData);
    }

    public virtual Vector3 GetCenterOffset(BlockData blockData)
    {
        return Vector3.zero;
    }

    public virtual Vector3 GetCenterOffset(BlockData blockData, Map map, Vector3i position)
    {
        return GetCenterOffset(blockData);
    }

    public virtual Vector3 GetCursorCenterOffset(BlockData blockData, Map map, Vector3i position)
    {
        return GetCenterOffset(blockData, map, position);
    }

    protected Rect ConvertCoords(Atlas atlas, short x, short y, float scaleX = 1F, float scaleY = 1F)
    {
        return ConvertCoords(atlas, x, y, Vector2.zero, scaleX, scaleY);
    }

    protected Rect ConvertCoords(Atlas atlas, short x, short y, Vector2 offset, float scaleX = 1F, float scaleY = 1F)
    {
        // The atlas is treated as a 16 by 16 grid, with integer division giving the cell size. For
        // a 256-pixel atlas, tile (3, 2) covers pixels from (48, 32) with size 16 by 16, scaled by
        // scaleX and scaleY, before conversion to texture coordinates relative to the atlas size.
        int width = atlas.GetWidth();
        int height = atlas.GetHeight();
        int cellWidth = width/16;
        int cellHeight = height/16;
        return NGUIMath.ConvertToTexCoords(new Rect((x + offset.x)*cellWidth, (y + offset.y)*cellHeight,
            cellWidth*scaleX, cellHeight*scaleY), width, height);
    }

    protected virtual Vector3[][] InitVertices()
    {
        return CubicBlockBuilder.SimpleCubeVertices;
    }

    public virtual BlockMetaData GetMetaData(CardinalDirections direction, Map map, Vector3i cursorPos)
    {
        return new BlockMetaData();
    }

    public virtual bool Build(Vector3i localPos, Vector3i worldPos, Map map, MeshData mesh, bool onlyLight,
        BlockData blockData, Block block, CubeFace? onlyFace = null)
    {
        return CubicBlockBuilder.BuildSimpleCube(localPos, worldPos, map, mesh, onlyLight, blockData, block, onlyFace);
    }

    public virtual MeshData BuildTool(byte metaData = 0)
    {
        return CubicBlockBuilder.BuildCubeTool(this, metaData);
    }

    public virtual Vector3 DroppabelItemScale()
    {
        return new Vector3(0.3f, 0.3f, 0.3f);
    }

    /// <summary>
    /// Takes pairs of tile (x, y) coordinates. 2 values give all six slots the same pair. 4 values
    /// give slots 0 to 3 the first pair and slots 4 and 5 the second. 6 values give slots 0 to 3
    /// the first pair and separate pairs for slots 4 and 5. 12 values give each slot its own pair.
    /// Any other count throws.
    /// </summary>
    public virtual void SetFaces(params byte[] tc)
    {
        byte[] faces;
        switch (tc.Length)
        {
            case 6:
                faces = new[]
                {
                    tc[0], tc[1],
                    tc[0], tc[1],
                    tc[0], tc[1],
                    tc[0], tc[1],
                    tc[2], tc[3],
                    tc[4], tc[5]
                };
                break;

            case 4:
                faces = new[]
                {
                    tc[0], tc[1],
                    tc[0], tc[1],
                    tc[0], tc[1],
                    tc[0], tc[1],
                    tc[2], tc[3],
                    tc[2], tc[3],
                };
                break;
            case 2:
                faces = new[]
                {
                    tc[0], tc[1],
                    tc[0], tc[1],
                    tc[0], tc[1],
                    tc[0], tc[1],
                    tc[0], tc[1],
                    tc[0], tc[1],
                };
                break;
            case 12:
                faces = tc;
                break;

            default:
                throw new ArgumentOutOfRangeException("tc", "Block " + Name + " (" + Id + ") contains incompartible faces params!");
        }
        // Each face in CubicBlockBuilder.Faces reads its pair at indices face*2 and face*2+1, so
        // the face with value 4 reads elements 8 and 9. With six inputs those are tc[2] and tc[3].
        // Atlas must already be assigned by Init.
        for (int i = 0; i < CubicBlockBuilder.Faces.Length; i++)
            SetFace(ConvertCoords(Atlas, (short) faces[(int)CubicBlockBuilder.Faces[i]*2], (short) faces[(int)CubicBlockBuilder.Faces[i]*2 + 1]),
                CubicBlockBuilder.Faces[i]);
    }

    private void SetFace(Rect coord, CubeFace face)
    {
        // A face outside the six cases is ignored and no rectangle changes.
        switch (face)
        {
            case CubeFace.Front:
                _forward = coord;
                break;
            case CubeFace.Back:
                _back = coord;
                break;
            case CubeFace.Right:
                _right = coord;
                break;
            case CubeFace.Left:
                _left = coord;
                break;
            case CubeFace.Top:
                _up = coord;
                break;
            case CubeFace.Bottom:
                _down = coord;
                break;
        }
    }

    public virtual Rect GetPreviewFace(CubeFace face, byte metaData = 0)
    {
        return GetFace(face, CardinalDirections.North, metaData);
    }

    public virtual Rect GetFace(CubeFace face, CardinalDirections dir = CardinalDirections.North,
        byte metaData = 0)
    {
        // The requested face is first mapped by TransformFace for the given direction; the base
        // mapping returns it unchanged, and rotating subclasses override it.
        face = TransformFace(face, dir);
        switch (face)
        {
            case CubeFace.Front:
                return _forward;
            case CubeFace.Back:
                return _back;
            case CubeFace.Right:
                return _right;
            case CubeFace.Left:
                return _left;
            case CubeFace.Top:
                return _up;
            case CubeFace.Bottom:
                return _down;
            default:
                throw new ArgumentOutOfRangeException("face");
        }
    }

    public virtual CardinalDirections GetDirection(int direction)
    {
        return CardinalDirections.North;
    }

    public bool IsWater()
    {
        return Id == 8 || Id == 9;
    }

    public virtual bool IsPlacedRelativePlayer()
    {
        return true;
    }

    public bool CanBlockBreak()
    {
        // Hardness is compared approximately with the -1 marker set by SetBlockUnbreakable.
        return !Mathf.Approximately(BlockHardness, -1);
    }

    public virtual bool BreakBlock(Map map, Vector3i position, float? particlesLight = null)
    {
        // Unbreakable blocks return before the map is touched.
        if (Mathf.Approximately(BlockHardness, -1))
            return false;

        // Block data is read before removal so particles and the change notification still see the
        // old id and metadata.
        BlockData blockData = map.GetBlockData(position);

        if (particlesLight != null && BlockCrushParticles.Instance != null)
        {   
            BlockCrushParticles.Instance.ShowCrashParticles(position, blockData, particlesLight.Value);
        }

        map.RemoveBlock(position);
        // Notifies the map with the previous id, or 0 when the data has no block, and the previous
        // metadata.
        map.OnSetBlock(position, 0, blockData.Block != null ? blockData.Id : (byte)0, 0, blockData.Data);

        if (NeedGenerateParticles)
        {
            Vector2i chunkPos = Chunk.ToChunkPosition(position);
            Chunk chunk = map.GetChunk(chunkPos);
            int needParticlesCount = chunk.NeedParticlesBlockList.Count;
            // Entries in the particle list are compared against the X-inverted position.
            position = position.InvertX();
            // The count is read once and the loop breaks right after removal, so only the first
            // matching entry is removed and the loop does not continue over a list that has just
            // changed.
            for (int i = 0; i < needParticlesCount;i++ )
            {
                var interactableItem = chunk.NeedParticlesBlockList[i];
                if (interactableItem.Position == position)
                {
                    chunk.OnRemoveNeedParticlesBlock(interactableItem);
                    break;
                }
            }
        }

        return true;
    }

    public bool HasTileEntity(int metadata)
    {
        // The metadata argument is ignored; the answer depends only on TileProvider.
        return TileProvider;
    }

    public TileEntity CreateTileEntity(Map map)
    {
        return TileProvider ? ((ITileEntityProvider) this).CreateNewTileEntity(map) : null;
    }

    /// <summary>
    /// Returns a bit mask in which bit i marks the face toward Vector3i.Directions[i]; if only
    /// neighbours 0 and 3 are exposed, the mask is 1 | 8 = 9. With onlyFace set, only that face's
    /// bit can be set.
    /// </summary>
    public virtual byte GetVisibleFaces(BlockData blockData, Vector3i worldPos, Map map, CubeFace? onlyFace = null)
    {
        // face needs re-draw
        // bit flags that determine which side(s) of the block need redrawing
        byte updateMask = 0;
        Vector3i chunkPos = Chunk.ToLocalPosition(worldPos);
        Vector2i mapChunkPos = Chunk.ToChunkPosition(worldPos);
        Chunk chunk = map.GetChunk(mapChunkPos);

        for (int i = 0; i < Vector3i.Directions.Length; i++)
        {
            if (onlyFace != null && i != (int) onlyFace.Value)
                continue;

            BlockData neighborBlockData;
            Vector3i pos = chunkPos + Vector3i.Directions[i];
            // Neighbours inside the 16 by 128 by 16 chunk are read from the chunk directly, and
            // those outside from the map.
            if (pos.x >= 0 && pos.x < 16 &&
                pos.y >= 0 && pos.y < 128 &&
                pos.z >= 0 && pos.z < 16)
                neighborBlockData = chunk.GetBlock(pos);
            else neighborBlockData = map.GetBlockData(worldPos + Vector3i.Directions[i]); // get block data from neighbor chunk or air
            if (neighborBlockData.Id == 255) // chunk isn't generated yet or not allocated => RETN; don't draw
                continue;

            var slabNeighborBlock = neighborBlockData.Block as StoneSlabBlock;
            // A face is drawn when the neighbour is air (id 0), a transparent block with a
            // different id, or a single slab. Two adjacent transparent blocks of the same id
            // therefore hide their shared face.
            if (neighborBlockData.Id == 0 ||
                (neighborBlockData.IsTransparent && neighborBlockData.Id != blockData.Id) ||
                (slabNeighborBlock != null && !slabNeighborBlock.IsDoubleSlab))
            {
                updateMask |= (byte) (1 << i);
            }
        }
        return updateMask;
    }

    public Block SetDontAddToPalette()
    {
        DontAddToPalette = true;
        return this;
    }

    public virtual List<ItemStack> GetSubBlocks()
    {
        var result = new List<ItemStack>();
        // The base block offers a single stack of its id with metadata 0.
        result.Add(new ItemStack(Id, 1, 0));
        return result;
    }

    /// <summary>
    ///     Determines if this block can sustain the given plant placed on top of it
    /// </summary>
    /// <param name="map">Map to test in</param>
    /// <param name="x">X position of block</param>
    /// <param name="y">Y position of block</param>
    /// <param name="z">Z position of block</param>
    /// <param name="side">Side the plant is placed on</param>
    /// <param name="plant">The plant to check</param>
    /// <returns>True if the plant can grow on this block</returns>
    public bool CanSustainPlant(Map map, int x, int y, int z, CardinalDirections side, IPlantable plant)
    {
        plant.GetPlantId(map, x, y + 1, z);
        // The plant is queried for the cell above this block.
        EnumPlantType plantType = plant.GetPlantType(map, x, y + 1, z);

        var flower = plant as FlowerBlock;
        // A flower that accepts this block id succeeds before its plant type is considered.
        if (flower != null && flower.CanThisPlantGrowOnThisBlockId(Id))
            return true;

        switch (plantType)
        {
            case EnumPlantType.Crop:
                return Id == 60;
            case EnumPlantType.Plains:
                return Id == 2 || Id == 3;
            case EnumPlantType.Water:
                // Water plants need this very cell to hold water material with metadata 0.
                return map.GetBlock(x, y, z).Material == BlockMaterial.Water && map.GetBlockData(x, y, z).Data == 0;
            case EnumPlantType.Beach:
                bool isBeachSoil = Id == 2 || Id == 3 || Id == 12;
                // Only the four horizontal neighbours at the same height are checked for water.
                bool hasWater = map.GetBlock(x - 1, y, z).Material == BlockMaterial.Water ||
                                map.GetBlock(x + 1, y, z).Material == BlockMaterial.Water ||
                                map.GetBlock(x, y, z - 1).Material == BlockMaterial.Water ||
                                map.GetBlock(x, y, z + 1).Material == BlockMaterial.Water;
                return isBeachSoil && hasWater;
            default:
                return false;
        }
    }

    /// <summary>
    ///     Test whether the block in question is fertile, ie can support the growth of a plant ie Dirt or Grass
    /// </summary>
    /// <param name="map">Map to test in</param>
    /// <param name="x">X position of block</param>
    /// <param name="y">Y position of block</param>
    /// <param name="z">Z position of block</param>
    /// <returns>True if it is fertile, false if it is not</returns>
    public bool IsFertile(Map map, int x, int y, int z)
    {
        // Only id 60 with metadata above zero counts as fertile.
        return Id == 60 && map.GetBlockData(x, y, z).Data > 0;
    }

    public virtual void OnEntityCollidedWithBlock(Map map, int x, int y, int z, Entity entity)
    {
    }

    public virtual void AddCollisionBoxesToList(Map map, int x, int y, int z, AABB entityAABB,
        List<AABB> collisionList, Entity entity)
    {
        BlockData blockData = map.GetBlockData(x, y, z);
        // A null box and a box that misses the entity's box are both skipped, and non-obstacle
        // data never adds a box.
        AABB aabb = GetCollisionBoundingBox(blockData, x, y, z, map);
        bool isObstacle = blockData.IsObstacle;
        if (aabb != null && entityAABB.IntersectWith(aabb))
        {
            if (isObstacle)
                collisionList.Add(aabb);
        }
    }

    public AABB GetCollisionBoundingBox(BlockData blockData, int x, int y, int z, Map map)
    {
        var position = new Vector3i(x, y, z);
        Vector3 size = GetCollisionSize(blockData, map, position);
        Vector3 offset = GetCenterOffset(blockData, map, new Vector3i(x, y, z));
        // The box is centred on the block coordinate with X negated. A full cube at (3, 5, 7) with
        // no offset spans X -3.5 to -2.5, Y 4.5 to 5.5 and Z 6.5 to 7.5.
        Vector3 halfSize = size*0.5F;
        return AABB.AABBPool.GetAABB(-x - halfSize.x + offset.x, y - halfSize.y + offset.y, z - halfSize.z + offset.z,
            -x + halfSize.x + offset.x, y + halfSize.y + offset.y, z + halfSize.z + offset.z);
    }

    public AABB GetCollisionBoundingBox(BlockData blockData, Vector3i pos, Map map)
    {
        return GetCollisionBoundingBox(blockData, pos.x, pos.y, pos.z, map);
    }

    public virtual void VelocityToAddToEntity(Map map, int x, int y, int z, Entity entity, ref Vector3 velocityVector)
    {
    }

    /// <summary>
    ///     Performs collision raytrace from two position vectors. The raytrace is limited to the block's bounding box.
    /// </summary>
    /// <param name="map">Map</param>
    /// <param name="x">X coordinate</param>
    /// <param name="y">Y coordinate</param>
    /// <param name="z">Z coordinate</param>
    /// <param name="pos">Position where the coolision occured</param>
    /// <param name="nextPos">
    ///     position representing where the player wants to go. (if the player teleported, for example, the
    ///     player's position would be compared to this position)
    /// </param>
    /// <param name="blockData">BlockData</param>
    /// <returns></returns>
    public MovingObjectPosition CollisionRayTrace(Map map, int x, int y, int z, Vector3 pos, Vector3 nextPos, BlockData blockData)
    {
        // Both points are moved into the block's local frame, where the box runs from offset to
        // size minus offset on each axis; with no offset a full cube is the range 0 to 1.
        Vector3 delta = new Vector3(-x, -y, -z);
        pos += delta;
        nextPos += delta;
        Vector3 size = GetSize(blockData);
        Vector3 offset = GetCenterOffset(blockData);
        float minX = offset.x;
        float maxX = size.x - offset.x;
        float minY = offset.y;
        float maxY = size.y - offset.y;
        float minZ = offset.z;
        float maxZ = size.z - offset.z;
        // Each call gives the point where the segment meets one bounding plane, which may be null.
        Vector3? minXVec = pos.GetIntermediateWithXValue(nextPos, minX);
        Vector3? maxXVec = pos.GetIntermediateWithXValue(nextPos, maxX);
        
        Vector3? minYVec = pos.GetIntermediateWithYValue(nextPos, minY);
        Vector3? maxYVec = pos.GetIntermediateWithYValue(nextPos, maxY);

        Vector3? minZVec = pos.GetIntermediateWithZValue(nextPos, minZ);
        Vector3? maxZVec = pos.GetIntermediateWithZValue(nextPos, maxZ);

        // Plane hits outside that face's rectangle are dropped; the bounds checks are inclusive.
        if (!IsVecInYZ(minXVec, minY, maxY, minZ, maxZ))
            minXVec = null;

        if (!IsVecInYZ(maxXVec, minY, maxY, minZ, maxZ))
            maxXVec = null;

        if (!IsVecInXZ(minYVec, minX, maxX, minZ, maxZ))
            minYVec = null;

        if (!IsVecInXZ(maxYVec, minX, maxX, minZ, maxZ))
            maxYVec = null;

        if (!IsVecInXY(minZVec, minX, maxX, minY, maxY))
            minZVec = null;

        if (!IsVecInXY(maxZVec, minX, maxX, minY, maxY))
            maxZVec = null;

        // The surviving hit closest to the start point, by squared distance, is chosen.
        Vector3? result = null;

        if (minXVec != null)
        {
            if (result == null || pos.SquareDistanceTo(minXVec.Value) < pos.SquareDistanceTo(result.Value))
            {
                result = minXVec;
            }
        }
        if (maxXVec != null)
        {
            if (result == null || pos.SquareDistanceTo(maxXVec.Value) < pos.SquareDistanceTo(result.Value))
            {
                result = maxXVec;
            }
        }
        if (minYVec != null)
        {
            if (result == null || pos.SquareDistanceTo(minYVec.Value) < pos.SquareDistanceTo(result.Value))
            {
                result = minYVec;
            }
        }
        if (maxYVec != null)
        {
            if (result == null || pos.SquareDistanceTo(maxYVec.Value) < pos.SquareDistanceTo(result.Value))
            {
                result = maxYVec;
            }
        }
        if (minZVec != null)
        {
            if (result == null ||
                pos.SquareDistanceTo(minZVec.Value) < pos.SquareDistanceTo(result.Value))
            {
                result = minZVec;
            }
        }
        if (maxZVec != null)
        {
            if (result == null || pos.SquareDistanceTo(maxZVec.Value) < pos.SquareDistanceTo(result.Value))
            {
                result = maxZVec;
            }
        }

        if (result == null)
            return null;

        int side = -1;

        // Side codes are 4 and 5 for min and max X, 0 and 1 for Y, and 2 and 3 for Z. Nullable
        // equality compares values, and a later check overrides an earlier one when two candidates
        // coincide, such as at an edge.
        if (result == minXVec) side = 4;
        if (result == maxXVec) side = 5;
        if (result == minYVec) side = 0;
        if (result == maxYVec) side = 1;
        if (result == minZVec) side = 2;
        if (result == maxZVec) side = 3;

        // The hit is moved back to world space and returned with all three axes negated, with zero
        // block coordinates.
        pos = result.Value + delta;
        return new MovingObjectPosition(0, 0, 0, side, -pos);
    }

    private bool IsVecInYZ(Vector3? vec, float minY, float maxY, float minZ, float maxZ)
    {
        // Null is outside, and points on the edge count as inside.
        return vec != null && (vec.Value.y >= minY && vec.Value.y <= maxY && vec.Value.z >= minZ &&
                               vec.Value.z <= maxZ);
    }

    private bool IsVecInXZ(Vector3? vec, float minX, float maxX, float minZ, float maxZ)
    {
        return vec != null && (vec.Value.x >= minX && vec.Value.x <= maxX && vec.Value.z >= minZ &&
                               vec.Value.z <= maxZ);
    }

    private bool IsVecInXY(Vector3? vec, float minX, float maxX, float minY, float maxY)
    {
        return vec != null && (vec.Value.x >= minX && vec.Value.x <= maxX && vec.Value.y >= minY &&
                               vec.Value.y <= maxY);
    }
}
