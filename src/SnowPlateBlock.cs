/*
 * Implements a thin layer one eighth of a block tall that lies on the floor of its cell. The plate
 * breaks when the block below it becomes null. It can be placed only on top of an opaque full cube
 * that does not have id 44. Its top face is forced visible on top of the normal culling result.
 */
using UnityEngine;

internal class SnowPlateBlock : Block
{
    private readonly Vector3 _size = new Vector3(1, 0.125f, 1);
    /// <summary>
    /// A centre of -0.4375 with half-height 0.0625 puts the plate from y = -0.5 to -0.375, flush
    /// with the cell floor.
    /// </summary>
    private readonly Vector3 _offset = new Vector3(0, -0.4375f, 0);

    public SnowPlateBlock(byte id, BlockMaterial material ) : base(id, material)
    {
        // The icon is scaled to the plate's 0.125 height.
        IconLocalYScale = 0.125f;
    }

    protected override Vector3[][] InitVertices()
    {
        return CubicBlockBuilder.Bounds2Vertices(new Bounds(_offset, _size));
    }

    public override Vector3 GetSize(BlockData blockData)
    {
        return _size;
    }

    public override Vector3 GetCenterOffset(BlockData blockData)
    {
        return _offset;
    }

    public override void OnNeighborBlockChange(Map map, Vector3i position)
    {
        Block block = map.GetBlock(position + Vector3i.Down);

        // Only a null block below breaks the plate.
        if (block == null)
        {
            BreakBlock(map, position);
        }
    }

    public override bool CanBePlaced(Map map, CardinalDirections side, Vector3i hitPosition)
    {
        // The plate goes into the cell next to the clicked face, so support is checked one block
        // below that cell.
        Block block = map.GetBlock(hitPosition + (Vector3i) side + Vector3i.Down);

        if (block == null || !block.IsCube || block.Transparent || block.Id == 44)
        {
            return false;
        }
        return base.CanBePlaced(map, side, hitPosition);
    }

    public override byte GetVisibleFaces(BlockData blockData, Vector3i worldPos, Map map, CubeFace? onlyFace = null)
    {
        byte visibleFaces = base.GetVisibleFaces(blockData, worldPos, map, onlyFace);

        // The top face is added even when covered, because the plate's top sits well below the
        // cell above it.
        visibleFaces |= 1 << (int)CubeFace.Top;

        return visibleFaces;
    }
}
