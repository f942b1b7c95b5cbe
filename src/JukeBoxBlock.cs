/// <summary>
/// A container block with the Wood material and no behaviour of its own.
/// </summary>
public class JukeBoxBlock : ContainerBlock
{
    public JukeBoxBlock(byte id)
        : base(id, BlockMaterial.Wood)
    {
    }
}
