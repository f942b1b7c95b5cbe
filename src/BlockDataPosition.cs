/*
 * Pairs a block's data with the position where it is placed.
 */

public struct BlockDataPosition
{
    public BlockData BlockData;
    public Vector3i Position;

    public BlockDataPosition(BlockData block, Vector3i position)
    {
        BlockData = block;
        Position = position;
    }
}
