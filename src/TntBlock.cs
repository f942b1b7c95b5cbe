/*
 * A TNT-material block that keeps the base activation behaviour and drops a single item of the
 * inherited drop id.
 */
using UnityEngine;

internal class TntBlock : Block
{
    public TntBlock(byte id) : base(id, BlockMaterial.Tnt)
    {
    }

    public override bool OnBlockActivated(Map map, Vector3i pos, byte metadata)
    {
        return base.OnBlockActivated(map, pos, metadata);
    }

    public override int QuantityDropped()
    {
        return 1;
    }
}
