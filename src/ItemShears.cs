
/// <summary>
/// Shears: using them on an adult sheep that is not yet sheared shears it, and any other use
/// follows the base tool.
/// </summary>
public class ItemShears : ItemTool
{
	public ItemShears(byte id) : base(id, 1, ToolMaterial.Custom)
	{
		MaxDurability = 238;
	}

	public override bool OnItemUse(Map map, ItemStack itemStack, Entity entity)
	{
		Sheep sheep = entity as Sheep;
		if (sheep != null && !sheep.IsSheared && !sheep.IsChild)
		{
			sheep.Shear();
			return true;
		}
		return base.OnItemUse(map, itemStack, entity);
	}
}
