/*
 * Throws an egg. It spawns an "Egg" entity at the ray origin in the chunk that holds that point,
 * initialises it with the item, player and ray, and takes one item from the player's current
 * stack.
 */
using UnityEngine;

public class ItemEgg : Item
{
    public ItemEgg(byte id) : base(id)
    {
        MaxStackSize = 16;
    }

    public override void OnItemUse(Map map, ItemStack itemStack, Ray ray)
    {
        var chunkPosition = Chunk.ToChunkPosition(Vector3i.Unity2MapPosition(ray.origin));
        var entity = EntityList.Instance.Instantiate("Egg", ray.origin, map.GetChunk(chunkPosition));
        var item = (EggEntity)entity;
        item.Initialize(itemStack.Item, Player.Instance, ray);
        Player.Instance.Inventory.CurrentItem.DecreaseItemCount(1);
        Player.Instance.Inventory.CheckInventoryItems();
    }
}
