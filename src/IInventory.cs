/// <summary>
/// An indexed inventory of ItemStack slots with a name, a stack limit, stack decreasing and
/// clearing.
/// </summary>
public interface IInventory
{
	string Name { get; }
    ItemStack this[int index] {get; set;}

	int InventoryStackLimit { get; }

	ItemStack DecreaseStackSize(int index, byte count);

	void Clear(int index);
	void Clear();

	ItemStack[] Contents { get; }
}
