/*
 * A bed that spans two map cells, with the facing in the low two bits of its metadata and bit
 * value 8 marking the head half. SetFaces fills per-half texture rects that GetFace later picks by
 * that head bit. TransformFace and GetVisibleFaces turn the bed's local faces into world
 * neighbours so hidden sides can be culled, while mesh building is handed to BedBuilder.
 * CanBePlaced checks both the clicked cell and the far cell given by GetMetaData's Direction.
 * BreakBlock removes both halves and clears the player's spawn bed position if it pointed at
 * either one.
 */
using UnityEngine;

public class BedBlock : Block
{
    /// <summary>
    /// Front and back rects are shared by both halves; the four arrays below use index 0 for the
    /// half without the head bit and index 1 for the head half.
    /// </summary>
    private Rect _forward;
    private Rect _back;
    private readonly Rect[] _right;
    private readonly Rect[] _left;
    private readonly Rect[] _up;
    private readonly Rect[] _down;

    /// <summary>
    /// The per-half arrays must exist before SetFaces runs, because SetFace writes into them by
    /// index.
    /// </summary>
    public BedBlock(byte id)
        : base(id, BlockMaterial.Bed)
    {
        _up = new Rect[2];
        _down = new Rect[2];
        _right = new Rect[2];
        _left = new Rect[2];
        IsCube = false;
    }

    public override byte IdDropped(byte blockMetaData)
    {
        // The dropped id is the same for every metadata value.
        return 125;
    }

    public static bool IsBlockHeadOfBed(byte data)
    {
        // Example: data 10 has bit 8 set, so it is a head half whose low bits give facing 2.
        return (data & 8) != 0;
    }

    public override Rect GetPreviewFace(CubeFace face, byte metaData = 0)
    {
        // The preview draws the bed as one block, so Front shows the back texture and Right shows
        // the front texture.
        switch (face)
        {
            case CubeFace.Front: return _back;
            // Doubling the width of the near-half rect stretches it into the next atlas tile, so
            // one preview face covers both halves.
            case CubeFace.Back: return new Rect(_right[0].x, _right[0].y, _right[0].width * 2.0f, _right[0].height);
            case CubeFace.Right: return _forward;
            case CubeFace.Left: return new Rect(_left[0].x, _left[0].y, _left[0].width * 2.0f, _left[0].height);
            case CubeFace.Top: return new Rect(_up[0].x, _up[0].y, _up[0].width * 2.0f, _up[0].height);
            case CubeFace.Bottom: return new Rect(_down[0].x, _down[0].y, _down[0].width * 2.0f, _down[0].height);
            default: return new Rect(0.0f, 0.0f, 0.0f, 0.0f);
        }
    }

    /// <summary>
    /// tc needs at least 14 bytes, read as atlas coordinate pairs: 0-1 back, 2-3 near sides, 4-5
    /// near top, 6-7 front, 8-9 far sides, 10-11 far top and 12-13 bottom for both halves. Side
    /// rects start 0.4375 up the tile and are 0.5625 high, which matches the bed height from
    /// GetSize.
    /// </summary>
    public override void SetFaces(params byte[] tc)
    {
        SetFace(ConvertCoords(Atlas, tc[0], tc[1], new Vector2(0.0f, 0.4375f), 1.0f, 0.5625f), CubeFace.Back, false);
        SetFace(ConvertCoords(Atlas, tc[2], tc[3], new Vector2(0.0f, 0.4375f), 1.0f, 0.5625f), CubeFace.Left, false);
        SetFace(ConvertCoords(Atlas, tc[2], tc[3], new Vector2(0.0f, 0.4375f), 1.0f, 0.5625f), CubeFace.Right, false);
        SetFace(ConvertCoords(Atlas, tc[4], tc[5], 1.0f, 1.0f), CubeFace.Top, false);
        SetFace(ConvertCoords(Atlas, tc[12], tc[13], 1.0f, 1.0f), CubeFace.Bottom, false);

        SetFace(ConvertCoords(Atlas, tc[6], tc[7], new Vector2(0.0f, 0.4375f), 1.0f, 0.5625f), CubeFace.Front, true);
        SetFace(ConvertCoords(Atlas, tc[8], tc[9], new Vector2(0.0f, 0.4375f), 1.0f, 0.5625f), CubeFace.Left, true);
        SetFace(ConvertCoords(Atlas, tc[8], tc[9], new Vector2(0.0f, 0.4375f), 1.0f, 0.5625f), CubeFace.Right, true);
        SetFace(ConvertCoords(Atlas, tc[10], tc[11], 1.0f, 1.0f), CubeFace.Top, true);
        SetFace(ConvertCoords(Atlas, tc[12], tc[13], 1.0f, 1.0f), CubeFace.Bottom, true);
    }

