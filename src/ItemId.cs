/// <summary>
/// Block and item ids by name, equal to the BlockSet ids.
/// </summary>
public enum ItemId : byte
{
	TerrainBedrock = 7,
	TerrainGrass = 2,
	TerrainDirt = 3,
	TerrainLog = 17,
	TerrainLeaves = 18,
	TerrainCactus = 81,
	TerrainGrass2 = 121,
	TerrainYellowFlower = 122,
	Wool = 35,
	Pork = 68,
	Pumpkin = 86,
	Diamond = 111,
	Emerald = 112,
	HayBlock = 165,
	// The game has no golden carrot; the carrot stands for it.
	GoldenCarrot = 166,
}
