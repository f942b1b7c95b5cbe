/*
 * World constants: a chunk position shifted left by ChunkPositionShift gives its first block
 * (16 blocks a chunk), and decorations stand on ground above the bedrock layer.
 */
public static class GameConstants
{
    public const int ChunkPositionShift = 4;

    public const int LowestPossibleDecorationY = 2;
}
