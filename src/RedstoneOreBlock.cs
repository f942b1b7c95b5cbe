/*
 * A rock-material ore that drops 4 or 5 items, because Random.Range(0, 2) yields 0 or 1; the drop
 * id comes from the base class.
 */
using UnityEngine;

public class RedstoneOreBlock : Block
{
    private readonly bool _glowing;

    public RedstoneOreBlock(byte id, bool glowing)
        : base(id, BlockMaterial.Rock)
    {
        _glowing = glowing;
    }

    public override byte IdDropped(byte blockMetaData)
    {
        return base.IdDropped(blockMetaData);
    }

    public override int QuantityDropped()
    {
        return 4 + Random.Range(0, 2);
    }
}
