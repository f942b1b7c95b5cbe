/// <summary>
/// DirectionalBlock with Rock material; facing, culling and meshing come from DirectionalBlock.
/// </summary>
public class ContainerBlockDispenser : DirectionalBlock
{
    public ContainerBlockDispenser(byte id) : base(id, BlockMaterial.Rock)
    {
    }
}
