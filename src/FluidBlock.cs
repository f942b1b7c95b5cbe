/// <summary>
/// Base class for fluid blocks; breaking one yields nothing, because QuantityDropped returns 0.
/// </summary>
public abstract class FluidBlock : Block
{
    protected FluidBlock(byte id, BlockMaterial blockMaterial)
        : base(id, blockMaterial)
    {
    }

    public override int QuantityDropped()
    {
        return 0;
    }
}
