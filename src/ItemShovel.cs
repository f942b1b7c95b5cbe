/*
 * Shovel: blocks in a fixed id set are mined at the material's proper-material efficiency, and all
 * other blocks fall back to the base tool speed.
 */
using System;
using System.Collections.Generic;
using System.Linq;

public class ItemShovel : ItemTool
{
	private static readonly HashSet<byte> BlocksEffectiveAgainst = new HashSet<byte>
	{
		121,
		3,
		2,
		12,
		13,
		79,
		78,
		82,
		88,
		79
	};

	public ItemShovel(byte id, ToolMaterial toolMaterial) : base(id, 1, toolMaterial)
	{
	
	}

	public override float GetStrengthVsBlock(Block block)
	{
		if (BlocksEffectiveAgainst.Contains(block.Id))
		{
		    return ToolMaterial.EfficiencyOnProperMaterial;
		}
	    return base.GetStrengthVsBlock(block);
	}

	/// <summary>
	/// Harvesting is allowed for ground-material blocks and for id 79.
	/// </summary>
	public override bool CanHarvestBlock(Block block)
	{
		return block.Id == 79 || block.Material == BlockMaterial.Ground || block.Id == 79;
	}
}
