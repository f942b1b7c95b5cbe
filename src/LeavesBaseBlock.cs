/// <summary>
/// A plain block base for leaves that only forwards its id and material.
/// </summary>
public class LeavesBaseBlock : Block
{
    public LeavesBaseBlock(byte id, BlockMaterial material)
        : base(id, material)
    {
    }
}
