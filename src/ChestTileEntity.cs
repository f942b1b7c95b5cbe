/// <summary>
/// Fixed 27-slot container tile entity whose slots live in one array, shared by the public indexer,
/// Contents and the private slot search. AddItemStack finds slots through the private ItemStack
/// indexer, which prefers a partly filled matching stack and falls back to the first empty slot.
/// DecreaseStackSize and the Clear methods take items out. CheckInventoryItems drops any stack
/// flagged NeedToRemove.
/// </summary>
public class ChestTileEntity : TileEntity, IInventory
{
	private const string InventoryChestName = "inventory.chest";
	public const int ChestSize = 27;
	private readonly ItemStack[] _chestContents = new ItemStack[ChestSize];

	public string Name
	{
		get { return InventoryChestName; }
	}

	public ItemStack this[int index]
	{
		get { return _chestContents[index]; }
		set { _chestContents[index] = value; }
	}

	/// <summary>
	/// Returns null for an empty slot. When count covers the whole stack, the stored object itself
	/// is returned and the slot emptied. Otherwise the removed part comes from SplitStack, and the
	/// slot is cleared only if it is left at zero.
	/// </summary>
	public ItemStack DecreaseStackSize(int index, byte count)
	{
		if (_chestContents[index] != null)
		{
			if (_chestContents[index].StackSize <= count)
			{
				var itemstack = _chestContents[index];
				_chestContents[index] = null;
				return itemstack;
			}
			var stack = _chestContents[index].SplitStack(count);

			if (_chestContents[index].StackSize == 0)
			{
				_chestContents[index] = null;
			}

			return stack;
		}

		return null;
	}

	public int InventoryStackLimit
	{
		get { return 64; }
	}

	public void Clear(int index)
	{
		_chestContents[index] = null;
	}

	public void Clear()
	{
		for (var i = 0; i < _chestContents.Length; i++)
		{
			_chestContents[i] = null;
		}
	}

	public ItemStack[] Contents
	{
		// Returns the backing array, so writes through Contents change the chest directly.
		get { return _chestContents; }
	}

	public override string Id
	{
		get { return "Chest"; }
	}

	private int GetFirstAvailableStackIndex(ItemStack itemStack)
	{
		for (var i = 0; i < Contents.Length; i++)
		{
			var slot = this[i];
			if (slot != null && slot.ItemId == itemStack.ItemId && slot.IsStackable && slot.StackSize < slot.MaxStackSize)
			{
				return i;
			}
		}

		return -1;
	}

	private int FirstEmptyStackIndex
	{
		get
		{
			for (var i = 0; i < Contents.Length; i++)
			{
				if (this[i] == null)
				{
					return i;
				}
			}

			return -1;
		}
	}

	/// <summary>
	/// Yields -1 when no matching stack has room and no slot is empty.
	/// </summary>
	private int this[ItemStack itemStack]
	{
		get
		{
			var nonFullStackId = GetFirstAvailableStackIndex(itemStack);
			return nonFullStackId == -1 ? FirstEmptyStackIndex : nonFullStackId;
		}
	}

	/// <summary>
	/// Returns true once any slot was found, even if the chest fills before count is placed.
	/// Example: count 10 and a matching stack that accepts 4 leaves 6 for the next pass.
	/// </summary>
	public bool AddItemStack(ItemStack itemStack, byte count)
	{
		var result = false;
		do
		{
			var slot = this[itemStack];

			if (slot == -1) // weird, we can't put it somewhere
			{
				break;
			}
			result = true;

			// the stack is not full
			var stack = _chestContents[slot];
			byte countToPut;
			if (stack == null) // empty stack
			{
				var ourStack = itemStack.Copy();
				ourStack.SetStackSize(count); // just to be safe
				this[slot] = ourStack;
				countToPut = count;
			}
			else
			{
				countToPut = stack.IncreaseItemCount(count);
			}
			
			itemStack.DecreaseItemCount(countToPut);
			count -= countToPut;
		} while (count > 0);

		return result;
	}

	public void CheckInventoryItems()
	{
		for (var i = 0; i < Contents.Length; i++)
		{
			var itemStack = Contents[i];
			if (itemStack == null)
			{
				continue;
			}

			if (itemStack.NeedToRemove)
			{
				Contents[i] = null;
			}
		}
	}
}
