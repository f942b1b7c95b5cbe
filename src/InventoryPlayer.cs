/*
 * Holds a player's items in three arrays: a main inventory that a subclass sizes, four armor slots
 * and a hotbar of up to MaxHotBarSize entries. Items come in through AddItemStackToInventory,
 * which calls StorePartialItemStack again and again to top up matching stacks or fill empty slots.
 * Each newly created main-slot stack also goes into the first free hotbar slot, so the hotbar
 * holds references to main-inventory objects. The flat indexer and the index-based
 * DecreaseStackSize treat indices at or past the main length as armor slots. MainInventory must be
 * assigned by the subclass constructor or Init before any other call.
 */
using System;
using System.Linq;

/// <summary>
/// base inventory
/// </summary>
public abstract class InventoryPlayer : IInventory
{
    public event Action NotifyInventoryChanged;

    public event Action ArmorDamaged; 
	
	/// <summary>
	/// Only armor and hotbar arrays are created here; MainInventory stays null until the subclass
	/// constructor or Init assigns it.
	/// </summary>
	protected InventoryPlayer(PlayerEntity player)
    {
        Player = player;

        // Four armor slots, indexed by an ItemArmor.ArmorType value cast to byte (see WearArmor
        // and RemoveArmor).
        ArmorInventory = new ItemStack[4];
        HotBar = new ItemStack[MaxHotBarSize];
        // -1 means nothing is selected, and CurrentItem then returns null.
        CurrentItemIndex = -1;
	}

    public PlayerEntity Player;


    /// <summary>
    /// Max items in one stack
    /// </summary>
    private const int MaxStackSize = 64;

    /// <summary>
    /// The maximum number of items hotbar can hold
    /// </summary>
    public const int MaxHotBarSize = 9;

    /// <summary>
    /// The array containing the item stacks that make up the inventory
    /// </summary>
    public ItemStack[] MainInventory { get; protected set; }

    /// <summary>
    /// The armor currently used by the player.
    /// </summary>
    public ItemStack[] ArmorInventory { get; private set; }

    /// <summary>
    /// Items current in hot bar.
    /// </summary>
    public ItemStack[] HotBar { get; private set; }

    /// <summary>
    /// Currently selected item index.
    /// </summary>
    public int CurrentItemIndex { get; private set; }

    public abstract int MaxSize { get; }

    public virtual string Name
    {
        get { return "Container.Inventory"; }
    }

    /// <summary>
    /// Returns the item stack in the inventory at the given index
    /// </summary>
    /// <param name="index"></param>
    /// <returns></returns>
    public ItemStack this[int index]
    {
        get
        {
            // Getter only: -1 yields null, so CurrentItemIndex-style values can be passed
            // directly; the setter has no such guard.
            if (index == -1)
                return null;
            var inventory = MainInventory;
            // Indices past the main inventory fall through to armor: with 36 main slots, index 37
            // reads armor slot 1.
            if (index >= inventory.Length)
            {
                index -= inventory.Length;
                inventory = ArmorInventory;
            }
            return inventory[index];
        }
        set
        {
            var inventory = MainInventory;
            if (index >= inventory.Length)
            {
                index -= inventory.Length;
                inventory = ArmorInventory;
            }
            inventory[index] = value;
        }
    }

    /// <summary>
    /// Gets the amount of items in the inventory(itemId, itemDamage)
    /// </summary>
    /// <param name="id"></param>
    /// <param name="itemDurability"></param>
    /// <returns></returns>
    public int GetItemCount(byte id, short itemDurability)
    {
        var total = 0;
        for (var i = 0; i < MainInventory.Length; i++)
        {
            var itemStack = MainInventory[i];
            // Items with subtypes must also match the durability value; items without subtypes
            // match on id alone, so stacks of 10 and 5 with the same id count as 15.
            if (itemStack != null && itemStack.Item.Id == id && ((itemStack.ItemDurability == itemDurability &&
                itemStack.HasSubtypes) || !itemStack.HasSubtypes))
            {
                total += itemStack.StackSize;
            }
        }
        return total;
    }

