/*
 * Implements a thin hinged panel whose data holds a facing in bits 0–1 and an open flag in bit 2.
 * Closed, it is a 0.1875-thick slab at the top of its cell; open, it stands against one side.
 * Activation toggles bit 2, plays the matching sound, reports the change to the map when the
 * session allows, and rebuilds the block. SetFaces stores a texture rectangle per face for GetFace
 * to return, and TrapDoorBuilder makes the meshes. Placement works only on a side face of an
 * opaque block, and the door breaks when the neighbour it checks becomes null.
 */
using System;
using UnityEngine;

public class TrapDoorBlock : Block
{
    /// <summary>
    /// Texture rectangles for each face, filled by SetFaces and returned by GetFace.
    /// </summary>
    private Rect _forward;
    private Rect _back;
    private Rect _right;
    private Rect _left;
    private Rect _up;
    private Rect _down;

    public TrapDoorBlock(byte id, BlockMaterial material ) : base(id, material)
    {
        // The icon is drawn at the closed panel's 0.1875 thickness.
        IconLocalYScale = 0.1875f;
    }

    public override Rect GetPreviewFace(CubeFace face, byte metaData = 0)
    {
        // The preview uses the top texture for top and bottom and the left texture for all four
        // sides.
        switch (face)
        {
            case CubeFace.Top:
            case CubeFace.Bottom:
                return base.GetPreviewFace(CubeFace.Top, metaData);
            case CubeFace.Front:
            case CubeFace.Back:
            case CubeFace.Right:
            case CubeFace.Left:
                return base.GetPreviewFace(CubeFace.Left, metaData);
            default:
                return new Rect(0, 0, 0, 0);
        }
    }

    public override Vector3 GetSize(BlockData blockData)
    {
        // Addition binds before &, so the mask is Data & 7: 0–3 are closed and 4–7 are open.
        // Closed panels are 0.1875 thick in y. Open panels are thin in x for 4 and 6 and thin in z
        // for 5 and 7.
        switch (blockData.Data & 3 + 4)
        {
            case 0:
            case 1:
            case 2:
            case 3:
                return new Vector3(1, 0.1875f, 1);
            case 4:
            case 6:
                return new Vector3(0.1875f, 1, 1);
            case 5:
            case 7:
                return new Vector3(1, 1, 0.1875f);
            default:
                return Vector3.one;
        }
    }

    public override Vector3 GetCenterOffset(BlockData blockData)
    {
        // An offset of 0.4062, about 0.5 − 0.1875/2, puts the panel flush with a cell face. Closed
        // panels sit at the top. Open panels sit against +x for 4, +z for 5, −x for 6 and −z for
        // 7.
        switch (blockData.Data & 3 + 4)
        {
            case 0:
            case 1:
            case 2:
            case 3:
                return new Vector3(0f, 0.4062f, 0f);
            case 4:
                return new Vector3(0.4062f, 0f, 0f);
            case 5:
                return new Vector3(0f, 0f, 0.4062f);
            case 6:
                return new Vector3(-0.4062f, 0f, 0f);
            case 7:
                return new Vector3(0f, 0f, -0.4062f);
            default:
                return Vector3.zero;
        }
    }

    public override byte GetVisibleFaces(BlockData blockData, Vector3i worldPos, Map map, CubeFace? onlyFace = null)
    {
        // Top and bottom bits start set and are never culled; only the four side faces are tested
        // below.
        byte visibleFaces = (1 << (int) CubeFace.Top) | (1 << (int)CubeFace.Bottom);
        Vector3i localPos = Chunk.ToLocalPosition(worldPos);
        Vector2i chunkPos = Chunk.ToChunkPosition(worldPos);
        Chunk chunk = map.GetChunk(chunkPos);
        var directions = Enum.GetValues(typeof(CubeFace));
        // Bit 2 is the open flag; the same bit is toggled on activation.
        bool isOpen = (blockData.Data & 4) == 4;
        for (int i = 0; i < 4; i++)
        {
            var cubeFace = (CubeFace) directions.GetValue(i);
            Vector3i direction = Vector3i.Directions[i];
            // When open, the panel stands up, so its Right and Left faces look up and down instead
            // of sideways.
            if (isOpen && (cubeFace == CubeFace.Right || cubeFace == CubeFace.Left))
            {
                direction = cubeFace == CubeFace.Right ? Vector3i.Up : Vector3i.Down;
            }
            else
            {
                // Otherwise the side direction turns by -90° for each facing step in bits 0–1. For
                // example, facing 2 turns it by -180°.
                direction = direction.RotateAroundYAxis(-90 * (blockData.Data & 3));
            }

            BlockData neighBlockData;

            Vector3i neighborPos = localPos + direction;
            // A neighbour inside the 16×128×16 chunk bounds is read from the chunk. Otherwise the
            // map resolves the world position.
            if (neighborPos.x >= 0 && neighborPos.x < 16 &&
                neighborPos.y >= 0 && neighborPos.y < 128 &&
                neighborPos.z >= 0 && neighborPos.z < 16)
            {
                neighBlockData = chunk.GetBlock(neighborPos);
            }
            else
            {
                neighBlockData = map.GetBlockData(worldPos + direction);
            }

            if (neighBlockData.Id == byte.MaxValue)
            {
                continue;
            }

            // A face shows against air or against a transparent block of another id. It also shows
            // against a trapdoor of the same id whose data differs while either door is open. Two
            // closed doors that differ only in facing still hide the face between them.
            if (neighBlockData.Id == 0 || (neighBlockData.IsTransparent && (neighBlockData.Id != blockData.Id || (neighBlockData.Data != blockData.Data && (isOpen || (neighBlockData.Data & 4) == 4)))))
            {
                visibleFaces |= (byte) (1 << i);
            }
        }
        return visibleFaces;
    }

