using System.Collections.Generic;

/// <summary>
/// What a furnace smelts into what, and which items burn in it and for how many ticks.
/// </summary>
public class FurnaceFactory
{
	private const string SmeltRecipeKey = "SmeltRecipe";

	// source id, result id
	private static readonly byte[,] SmeltingTable =
	{
		{ 15, 107 },	// iron ore -> iron ingot
		{ 14, 108 },	// gold ore -> gold ingot
		{ 12, 20 },		// sand -> glass
		{ 4, 1 },		// cobblestone -> stone
		{ 17, 126 },	// wood -> coal
		{ 82, 45 },		// clay -> bricks
		{ 68, 74 },		// raw porkchop -> cooked porkchop
		{ 69, 72 },		// raw beef -> steak
		{ 161, 162 },	// raw chicken -> cooked chicken
		{ 168, 171 },	// potato -> baked potato
	};

	// fuel id, burn ticks
	private static readonly Dictionary<byte, short> FuelBurnTimes = new Dictionary<byte, short>
	{
		{ 126, 1600 },	// coal
		{ 17, 300 },	// wood
		{ 5, 300 },		// planks
		{ 116, 300 },	// pine planks
		{ 117, 300 },	// jungle planks
		{ 58, 300 },	// workbench
		{ 54, 300 },	// chest
		{ 63, 100 },	// stick
	};

	private static FurnaceFactory _instance;
	private readonly Dictionary<byte, Recipe> _smeltingRecipes = new Dictionary<byte, Recipe>();

	private FurnaceFactory()
	{
		for (var i = 0; i < SmeltingTable.GetLength(0); i++)
		{
			_smeltingRecipes.Add(SmeltingTable[i, 0], new Recipe(new ItemStack(SmeltingTable[i, 1], 1), CraftGroup.Item,
				SmeltRecipeKey, new ItemStack(SmeltingTable[i, 0], 1)));
		}
	}

	public static FurnaceFactory Instance
	{
		get { return _instance ?? (_instance = new FurnaceFactory()); }
	}

	public bool ItemIsSource(ItemStack itemStack)
	{
		return itemStack != null && _smeltingRecipes.ContainsKey(itemStack.ItemId);
	}

	public static bool ItemIsFuel(ItemStack itemStack)
	{
		return GetItemBurnTime(itemStack) > 0;
	}

	public static short GetItemBurnTime(ItemStack itemStack)
	{
		short burnTime;
		return itemStack != null && FuelBurnTimes.TryGetValue(itemStack.ItemId, out burnTime) ? burnTime : (short)0;
	}

	public Recipe GetSmeltingRecipe(ItemStack source)
	{
		Recipe recipe;
		return source != null && _smeltingRecipes.TryGetValue(source.ItemId, out recipe) ? recipe : null;
	}

	public ItemStack GetSmeltingResult(ItemStack source)
	{
		var recipe = GetSmeltingRecipe(source);
		return recipe != null ? recipe.CraftingResult : null;
	}

	public string GetDescriptionRecipe(byte resultId)
	{
		foreach (var recipe in _smeltingRecipes.Values)
		{
			if (recipe.CraftingResult.ItemId == resultId)
			{
				return recipe.Description;
			}
		}
		return string.Empty;
	}
}
