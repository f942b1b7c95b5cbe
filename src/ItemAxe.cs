/*
 * Axe tool whose block strength is its material's efficiency against wood-material blocks or the
 * listed block ids.
 */
using System.Collections.Generic;

public class ItemAxe : ItemTool
{
	private static readonly HashSet<byte> BlocksEffectiveAgainst = new HashSet<byte>() { 5, 47, 17,
		54, 43, 44, 86 };

	public ItemAxe(byte id, ToolMaterial toolMaterial) : base(id, 3, toolMaterial)
	{
	}

	public override float GetStrengthVsBlock(Block block)
	{
		if (block != null)
		{
			if (block.Material == BlockMaterial.Wood || BlocksEffectiveAgainst.Contains(block.Id))
			{
				return ToolMaterial.EfficiencyOnProperMaterial;
			}
		}

		// Any other block, or null, falls back to the base result.
		return base.GetStrengthVsBlock(block);
	}
}
