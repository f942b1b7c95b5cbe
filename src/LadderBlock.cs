/*
 * Implements a thin ladder panel attached to the side of a supporting block. Metadata gives the
 * facing, from which size and center offset place a 0.125-thick panel flush against the support.
 * Placement and neighbour updates both check that support. Only the side faces are drawn, and all
 * of them use the front tile.
 */
using UnityEngine;

public class LadderBlock : AsymmetricBlock
{
    public LadderBlock(byte id)
        : base(id, BlockMaterial.Ladder)
    {
        IsCube = false;
        Transparent = true;
    }

    public override Rect GetPreviewFace(CubeFace face, byte metaData = 0)
    {
        return base.GetPreviewFace(CubeFace.Front, metaData);
    }

    public override Vector3 GetSize(BlockData blockData)
    {
        switch (GetDirection(blockData.Data))
        {
            default:
                // East and West facings are thin in x; North, South and any other facing are thin
                // in z.
                return new Vector3(1f, 1f, 0.125f);
            case CardinalDirections.East:
            case CardinalDirections.West:
                return new Vector3(0.125f, 1f, 1f);
            case CardinalDirections.North:
            case CardinalDirections.South:
                return new Vector3(1f, 1f, 0.125f);
        }
    }

    public override Vector3 GetCenterOffset(BlockData blockData)
    {
        switch (GetDirection(blockData.Data))
        {
            case CardinalDirections.East:
                // 0.4375 is 0.5 - 0.125 / 2, which pushes the panel against the cell edge: East at
                // -x, West at +x, South at +z and North at -z.
                return new Vector3(-0.4375f, 0f, 0f);
            case CardinalDirections.West:
                return new Vector3(0.4375f, 0f, 0f);
            case CardinalDirections.South:
                return new Vector3(0f, 0f, 0.4375f);
            case CardinalDirections.North:
                return new Vector3(0f, 0f, -0.4375f);
            default:
                return base.GetCenterOffset(blockData);
        }
    }

    public override bool CanBePlaced(Map map, CardinalDirections side, Vector3i hitPosition)
    {
        bool isSideFace = side != CardinalDirections.Bottom && side != CardinalDirections.Top;
        Block block = map.GetBlock(hitPosition);
        // Any opaque block can support the ladder except leaves, farmland and slab ids. Placement
        // also requires a side face.
        bool isSupport = !block.Transparent && block.Material != BlockMaterial.Leaves && block.Id != BlockSet.FARMLAND_ID && block.Id != BlockSet.SLAB_ID;
        return isSideFace && isSupport && base.CanBePlaced(map, side, hitPosition);
    }

    public override bool IsPlacedRelativePlayer()
    {
        return false;
    }

    public override Rect GetFace(CubeFace face, CardinalDirections dir = CardinalDirections.North, byte metaData = 0)
    {
        if (face == CubeFace.Top || face == CubeFace.Bottom)
        {
            // Top and bottom get an empty rect, and every side face uses the front tile.
            return new Rect(0f, 0f, 0f, 0f);
        }
        return base.GetFace(CubeFace.Front, dir, metaData);
    }

    public override byte GetVisibleFaces(BlockData blockData, Vector3i worldPos, Map map, CubeFace? onlyFace = null)
    {
        byte result = base.GetVisibleFaces(blockData, worldPos, map, onlyFace);
        // Bit 0 is always set, whatever the neighbours.
        result |= 1;
        return result;
    }

    public override Vector3i GetAlphaCoords(CubeFace face)
    {
        return Vector3i.Zero;
    }

    public override void OnNeighborBlockChange(Map map, Vector3i position)
    {
        byte data = map.GetBlockData(position).Data;
        bool shouldBreak = false;
        // Each facing checks the cell on the opposite side; for example, East checks one step
        // West. If that cell holds null, the ladder is harvested and then broken. Other facings
        // never break it.
        switch (GetDirection(data))
        {
            case CardinalDirections.East:
                shouldBreak = map.GetBlock(position + (Vector3i)CardinalDirections.West) == null;
                break;
            case CardinalDirections.West:
                shouldBreak = map.GetBlock(position + (Vector3i)CardinalDirections.East) == null;
                break;
            case CardinalDirections.North:
                shouldBreak = map.GetBlock(position + (Vector3i)CardinalDirections.South) == null;
                break;
            case CardinalDirections.South:
                shouldBreak = map.GetBlock(position + (Vector3i)CardinalDirections.North) == null;
                break;
        }
        if (shouldBreak)
        {
            HarvestBlock(map, position);
            BreakBlock(map, position);
        }
    }
}
