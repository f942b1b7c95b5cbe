/*
 * Two-block door: each half stores the facing in bits 0–1, the open flag in bit 2 and the top-half
 * flag in bit 3. Placement fills both halves through DataLo and DataHi; activation toggles bit 2
 * on both; breaking removes both. Size, offset and cursor shape come from bits 0–2, so opening
 * turns the thin slab a quarter turn, and face textures are picked per half.
 */
using UnityEngine;

public class DoorBlock : Block
{
    /// <summary>
    /// Index 0 holds the bottom-half texture, index 1 the top half, matching bit 3 in GetFace.
    /// </summary>
    private readonly Rect[] _forward;
    private readonly Rect[] _back;
    private readonly Rect[] _right;
    private readonly Rect[] _left;
    private Rect _up;
    private Rect _down; 

    public DoorBlock(byte id, BlockMaterial material) : base(id, material)
    {
        _forward = new Rect[2];
        _back = new Rect[2];
        _right = new Rect[2];
        _left = new Rect[2];

        IsCube = false;
    }

    /// <summary>
    /// Drop id depends only on this block's Id; any Id outside the listed ones throws.
    /// </summary>
    public override byte IdDropped(byte blockMetaData)
    {
        switch (Id)
        {
            case 62:
            case 64:

                return 123;


            case 65:
            case 66:

                return 124;

            case 197:

                return 199;
            default:
                throw new System.Exception("unknown door block id");
        }
    }

    /// <summary>
    /// Preview shows the lower back texture stretched to twice its height.
    /// </summary>
    public override Rect GetPreviewFace(CubeFace face, byte metaData = 0)
    {
        return new Rect(_back[0].xMin, _back[0].yMin, _back[0].width, _back[0].height * 2);
    }

    /// <summary>
    /// tc[0] and tc[1] give the top-half coordinates, tc[2] and tc[3] the bottom half. The front
    /// uses the next atlas column; sides, top and bottom pass extra arguments to ConvertCoords. Top
    /// and bottom both use the top-half coordinates.
    /// </summary>
    public override void SetFaces(params byte[] tc)
    {
        SetFace(ConvertCoords(Atlas, (short)(tc[0] + 1), (short)tc[1], -1f), CubeFace.Front, true);
        SetFace(ConvertCoords(Atlas, (short)(tc[2] + 1), (short)tc[3], -1f), CubeFace.Front, false);

        SetFace(ConvertCoords(Atlas, (short)tc[0], (short)tc[1]), CubeFace.Back, true);
        SetFace(ConvertCoords(Atlas, (short)tc[2], (short)tc[3]), CubeFace.Back, false);

        SetFace(ConvertCoords(Atlas, (short)tc[0], (short)tc[1], 0.125f), CubeFace.Right, true);
        SetFace(ConvertCoords(Atlas, (short)tc[2], (short)tc[3], 0.125f), CubeFace.Right, false);

        SetFace(ConvertCoords(Atlas, (short)tc[0], (short)tc[1], 0.125f), CubeFace.Left, true);
        SetFace(ConvertCoords(Atlas, (short)tc[2], (short)tc[3], 0.125f), CubeFace.Left, false);

        SetFace(ConvertCoords(Atlas, (short)tc[0], (short)tc[1], 1f, 0.125f), CubeFace.Top, false);
        SetFace(ConvertCoords(Atlas, (short)tc[0], (short)tc[1], 1f, 0.125f), CubeFace.Bottom, false);
    }

    /// <summary>
    /// Bits 0–2 pick the slab shape. Example: data 2 (closed) gives 1 × 1 × 0.125, thin along z;
    /// data 6 (2 | 4, open) gives 0.125 × 1 × 1, thin along x.
    /// </summary>
    public override Vector3 GetSize(BlockData blockData)
    {
        switch (blockData.Data & 7)
        {
            case 1:
            case 3:
            case 4:
            case 6:
                return new Vector3(0.125f, 1, 1);

            case 0:
            case 2:
            case 5:
            case 7:
                return new Vector3(1, 1, 0.125f);
        }
        return Vector3.one;
    }

