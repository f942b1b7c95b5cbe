/// <summary>
/// A rock-material block with no behaviour beyond the base block.
/// </summary>
public class StoneBrickBlock : Block
{
    public StoneBrickBlock(byte id) : base(id, BlockMaterial.Rock)
    {
    }
}
