/// <summary>
/// BreakableBlock taking its material from the caller, so QuantityDropped stays zero.
/// </summary>
public class GlassBlock : BreakableBlock
{
    public GlassBlock(byte id, BlockMaterial material) 
        : base(id, material)
    {
    }
}
