/// <summary>
/// A ground-material block that drops a single item of the inherited drop id.
/// </summary>
public class SnowGrassBlock : Block
{
    public SnowGrassBlock(byte id) : base(id, BlockMaterial.Ground)
    {
    }

    public override byte IdDropped(byte blockMetaData)
    {
        return base.IdDropped(blockMetaData);
    }

    public override int QuantityDropped()
    {
        return 1;
    }
}
