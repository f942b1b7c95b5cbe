/// <summary>
/// A rock-material block that drops id 4 whatever its metadata.
/// </summary>
internal class StoneBlock : Block
{
    public StoneBlock(byte id) : base(id, BlockMaterial.Rock)
    {
    }

    public override byte IdDropped(byte blockMetaData)
    {
        return 4;
    }
}