    /// <summary>
    /// Adds one block of height so the cursor spans both halves: 1 becomes 2.01, every axis padded
    /// by 0.01.
    /// </summary>
    public override Vector3 GetCursorSize(BlockData blockData)
    {
        return GetSize(blockData) + new Vector3(0.01f, 1.0f + 0.01f, 0.01f);
    }

    /// <summary>
    /// Pushes the 0.125 slab 0.4375 from center, to the cell edge; the same groups of bits 0–2 as
    /// in GetSize decide the side.
    /// </summary>
    public override Vector3 GetCenterOffset(BlockData blockData)
    {
        switch (blockData.Data & 7)
        {
            case 0:
            case 7:
                return new Vector3(0f, 0f, 0.4375f);
            case 3:
            case 6:
                return new Vector3(-0.4375f, 0f, 0f);
            case 2:
            case 5:
                return new Vector3(0f, 0f, -0.4375f);
            case 1:
            case 4:
                return new Vector3(0.4375f, 0f, 0f);
        }

        return Vector3.zero;
    }

    /// <summary>
    /// The bottom half moves the doubled cursor up 0.5 and the top half down 0.5, so both center on
    /// the pair.
    /// </summary>
    public override Vector3 GetCursorCenterOffset(BlockData blockData, Map map, Vector3i position)
    {
        //IsTop
        float door = (blockData.Data & 8) != 8 ? 0.5f : -0.5f; 

        return GetCenterOffset(blockData) + new Vector3(0f, door, 0f);
    }

    /// <summary>
    /// Only bits 0–1 count, so an open door reports the same facing as when closed.
    /// </summary>
    public override CardinalDirections GetDirection(int direction)
    {
        switch (direction & 3)
        {
            case 2:
                return CardinalDirections.North;
            case 0:
                return CardinalDirections.South;
            case 3:
                return CardinalDirections.East;
            case 1:
                return CardinalDirections.West;
        }

        return CardinalDirections.North;
    }

    private void SetFace(Rect coord, CubeFace face, bool hi)
    {
        switch (face)
        {
            case CubeFace.Front:
                _forward[!hi ? 0 : 1] = coord;
                break;
            case CubeFace.Back:
                _back[!hi ? 0 : 1] = coord;
                break;
            case CubeFace.Right:
                _right[!hi ? 0 : 1] = coord;
                break;
            case CubeFace.Left:
                _left[!hi ? 0 : 1] = coord;
                break;
            case CubeFace.Top:
                _up = coord;
                break;
            case CubeFace.Bottom:
                _down = coord;
                break;
        }
    }

    /// <summary>
    /// Bit 3 of metaData selects the half; dir is ignored. An unknown face yields an empty rect.
    /// </summary>
    public override Rect GetFace(CubeFace face, CardinalDirections dir = CardinalDirections.North, byte metaData = 0)
    {
        bool hi = ((int)metaData & 8) == 8;

        switch (face)
        {
           
            case CubeFace.Front:
              return  _forward[!hi ? 0 : 1];
              
            case CubeFace.Back:
                return _back[!hi ? 0 : 1];

            case CubeFace.Right:

                return _right[!hi ? 0 : 1];

            case CubeFace.Left:
                return _left[!hi ? 0 : 1];

            case CubeFace.Top:
                return _up;
              
            case CubeFace.Bottom:
                return _down;
        }

        return new Rect(0, 0, 0, 0);
    }

    public override bool Build(Vector3i localPos, Vector3i worldPos, Map map, MeshData mesh, bool onlyLight,  BlockData blockData, Block block, CubeFace? onlyFace = new CubeFace?())
    {
        return DoorBuilder.BuildDoor(localPos, worldPos, map, mesh, onlyLight, blockData, onlyFace);
    }

    public override MeshData BuildTool(byte metaData = 0)
    {
        return DoorBuilder.BuildDoorTool(this);
    }

