using System.Collections.Generic;

/// <summary>
/// The crafting recipes: SimpleRecipes for the small grid of the inventory, AllRecipes for the
/// workbench (the simple ones, the tools of ToolRecipe and the rest), and the craft itself.
/// </summary>
public class CraftingFactory
{
	private const string CraftRecipeKey = "CraftRecipe";

	private static CraftingFactory _instance;

	private CraftingFactory()
	{
		AllRecipes = new List<Recipe>();
		SimpleRecipes = new List<Recipe>();

		AddSimpleRecipe(new ItemStack(5, 4), CraftGroup.Block, new ItemStack(17, 1));				// planks
		AddSimpleRecipe(new ItemStack(63, 4), CraftGroup.Item, new ItemStack(5, 2));				// sticks
		AddSimpleRecipe(new ItemStack(58, 1), CraftGroup.Block, new ItemStack(5, 4));				// workbench
		AddSimpleRecipe(new ItemStack(90, 4), CraftGroup.Block, new ItemStack(126, 1), new ItemStack(63, 1));	// torches

		AddWorkBenchRecipe(new ItemStack(61, 1), CraftGroup.Block, new ItemStack(4, 8));			// furnace
		AddWorkBenchRecipe(new ItemStack(54, 1), CraftGroup.Block, new ItemStack(5, 8));			// chest
		AddWorkBenchRecipe(new ItemStack(76, 3), CraftGroup.Block, new ItemStack(63, 7));			// ladder
		AddWorkBenchRecipe(new ItemStack(24, 1), CraftGroup.Block, new ItemStack(12, 4));			// sandstone
		AddWorkBenchRecipe(new ItemStack(123, 1), CraftGroup.Item, new ItemStack(5, 6));			// wooden door
		AddWorkBenchRecipe(new ItemStack(124, 1), CraftGroup.Item, new ItemStack(107, 6));			// iron door
		AddWorkBenchRecipe(new ItemStack(125, 1), CraftGroup.Item, new ItemStack(35, 3), new ItemStack(5, 3));	// bed
		AddWorkBenchRecipe(new ItemStack(205, 2), CraftGroup.Item, new ItemStack(63, 6));			// fence
		AddWorkBenchRecipe(new ItemStack(157, 1), CraftGroup.Item, new ItemStack(107, 3));			// bucket
		AddWorkBenchRecipe(new ItemStack(156, 1), CraftGroup.Item, new ItemStack(155, 3));			// bread

		// armor: helmet, chest plate, leggings, boots of leather, gold, iron and diamond
		var armorMaterials = new byte[] { 152, 108, 107, 111 };
		var armorFirstIds = new byte[] { 132, 136, 144, 148 };
		var armorCounts = new byte[] { 5, 8, 7, 4 };
		for (var material = 0; material < armorMaterials.Length; material++)
		{
			for (var part = 0; part < armorCounts.Length; part++)
			{
				AddWorkBenchRecipe(new ItemStack(ItemSet.Instance[armorFirstIds[material] + part]), CraftGroup.Armor,
					new ItemStack(armorMaterials[material], armorCounts[part]));
			}
		}

		new ToolRecipe().AddRecipe(this);
	}

	public static CraftingFactory Instance
	{
		get { return _instance ?? (_instance = new CraftingFactory()); }
	}

	public List<Recipe> AllRecipes { get; private set; }

	public List<Recipe> SimpleRecipes { get; private set; }

	private void AddSimpleRecipe(ItemStack craftResult, CraftGroup craftGroup, params ItemStack[] components)
	{
		var recipe = new Recipe(craftResult, craftGroup, CraftRecipeKey, components);
		SimpleRecipes.Add(recipe);
		AllRecipes.Add(recipe);
	}

	public void AddWorkBenchRecipe(ItemStack craftResult, CraftGroup craftGroup, params ItemStack[] components)
	{
		AllRecipes.Add(new WorkBenchRecipe(craftResult, craftGroup, components));
	}

	/// <summary>
	/// Takes the components of the recipe from the inventory and adds the result to it; does nothing
	/// when the inventory is short of a component.
	/// </summary>
	public void DoCraft(Recipe recipe, InventoryPlayer inventory)
	{
		if (!recipe.CanBeCrafted(inventory))
		{
			return;
		}
		for (var i = 0; i < recipe.Components.Length; i++)
		{
			inventory.DecreaseStackSize(recipe.Components[i]);
		}
		inventory.AddItemStackToInventory(recipe.CraftingResult);
		inventory.CheckInventoryItems();
	}
}
