/*
 * Food that can also be planted. Eating goes through ItemFood. Using it places the block id given
 * at construction, with the same checks ItemBlock uses but for one cell only. GetBlockId returns
 * that fixed id, and IPlantable reports it as a crop.
 */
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
        Vector3i? placePosition, hitPosition;
        map.GetPositions(ray, out placePosition, out hitPosition);
        if (placePosition == null || hitPosition == null)
        {
            return;
        }
        var blockSide = RayBoxCollision.GetBlockSide(map, ray);
        Vector3i placeCell = placePosition.Value;
        Vector3i targetPosition = hitPosition.Value;
        var block = BlockSet.Instance[GetBlockId(itemStack.Item)];
        var targetBlock = map.GetBlock(targetPosition);

        if (targetBlock == null)
        {
            return;
        }
        // A replaceable hit block is overwritten in place. Hitting (3,8,3) plants at (3,8,3) and
        // checks support at (3,7,3) from the Top side.
        if (targetBlock.Material.Replaceable)
        {
            placeCell = targetPosition;
            targetPosition += Vector3i.Down;
            blockSide = CardinalDirections.Top;
        }
        var oldBlockData = map.GetBlockData(placeCell);
        // Nothing is planted from an empty stack or at y of 127 or higher.
        if (itemStack.StackSize <= 0 || (placeCell.y >= 127))
        {
            return;
        }
        if (block.CanBePlaced(map, blockSide, targetPosition))
        {
            var blockMetaData = block.GetMetaData(block.IsPlacedRelativePlayer() ? Player.Instance.GetPlayerDirection() : blockSide, map, targetPosition);
            BlockData bd = new BlockData(block, 0, 1, 1);
            bd.SetData(blockMetaData.DataLo);
            // The box is used unshifted because seed food never fills a second cell.
            var collisionBoundingBox = block.GetCollisionBoundingBox(bd, placeCell.x, placeCell.y, placeCell.z, map);
            var entitiesWithinAABB = map.GetEntitiesWithinAABB(typeof(LivingEntity), collisionBoundingBox);
            if (entitiesWithinAABB.Count != 0)
            {
                return;
            }
            if (Player.Instance.BoundingBox.IntersectWith(collisionBoundingBox))
            {
                return;
            }
            // The block is written and reported first. Only then is the item spent and
            // OnBlockAdded run, so a refused placement costs nothing.
            map.SetBlockAndRecompute(bd, placeCell, true);
            map.OnSetBlock(placeCell, block.Id, (oldBlockData.Block != null) ? oldBlockData.Id : (byte)0, bd.Data, oldBlockData.Data);
            itemStack.DecreaseItemCount(1);
            Player.Instance.Inventory.CheckInventoryItems();
            block.OnBlockAdded(map, placeCell.x, placeCell.y, placeCell.z);
            map.NotifyBlockChange(placeCell);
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
