/*
 * Crafting recipe holding a result, a group and the component stacks it consumes. The description
 * key joins the given key with the result's item id and is resolved through Language on each read.
 * CraftingResult hands out copies. CanBeCrafted and GetShortageRsources both compare each
 * component's StackSize with the inventory count for the same item id and durability.
 */
using System.Collections.Generic;

/// <summary>
/// Basic recipe
/// </summary>
public class Recipe
{
	private readonly string _descriptionKey;
	private ItemStack _craftingResult;

	public Recipe(ItemStack craftResult, string descriptionKey, params ItemStack[] components) :
		this(craftResult, CraftGroup.Misc, descriptionKey, components)
	{
	}

	public Recipe(ItemStack craftResult, CraftGroup craftGroup, string descriptionKey, params ItemStack[] components)
	{
		CraftingResult = craftResult;
		CraftGroup = craftGroup;
		Components = components;
		// Example: key CraftRecipe and result id 5 give CraftRecipe_5.
		_descriptionKey = string.Format("{0}_{1}", descriptionKey, craftResult.Item.Id);
	}

	public ItemStack[] Components { get; private set; }

	public CraftGroup CraftGroup { get; private set; }

	public ItemStack CraftingResult
	{
		get { return _craftingResult.Copy(); }
		private set { _craftingResult = value; }
	}

	public string Description
	{
		get { return Language.Get(_descriptionKey); }
	}

	public virtual bool IsWorkBenchNeeded
	{
		get { return false; }
	}

	/// <summary>
	/// Checks whether the specified inventory contains the components for crafting.
	/// </summary>
	public virtual bool CanBeCrafted(InventoryPlayer inventory)
	{
		for (var i = 0; i < Components.Length; i++)
		{
			var itemStack = Components[i];
			try
			{
				if (inventory.GetItemCount(itemStack.Item.Id, itemStack.ItemDurability) < itemStack.StackSize)
				{
					return false;
				}
			}
			catch (System.Exception)
			{
				Logger.LogError(itemStack.ItemName);
			}
		}

		return true;
	}

	/// <summary>
	/// Gets the shortage of resources for the craft process (if any)
	/// </summary>
	public List<ItemStack> GetShortageRsources(InventoryPlayer inventory)
	{
		var result = new List<ItemStack>();
		for (var i = 0; i < Components.Length; i++)
		{
			var itemStack = Components[i];
			try
			{
				var existedItemCount = inventory.GetItemCount(itemStack.Item.Id, itemStack.ItemDurability);
				if (existedItemCount < itemStack.StackSize)
				{
					// Example: needing 3 with 1 held adds a stack of 2.
					result.Add(new ItemStack(itemStack.Item, (byte)(itemStack.StackSize - existedItemCount)));
				}
			}
			catch (System.Exception)
			{
				Logger.LogError(itemStack.ItemName);
			}
		}

		return result;
	}
}
