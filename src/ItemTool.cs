/*
 * Common base for tools: a tool stacks to one, takes its durability and enchantability from its
 * ToolMaterial, and deals its base damage plus the material's bonus. By default, breaking a block
 * whose hardness is not zero costs 1 durability and hitting an entity costs 2; subclasses can
 * override this.
 */
using UnityEngine;

public abstract class ItemTool : Item
{
	protected ItemTool(byte id, int baseDamage, ToolMaterial toolMaterial) : base(id)
	{
		this.ToolMaterial = toolMaterial;
		this.MaxDurability = toolMaterial.MaxDurability;
		this.MaxStackSize = 1;
		this.Damage = baseDamage + toolMaterial.DamageVsEntity;
	}

	public virtual int Damage { get; private set; }

	public ToolMaterial ToolMaterial { get; private set; }

	public virtual int Enchantability { get { return ToolMaterial.Enchantability; } }

	public override float GetStrengthVsBlock(Block block)
	{
		return 1f;
	}

	public override int GetDamageVsEntity(Entity entity)
	{
		return Damage;
	}

	public override bool OnBlockDestroyed(Map map, ItemStack itemStack, byte id, Vector3i position)
	{
		if (!Mathf.Approximately(BlockSet.Instance[(int)id].BlockHardness, 0f))
		{
			itemStack.DamageItem(1);
		}
		return true;
	}

	public override bool HitEntity(ItemStack itemStack, LivingEntity livingEntity, Player player)
	{
		itemStack.DamageItem(2);
		return true;
	}
}
