/// <summary>
/// Inventory for player in survival mode.
/// </summary>
public sealed class InventorySurvival : InventoryPlayer
{
	/// <summary>
	/// The display name is looked up once when the inventory is created.
	/// </summary>
	private readonly string _inventoryName = Language.Get("InventorySurvival_SURVIVAL_INVENTORY");

    public InventorySurvival(PlayerEntity player)
        : base(player)
    {
        // Runs after the base constructor, so armor and hotbar already exist; gives 36 main slots.
        MainInventory = new ItemStack[MaxSize];
    }

    public override int MaxSize
    {
        get { return 36; }
    }

    public override string Name
    {
        get { return _inventoryName; }
    }

    public override bool CanHarvestBlock(Block block)
    {
        // Blocks that need no tool are always harvestable; otherwise the selected hotbar item must
        // harvest the block and have strength above 1.
        if (!block.Material.RequiresTool)
        {
            return true;
        }
        if (CurrentItemIndex != -1)
        {
            var currentItem = HotBar[CurrentItemIndex];
            return currentItem != null && (currentItem.CanHarvestBlock(block) && currentItem.GetStrVsBlock(block) > 1f);
        }
        return false;
    }
    
    protected override float GetCurrentToolDigModifier(Block block)
    {
        // Base 1.5, divided by the tool's strength: strength 3 gives 0.5. A tool that cannot
        // harvest an ore, or a bare hand on a tool-only block, multiplies by 3.33 (bare hand:
        // 4.995).
        var digModifier = 1.5f;
        var currentItem = CurrentItem;
        if (currentItem != null)
        {
            if (!currentItem.CanHarvestBlock(block) && block is OreBlock)
			{
				digModifier *= 3.33f;										
			}
            digModifier /= currentItem.GetStrVsBlock(block);
        }
        else if (block.Material.RequiresTool)
        {
            digModifier *= 3.33f;
        }
        return digModifier;
    }

    public override float GetCurrentToolDigTime(Block block)
    {
        // Eating while hungry takes a fixed 2 regardless of the block; otherwise hardness times
        // modifier times Globals.DigTime.
        var isFood = Player.IsFoodInHand() && Player.IsHungry;
        return isFood ? 2 : block.BlockHardness * GetCurrentToolDigModifier(block) * Globals.DigTime;
    }
}
