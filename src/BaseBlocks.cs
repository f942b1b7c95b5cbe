/// <summary>
/// Ids of the blocks biomes are made of; equal to the BlockSet ids.
/// </summary>
public enum BaseBlocks
{
	Grass = BlockSet.DIRT_WITH_GRASS_ID,
	Dirt = BlockSet.DIRT_ID,
	Sand = BlockSet.SAND_ID,
}
