/*
 * Places the block an item stands for into the cell a player's ray points at. The map resolves the
 * ray into a hit cell and a neighbouring place cell, but a replaceable hit cell is filled itself.
 * Placement is refused at y of 127 or more, on an empty stack, where CanBePlaced says no, or where
 * a living entity or the player's box overlaps the block. Blocks whose metadata has a direction
 * also fill a second cell. Each placement costs one item and is reported through OnSetBlock and
 * NotifyBlockChange.
 */
using UnityEngine;

public class ItemBlock : Item
{
    public ItemBlock(byte id) : base(id)
    {
        // Doors, fences and seeds derive from this class and reset IsBlock and the atlas after
        // this constructor runs.
        IsBlock = true;
        Atlas = ItemSet.Instance.AtlasOpaque;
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
        // GetBlockId can be overridden, which lets seed items place a block id other than their
        // own.
        var block = BlockSet.Instance[GetBlockId(itemStack.Item)];
        var targetBlock = map.GetBlock(targetPosition);
        if (targetBlock == null)
        {
            return;
        }
        // A replaceable hit block is overwritten in place. Hitting (5,10,5) gives place cell
        // (5,10,5), target (5,9,5) and side Top.
        if (targetBlock.Material.Replaceable)
        {
            placeCell = targetPosition;
            targetPosition += Vector3i.Down;
            blockSide = CardinalDirections.Top;
        }
        var oldBlockData = map.GetBlockData(placeCell);
        if (itemStack.StackSize <= 0 || (placeCell.y >= 127))
        {
            return;
        }
        if (block.CanBePlaced(map, blockSide, targetPosition))
        {
            var blockMetaData = block.GetMetaData(block.IsPlacedRelativePlayer() ? Player.Instance.GetPlayerDirection() : blockSide, map, targetPosition);
            var direction = blockMetaData.Direction;
            BlockData bd = new BlockData(block, 0, 1, 1);
            bd.SetData(blockMetaData.DataLo);
            var collisionBoundingBox = block.GetCollisionBoundingBox(bd, placeCell.x, placeCell.y, placeCell.z, map).AddCoord(-direction.x, direction.y, direction.z);
            var entitiesWithinAABB = map.GetEntitiesWithinAABB(typeof(LivingEntity), collisionBoundingBox);
            if (entitiesWithinAABB.Count != 0)
            {
                return;
            }
            if (Player.Instance.BoundingBox.IntersectWith(collisionBoundingBox))
            {
                return;
            }
            bd.SetData(blockMetaData.DataLo);
            map.SetBlockAndRecompute(bd, placeCell, true);
            map.OnSetBlock(placeCell, block.Id, (oldBlockData.Block != null) ? oldBlockData.Id : (byte)0, bd.Data, oldBlockData.Data);
            // For two-cell blocks the same BlockData is reused with DataHi and written to the
            // neighbour in the metadata direction.
            if (direction != Vector3i.Zero)
            {
                Vector3i secondCell = placeCell + direction;
                var secondOldBlockData = map.GetBlockData(secondCell);
                bd.SetData(blockMetaData.DataHi);
                map.SetBlockAndRecompute(bd, secondCell, true);
                map.OnSetBlock(secondCell, block.Id, (secondOldBlockData.Block != null) ? secondOldBlockData.Id : (byte)0, bd.Data, secondOldBlockData.Data);
            }
            itemStack.DecreaseItemCount(1);
            Player.Instance.Inventory.CheckInventoryItems();
            block.OnBlockAdded(map, placeCell.x, placeCell.y, placeCell.z);
            map.NotifyBlockChange(placeCell);
        }
    }
}
