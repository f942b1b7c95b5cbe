/*
 * Spawns a "Spawner" entity at the ray origin, cast straight to Vector3i to find its chunk. It
 * initialises the entity with the item, player and ray, then removes one item from the player's
 * current stack.
 */
using UnityEngine;

class ItemMobSpawner : Item
{
    public ItemMobSpawner(byte id) : base(id)
    {
        MaxStackSize = 64;
    }

    public override void OnItemUse(Map map, ItemStack itemStack, Ray ray)
    {
        var chunkPosition = Chunk.ToChunkPosition((Vector3i)ray.origin);
        var entity = EntityList.Instance.Instantiate("Spawner", ray.origin, map.GetChunk(chunkPosition));
        var item = (MobSpawnerEntity)entity;
        item.Initialize(itemStack.Item, Player.Instance, ray);
        Player.Instance.Inventory.CurrentItem.DecreaseItemCount(1);
        Player.Instance.Inventory.CheckInventoryItems();
    }
}
