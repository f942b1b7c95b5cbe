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

	Air = BlockSet.AIR_ID,
	Bedrock = BlockSet.BEDROCK_ID,
	Hardslab = BlockSet.DOUBLE_SLAB_ID,
	Slab = BlockSet.SLAB_ID,
	Chest = BlockSet.CHEST_ID,
	Furnace = BlockSet.FURNACE_ID,
	BurningFurnace = BlockSet.FURNACE_ACTIVE_ID,
	Torch = BlockSet.TORCH_ID,
	// No block has this id now (BlockSet has no burning torch); a saved one becomes a torch.
	BurningTorch = 6,
}
