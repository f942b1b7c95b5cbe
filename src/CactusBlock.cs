/// <summary>
/// Block with the Cactus material and otherwise only inherited Block behavior.
/// </summary>
internal class CactusBlock : Block
{
    public CactusBlock(byte id) : base(id, BlockMaterial.Cactus)
    {
    }
}