    /// <summary>
    /// pos is the cell the bottom half would fill. Placement fails if the cell above holds a
    /// destroyable, non-replaceable block, if pos holds Snow or Grass material, or if the block
    /// below is missing, transparent, Leaves or id 44; it also needs base approval and a click on
    /// the top face.
    /// </summary>
    public override bool CanBePlaced(Map map, CardinalDirections side, Vector3i hitPosition)
    {
        Vector3i pos = hitPosition + (Vector3i)side;
        BlockData above = map.GetBlockData(pos + Vector3i.Up);

        if (above.IsDestroyable && !above.Block.Material.Replaceable)
        {
            return false;
        }
        
        Block block = map.GetBlock(pos);  
        
        bool isEnterable = block == null || (block.Material != BlockMaterial.Snow && block.Material != BlockMaterial.Grass);
        
        Vector3i local = pos + Vector3i.Down;
        Block down = map.GetBlock(local);
        bool isBlock = down != null && !down.Transparent && down.Material != BlockMaterial.Leaves && down.Id != 44;

        return isBlock && isEnterable && base.CanBePlaced(map, side, hitPosition) && side == CardinalDirections.Top;
    }

    /// <summary>
    /// Codes are North 2, South 0, East 3, West 1, and 1 otherwise. If the block at cursorPos plus
    /// the offset is this door with the same code, the code becomes ((code + 3) % 4) + 4, so North
    /// 2 becomes 5: one step back with the open bit set. DataHi adds bit 3 for the top half one
    /// block up.
    /// </summary>
    public override BlockMetaData GetMetaData(CardinalDirections direction, Map map, Vector3i cursorPos)
    {
        BlockMetaData meta = new BlockMetaData();
        Vector3i pos;
        BlockData aside;

        switch (direction)
        {
            case CardinalDirections.North:
                meta.DataLo = 2;
                pos = new Vector3i(1, 1, 0);
                break;
            case CardinalDirections.South:
                meta.DataLo = 0;
                pos = new Vector3i(-1, 1, 0);
                break;
            case CardinalDirections.East:
                meta.DataLo = 3;
                pos = new Vector3i(0, 1, 1);
                break;
            case CardinalDirections.West:
                meta.DataLo = 1;
                pos = new Vector3i(0, 1, -1);
                break;
            default:
                meta.DataLo = 1;
                pos = new Vector3i(1, 0, 0);
                break;
        }

        aside = map.GetBlockData(cursorPos + pos);

        if (aside.Block != null && aside.Block.Id == Id && aside.Data == meta.DataLo)
        {
            meta.DataLo = (byte)((((meta.DataLo + 3) % 4) + 4));
        }

        meta.Direction = new Vector3i(0, 1, 0);
        meta.DataHi = (byte)(meta.DataLo | 8);

        return meta;
    }

    /// <summary>
    /// Sound is chosen from the state before the toggle: bit 2 set plays the close clip. Both
    /// halves flip bit 2, each reported through OnSetBlock unless read-only and not owner, then
    /// stored with recompute.
    /// </summary>
    public override bool OnBlockActivated(Map map, Vector3i position, byte metadata)
    {

        BlockData bd = map.GetBlockData(position);
        bool top = (bd.Data & 8) == 8;

        byte oldData = bd.Data;

        Audio.PlaySoundAudioClip((bd.Data & 4) > 0 ? AudioContainer.Instance.DoorClose : AudioContainer.Instance.DoorOpen);

        bd.SetData((byte)(bd.Data ^ 4));

        if (!Multiplayer.Instance.IsReadOnly || Multiplayer.Instance.IsOwner) 
            map.OnSetBlock(position, Id, Id, bd.Data, oldData);

        map.SetBlockAndRecompute(bd, position, true);

        // The partner half is one block up from a bottom half or one down from a top half.
        Vector3i pos = position + (!top ? Vector3i.Up : Vector3i.Down);
        BlockData oBd = map.GetBlockData(pos);
        oldData = oBd.Data;
        oBd.SetData((byte)(oBd.Data ^ 4));

        if (!Multiplayer.Instance.IsReadOnly || Multiplayer.Instance.IsOwner)  
            map.OnSetBlock(pos, Id, Id, oBd.Data, oldData);    
        
        map.SetBlockAndRecompute(oBd, pos, true);

        return true;
    }

