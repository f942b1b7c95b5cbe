/// <summary>
/// Block base whose QuantityDropped is 0; GlassBlock and IceBlock build on it.
/// </summary>
public class BreakableBlock : Block
{
    public BreakableBlock(byte id, BlockMaterial material)
        : base(id, material)
    {
    }

    public override int QuantityDropped()
    {
        return 0;
    }
}
