/*
 * Provides bucket items that replace themselves with another item in the player's current hotbar
 * slot and in the inventory slot that GetInventorySlotContainItem finds for the old id. An
 * ItemBucket with container id 0 used on a Cow becomes item 158. Drinking ItemBucketMilk first
 * clears potion effects and then becomes item 157. Both then make the new stack current and
 * refresh the inventory.
 */
using Assets.Scripts.Mobs;
using UnityEngine;

public class ItemBucket : Item
{
    private byte _containerId;

    public ItemBucket(byte id, byte containerId)
        : base(id)
    {
        _containerId = containerId;
        MaxStackSize = 1;
    }

    public override bool OnItemUse(Map map, ItemStack itemStack, Entity entity)
    {
        if (entity is Cow && _containerId == 0)
        {
            ItemStack itemStack2 = new ItemStack(158, 1, 0);
            int inventorySlotContainItem = Player.Instance.Inventory.GetInventorySlotContainItem(itemStack.ItemId);
            Player.Instance.Inventory.HotBar[Player.Instance.Inventory.CurrentItemIndex] = itemStack2;
            Player.Instance.Inventory.Contents[inventorySlotContainItem] = itemStack2;
            Player.Instance.SetCurrentItem(itemStack2);
            Player.Instance.Inventory.CheckInventoryItems();
            return true;
        }
        return false;
    }
}


public class ItemBucketMilk : Item
{
    public ItemBucketMilk(byte id) : base(id)
    {
        MaxStackSize = 1;
    }

    public override ItemStack OnEaten(ItemStack itemStack, PlayerEntity playerEntity)
    {
        playerEntity.CurePotionEffects(itemStack);
        ItemStack itemStack2 = new ItemStack(157, 1, 0);
        int inventorySlotContainItem = Player.Instance.Inventory.GetInventorySlotContainItem(itemStack.ItemId);
        playerEntity.Inventory.HotBar[Player.Instance.Inventory.CurrentItemIndex] = itemStack2;
        playerEntity.Inventory.Contents[inventorySlotContainItem] = itemStack2;
        Player.Instance.SetCurrentItem(itemStack2);
        playerEntity.Inventory.CheckInventoryItems();
        // The original stack is returned while it still holds items; otherwise a new stack of item
        // 157 is returned.
        return (itemStack.StackSize > 0) ? itemStack : new ItemStack(ItemSet.Instance[157]);
    }
}
