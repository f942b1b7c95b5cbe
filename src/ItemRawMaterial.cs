/// <summary>
/// A plain item with no behaviour of its own; ItemCoal derives from it.
/// </summary>
public class ItemRawMaterial : Item
{
    public ItemRawMaterial(byte id) : base(id)
    {
    }
}
