/// <summary>
/// Clay-material block that drops the base item, four per break, through QuantityDropped.
/// </summary>
internal class ClayBlock : Block
{
    public ClayBlock(byte id) : base(id, BlockMaterial.Clay)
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
