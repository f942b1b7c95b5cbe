/// <summary>
/// A raw-material item that adds nothing to ItemRawMaterial.
/// </summary>
public class ItemCoal : ItemRawMaterial
{
    public ItemCoal(byte id) : base(id)
    {
    }
}
