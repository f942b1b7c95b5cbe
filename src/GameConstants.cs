/*
 * World constants shared by generation: the shift from chunk to block coordinates and the lowest
 * height at which decorators place anything (they read the block below, so never y 0).
 */
public static class GameConstants
{
    /// <summary>
    /// A chunk is 1 shl 4 = 16 blocks wide, so chunk x shl 4 is its first block x.
    /// </summary>
    public const int ChunkPositionShift = 4;

    public const int LowestPossibleDecorationY = 2;
}
