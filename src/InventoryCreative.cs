/*
 * Fills a 256-slot inventory with the sub-item stacks of every palette item, then turns off
 * changing its item stacks.
 */
using System.Collections.Generic;

public sealed class InventoryCreative : InventoryPlayer
{
    /// <summary>
    /// C# runs field initializers before the base constructor, so Name already returns this value
    /// if the base constructor reads it.
    /// </summary>
    private readonly string _inventoryName = Language.Get("InventoryCreative_CREATIVE_INVENTORY");
    
    public InventoryCreative(PlayerEntity player) : base(player)
    {
        MainInventory = new ItemStack[MaxSize];
    }

    public override int MaxSize
    {
        get { return 256; }
    }

    public override string Name
    {
        get { return _inventoryName; }
    }

    /// <summary>
    /// Null entries and items flagged DontAddToPalette add nothing, and the lock on changing stacks
    /// is set only after every stack has been added.
    /// </summary>
    public override void Init()
    {
        foreach (var t in ItemSet.Instance)
        {
            if (t == null || t.DontAddToPalette)
                continue;

            List<ItemStack> list = t.GetSubItems();
            
            for (var k = 0; k < list.Count; k++)
            {
                AddItemStackToInventory(list[k]);
            }
        }

        SetPossibilityChangeItemStack(false);
    }
}