    public override bool OnBlockActivated(Map map, Vector3i position, byte metadata)
    {
        BlockData blockData = map.GetBlockData(position);
        byte curBlockData = blockData.Data;

        // The sound depends on the state before the toggle: a closed door (bit 2 clear) plays the
        // open sound.
        Audio.PlaySoundAudioClip((blockData.Data & 4) == 0 ? AudioContainer.Instance.DoorOpen : AudioContainer.Instance.DoorClose);
        // XOR with 4 flips only the open bit and keeps the facing, so 2 becomes 6 and 6 becomes 2.
        blockData.SetData((byte) (blockData.Data ^ 4));

        // The map is told of the change, with both new and old data, unless the multiplayer
        // session is read-only for a non-owner.
        if (!Multiplayer.Instance.IsReadOnly || Multiplayer.Instance.IsOwner )
        {
            map.OnSetBlock(position, Id, Id, blockData.Data, curBlockData);
        }

        map.SetBlockAndRecompute(blockData, position, true);
        return true;
    }

    public override bool IsPlacedRelativePlayer()
    {
        return false;
    }

    public override BlockMetaData GetMetaData(CardinalDirections direction, Map map, Vector3i cursorPos)
    {
        var result = default(BlockMetaData);
        // Maps the placement side to facing bits: East 2, West 0, South 1 and North 3, with any
        // other side giving 2. The open bit starts clear.
        switch (direction)
        {
            case CardinalDirections.East:
                result.DataLo = 2;
                break;

            case CardinalDirections.West:
                result.DataLo = 0;
                break;

            case CardinalDirections.South:
                result.DataLo = 1;
                break;

            case CardinalDirections.North:
                result.DataLo = 3;
                break;

            default:
                result.DataLo = 2;
                break;
        }
        return result;
    }

    public override bool CanBePlaced(Map map, CardinalDirections side, Vector3i hitPosition)
    {
        // Succeeds only for a side face of a non-null opaque block that is not leaves and not id
        // 44 or 60, and only if the base check also passes.
        bool isSideFace = side != CardinalDirections.Bottom && side != CardinalDirections.Top;
        Block block = map.GetBlock(hitPosition);
        bool hasSupport = block != null && !block.Transparent && block.Material != BlockMaterial.Leaves && block.Id != 44 && block.Id != 60;
        return !hasSupport || !base.CanBePlaced(map, side, hitPosition) ? false : isSideFace;
    }

    public override bool Build(Vector3i localPos, Vector3i worldPos, Map map, MeshData mesh, bool onlyLight, BlockData blockData, Block block,
        CubeFace? onlyFace = null)
    {
        return TrapDoorBuilder.BuildTrapDoor(localPos, worldPos, map, mesh, onlyLight, blockData, onlyFace);
    }

    public override MeshData BuildTool(byte metaData = 0)
    {
        return TrapDoorBuilder.BuildDoorTool(this);
    }

    public override void SetFaces(params byte[] tc)
    {
        // The bottom reads tile tc[0] + 1 with the extra arguments -1 and 1. All four sides share
        // one rectangle from the top's tile with the arguments 1 and 0.125.
        SetFace(ConvertCoords(Atlas, (short) (tc[0] + 1), tc[1], -1f, 1f), CubeFace.Bottom);
        SetFace(ConvertCoords(Atlas, tc[0], tc[1]), CubeFace.Top);
        SetFace(ConvertCoords(Atlas, tc[0], tc[1], 1, 0.125f), CubeFace.Front);
        SetFace(ConvertCoords(Atlas, tc[0], tc[1], 1, 0.125f), CubeFace.Back);
        SetFace(ConvertCoords(Atlas, tc[0], tc[1], 1, 0.125f), CubeFace.Left);
        SetFace(ConvertCoords(Atlas, tc[0], tc[1], 1, 0.125f), CubeFace.Right);
    }

    private void SetFace(Rect coord, CubeFace face)
    {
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

    public override Rect GetFace(CubeFace face, CardinalDirections dir = CardinalDirections.North, byte metaData = 0)
    {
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
                return new Rect(0, 0, 0, 0);
        }
    }

    /// <summary>
    /// Reverses GetMetaData's mapping: each facing from placement returns the side it came from.
    /// </summary>
    public override CardinalDirections GetDirection(int direction)
    {
        // Only bits 0–1 matter, so open and closed doors with the same facing map alike. The four
        // values of & 3 are all listed.
        switch (direction & 3)
        {
            case 3:
                return CardinalDirections.North;

            case 1:
                return CardinalDirections.South;

            case 0:
                return CardinalDirections.West;

            case 2:
                return CardinalDirections.East;

            default:
                return CardinalDirections.North;
        }
    }

    public override void OnNeighborBlockChange(Map map, Vector3i position)
    {
        byte data = map.GetBlockData(position).Data;
        bool shouldBreak = false;
        // The neighbour checked is the one opposite the facing. For example, a door facing North
        // breaks when the block to its South is null.
        switch (GetDirection(data))
        {
            case CardinalDirections.North:
                shouldBreak = map.GetBlock(position + (Vector3i) CardinalDirections.South) == null;
                break;

            case CardinalDirections.West:
                shouldBreak = map.GetBlock(position + (Vector3i) CardinalDirections.East) == null;
                break;

            case CardinalDirections.East:
                shouldBreak = map.GetBlock(position + (Vector3i) CardinalDirections.West) == null;
                break;

            case CardinalDirections.South:
                shouldBreak = map.GetBlock(position + (Vector3i) CardinalDirections.North) == null;
                break;
        }
        if (shouldBreak)
        {
            HarvestBlock(map, position);
            BreakBlock(map, position);
        }
    }
}
