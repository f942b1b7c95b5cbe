/*
 * Base class for slabs, which are either half height or double. A half slab uses a 1 by 0.5 by 1
 * box offset down 0.25, filling the cell from -0.5 to 0, builds its vertices from that box and
 * drops 1 item. A double slab uses the base size, offset and vertices and drops 2. Top-face alpha
 * coordinates are always zero.
 */
using UnityEngine;

public abstract class HalfSlabBlock : Block
{
    public bool IsDoubleSlab { get; set; }

    private readonly Vector3 _offset = new Vector3(0f, -0.25f, 0f);

    private readonly Vector3 _size = new Vector3(1f, 0.5f, 1f);

    public abstract string GetFullSlabName(byte metaData);

    protected HalfSlabBlock(byte id, bool isDoubleSlab, BlockMaterial material)
        : base(id, material)
    {
        IsDoubleSlab = isDoubleSlab;
        if (!IsDoubleSlab)
        {
            IconLocalYScale = 0.5f;
        }
    }

    public override int QuantityDropped()
    {
        return (!IsDoubleSlab) ? 1 : 2;
    }

    public override Vector3 GetSize(BlockData blockData)
    {
        return (!IsDoubleSlab) ? _size : base.GetSize(blockData);
    }

    public override Vector3 GetCenterOffset(BlockData blockData)
    {
        return (!IsDoubleSlab) ? _offset : base.GetCenterOffset(blockData);
    }

    protected override Vector3[][] InitVertices()
    {
        return (!IsDoubleSlab) ? CubicBlockBuilder.Bounds2Vertices(new Bounds(_offset, _size)) : base.InitVertices();
    }

    public override Vector3i GetAlphaCoords(CubeFace face)
    {
        if (face == CubeFace.Top)
        {
            return Vector3i.Zero;
        }
        return base.GetAlphaCoords(face);
    }
}
