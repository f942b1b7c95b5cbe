using UnityEngine;

/// <summary>
/// One cell of a chunk, four bytes: block id (0 is air, 255 the stub of a cell outside the loaded
/// world), metadata, light (block light in the high nibble, sky light in the low one) and a mask
/// whose bit 6 marks a block that may show faces and is tested when a chunklet is meshed.
/// </summary>
public struct BlockData
{
    private const byte MaybeVisibleBit = 1 << 6;

    public byte Id;
    public byte Data;
    public byte Light;
    public byte FacesMask;

    public BlockData(Block block, int data, int skyLight, int blockLight)
        : this(block == null ? BlockSet.AIR_ID : block.Id, data, skyLight, blockLight)
    {
    }

    public BlockData(int id, int data, int skyLight, int blockLight)
    {
        Id = (byte)id;
        Data = (byte)data;
        Light = (byte)((blockLight << 4) | (skyLight & 15));
        FacesMask = id == BlockSet.AIR_ID ? (byte)0 : MaybeVisibleBit;
    }

    public byte SkyLight
    {
        get { return (byte)(Light & 15); }
        set { Light = (byte)((Light & 0xF0) | (value & 15)); }
    }

    public byte BlockLight
    {
        get { return (byte)(Light >> 4); }
        set { Light = (byte)((Light & 15) | (value << 4)); }
    }

    /// <summary>
    /// Null for air, BlockSet.StubBlock for the stub.
    /// </summary>
    public Block Block
    {
        get { return BlockSet.Instance[Id]; }
    }

    public void SetData(byte data)
    {
        Data = data;
    }

    #region Flags

    public bool IsEmpty
    {
        get { return Id == BlockSet.AIR_ID; }
    }

    public bool IsStub
    {
        get { return Id == BlockSet.StubBlockId; }
    }

    public bool IsTransparent
    {
        get
        {
            Block block = Block;
            return block == null || block.Transparent;
        }
    }

    /// <summary>
    /// An opaque block that does not fill its cell (a half slab): it takes its light from its
    /// neighbours.
    /// </summary>
    public bool IsPartlyTransparent
    {
        get
        {
            Block block = Block;
            return block != null && !block.Transparent && block.GetSize(this) != Vector3.one;
        }
    }

    /// <summary>
    /// Stops entities. Liquids and plants (cross-shaped blocks) do not; the stub of a cell outside
    /// the world does.
    /// </summary>
    public bool IsObstacle
    {
        get
        {
            Block block = Block;
            return block != null && block.Collidable && block.Material.Solid && !(block is CrossBlock);
        }
    }

    /// <summary>
    /// A block that a ray can strike: not air, not liquid, not the stub.
    /// </summary>
    public bool IsDestroyable
    {
        get
        {
            Block block = Block;
            return block != null && !IsStub && !block.Material.Liquid;
        }
    }

    public bool IsUndestroyable
    {
        get
        {
            if (IsStub)
            {
                return true;
            }
            Block block = Block;
            return block != null && !block.CanBlockBreak();
        }
    }

    public bool IsBlockVisible
    {
        get { return !IsEmpty && (FacesMask & MaybeVisibleBit) != 0; }
    }

    public bool HasTileEntity
    {
        get
        {
            Block block = Block;
            return block != null && block.TileProvider;
        }
    }

    #endregion

    #region Geometry

    public Vector3 Size
    {
        get { return Block.GetSize(this); }
    }

    public Vector3 CenterOffset
    {
        get { return Block.GetCenterOffset(this); }
    }

    #endregion
}
