/// <summary>
/// Block subclass adding no behavior; it only forwards id and material to Block.
/// </summary>
public class ContainerBlock : Block
{
    public ContainerBlock(byte id, BlockMaterial material) : base(id, material)
    {
    }
}
