/// <summary>
/// A crafted-snow block that drops four of the inherited drop id.
/// </summary>
public class SnowBlock : Block
{
    public SnowBlock(byte id) : base(id, BlockMaterial.CraftedSnow)
    {
    }

    public override byte IdDropped(byte blockMetaData)
    {
        return base.IdDropped(blockMetaData);
    }

    public override int QuantityDropped()
    {
        return 4;
    }
}
