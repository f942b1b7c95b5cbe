/// <summary>
/// Defines a plain rock-material block with no behaviour of its own.
/// </summary>
internal class SandStoneBlock : Block
{
    public SandStoneBlock(byte id) : base(id, BlockMaterial.Rock)
    {
    }
}
