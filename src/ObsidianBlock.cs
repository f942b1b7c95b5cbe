/*
 * A stone variant that always drops exactly one item of id 49.
 */
using UnityEngine;

internal class ObsidianBlock : StoneBlock
{
    public ObsidianBlock(byte id)
        : base(id)
    {
    }

    public override byte IdDropped(byte blockMetaData)
    {
        return 49;
    }

    public override int QuantityDropped()
    {
        return 1;
    }
}