    /// <summary>
    /// Removes the component's amount of items from the inventory
    /// </summary>
    /// <param name="component"></param>
    /// <returns>Always null.</returns>
    public ItemStack DecreaseStackSize(ItemStack component)
    {
        // Works on a copy so the caller's stack keeps its size while the demand is reduced here.
        var component1 = component.Copy();
        // GetInventorySlotContainItem searches only the main inventory, by item id.
        var index = GetInventorySlotContainItem(component1.ItemId);
        if (index < 0)
            return null;
        var inventory = MainInventory;
        if (index >= MainInventory.Length)
        {
            inventory = ArmorInventory;
            index -= this.MainInventory.Length;
        }
        var itemStack = inventory[index];
        if (itemStack != null)
        {
            // Demand larger than this slot: empty the slot, reduce the demand and recurse into the
            // next matching slot. Removing 10 from slots holding 4 and 20 empties the first and
            // leaves 14 in the second. Demand left when no slot matches is simply dropped.
            if (component1.StackSize > itemStack.StackSize)
            {
                component1.DecreaseItemCount(itemStack.StackSize);
                itemStack.SetStackSize(0);
                inventory[index] = null;
                return DecreaseStackSize(component1);
            }
            itemStack.DecreaseItemCount(component1.StackSize);
            if (itemStack.StackSize == 0)
            {
                inventory[index] = null;
            }
        }
        return null;
    }

    /// <summary>
    /// Removes %x amounts items from the inventory given an index
    /// </summary>
    /// <param name="index"></param>
    /// <param name="count"></param>
    /// <returns>The removed stack.</returns>
    public ItemStack DecreaseStackSize(int index, byte count)
    {
        var inventory = MainInventory;
        if (index >= MainInventory.Length)
        {
            inventory = ArmorInventory;
            index -= this.MainInventory.Length;
        }
        if (inventory[index] != null)
        {
            var itemStack = inventory[index];

            // Taking the whole stack or more returns a copy of it and empties the slot; asking 20
            // of a stack of 12 returns a stack of 12.
            if (itemStack.StackSize <= count)
            {
                var removed = itemStack.Copy();
                itemStack.SetStackSize(0);
                inventory[index] = null;
                return removed;
            }
            else
            {
                // Otherwise the part split off by SplitStack is returned and the slot is cleared
                // only if nothing remains in it.
                itemStack = inventory[index].SplitStack(count);
                if (inventory[index].StackSize == 0)
                {
                    inventory[index] = null;
                }
                return itemStack;
            }
        }
        return null;
    }

    /// <summary>
    /// This function stores as many items of an ItemStack as possible into the inventory slots.
    /// </summary>
    /// <returns>True if all items added</returns>
    public bool AddItemStackToInventory(ItemStack itemStack)
    {
        if (itemStack == null)
            return false;

        // itemStack is mutated: on return its StackSize is the count that could not be stored.
        var initialSize = itemStack.StackSize;
        int size;
        // Each pass stores what fits in one slot; the loop ends when all is stored or a pass makes
        // no progress.
        do
        {
            size = itemStack.StackSize;
            itemStack.SetStackSize(StorePartialItemStack(itemStack));
        } while (itemStack.StackSize > 0 && itemStack.StackSize < size);

        // Reached on a pass with no progress: true if something was stored earlier. A stack of 100
        // (max 64) with one empty slot stores 64, the next pass stores nothing, 36 < 100, so the
        // result is true with 36 left.
        if (itemStack.StackSize == size) return itemStack.StackSize == 0 || itemStack.StackSize < initialSize;

        // Here the loop ended because the count hit 0, so everything was stored.
        return itemStack.StackSize < size;
    }

