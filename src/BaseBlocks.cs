/// <summary>
/// Ids of the blocks biomes are made of; equal to the BlockSet ids.
/// </summary>
public enum BaseBlocks
{
	Grass = 2,
	Dirt = 3,
	Sand = 12,
}
