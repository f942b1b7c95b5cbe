/*
 * Places slab blocks from an item stack, where the stack's durability value picks the slab type.
 * Using the item on the top face of a half slab of the same type turns that half slab into the
 * double slab block. Otherwise a half slab goes into the free cell, provided that block's
 * CanBePlaced allows it. Placement is abandoned when the new block's box overlaps the player or
 * any living entity.
 */
using System.Collections.Generic;
using Assets.Scripts.Enums;
using UnityEngine;

public class ItemSlab : ItemBlock
{
    private readonly byte _halfSlabBlock;
    private readonly byte _doubleSlabBlock;
	
    public ItemSlab(byte id, byte doubleSlabBlockId) : base(id)
	{
		_halfSlabBlock = id;
		_doubleSlabBlock = doubleSlabBlockId;
	}

	public override void OnItemUse(Map map, ItemStack itemStack, Ray ray)
	{
		Vector3i? placePosition;
		Vector3i? hitPosition;
		map.GetPositions(ray, out placePosition, out hitPosition);
		if (placePosition == null || hitPosition == null)
		{
			return;
		}
		CardinalDirections blockSide = RayBoxCollision.GetBlockSide(map, ray);
		Vector3i value = placePosition.Value;
		Vector3i targetPosition = hitPosition.Value;
		if (itemStack.StackSize == 0)
		{
			return;
		}
		// When the hit block is replaceable, the slab goes into that block's cell: the cell below
		// becomes the target and the side is treated as Top, so a matching half slab underneath
		// can be doubled.
		Block block = map.GetBlock(targetPosition);
		if (block != null && block.Material.Replaceable)
		{
			value = targetPosition;
			targetPosition += Vector3i.Down;
			blockSide = CardinalDirections.Top;
		}
		BlockData blockData = map.GetBlockData(targetPosition.x, targetPosition.y, targetPosition.z);
		byte id = blockData.Id;
		byte data = blockData.Data;
		// The low three bits of the block data are compared with the stack's durability as the
		// slab type; for example, data 9 gives 9 & 7 = 1.
		byte slabType = (byte)(data & 7);
		BlockData newBlockData = new BlockData(BlockSet.StubBlock, 0, 1, 1);
		Vector3i setPosition = targetPosition;
		if (id == this._halfSlabBlock && blockSide == CardinalDirections.Top && slabType == itemStack.ItemDurability)
		{
			newBlockData = new BlockData(this._doubleSlabBlock, 0, 1, 1);
		}
		else if (BlockSet.Instance[this._halfSlabBlock].CanBePlaced(map, blockSide, targetPosition))
		{
			newBlockData = new BlockData(this._halfSlabBlock, 0, 1, 1);
			slabType = (byte)itemStack.ItemDurability;
			setPosition = value;
		}
		if (Player.Instance.BoundingBox.IntersectWith(newBlockData.Block.GetCollisionBoundingBox(newBlockData, value.x, value.y, value.z, map)))
		{
			return;
		}
		AABB collisionBoundingBox = newBlockData.Block.GetCollisionBoundingBox(newBlockData, value.x, value.y, value.z, map);
		List<Entity> entitiesWithinAABB = map.GetEntitiesWithinAABB(typeof(LivingEntity), collisionBoundingBox);
		if (entitiesWithinAABB.Count != 0)
		{
			return;
		}
		// Placement happens only for ids other than 255. It writes the slab type into the data,
		// then updates the map, the stack count, the inventory, block-change listeners and the
		// block itself, in that order.
		if (newBlockData.Id != 255)
		{
			newBlockData.SetData(slabType);
			BlockData oldBlockData = map.GetBlockData(setPosition.x, setPosition.y, setPosition.z);
			map.SetBlockAndRecompute(newBlockData, setPosition, true);
			map.OnSetBlock(setPosition, newBlockData.Id, (oldBlockData.Block == null) ? (byte)0 : oldBlockData.Id, newBlockData.Data, oldBlockData.Data);
			itemStack.DecreaseItemCount(1);
		    Player.Instance.Inventory.CheckInventoryItems();
			map.NotifyBlockChange(setPosition);
			newBlockData.Block.OnBlockAdded(map, setPosition.x, setPosition.y, setPosition.z);
		}
	}

	public override string GetName(ItemStack itemStack)
	{
		// The name comes from the half slab block's GetFullSlabName for the stack's type; the cast
		// throws if that block is not a SlabBlock.
		return ((SlabBlock)BlockSet.Instance[this._halfSlabBlock]).GetFullSlabName((byte)itemStack.ItemDurability);
	}

	public override string GetDisplayName(ItemStack itemStack)
	{
		return ((SlabBlock)BlockSet.Instance[this._halfSlabBlock]).GetFullSlabName((byte)itemStack.ItemDurability) + " " + LangResources.Blocks.Slab;
	}
}
