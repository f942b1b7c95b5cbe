/*
 * Implements a slab family whose metadata selects one of seven variants. The stone variant uses
 * its own textures, and the others borrow faces from other registered blocks. BlockStepTypes
 * supplies each variant's display name. Single slabs offer one inventory entry per variant, and
 * double slabs offer none.
 */
using System.Collections.Generic;
using Assets.Scripts.Enums;
using static Assets.Scripts.Enums.LangResources;
using UnityEngine;

public class StoneSlabBlock : SlabBlock
{
    /// <summary>
    /// Indexed by the same metadata as GetSubBlocks and GetFullSlabName, so position i names
    /// variant i.
    /// </summary>
    public static string[] BlockStepTypes =
    {
        Blocks.StoneBlock, Blocks.SandStone, Blocks.WoodenPlanks, Blocks.CobbleStone, Blocks.BrickBlock, Blocks.StoneBrick, Blocks.NetherBrick
    };

    public StoneSlabBlock(byte id, bool isDoubleSlab) : base(id, isDoubleSlab, BlockMaterial.Rock)
    {

    }

    public override byte IdDropped(byte blockMetaData)
    {
        // Every variant, single or double, drops id 44.
        return 44;
    }

    public override Rect GetFace(CubeFace face, CardinalDirections dir = CardinalDirections.North, byte metaData = 0)
    {
        switch (metaData)
        {
            case (byte)SlabTypes.Stone: 
                return  base.GetFace(face, dir, metaData);
            case (byte)SlabTypes.SandStone:
                // Non-stone variants reuse the face of the block registered at the given index and
                // ignore dir and metaData.
                return global::BlockSet.Instance[24].GetFace(face);
            case (byte)SlabTypes.Wood:
                return global::BlockSet.Instance[5].GetFace(face);
            case (byte)SlabTypes.Cobblestone:
                return global::BlockSet.Instance[4].GetFace(face);
            case (byte)SlabTypes.Bricks:
                return global::BlockSet.Instance[45].GetFace(face);
            case (byte)SlabTypes.StoneBricks:
                return global::BlockSet.Instance[109].GetFace(face);
            case (byte)SlabTypes.NetherBricks:
                return global::BlockSet.Instance[105].GetFace(face);

            default :
                // Unknown metadata falls back to the stone top face for every side.
                return base.GetFace(CubeFace.Top, dir, metaData);
        }
    }

    public override List<ItemStack> GetSubBlocks()
    {
        var items = new List<ItemStack>();
        if (!IsDoubleSlab)
        {
            for (int i = 0; i < BlockStepTypes.Length; i++)
            {
                // Item metadata i is the variant index, giving seven entries numbered 0 through 6.
                items.Add(new ItemStack(Id, 1, (short) i));
            }
        }

        return items;
    }

    public override string GetFullSlabName(byte metaData)
    {
        // Out-of-range metadata falls back to variant 0 instead of indexing past the array.
        if (metaData >= BlockStepTypes.Length)
        {
            metaData = 0;
        }

        return BlockStepTypes[metaData];
    }
}
