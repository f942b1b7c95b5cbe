/// <summary>
/// A wood-material block with no behaviour beyond the base block.
/// </summary>
internal class WoodBlock : Block
{
    public WoodBlock(byte id) : base(id, BlockMaterial.Wood)
    {
    }
}
