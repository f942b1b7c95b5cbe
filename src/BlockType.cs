/// <summary>
/// Block shape: either a full cube or a flat block; an item that is no cube block shows as Item, and
/// a cube block's 3D icon is a Voxel. The same name also gives the block ids that the chunk loader
/// converts, equal to the BlockSet ids.
/// </summary>
public enum BlockType
{
	Cube,
	Flat,
	Item,
	Voxel = Cube,

	Air = 0,
	Bedrock = 7,
	Hardslab = 43,
	Slab = 44,
	Chest = 54,
	Furnace = 61,
	BurningFurnace = 119,
	Torch = 90,
	// No block has this id now (BlockSet has no burning torch); a saved one becomes a torch.
	BurningTorch = 6,
}
