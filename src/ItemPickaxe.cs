/*
 * A pickaxe tool that sets mining speed and which blocks can be harvested. GetStrengthVsBlock
 * returns the material's full efficiency for rock, iron, iron-door and anvil materials or for any
 * id in a fixed set, and otherwise the ItemTool default. CanHarvestBlock first checks specific ids
 * against the material's mining level, then allows rock or iron materials, and finally falls back
 * to the base rule.
 */
using System.Collections.Generic;

class ItemPickaxe : ItemTool
{
    private static readonly HashSet<byte> BlocksEffectiveAgainst = new HashSet<byte> { 4, 43, 44, 1, 24, 48, 15, 42, 16, 41, 14, 56, 57, 80, 87, 21, 22, 73 };

    public ItemPickaxe(byte id, ToolMaterial toolMaterial) : base(id, 2, toolMaterial)
    {
    }

    public override float GetStrengthVsBlock(Block block)
    {
        // A null block skips this test and goes to the base method.
        if (block != null && (block.Material == BlockMaterial.Rock || block.Material == BlockMaterial.Iron || block.Material == BlockMaterial.IronDoor || block.Material == BlockMaterial.Anvil || BlocksEffectiveAgainst.Contains(block.Id)))
        {
            return ToolMaterial.EfficiencyOnProperMaterial;
        }
        return base.GetStrengthVsBlock(block);
    }

    public override bool CanHarvestBlock(Block block)
    {
        // Id 49 needs mining level exactly 3, so a level-2 material cannot harvest it while a
        // level-3 one can.
        if (block.Id == 49)
        {
            return ToolMaterial.MiningLevel == 3;
        }
        if (block.Id == 56 || block.Id == 57)
        {
            return ToolMaterial.MiningLevel >= 2;
        }
        if (block.Id == 41 || block.Id == 14)
        {
            return ToolMaterial.MiningLevel >= 2;
        }
        if (block.Id == 42 || block.Id == 15)
        {
            return ToolMaterial.MiningLevel >= 1;
        }
        if (block.Id == 22 || block.Id == 21)
        {
            return ToolMaterial.MiningLevel >= 1;
        }
        if (block.Id == 73)
        {
            return ToolMaterial.MiningLevel >= 2;
        }
        if (block.Material == BlockMaterial.Rock)
        {
            return true;
        }
        if (block.Material == BlockMaterial.IronDoor || block.Material == BlockMaterial.Iron)
        {
            return true;
        }
        return base.CanHarvestBlock(block);
    }
}
