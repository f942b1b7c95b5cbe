/// <summary>
/// A leaves-material block that drops nothing when broken, because QuantityDropped returns 0.
/// </summary>
public class LeavesBlock : LeavesBaseBlock
{
    public LeavesBlock(byte id)
        : base(id, BlockMaterial.Leaves)
    {
    }

    public override byte IdDropped(byte blockMetaData)
    {
        return base.IdDropped(blockMetaData);
    }

    public override int QuantityDropped()
    {
        return 0;
    }
}
