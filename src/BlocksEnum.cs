/// <summary>
/// Ids of biome top blocks; the game has one grass block, which the dark grass of the taiga uses.
/// </summary>
public enum BlocksEnum : byte
{
	Grass_Dark = 2,
}
