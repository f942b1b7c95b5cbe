/// <summary>
/// A sand-material block with no behaviour beyond the base block.
/// </summary>
public class SoulSandBlock : Block
{
    public SoulSandBlock(byte id) : base(id, BlockMaterial.Sand)
    {
    }
}
