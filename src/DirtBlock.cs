/// <summary>
/// Ground-material block with no behavior beyond what Block provides.
/// </summary>
internal class DirtBlock : Block
{
    public DirtBlock(byte id) : base(id, BlockMaterial.Ground)
    {
    }
}
