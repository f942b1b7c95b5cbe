/// <summary>
/// Bed item that stacks to one and uses the flat item atlas.
/// </summary>
internal class ItemBed : ItemBlock
{
	public ItemBed(byte id) : base(id)
	{
		IsBlock = false;
		MaxStackSize = 1;
		Atlas = ItemSet.AtlasItem;
	}
}