    /// <summary>
    /// Harvests and breaks the door only when no block sits below.
    /// </summary>
    public override void OnNeighborBlockChange(Map map, Vector3i position)
    {
        Block block = map.GetBlock(position + Vector3i.Down);
        
        if (block == null)
        {
            HarvestBlock(map, position);
            BreakBlock(map, position, null);
        }
    }

    /// <summary>
    /// Returns false and does nothing if the position holds no door. Otherwise both halves are
    /// removed and each removal reported with its old id and data; particles appear only when
    /// particlesLight is given.
    /// </summary>
    public override bool BreakBlock(Map map, Vector3i position, float? particlesLight = null)
    {
        var blockData = map.GetBlockData(position);

        if (blockData.Block is DoorBlock)
        {
            map.RemoveBlock(position);

            map.OnSetBlock(position, (byte)0, blockData.Block != null ? blockData.Id : (byte)0, 0, blockData.Data);

            bool isTopPart = (blockData.Data & 8) == 8;
            Vector3i opos = !isTopPart ? position + Vector3i.Up : position + Vector3i.Down;
            BlockData opd = map.GetBlockData(opos);

            map.RemoveBlock(opos);

            map.OnSetBlock(opos, (byte)0, opd.Block != null ? opd.Id : (byte)0, 0, opd.Data);

            if (particlesLight.HasValue)
            {
                BlockCrushParticles.Instance.ShowCrashParticles(position, blockData, particlesLight.Value);
            }

            return true;
        }

        return false;
    }

    /// <summary>
    /// Bits 0–3 start set, so those faces always draw; only faces 4 and 5 are tested and show
    /// against air or a transparent block of another id. Id 255 neighbors leave the bit clear, and
    /// onlyFace is ignored.
    /// </summary>
    public override byte GetVisibleFaces(BlockData blockData, Vector3i worldPos, Map map, CubeFace? onlyFace = new CubeFace?())
    {
        byte visible = 15;
        Vector3i localPos = Chunk.ToLocalPosition(worldPos);
        Vector2i curChunkPos = Chunk.ToChunkPosition(worldPos);
        Chunk curChunk = map.GetChunk(curChunkPos);

        for (int f = 4; f < 6; f++)
        {
            Vector3i adjLocal = localPos + Vector3i.Directions[f];
            
            BlockData adjBlock;

            if (adjLocal.x >= 0 && adjLocal.x < 16 && adjLocal.y >= 0 && adjLocal.y < 128 && adjLocal.z >= 0 && adjLocal.z < 16)
            {
                adjBlock = curChunk.GetBlock(adjLocal);
            }
            else
            {
                adjBlock = map.GetBlockData(worldPos + Vector3i.Directions[f]);
            }

            if (adjBlock.Id == 255)
            {
                continue;
            }

            //Fill in faces if surrounding is air or transparent (and the transparent block is not the same block)
            if (adjBlock.Id == 0 || (adjBlock.IsTransparent && adjBlock.Id != blockData.Id))
            {
                visible |= (byte)(1 << f);
            }
        }
        return visible;
    }

    /// <summary>
    /// Reads bit 2 of the bottom half, whichever half is given.
    /// </summary>
    public bool IsDoorOpen(Map map, int x, int y, int z)
    {
        return ((GetFullMetadata(map, x, y, z) & 4) != 0);
    }

    /// <summary>
    /// Merges both halves: bits 0–2 from the bottom half, 8 if the given block is the top half, 16
    /// if bit 0 of the top half is set. Example: bottom 6, top 9, queried on the top gives 6 | 8 |
    /// 16 = 30.
    /// </summary>
    public int GetFullMetadata(Map map, int par2, int par3, int par4)
    {
        int data = map.GetBlockData(par2, par3, par4).Data;
        bool isTop = (data & 8) != 0;
        int topData;
        int bottomData;

        if (isTop)
        {
            bottomData = map.GetBlockData(par2, par3 - 1, par4).Data;
            topData = data;
        }
        else
        {
            bottomData = data;
            topData = map.GetBlockData(par2, par3 + 1, par4).Data;
        }

        bool isHingeFlipped = (topData & 1) != 0;
        return bottomData & 7 | (isTop ? 8 : 0) | (isHingeFlipped ? 16 : 0);
    }
}
