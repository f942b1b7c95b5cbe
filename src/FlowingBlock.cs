/// <summary>
/// A fluid block type that passes its id and material to FluidBlock unchanged.
/// </summary>
public class FlowingBlock : FluidBlock
{
    public FlowingBlock(byte id, BlockMaterial blockMaterial)
        : base(id, blockMaterial)
    {
    }
}