    /// <summary>
    /// Removes stack from inventory
    /// </summary>
    /// <returns>True if stack successfull removed from inventory</returns>
    public bool RemoveItemStackFromInventory(ItemStack itemStack)
    {
        if (itemStack == null)
            return false;

        do
        {
            // Matching uses ItemStack.Equals and only the main inventory; armor is never touched.
            var stackIndex = GetFirstStackIndex(itemStack);
            if (stackIndex == -1)
                return false;

            var amount = itemStack.StackSize;
            
            // Requested amount covers this slot: the slot is emptied and the remainder carried
            // into the next loop pass.
            if (amount >= MainInventory[stackIndex].StackSize)
            {
                amount -= MainInventory[stackIndex].StackSize;
                // Hotbar entries are references to main-slot objects, so every hotbar slot
                // pointing at the removed stack is cleared too.
                for (var i = 0; i < HotBar.Length; i++)
                {
                    if (HotBar[i] == MainInventory[stackIndex])
                        HotBar[i] = null;
                }
                MainInventory[stackIndex] = null;

                itemStack.SetStackSize(amount);
            }
            else
            {
                // The slot keeps the difference; the wanted amount is then fully satisfied and the
                // loop ends.
                amount = (byte)(MainInventory[stackIndex].StackSize - amount);
                MainInventory[stackIndex].SetStackSize(amount);
                
                itemStack.SetStackSize(0);
            }
        } while (itemStack.StackSize > 0);

        return true;
    }


    /// <summary>
    /// Find the next point in the main inventory where this item can be placed
    /// </summary>
    /// <param name="itemStack"></param>
    /// <returns>The amount of items that are left over.</returns>
    private byte StorePartialItemStack(ItemStack itemStack)
    {
        var id = itemStack.ItemId;
        var amount = itemStack.StackSize;
        // Stackable items first top up a partly filled stack with the same id and durability, then
        // fall back to an empty slot.
        if (itemStack.IsStackable)
        {
            var index = GetFirstAvailableStackIndex(itemStack);
            if (index < 0)
                index = FirstEmptyStackIndex;

            if (index < 0)
                return amount;

            if (this.MainInventory[index] == null)
            {
                // A fresh slot starts as a zero-size stack so the shared top-up code below fills
                // it; it is also offered to the hotbar.
                this.MainInventory[index] = new ItemStack(id, (byte)0, itemStack.ItemDurability);
                AddItemStackToHotBar(MainInventory[index]);
            }
            var rem = amount;
            // Adds at most the free space: 10 incoming onto 60 of max 64 adds 4 and returns 6 as
            // leftover.
            if (amount > this.MainInventory[index].MaxStackSize - this.MainInventory[index].StackSize)
            {
                rem = (byte)(this.MainInventory[index].MaxStackSize - this.MainInventory[index].StackSize);
            }
            amount -= rem;
            this.MainInventory[index].IncreaseItemCount(rem);
            return amount;
        }
        else
        {
            // Non-stackable items take a whole empty slot as a copy, and 0 is returned so the
            // caller stops.
            var index = FirstEmptyStackIndex;
            if (index < 0)
                return amount;

            if (this.MainInventory[index] == null)
            {
                this.MainInventory[index] = ItemStack.CopyItemStack(itemStack);
                AddItemStackToHotBar(MainInventory[index]);
            }
            return 0;
        }
    }

    public void Clear(int index)
    {
        MainInventory[index] = null;
    }

    public void Clear()
    {
        // Because hotbar entries reference main stacks, all three arrays are cleared together.
        for (var i = 0; i < MainInventory.Length; i++)
        {
            MainInventory[i] = null;
        }
        for (var i = 0; i < ArmorInventory.Length; i++)
        {
            ArmorInventory[i] = null;
        }
        for (var i = 0; i < HotBar.Length; i++)
        {
            HotBar[i] = null;
        }
    }

    public ItemStack[] Contents
    {
        get { return MainInventory; }
    }

    public ItemStack[] ArmorContents
    {
        get { return ArmorInventory; }
    }

    private void AddItemStackToHotBar(ItemStack itemStack)
    {
        // Takes the first null hotbar slot; with a full hotbar the stack lives only in the main
        // inventory.
        for (var i = 0; i < HotBar.Length; i++)
        {
            if (HotBar[i] != null)
                continue;

            HotBar[i] = itemStack;
            break;
        }
    }

    /// <summary>
    /// Index of the first empty slot in the main inventory.
    /// </summary>
    private int FirstEmptyStackIndex
    {
        get
        {
            for (var i = 0; i < MainInventory.Length; i++)
            {
                if (MainInventory[i] == null)
                {
                    return i;
                }
            }
            // -1 when every main slot is occupied.
            return -1;
        }
    }

