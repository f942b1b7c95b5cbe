/// <summary>
/// Wood block that drops its usual item three times, via QuantityDropped returning 3.
/// </summary>
internal class BookshelfBlock : Block
{
    public BookshelfBlock(byte id) : base(id, BlockMaterial.Wood)
    {
    }

    public override byte IdDropped(byte blockMetaData)
    {
        return base.IdDropped(blockMetaData);
    }

    public override int QuantityDropped()
    {
        return 3;
    }
}
