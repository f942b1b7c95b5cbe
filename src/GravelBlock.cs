/*
 * A SandBlock subclass that keeps the base drop id unchanged.
 */
using UnityEngine;

internal class GravelBlock : SandBlock
{
    public GravelBlock(byte id)
        : base(id)
    {
    }

    public override byte IdDropped(byte blockMetaData)
    {
        return base.IdDropped(blockMetaData);
    }
}
