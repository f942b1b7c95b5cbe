/// <summary>
/// Slab materials: a slab block's metadata, in the order of StoneSlabBlock.BlockStepTypes.
/// </summary>
public enum SlabTypes : byte
{
	Stone,
	SandStone,
	Wood,
	Cobblestone,
	Bricks,
	StoneBricks,
	NetherBricks,
}
