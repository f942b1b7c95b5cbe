using UnityEngine;

class ItemSeedFood : ItemFood, IPlantable
{
    private byte _blockId;

    public ItemSeedFood(byte id, byte blockId, short healAmount, float saturationModifier) : base(id, healAmount, saturationModifier, false)
    {
        _blockId = blockId;
    }

    public override void OnItemUse(Map map, ItemStack itemStack, Ray ray)
    {
        Vector3i? nullable, nullable2;
        map.GetPositions(ray, out nullable, out nullable2);
        if (nullable == null || nullable2 == null)
        {
            return;
        }
        var blockSide = RayBoxCollision.GetBlockSide(map, ray);
        Vector3i vector4 = nullable.Value;
        Vector3i vector5 = nullable2.Value;
        var block = BlockSet.Instance[GetBlockId(itemStack.Item)];
        var block2 = map.GetBlock(vector5);

        if (block2 == null)
        {
            return;
        }
        if (block2.Material.Replaceable)
        {
            vector4 = vector5;
            vector5 += Vector3i.Down;
            blockSide = CardinalDirections.Top;
        }
        var blockData = map.GetBlockData(vector4);
        if (itemStack.StackSize <= 0 || (vector4.y >= 127))
        {
            return;
        }
        if (block.CanBePlaced(map, blockSide, vector5))
        {
            var blockMetaData = block.GetMetaData(block.IsPlacedRelativePlayer() ? Player.Instance.GetPlayerDirection() : blockSide, map, vector5);
            BlockData bd = new BlockData(block, 0, 1, 1);
            bd.SetData(blockMetaData.DataLo);
            var collisionBoundingBox = block.GetCollisionBoundingBox(bd, vector4.x, vector4.y, vector4.z, map);
            var entitiesWithinAABB = map.GetEntitiesWithinAABB(typeof(LivingEntity), collisionBoundingBox);
            if (entitiesWithinAABB.Count != 0)
            {
                return;
            }
            if (Player.Instance.BoundingBox.IntersectWith(collisionBoundingBox))
            {
                return;
            }
            map.SetBlockAndRecompute(bd, vector4, true);
            map.OnSetBlock(vector4, block.Id, (blockData.Block != null) ? blockData.Id : (byte)0, bd.Data, blockData.Data);
            itemStack.DecreaseItemCount(1);
            Player.Instance.Inventory.CheckInventoryItems();
            block.OnBlockAdded(map, vector4.x, vector4.y, vector4.z);
            map.NotifyBlockChange(vector4);
        }
    }

    public EnumPlantType GetPlantType(Map map, int x, int y, int z)
    {
        return EnumPlantType.Crop;
    }

    public int GetPlantId(Map map, int x, int y, int z)
    {
        return _blockId;
    }

    protected override int GetBlockId(Item item)
    {
        return _blockId;
    }
}
