/// <summary>
/// A directional block with the Pumpkin material.
/// </summary>
public class PumpkinBlock : DirectionalBlock
{
    private readonly bool _blockType;

    public PumpkinBlock(byte id, bool blockType)
        : base(id, BlockMaterial.Pumpkin)
    {
        _blockType = blockType;
    }
}
