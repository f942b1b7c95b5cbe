/// <summary>
/// BreakableBlock fixed to Ice material; QuantityDropped stays at zero.
/// </summary>
public class IceBlock : BreakableBlock
{
    public IceBlock(byte id) : base(id, BlockMaterial.Ice)
    {
    }
}
