/// <summary>
/// A recipe that needs a workbench to craft
/// </summary>
public class WorkBenchRecipe : Recipe
{
	public WorkBenchRecipe(ItemStack craftResult, CraftGroup craftGroup, params ItemStack[] components)
		: base(craftResult, craftGroup, "CraftRecipe", components)
	{
	}

	public override bool IsWorkBenchNeeded
	{
		get { return true; }
	}
}
