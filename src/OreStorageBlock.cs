/// <summary>
/// An iron-material block with no behaviour beyond the base class.
/// </summary>
public class OreStorageBlock : Block
{
    public OreStorageBlock(byte id)
        : base(id, BlockMaterial.Iron)
    {
    }
}
