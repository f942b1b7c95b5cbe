/*
 * A block with the Sand material and no behaviour of its own.
 */
using UnityEngine;

internal class SandBlock : Block
{
    public SandBlock(byte id)
        : base(id, BlockMaterial.Sand)
    {
    }
}
