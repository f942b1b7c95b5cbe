/*
 * Drops 3 to 7 items, because Random.Range(0, 5) yields 0 to 4; the drop id comes from the base
 * class.
 */
using UnityEngine;

internal class MelonBlock : Block
{
    public MelonBlock(byte id)
        : base(id, BlockMaterial.Pumpkin)
    {
    }

    public override byte IdDropped(byte blockMetaData)
    {
        return base.IdDropped(blockMetaData);
    }

    public override int QuantityDropped()
    {
        return 3 + Random.Range(0, 5);
    }
}
