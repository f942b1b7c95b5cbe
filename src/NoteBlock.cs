/// <summary>
/// A container block with the Wood material and no behaviour of its own.
/// </summary>
public class NoteBlock : ContainerBlock
{
    public NoteBlock(byte id)
        : base(id, BlockMaterial.Wood)
    {
    }
}
