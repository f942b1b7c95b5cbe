/// <summary>
/// A flower-type block with a protected constructor, so only subclasses can create one.
/// </summary>
internal class SaplingBlock : FlowerBlock
{
    protected SaplingBlock(byte id) : base(id)
    {
    }
}
