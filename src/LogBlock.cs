/// <summary>
/// A wood block that always drops exactly one item of id 17.
/// </summary>
public class LogBlock : Block
{
    public LogBlock(byte id)
        : base(id, BlockMaterial.Wood)
    {
    }

    public override int QuantityDropped()
    {
        return 1;
    }

    public override byte IdDropped(byte blockMetaData)
    {
        return 17;
    }
}
