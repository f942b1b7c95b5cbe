/*
 * Builds a fence post whose bounds grow toward each of the four horizontal neighbours it connects
 * to. CheckNeighborBlocks decides each connection. Size, center offset, cursor box and collision
 * box all repeat the same checks, and FenceBuilder produces the mesh. A neighbour connects if it
 * has this block's id or is any non-transparent block, but never if its id is 44.
 */
using UnityEngine;

public class FenceBlock : Block
{
    public FenceBlock(byte id)
        : base(id, BlockMaterial.Fence)
    {
        IsCube = false;
    }

    public override byte IdDropped(byte blockMetaData)
    {
        return 205;
    }

    public override Rect GetPreviewFace(CubeFace face, byte metaData = 0)
    {
        return base.GetPreviewFace(CubeFace.Front, metaData);
    }

    public override Vector3 GetCursorSize(BlockData metaData, Map map, Vector3i position)
    {
        // The cursor box is 0.01 larger than the fence bounds on every axis.
        return GetSize(metaData, map, position) + new Vector3(0.01f, 0.01f, 0.01f);
    }

    public override Vector3 GetSize(BlockData blockData, Map map, Vector3i position)
    {
        // The bare post is 0.125 wide in x and z. A connection in direction 0 or 1 adds 0.4375 to
        // z, and one in direction 2 or 3 adds it to x. For example, connections in directions 0
        // and 1 give z = 0.125 + 0.875 = 1.0, the full cell.
        Vector3 size = new Vector3(0.125f, 1f, 0.125f);
        for (int i = 0; i < 4; i++)
        {
            if (!CheckNeighborBlocks(map, position, Vector3i.Directions[i]))
            {
                continue;
            }
            switch (i)
            {
                case 0:
                case 1:
                    size += new Vector3(0f, 0f, 0.4375f);
                    break;
                case 2:
                case 3:
                    {
                        size += new Vector3(0.4375f, 0f, 0f);
                        break;
                    }
            }
        }
        return size;
    }

    public override Vector3 GetCenterOffset(BlockData blockData, Map map, Vector3i position)
    {
        Vector3 offset = Vector3.zero;
        // Moves the box toward connected sides. For example, with only direction 0 connected, size
        // z is 0.5625 and half is 0.28125, so offset z = 0.5 - 0.28125 = 0.21875 and the box
        // reaches that side's edge. Two opposite connections cancel to zero.
        Vector3 halfSize = GetSize(blockData, map, position) / 2f;
        for (int i = 0; i < 4; i++)
        {
            if (!CheckNeighborBlocks(map, position, Vector3i.Directions[i]))
            {
                continue;
            }
            switch (i)
            {
                case 0:
                    offset += new Vector3(0f, 0f, 0.5f - halfSize.z);
                    break;
                case 1:
                    offset += new Vector3(0f, 0f, halfSize.z - 0.5f);
                    break;
                case 2:
                    offset += new Vector3(0.5f - halfSize.x, 0f, 0f);
                    break;
                case 3:
                    {
                        offset += new Vector3(halfSize.x - 0.5f, 0f, 0f);
                        break;
                    }
            }
        }
        return offset;
    }

    public override bool Build(Vector3i localPos, Vector3i worldPos, Map map, MeshData mesh, bool onlyLight, BlockData blockData, Block block, CubeFace? onlyFace = null)
    {
        return FenceBuilder.BuildFence(localPos, worldPos, map, mesh, onlyLight, blockData, onlyFace);
    }

    public override byte GetVisibleFaces(BlockData blockData, Vector3i worldPos, Map map, CubeFace? onlyFace = null)
    {
        byte result = base.GetVisibleFaces(blockData, worldPos, map, onlyFace);
        // Bits 0 to 3 are always set, whatever the neighbours.
        result |= 0xF;
        return result;
    }

    public bool CheckNeighborBlocks(Map map, Vector3i worldPos, Vector3i direction)
    {
        BlockData blockData = map.GetBlockData(worldPos + direction);
        return blockData.Block != null && (blockData.Id == Id || !blockData.IsTransparent) && blockData.Id != 44;
    }

    public override Vector3 GetCollisionSize(BlockData blockData, Map map, Vector3i position)
    {
        // The collision box is 0.5 taller than the visual size, 1.5 in total.
        return GetSize(blockData, map, position) + new Vector3(0f, 0.5f, 0f);
    }
}