    /// <summary>
    /// Drops every stack flagged NeedToRemove from all three arrays and then raises
    /// NotifyInventoryChanged. CurrentItem subscribes this to the selected item's ItemDamaged
    /// event.
    /// </summary>
    public void CheckInventoryItems()
    {
        for (var i = 0; i < MainInventory.Length; i++)
        {
            var itemStack = MainInventory[i];
            if (itemStack == null) continue;
            if (itemStack.NeedToRemove)
            {
                MainInventory[i] = null;
            }
        }

        for (var i = 0; i < ArmorInventory.Length; i++)
        {
            var itemStack = ArmorInventory[i];
            if (itemStack == null) continue;
            if (itemStack.NeedToRemove)
            {
                ArmorInventory[i] = null;
            }
        }

        for (var i = 0; i < HotBar.Length; i++)
        {
            var itemStack = HotBar[i];
            if (itemStack == null) continue;
            if (itemStack.NeedToRemove)
            {
                HotBar[i] = null;
            }
        }


        DoNotifyInventoryChanged();
    }

    public void DoNotifyInventoryChanged()
    {
        // With no subscribers nothing happens.
        if (NotifyInventoryChanged != null)
            NotifyInventoryChanged();
    }

    public bool HasItem(int itemId)
    {
        var index = GetInventorySlotContainItem(itemId);
        return index >= 0;
    }

    /// <summary>
    /// Returns the first main slot whose stack has this item id, or -1; armor slots are not
    /// searched.
    /// </summary>
    public int GetInventorySlotContainItem(int itemId)
    {
        for (var i = 0; i < this.MainInventory.Length; i++)
        {
            if (this.MainInventory[i] != null && this.MainInventory[i].ItemId == itemId)
            {
                return i;
            }
        }
        return -1;
    }

    public int GetInventorySlotContainItem(Item item)
    {
        for (var i = 0; i < this.MainInventory.Length; i++)
        {
            // Same search but compares the Item objects with Equals.
            if (this.MainInventory[i] != null && this.MainInventory[i].Item.Equals(item))
            {
                return i;
            }
        }
        return -1;
    }

    private int GetFirstStackIndex(ItemStack itemStack)
    {
        for (var i = 0; i < MainInventory.Length; i++)
        {
            var itemStackInventory = MainInventory[i];
            if (itemStackInventory != null && itemStackInventory.Equals(itemStack))
            {
                return i;
            }
        }
        return -1;
    }

    private int GetFirstAvailableStackIndex(ItemStack itemStack)
    {
        for (var i = 0; i < MainInventory.Length; i++)
        {
            var itemStackInventory = MainInventory[i];
            if (itemStackInventory != null)
            {
                // A slot is usable only if it holds the same id and durability, is stackable and
                // is below its own MaxStackSize.
                if (itemStackInventory.ItemId == itemStack.ItemId && itemStackInventory.IsStackable &&
                    itemStackInventory.StackSize < itemStackInventory.MaxStackSize &&
                    itemStackInventory.ItemDurability == itemStack.ItemDurability)
                {
                    return i;
                }
            }
        }
        return -1;
    }

    /// <summary>
    /// Verifies if we can stuff itemstack inside inventory.
    /// </summary>
    /// <returns></returns>
    public bool CanPutToInventory(ItemStack itemStack)
    {
        // True if at least one item could go somewhere; it does not check that the whole stack
        // fits.
        return FirstEmptyStackIndex != -1 || GetFirstAvailableStackIndex(itemStack) != -1;
    }

    /// <summary>
    /// Max stack size.
    /// </summary>
    /// <returns></returns>
    public int InventoryStackLimit
    {
        get { return MaxStackSize; }
    }

    private ItemStack _itemStack;

    public ItemStack ItemStack
    {
        get
        {
            // A stack whose size dropped to 0 is cleared on read, so callers see null instead of
            // an empty stack.
            if (_itemStack != null && _itemStack.StackSize == 0)
            {
                this.ItemStack = null;
            }
            return _itemStack;
        }
        set { _itemStack = value; }
    }

