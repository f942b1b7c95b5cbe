/*
 * Holds a count of one item id plus a durability value, and forwards most behaviour to the Item
 * registered under that id in ItemSet.Instance. For tools the durability counts down from the
 * item's maximum, and a damageable stack becomes due for removal once it reaches zero; for slabs
 * the same value carries the slab type. The static CanChange flag gates every count decrease and
 * every durability loss, as well as the damageable checks, for all stacks at once.
 */
using System;
using System.Runtime.CompilerServices;

public class ItemStack
{
    public static bool CanChange;
    /// <summary>
    /// Raised after each durability decrease, before the value is clamped at zero.
    /// </summary>
    public event Action ItemDamaged;

    public ItemStack(byte id) : this(id, 1, 0)
    {

    }

    public ItemStack(Block block) : this(block, 1)
    {
        
    }

    public ItemStack(Block block, byte stackSize) : this(block.Id,stackSize)
    {
        
    }

    /// <summary>
    /// The id comes from the block's IdDropped, given the durability as a byte, rather than from
    /// block.Id.
    /// </summary>
    public ItemStack(Block block, byte stackSize, short itemDurability) : this(block.IdDropped((byte)itemDurability), stackSize, itemDurability)
    {
    
    }

    /// <summary>
    /// Item stacks start at full durability; for example, shears with MaxDurability 238 start at
    /// 238.
    /// </summary>
    public ItemStack(Item item) : this(item.Id, 1, item.MaxDurability)
    {
    }

    public ItemStack(Item item, byte stackSize) : this(item.Id, stackSize, item.MaxDurability)
    {

    }

    public ItemStack(Item item, byte stackSize, short itemDurability) : this(item.Id, stackSize, itemDurability)
    {
        
    }

    public ItemStack(byte id, byte stackSize) : this(id, stackSize, 0)
    {

    }

    public ItemStack(byte itemId, byte stackSize, short itemDurability)
    {
        ItemId = itemId;
        StackSize = stackSize;
        ItemDurability = itemDurability;
    }

    public byte StackSize { get; private set; }

    public byte ItemId { get; private set; }

    public short ItemDurability { get; private set; }
    
    /// <summary>
    /// Looked up on every access; an unregistered id gives null, and the members built on Item then
    /// throw.
    /// </summary>
    public Item Item { get { return ItemSet.Instance[ItemId]; } }

    public int IconIndex { get { return Item.IconIndex; } }

    public float GetStrVsBlock(Block block)
    {
        return Item.GetStrengthVsBlock(block);
    }

    public byte MaxStackSize { get { return Item.MaxStackSize; } }

    /// <summary>
    /// A stack can stack only when more than one item fits and the item is either not damageable or
    /// still at full durability.
    /// </summary>
    public bool IsStackable{ get { return MaxStackSize > 1 && (!IsItemStackDamageable || !IsItemDamaged); } }

    public bool IsItemStackDamageable { get { return Item.MaxDurability > 0 && !HasSubtypes && CanChange; } }
    
    public bool HasSubtypes { get { return Item.HasSubtypes; } }

    public bool IsItemDamaged { get { return IsItemStackDamageable && ItemDurability < Item.MaxDurability && CanChange; } }

    public int ItemDamageForDisplay { get { return ItemDurability; } }

    public string ItemName { get { return Item.GetName(this); } }

    public string DisplayItemName { get { return Item.GetDisplayName(this); } }

    private void DecreaseItemDurability(short itemDamage)
    {
        if (!CanChange)
        {
            return;
        }
        ItemDurability -= itemDamage;
        DoItemDamage();
        // Durability is signed, so a loss larger than what remains goes negative first (for
        // example, 1 - 2 = -1), and listeners see that value before it is clamped to 0.
        if (ItemDurability < 0)
        {
            ItemDurability = 0;
        }
    }

    /// <summary>
    /// Для лопаты и прочего
    /// </summary>
    public int MaxDurability { get { return Item.MaxDurability; } }

    public bool CanHarvestBlock(Block block)
    {
        return Item.CanHarvestBlock(block);
    }

    public ItemStack SplitStack(byte count)
    {
        ItemStack resultItemStack = new ItemStack(ItemId, count, ItemDurability);
        StackSize -= count;
        return resultItemStack;
    }

    public static ItemStack CopyItemStack(ItemStack itemStack)
    {
        return itemStack != null ? itemStack.Copy() : null;
    }

    public ItemStack Copy()
    {
        var itemStack = new ItemStack(ItemId, StackSize, ItemDurability);
        return itemStack;
    }

    /// <summary>
    /// Проверяет, одинаковые ли предметы.
    /// </summary>
    /// <param name="itemStack">Сравниваемый itemStack.</param>
    /// <returns>True, если одинаковые</returns>
    public bool IsItemEqual(ItemStack itemStack)
    {
        // Stack size is not compared, so stacks with different counts are still the same item.
        return ItemId == itemStack.ItemId && ItemDurability == itemStack.ItemDurability;
    }

    public void OnItemUse(Map map, UnityEngine.Ray worldRay)
    {
        Item.OnItemUse(map, this, worldRay);
    }

    public bool OnItemUse(Map map, Entity entity)
    {
        return Item.OnItemUse(map, this, entity);
    }

    public void OnBlockDestroyed(Map map, byte id, Vector3i position)
    {
        Item.OnBlockDestroyed(map, this, id, position);
    }

    public void DamageItem(short damage)
    { 
        if (IsItemStackDamageable)
        {
            DecreaseItemDurability(damage);
        }
    }

    public void DecreaseItemCount(byte count = 1)
    {
        if (!CanChange)
        {
            return;
        }
        StackSize -= count;

        // StackSize is a byte, so going below zero wraps around; for example, 1 - 2 gives 255,
        // which exceeds any MaxStackSize below 255 and is reset to 0.
        if (StackSize > MaxStackSize)
        {
            StackSize = 0;
        }
    }
    /// <summary>
    /// Прибавляет к количеству
    /// </summary>
    /// <returns>Сколько прибавили</returns>
    public byte IncreaseItemCount(byte count)
    {
        // Adds only what fits and returns that amount; for example, with 60 held, a maximum of 64
        // and a request of 10, count becomes 4, the size becomes 64, and the method returns 4.
        if ((StackSize + count) > MaxStackSize)
        {
            count = (byte)(MaxStackSize - StackSize);
        }
        StackSize += count;
        return count;
    }

    public void SetStackSize(byte count)
    {
        StackSize = count;
    }

    public int GetDamageVsEntity(Entity entity)
    {
        return Item.GetDamageVsEntity(entity);
    }

    public void HitEntity(LivingEntity livingEntity, Player player)
    {
        Item.HitEntity(this, livingEntity, player);
    }

    /// <summary>
    /// Надо ли удалить.
    /// </summary>
    public bool NeedToRemove
    {
        // Removal is due when the stack is empty, or when a damageable stack has no durability
        // left.
        get { return StackSize == 0 || (StackSize > 0 && ItemDurability == 0 && IsItemStackDamageable); }
    }

    private void DoItemDamage()
    {
        if (ItemDamaged != null)
        {
            ItemDamaged();
        }
    }

    public ItemStack OnFoodEaten(PlayerEntity playerEntity)
    {
        return Item.OnEaten(this, playerEntity);
    }
}
