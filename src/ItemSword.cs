/*
 * Sword tool with a base damage of 4 and a fixed mining speed of 1.5 on every block; breaking a
 * block whose hardness is not zero costs 2 durability, and each hit on an entity costs 1.
 */
using UnityEngine;

internal class ItemSword : ItemTool
{
	public ItemSword(byte id, ToolMaterial toolMaterial) : base(id, 4, toolMaterial)
	{
	}

	public override float GetStrengthVsBlock(Block block)
	{
		return 1.5f;
	}

	public override bool CanHarvestBlock(Block block)
	{
		return base.CanHarvestBlock(block);
	}

	public override bool OnBlockDestroyed(Map map, ItemStack itemStack, byte id, Vector3i position)
	{
		if (!Mathf.Approximately(BlockSet.Instance[(int)id].BlockHardness, 0f))
		{
			itemStack.DamageItem(2);
		}
		return true;
	}

	public override bool HitEntity(ItemStack itemStack, LivingEntity livingEntity, Player player)
	{
		itemStack.DamageItem(1);
		return true;
	}
}
