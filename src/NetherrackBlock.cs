/// <summary>
/// A rock-material block with no behaviour beyond the base class.
/// </summary>
public class NetherrackBlock : Block
{
    public NetherrackBlock(byte id)
        : base(id, BlockMaterial.Rock)
    {
    }
}
