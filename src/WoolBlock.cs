/// <summary>
/// A cloth-material block with no behaviour beyond the base block.
/// </summary>
internal class WoolBlock : Block
{
    public WoolBlock(byte id) : base(id, BlockMaterial.Cloth)
    {
    }
}
