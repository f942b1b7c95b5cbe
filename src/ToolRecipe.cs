/// <summary>
/// Describes a recipe to craft tools.
/// </summary>
internal class ToolRecipe
{
	/// <summary>
	/// Indexed by tool column, not by material.
	/// </summary>
	private readonly byte[] _componentsCount =
	{
		1,
		3,
		3,
		2,
		2
	};

	private readonly byte[] _componentsId =
	{
		5,
		4,
		107,
		108,
		111
	};

	/// <summary>
	/// Rows pair with _componentsId by material, and columns pair with _componentsCount by tool
	/// position; every row and both tables hold five entries.
	/// </summary>
	private readonly byte[][] _toolsId =
	{
		new byte[] { 27, 29, 28, 26, 127 },
		new byte[] { 31, 33, 32, 30, 128 },
		new byte[] { 36, 38, 37, 34, 129 },
		new byte[] { 40, 51, 50, 39, 130 },
		new byte[] { 53, 59, 55, 52, 131 },
	};

	public ToolRecipe()
	{
	}

	/// <summary>
	/// Adds 25 workbench tool recipes, each taking its row's material in the column's count plus
	/// two of item 63, then one more recipe for item 71.
	/// </summary>
	public void AddRecipe(CraftingFactory craftingFactory)
	{
		for (var materialId = 0; materialId < _toolsId.Length; materialId++)
		{
			for (var toolId = 0; toolId < _toolsId[materialId].Length; toolId++)
			{
				var targetItem = ItemSet.Instance[_toolsId[materialId][toolId]];
				var materialItemId = _componentsId[materialId];
				var materialItemCount = _componentsCount[toolId];
				craftingFactory.AddWorkBenchRecipe(new ItemStack(targetItem),
					CraftGroup.Tool,
					new ItemStack(materialItemId, materialItemCount),
					new ItemStack(63, 2));
			}
		}

		craftingFactory.AddWorkBenchRecipe(new ItemStack(ItemSet.Instance[71]), CraftGroup.Tool, new ItemStack(107, 2));
	}
}