    /// <summary>
    /// Front and Back ignore far, so each holds whichever rect was written to it last.
    /// </summary>
    void SetFace(Rect coord, CubeFace face, bool far)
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
                _right[far ? 1 : 0] = coord;
                break;
            case CubeFace.Left:
                _left[far ? 1 : 0] = coord;
                break;
            case CubeFace.Top:
                _up[far ? 1 : 0] = coord;
                break;
            case CubeFace.Bottom:
                _down[far ? 1 : 0] = coord;
                break;
        }
    }

    public override Vector3 GetSize(BlockData blockData)
    {
        // The bed is 0.5625 high, and GetCenterOffset lowers it to sit on the cell floor.
        return new Vector3(1f, 0.5625f, 1f);
    }

    public override Vector3 GetCursorSize(BlockData blockData)
    {
        // The cursor covers both cells along the bed's axis: facings 1 and 3 lie along x and 0 and
        // 2 along z. The extra 0.01 on each size keeps the outline just outside the mesh, e.g.
        // height 0.5625 + 0.01 = 0.5725.
        switch (blockData.Data & 3)
        {
            case 1:
            case 3:
                return new Vector3(2.01f, 0.5725f, 1.01f);
            case 2:
            default:
                return new Vector3(1.01f, 0.5725f, 2.01f);
        }
    }

    public override Vector3 GetCenterOffset(BlockData blockData)
    {
        // (0.5625 - 1) / 2 = -0.21875 moves the centre of a 0.5625-high box down so its base meets
        // the cell floor.
        return new Vector3(0, -0.21875f, 0);
    }

    public override Vector3 GetCursorCenterOffset(BlockData blockData, Map map, Vector3i position)
    {
        // The cursor centre moves half a cell toward the other half. For facing 2, the foot shifts
        // z by +0.5 and the head by -0.5, so the two offsets point at each other.
        float sign = IsBlockHeadOfBed(blockData.Data) ? -0.5f : 0.5f;
        switch (blockData.Data & 3)
        {
            case 3:
                return new Vector3(sign, -0.21875f, 0);
            case 2:
                return new Vector3(0, -0.21875f, sign);
            case 1:
                return new Vector3(-sign, -0.21875f, 0);
            case 0:
                return new Vector3(0, -0.21875f, -sign);
            default:
                // Data & 3 is always 0 to 3, so this branch is never reached.
                return Vector3.zero;
        }
    }

    public override CardinalDirections GetDirection(int direction)
    {
        // The mapping matches the DataLo values that GetMetaData writes, so facing read back from
        // metadata gives the placement direction.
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
            default:
                return CardinalDirections.North;
        }
    }

    /// <summary>
    /// Returns the same offsets as GetMetaData's Direction for each facing.
    /// </summary>
    public static Vector3i GetDirectionV3i(int metadata)
    {
        switch (metadata & 3)
        {
            case 2:
                return Vector3i.Forward;
            case 0:
                return Vector3i.Back;
            case 3:
                return Vector3i.Right;
            case 1:
                return Vector3i.Left;
            default:
                return Vector3i.Forward;
        }
    }

    public override Rect GetFace(CubeFace face, CardinalDirections dir = CardinalDirections.North, byte metaData = 0)
    {
        // Only the head bit is used here; dir is ignored.
        bool far = (metaData & 8) == 8;
        switch (face)
        {
            case CubeFace.Front: return _forward;
            case CubeFace.Back: return _back;
            case CubeFace.Right: return _right[far ? 1 : 0];
            case CubeFace.Left: return _left[far ? 1 : 0];
            case CubeFace.Top: return _up[far ? 1 : 0];
            case CubeFace.Bottom: return _down[far ? 1 : 0];
            default: return new Rect(0.0f, 0.0f, 0.0f, 0.0f);
        }
    }

    /// <summary>
    /// Rotates a local side face by the bed's facing to get the world face whose neighbour covers
    /// it; top and bottom never change. Trace: local Right with East gives 90 + 90 = 180, which
    /// maps to Front; local Front with North gives 0, which maps to Back.
    /// </summary>
    public override CubeFace TransformFace(CubeFace localFace, CardinalDirections dir)
    {
        if (localFace == CubeFace.Top || localFace == CubeFace.Bottom) return localFace;

        var angle = 0;

        if (localFace == CubeFace.Right) angle = 90;
        else if (localFace == CubeFace.Back) angle = 180;
        else if (localFace == CubeFace.Left) angle = 270;

        if (dir == CardinalDirections.West) angle += 270;
        else if (dir == CardinalDirections.South) angle += 180;
        else if (dir == CardinalDirections.East) angle += 90;

        // Both parts are multiples of 90 below 360, so the sum modulo 360 is always one of the
        // four cases handled below.
        angle %= 360;

        if (angle == 0) return CubeFace.Back;
        else if (angle == 90) return CubeFace.Left;
        else if (angle == 180) return CubeFace.Front;
        else if (angle == 270) return CubeFace.Right;

        return CubeFace.Front;
    }

    public override bool Build(Vector3i localPos, Vector3i worldPos, Map map, MeshData mesh, bool onlyLight, BlockData blockData,
        Block block, CubeFace? onlyFace = null
        )
    {
        return BedBuilder.BuildBed(localPos, worldPos, map, mesh, onlyLight, blockData, onlyFace);
    }

    public override MeshData BuildTool(byte metaData = 0)
    {
        return BedBuilder.BuildBedTool(this);
    }

    /// <summary>
    /// Facing comes from where the player is looking, so the far cell is the clicked cell plus the
    /// Direction from GetMetaData.
    /// </summary>
    public override bool CanBePlaced(Map map, CardinalDirections side, Vector3i hitPosition)
    {
        var playerLookingDirection = Player.Instance.GetPlayerDirection();
        var currentBlockPos = hitPosition + (Vector3i)side;
        var nearBelowBlock = map.GetBlockData(currentBlockPos + Vector3i.Down);
        var nearCurrentBlock = map.GetBlockData(currentBlockPos);
        var metaData = GetMetaData(playerLookingDirection, map, currentBlockPos);
        var farCurrentBlockPos = currentBlockPos + metaData.Direction;
        var farBelowBlock = map.GetBlockData(farCurrentBlockPos + Vector3i.Down);
        var farCurrentBlock = map.GetBlockData(farCurrentBlockPos);
        
        var isBelowOk = CheckBelowBlocksCorrection(nearBelowBlock, farBelowBlock);
        var isCurrentOk = CheckCurrentBlocksCorrection(nearCurrentBlock, farCurrentBlock);
        // The far cell must be indestructible or hold a replaceable material, the far cell below
        // must be destroyable, and both cells and both cells below must pass the material checks.
        return base.CanBePlaced(map, side, hitPosition) 
            && (!farCurrentBlock.IsDestroyable || farCurrentBlock.Block.Material.Replaceable)
            && (farBelowBlock.IsDestroyable && isBelowOk) 
            && isCurrentOk;
    }

    /// <summary>
    /// Rejects placement when either cell holds snow or grass; a cell with a null Block passes.
    /// </summary>
    private bool CheckCurrentBlocksCorrection(BlockData nearCurrentBlock, BlockData farCurrentBlock)
    {
        if (nearCurrentBlock.Block != null)
        {
            if (nearCurrentBlock.Block.Material == BlockMaterial.Snow || nearCurrentBlock.Block.Material == BlockMaterial.Grass)
                return false;
        }
        if (farCurrentBlock.Block != null)
        {
            if (farCurrentBlock.Block.Material == BlockMaterial.Snow || farCurrentBlock.Block.Material == BlockMaterial.Grass)
                return false;
        }
        return true;
    }

    /// <summary>
    /// Unlike the check above, a null Block below either cell rejects placement, as does a
    /// transparent block, leaves or id 44.
    /// </summary>
    private bool CheckBelowBlocksCorrection(BlockData nearBelowBlock, BlockData farBelowBlock)
    {
        if (nearBelowBlock.Block != null)
        {
            if (nearBelowBlock.Block.Transparent || nearBelowBlock.Block.Material == BlockMaterial.Leaves || nearBelowBlock.Id == 44)
                return false;
        }
        else
        {
            return false;
        }
        if (farBelowBlock.Block != null)
        {
            if (farBelowBlock.Block.Material == BlockMaterial.Leaves || farBelowBlock.Block.Transparent || farBelowBlock.Id == 44)
                return false;
        }
        else
        {
            return false;
        }
        return true;
    }


    /// <summary>
    /// DataLo is the facing without the head bit, and DataHi adds bit 8 for the head half. Example:
    /// East gives DataLo 3, DataHi 11 and Direction Right. Any other direction value leaves DataLo
    /// at 0.
    /// </summary>
    public override BlockMetaData GetMetaData(CardinalDirections direction, Map map, Vector3i cursorPos)
    {
        BlockMetaData blockMetaData;
        blockMetaData = new BlockMetaData();
        switch (direction)
        {
            case CardinalDirections.East:
                blockMetaData.DataLo = 3;
                blockMetaData.Direction = Vector3i.Right;
                break;

            case CardinalDirections.West:
                blockMetaData.DataLo = 1;
                blockMetaData.Direction = Vector3i.Left;
                break;

            case CardinalDirections.South:
                blockMetaData.DataLo = 0;
                blockMetaData.Direction = Vector3i.Back;
                break;

            case CardinalDirections.North:
                blockMetaData.DataLo = 2;
                blockMetaData.Direction = Vector3i.Forward;
                break;
        }

        blockMetaData.DataHi = (byte)(blockMetaData.DataLo | 8);
        return blockMetaData;
    }

    /// <summary>
    /// Builds a bitmask in which bit i is set when face CubicBlockBuilder.Faces[i] should be drawn;
    /// with onlyFace set, only that index is tested.
    /// </summary>
    public override byte GetVisibleFaces(BlockData blockData, Vector3i worldPos, Map map,
        CubeFace? onlyFace = null)
    {
        byte renderFace = 0;
        var blockChunkBlockPos = Chunk.ToLocalPosition(worldPos);
        var blockChunkPos = Chunk.ToChunkPosition(worldPos);
        var chunk = map.GetChunk(blockChunkPos);
        for (var i = 0; i < 6; i++)
        {
            if (onlyFace != null && (int)onlyFace != i)
                continue;

            // Top and bottom are always drawn, with no neighbour lookup.
            if (CubicBlockBuilder.Faces[i] == CubeFace.Top || CubicBlockBuilder.Faces[i] == CubeFace.Bottom)
            {
                renderFace |= (byte)(1 << i);
                continue;
            }
            BlockData block;
            // Side faces are first rotated by the bed's facing, so culling looks at the neighbour
            // on the world side the face points to.
            var transformedFace = TransformFace(CubicBlockBuilder.Faces[i], GetDirection(blockData.Data));
            var direction = Vector3i.Directions[(byte)transformedFace];
            var neighbourBlockPos = blockChunkBlockPos + Vector3i.Directions[(int)transformedFace];
            // Neighbours inside this chunk's 16x128x16 bounds are read from the chunk directly;
            // any others go through the map by world position.
            if (neighbourBlockPos.x >= 0 && neighbourBlockPos.x < 16 && neighbourBlockPos.y >= 0 && neighbourBlockPos.y < 128 &&
                neighbourBlockPos.z >= 0 && neighbourBlockPos.z < 16)
            {
                block = chunk.GetBlock(neighbourBlockPos);
            }
            else
            {
                block = map.GetBlockData(worldPos + direction);
            }

            // A neighbour with id 255 leaves this face's bit clear.
            if (block.Id == 255)
                continue;

            // A face shows next to id 0 or a transparent block of another id; a transparent
            // neighbour with the same id keeps it hidden.
            if (block.Id == 0 || (block.IsTransparent && block.Id != blockData.Id))
                renderFace |= (byte)(1 << i);
        }

        return renderFace;
    }

    /// <summary>
    /// The data is read from the map at position, so facing and the head bit come from the placed
    /// block, not from this instance.
    /// </summary>
    public override bool BreakBlock(Map map, Vector3i position, float? particlesLight = null)
    {
        var blockData = map.GetBlockData(position);
        if (blockData.Block is BedBlock)
        {
            map.RemoveBlock(position);
            // OnSetBlock receives the old id and data, so listeners see what was removed.
            map.OnSetBlock(position, 0, blockData.Block != null ? blockData.Id : (byte)0, 0, blockData.Data);

            var isBlockHeadOfBed = IsBlockHeadOfBed(blockData.Data);
            var direction = (byte)(blockData.Data & 3);
            var secondBlockPosition = Vector3i.Zero;

            // The other half lies opposite for head and foot. Example: facing 2 puts the other
            // half north of a foot and south of a head.
            switch (direction)
            {
                case 2:
                    secondBlockPosition = position + (Vector3i)(isBlockHeadOfBed ? CardinalDirections.South : CardinalDirections.North);
                    break;
                case 0:
                    secondBlockPosition = position + (Vector3i)(isBlockHeadOfBed ? CardinalDirections.North : CardinalDirections.South);
                    break;
                case 3:
                    secondBlockPosition = position + (Vector3i)(isBlockHeadOfBed ? CardinalDirections.West : CardinalDirections.East);
                    break;
                case 1:
                    secondBlockPosition = position + (Vector3i)(isBlockHeadOfBed ? CardinalDirections.East : CardinalDirections.West);
                    break;
            }

            // The second cell is removed without checking that it still holds a bed half.
            var secondBlock = map.GetBlockData(secondBlockPosition);
            map.RemoveBlock(secondBlockPosition);
            map.OnSetBlock(secondBlockPosition, 0, secondBlock.Block != null ? secondBlock.Id : (byte)0, 0, secondBlock.Data);

            if (particlesLight != null && BlockCrushParticles.Instance != null)
            {
                BlockCrushParticles.Instance.ShowCrashParticles(position, blockData, particlesLight.Value);
            }

            var currentSpawnBedPos = Player.Instance.SpawnBedPosition;
            // If either half was the player's spawn bed, the spawn position is reset to (-1, -1,
            // -1).
            if (currentSpawnBedPos.Equals(position) ||
                Player.Instance.SpawnBedPosition.Equals(secondBlockPosition))
            {
                Player.Instance.SpawnBedPosition = new Vector3i(-1, -1, -1);
            }

            return true;
        }

        // When no bed is at position, nothing is removed and false is returned.
        return false;
    }

    public override bool OnBlockActivated(Map map, Vector3i position, byte metadata)
    {
        // Activation always counts as handled and passes this block's Id to OnBlockClicked.
        OnBlockClicked(Id, position, metadata);
        return true;
    }
}
