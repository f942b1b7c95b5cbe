/*
 * Drops between 2 and 4 items, because Random.Range(0, 3) yields 0, 1 or 2; the drop id comes from
 * the base class.
 */
using UnityEngine;

public class GlowStoneBlock : Block
{
    public GlowStoneBlock(byte id, BlockMaterial material)
        : base(id, material)
    {
    }

    public override int QuantityDropped()
    {
        return 2 + Random.Range(0, 3);
    }

    public override byte IdDropped(byte blockMetaData)
    {
        return base.IdDropped(blockMetaData);
    }
}
