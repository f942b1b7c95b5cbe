/// <summary>
/// Block and item ids by name, equal to the BlockSet ids.
/// </summary>
public enum ItemId : byte
{
	TerrainBedrock = BlockSet.BEDROCK_ID,
	TerrainGrass = BlockSet.DIRT_WITH_GRASS_ID,
	TerrainDirt = BlockSet.DIRT_ID,
	TerrainLog = BlockSet.WOOD_ID,
	TerrainLeaves = BlockSet.LEAVES_ID,
	TerrainCactus = BlockSet.CACTUS_ID,
	TerrainGrass2 = BlockSet.GRASS_ID,
	TerrainYellowFlower = BlockSet.FLOWER_ID,
	Wool = BlockSet.WOOL_ID,
	Pork = BlockSet.RAW_PORKCHOP_ID,
	Pumpkin = BlockSet.PUMPKIN_ID,
	Diamond = BlockSet.DIAMOND_INGOT_ID,
	Emerald = BlockSet.EMERALD_ID,
	HayBlock = BlockSet.Bale,
	// The game has no golden carrot; the carrot stands for it.
	GoldenCarrot = BlockSet.Carrot,
}
