/*
 * Implements half-height blocks that can also be a full double slab. IsDoubleSlab chooses between
 * the inherited full-cube size, vertices, drops and face culling, and a half-cube variant that
 * fills the lower half of the cell. A single slab keeps its top face visible even beneath a solid
 * block. It shows its bottom face when the block below is partly transparent. On placement, every
 * slab takes its light from the brightest transparent neighbour, with a floor of 1 per channel.
 */
using UnityEngine;

public abstract class SlabBlock : Block
{
    /// <summary>
    /// _offset and _size describe bounds from y = -0.5 to 0: a centre of -0.25 with half-height
    /// 0.25, which is the lower half of a unit cell centred at the origin.
    /// </summary>
    private readonly Vector3 _offset = new Vector3(0, -0.25f, 0);
    private readonly Vector3 _size = new Vector3(1, 0.5f, 1);

    protected SlabBlock(byte id, bool isDoubleSlab, BlockMaterial material) : base(id, material)
    {
        IsDoubleSlab = isDoubleSlab;

        if (!IsDoubleSlab)
        {
            // Single slabs draw their inventory icon at half height.
            IconLocalYScale = 0.5f;
        }
    }

    public bool IsDoubleSlab { get; set; }

    public override int QuantityDropped()
    {
        // A double slab drops two items, a single slab one.
        return IsDoubleSlab ? 2 : 1;
    }

    public override Vector3 GetSize(BlockData blockData)
    {
        return IsDoubleSlab ? base.GetSize(blockData) : _size;
    }

    public override Vector3 GetCenterOffset(BlockData blockData)
    {
        return IsDoubleSlab ? base.GetCenterOffset(blockData) : _offset;
    }

    protected override Vector3[][] InitVertices()
    {
        // Vertices are built from the same bounds that GetSize and GetCenterOffset report, so the
        // mesh and the reported shape agree.
        return IsDoubleSlab ? base.InitVertices() : CubicBlockBuilder.Bounds2Vertices(new Bounds(_offset, _size));
    }

    public abstract string GetFullSlabName(byte metaData);

    public override Vector3i GetAlphaCoords(CubeFace face)
    {
        if (face == CubeFace.Top && !IsDoubleSlab)
        {
            return Vector3i.Zero;
        }

        return base.GetAlphaCoords(face);
    }

    public override byte GetVisibleFaces(BlockData blockData, Vector3i worldPos, Map map, CubeFace? onlyFace = null)
    {
        if (IsDoubleSlab)
        {
            return base.GetVisibleFaces(blockData, worldPos, map, onlyFace);
        }

        byte visibleFaces = 0;
        Vector3i localPos = Chunk.ToLocalPosition(worldPos);
        Vector2i chunkPos = Chunk.ToChunkPosition(worldPos);
        Chunk chunk = map.GetChunk(chunkPos);

        // Bit i of the result stands for face (CubeFace)i. A non-null onlyFace limits the work to
        // that one bit.
        for (int i = 0; i < 6; i++)
        {
            if (onlyFace != null && onlyFace != (CubeFace) i)
            {
                continue;
            }

            BlockData neighBlockData;

            Vector3i neighborPos = localPos + Vector3i.Directions[i];
            // Chunks here are 16 wide, 128 high and 16 deep. A neighbour inside those bounds is
            // read straight from the chunk. One across a border, such as local x = 16, goes
            // through the map's world lookup.
            if (neighborPos.x >= 0 && neighborPos.x < 16 &&
                neighborPos.y >= 0 && neighborPos.y < 128 &&
                neighborPos.z >= 0 && neighborPos.z < 16)
            {
                neighBlockData = chunk.GetBlock(neighborPos);
            }
            else
            {
                neighBlockData = map.GetBlockData(worldPos + Vector3i.Directions[i]);
            }

            // A neighbour with id byte.MaxValue leaves that face hidden, whatever the other rules
            // say.
            if (neighBlockData.Id == byte.MaxValue)
            {
                continue;
            }

            // A face shows against air (id 0) or against a transparent block of another id. The
            // top always shows because the slab's upper half is open. The bottom also shows above
            // a partly transparent block. Example: for two stacked single slabs of the same id,
            // the lower slab's top face still shows.
            if (neighBlockData.Id == 0 ||
                (neighBlockData.IsTransparent && neighBlockData.Id != blockData.Id) ||
                (i == (int) CubeFace.Top || (i == (int) CubeFace.Bottom && neighBlockData.IsPartlyTransparent)))
            {
                visibleFaces |= (byte) (1 << i);
            }
        }
        return visibleFaces;
    }

    public override void OnBlockAdded(Map map, int x, int y, int z)
    {
        base.OnBlockAdded(map, x, y, z);

        BlockData blockData = map.GetBlockData(x, y, z);

        // Starting both channels at 1 gives a minimum of 1 even when no neighbour is transparent.
        byte skyLight = 1;
        byte blockLight = 1;

        foreach (Vector3i direction in Vector3i.Directions)
        {
            BlockData neighborBlock = map.GetBlockData(x + direction.x, y + direction.y, z + direction.z);
            // Opaque neighbours and the byte.MaxValue marker add no light.
            if (neighborBlock.Id == byte.MaxValue || !neighborBlock.IsTransparent)
            {
                continue;
            }

            skyLight = (byte) Mathf.Max(skyLight, neighborBlock.SkyLight);
            blockLight = (byte) Mathf.Max(blockLight, neighborBlock.BlockLight);
        }
        // Block light goes into the high nibble and sky light into the low one. For example, block
        // 3 and sky 15 give 0x3F.
        blockData.Light = (byte) ((blockLight << 4) | skyLight);
        map.SetBlockLite(blockData, new Vector3i(x, y, z));
    }
}