	/// <summary>
    /// Currently selected item.
    /// </summary>
    public ItemStack CurrentItem
    {
        // Any index outside the hotbar, including -1 or one left over after SetHotBarCount shrank
        // the array, gives null.
        get { return CurrentItemIndex >= HotBar.Length || CurrentItemIndex < 0 ? null : HotBar[CurrentItemIndex]; }
        set
        {
            // if no item selected
            if (value == null)
            {
                // The previously selected damageable item is unsubscribed first, so only the
                // selected item's damage triggers CheckInventoryItems.
                if (CurrentItemIndex != -1 && HotBar[CurrentItemIndex] != null)
                {
                    if(HotBar[CurrentItemIndex].IsItemStackDamageable)
						HotBar[CurrentItemIndex].ItemDamaged -= CheckInventoryItems;
                }
                CurrentItemIndex = -1; // no select				
                return;
            }

            if (CurrentItemIndex != -1 && HotBar[CurrentItemIndex] != null)
            {
                if (HotBar[CurrentItemIndex].IsItemStackDamageable)
                    HotBar[CurrentItemIndex].ItemDamaged -= CheckInventoryItems;
            }

            var index = -1;

            // Reference comparison: a stack already on the hotbar is reselected in place rather
            // than duplicated.
            for (var i = 0; i < HotBar.Length; i++)
            {
                if (HotBar[i] != value) continue;
                index = i;
                break;
            }

            if (index == -1)
                index = HotBar.FirstEmpty(Hotkeys.Count - 1);

            // Hotbar full: every entry moves one slot right, the last one is dropped, and the new
            // item takes slot 0.
            if (index == -1)
            {
                ShiftHotBarItems(HotBar.Length - 1);
                index = 0;
            }

            HotBar[index] = value;
            CurrentItemIndex = index;

            if (HotBar[index].IsItemStackDamageable)
            {
                // Damage to the selected tool makes CheckInventoryItems run, removing it once it
                // is flagged for removal.
                HotBar[index].ItemDamaged += CheckInventoryItems;
            }
        }
    }

    private void ShiftHotBarItems(int index)
    {
        // Copies from the top down so no entry is overwritten before it moves. With index 8, slot
        // 7 goes to 8 and so on down to slot 0 going to 1.
        for (var i = index - 1; i >= 0; i--)
        {
            HotBar[i+1] = HotBar[i];
        }
        HotBar[0] = null;
    }


    /// <summary>
    /// Verifies if armor or main inventory has an item equal to the item stack (Food for example).
    /// </summary>
    /// 
    /// <returns>true if the item is found</returns>
    public bool HasItemStack(ItemStack itemStack)
    {
        // Armor is checked before the main inventory; matching uses IsItemEqual.
        for (var i = 0; i < this.ArmorInventory.Length; i++)
        {
            if (this.ArmorInventory[i] != null && ArmorInventory[i].IsItemEqual(itemStack))
            {
                return true;
            }
        }
        for (var i = 0; i < this.MainInventory.Length; i++)
        {
            if (this.MainInventory[i] != null && MainInventory[i].IsItemEqual(itemStack))
            {
                return true;
            }
        }
        return false;
    }



    /// <summary>
    /// Gets strength against current block.
    /// </summary>
    /// <param name="block"></param>
    /// <returns></returns>
    public float GetStrengthVsBlock(Block block)
    {
        // Bare hand gives 1; otherwise the selected item's strength against the block.
        var str = 1.0f;
        var currentItem = CurrentItem;
        if (currentItem != null)
        {
            str *= currentItem.GetStrVsBlock(block);
        }
        return str;
    }

    public virtual bool CanHarvestBlock(Block block)
    {
        return false;
    }
    protected virtual float GetCurrentToolDigModifier(Block block)
    {
        return 1f;
    }

    public virtual float GetCurrentToolDigTime(Block block)
    {
        return Globals.DigTime;
    }

    public ItemStack ArmorItemInSlot(int index)
    {
        return ArmorInventory[index];
    }

