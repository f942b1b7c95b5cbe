/// <summary>
/// Cube block facing one of four horizontal directions, stored in the low metadata as 5, 4, 2 or 3.
/// GetMetaData encodes the placement direction, GetDirection decodes it, and TransformFace uses
/// ConvertRotation to remap side faces for that direction. GetVisibleFaces and Build rely on this
/// mapping so texturing and neighbor culling follow the block's rotation.
/// </summary>
public class DirectionalBlock : Block
{
    /// <summary>
    /// Metadata codes per facing; GetMetaData writes them and GetDirection reads them back.
    /// </summary>
    private const int North = 5;
    private const int South = 4;
    private const int West = 2;
    private const int East = 3;

    public const CardinalDirections DefaultDirection = CardinalDirections.North;

    public DirectionalBlock(byte id, BlockMaterial material)
        : base(id, material)
    {
    }

    /// <summary>
    /// Indexed first by the local face, then by the direction value, giving the face to use
    /// instead.
    /// </summary>
    private static readonly CubeFace[][] ConvertRotation = new CubeFace[][]
                                                           {
                                                               new[]
                                                               {
                                                                   CubeFace.Front, CubeFace.Back, 
                                                                   CubeFace.Right, CubeFace.Left, 
                                                                   CubeFace.Top, CubeFace.Bottom
                                                               },
                                                               new[]
                                                               {
                                                                   CubeFace.Back, CubeFace.Front, 
                                                                   CubeFace.Left, CubeFace.Right,
                                                                   CubeFace.Bottom, CubeFace.Top
                                                               },
                                                               new[]
                                                               {
                                                                   CubeFace.Right, CubeFace.Left, 
                                                                   CubeFace.Back, CubeFace.Front, 
                                                                   CubeFace.Right, CubeFace.Right
                                                               },
                                                               new[]
                                                               {
                                                                   CubeFace.Left, CubeFace.Right, 
                                                                   CubeFace.Front, CubeFace.Back, 
                                                                   CubeFace.Left, CubeFace.Left
                                                               }
                                                           };

    /// <summary>
    /// Any value other than the four codes falls back to North.
    /// </summary>
    public override CardinalDirections GetDirection(int direction)
    {
        switch (direction)
        {
            case North:
                return CardinalDirections.North;
            case South:
                return CardinalDirections.South;
            case West:
                return CardinalDirections.West;
            case East:
                return CardinalDirections.East;
            default:
                return CardinalDirections.North;
        }
    }

    /// <summary>
    /// Top, Bottom and direction value 0 return the face unchanged; other cases read
    /// ConvertRotation[localFace][dir].
    /// </summary>
    public override CubeFace TransformFace(CubeFace localFace, CardinalDirections dir)
    {
        //Top or Bottom are unaffected
        if (localFace == CubeFace.Top || localFace == CubeFace.Bottom || dir == 0)
        {
            return localFace;
        }

        return ConvertRotation[(int)localFace][(int)dir];
    }

    /// <summary>
    /// When IsPlacedRelativePlayer is true the direction is flipped first, so an East input stores
    /// West (2). Top and Bottom match no case and leave DataLo as a new BlockMetaData has it.
    /// </summary>
    public override BlockMetaData GetMetaData(CardinalDirections direction, Map map, Vector3i cursorPos)
    {
        BlockMetaData meta = new BlockMetaData();

        if (IsPlacedRelativePlayer())
        {
            direction = direction.Inverse();
        }

        switch (direction)
        {
            case CardinalDirections.East:
                meta.DataLo = East;
                break;
            case CardinalDirections.West:
                meta.DataLo = West;
                break;
            case CardinalDirections.South:
                meta.DataLo = South;
                break;
            case CardinalDirections.North:
                meta.DataLo = North;
                break;
        }

        return meta;
    }

    public override bool Build(Vector3i localPos, Vector3i worldPos, Map map, MeshData mesh, bool onlyLight, BlockData blockData, Block block, CubeFace? onlyFace = new CubeFace?())
    {
        return CubicBlockBuilder.BuildDirectionalCube(localPos, worldPos, map, mesh, onlyLight, blockData, block, onlyFace);
    }

    /// <summary>
    /// Builds a six-bit mask: bit f is set when face f, rotated by the stored direction, has an air
    /// neighbor or a transparent neighbor differing in id or data. Neighbors inside the 16×128×16
    /// chunk are read from it directly, others through the map. A neighbor with id 255 leaves its
    /// bit clear. With onlyFace given, only that bit can be set.
    /// </summary>
    public override byte GetVisibleFaces(BlockData blockData, Vector3i worldPos, Map map, CubeFace? onlyFace = new CubeFace?())
    {
        byte visible = 0;

        Vector3i local = Chunk.ToLocalPosition(worldPos);
        Vector2i curChunkPos = Chunk.ToChunkPosition(worldPos);
        Chunk curChunk = map.GetChunk(curChunkPos);

        CardinalDirections dir = GetDirection(blockData.Data);

        for (int f = 0; f < 6; f++)
        {
            if (onlyFace.HasValue && (int)onlyFace.Value != f)
            {
                continue;
            }

            // The bit stays at the unrotated index f while the neighbor tested is the one on the
            // rotated face.
            CubeFace face = TransformFace(CubicBlockBuilder.Faces[f], dir);

            //check if the neighbor block is in this chunk
            Vector3i adjLocal = local + Vector3i.Directions[(int)face];
            BlockData adjBlock;

            if (adjLocal.x >= 0 && adjLocal.x < 16 && adjLocal.y >= 0 && adjLocal.y < 128 && adjLocal.z >= 0 && adjLocal.z < 16)
            {
                adjBlock = curChunk.GetBlock(adjLocal);
            }
            else
            {
                adjBlock = map.GetBlockData(worldPos + Vector3i.Directions[(int)face]);
            }

            if (adjBlock.Id == 255)
            {
                continue;
            }

            //Fill in faces if surrounding is air or transparent (and the transparent block is not the same block)
            if (adjBlock.Id == 0 || (adjBlock.IsTransparent && ( adjBlock.Id != blockData.Id || adjBlock.Data != blockData.Data )))
            {
                visible |= (byte)(1 << f);
            }
        }

        return visible;
    }
}
