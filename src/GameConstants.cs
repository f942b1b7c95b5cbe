/*
<<<<<<< HEAD
 * World constants: a chunk position shifted left by ChunkPositionShift gives its first block
 * (16 blocks a chunk), and decorations stand on ground above the bedrock layer.
 */
public static class GameConstants
{
=======
 * World constants shared by generation: the shift from chunk to block coordinates and the lowest
 * height at which decorators place anything (they read the block below, so never y 0).
 */
public static class GameConstants
{
    /// <summary>
    /// A chunk is 1 shl 4 = 16 blocks wide, so chunk x shl 4 is its first block x.
    /// </summary>
>>>>>>> world
    public const int ChunkPositionShift = 4;

    public const int LowestPossibleDecorationY = 2;
}