    /// <summary>
    /// Get armor damage reduction for player.
    /// </summary>
    public int TotalArmorValue
    {
        get
        {
            var armorValue = 0;
            for (var i = 0; i < ArmorInventory.Length; i++)
            {
                if (ArmorInventory[i] != null && ArmorInventory[i].Item is ItemArmor)
                {
                    armorValue += ((ItemArmor) ArmorInventory[i].Item).DamageReduceAmount;
                }
            }
            return armorValue;
        }
    }

    public void DamageArmor(int damage)
    {
        // Integer division with a floor of 1: 10 damage gives 2, and 3 damage gives 0, raised to
        // 1. Each worn armor piece takes the same amount.
        damage /= 4;
        if (damage < 1)
        {
            damage = 1;
        }
        for (var i = 0; i < ArmorInventory.Length; i++)
        {
            if (ArmorInventory[i] != null && ArmorInventory[i].Item is ItemArmor)
            {
                ArmorInventory[i].DamageItem((short)damage);
                // Broken pieces are removed immediately; ArmorDamaged fires afterwards even when
                // no armor is worn.
                if (ArmorInventory[i].NeedToRemove)
                {
                    ArmorInventory[i] = null;
                }
            }
        }
        OnArmorDamaged();
    }

    private void OnArmorDamaged()
    {
        if (ArmorDamaged != null)
            ArmorDamaged();
    }

    public virtual void Init()
    {
    }

    public void SetPossibilityChangeItemStack(bool canChange)
    {
        ItemStack.CanChange = canChange;
    }

    public int GetDamageVsEntity(Entity entity)
    {
        var item = CurrentItem;
		return item == null ? 1 : item.GetDamageVsEntity(entity);
    }

	public void Init(ItemStack[] inventory, ItemStack[] armor, ItemStack[] hotbar)
    {
        // A null argument keeps the current array, so callers can replace only some of the three.
        if (inventory != null)
		    MainInventory = inventory;
        if (armor != null)
		    ArmorInventory = armor;
        if (hotbar != null)
		    HotBar = hotbar;
        SetPossibilityChangeItemStack(true);
    }

    public void SetHotBarCount(int count)
    {
        // Keeps only the first count entries; Take never pads, so a count above the current length
        // leaves the hotbar unchanged.
        HotBar = HotBar.Take(count).ToArray();
    }

    /// <summary>
    /// Puts the item stack into its armor slot and returns the old armor to the inventory, or drops it when the inventory is full.
    /// </summary>
    /// <param name="itemStack"></param>
    public void WearArmor(ItemStack itemStack)
    {
        // GetArmorType throws for items it does not accept as armor, so only armor items may be
        // passed.
        var index = (byte) GetArmorType(itemStack.Item);
        var oldarmor = ArmorInventory[index];
        ArmorInventory[index] = itemStack;
        // Displaced armor goes back to the inventory and is dropped at the player's position only
        // when nothing of it could be stored.
        if (oldarmor != null && !AddItemStackToInventory(oldarmor))
        {
            Entity.Map.SurvivalController.AddDroppableItem(oldarmor, Player.transform.position, true);
        }
        DoNotifyInventoryChanged();
    }

    public void RemoveArmor(ItemStack itemStack, ItemArmor.ArmorType armorType)
    {
        ArmorInventory[(byte)armorType] = null;
        // Armor is handed back as a single item before being re-added.
        itemStack.SetStackSize(1);
        AddItemStackToInventory(itemStack);
        DoNotifyInventoryChanged();
    }

    public static ItemArmor.ArmorType GetArmorType(Item itemStack)
    {
        // Item id 86 is mapped to the helmet slot before the ItemArmor check; any other non-armor
        // item throws.
        if (itemStack.Id == 86)
            return ItemArmor.ArmorType.Helmet;
        if (itemStack is ItemArmor)
            return ((ItemArmor) itemStack).Type;
        throw new InvalidOperationException("Item isn't armor");
    }

    /// <summary>
    /// Armor item in the given slot.
    /// </summary>
    /// <param name="index"></param>
    /// <returns></returns>
    public ItemArmor GetArmorInSlot(int index)
    {
        // Only slots 0 to 3 are valid; anything else returns null rather than throwing.
        if (index > 3 || index < 0)
            return null;

        return ArmorInventory[index] == null ? null : (ItemArmor) ArmorInventory[index].Item;
    }

}
