/// <summary>
/// Block ids by name, compared with Block.Id; equal to the BlockSet ids.
/// </summary>
public static class BlockIdentifier
{
	public const byte Stone = BlockSet.STONE_ID;
	public const byte DirtGrass = BlockSet.DIRT_WITH_GRASS_ID;
	public const byte Bedrock = BlockSet.BEDROCK_ID;
	public const byte WoodenLog = BlockSet.WOOD_ID;
	public const byte SparseLeaves = BlockSet.LEAVES_ID;
	public const byte DenseLeaves = BlockSet.LEAVES_JUNGLE_ID;
}
