/// <summary>
/// A sponge-material block with no behaviour beyond the base block.
/// </summary>
public class SpongeBlock : Block
{
    public SpongeBlock(byte id) : base(id, BlockMaterial.Sponge)
    {
    }
}
