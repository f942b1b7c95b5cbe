/// <summary>
/// Places blocks like ItemBlock, but stacks to one and uses the item atlas.
/// </summary>
public class ItemDoor : ItemBlock
{
    public ItemDoor(byte id) : base(id)
    {
        MaxStackSize = 1;
        IsBlock = false;
        Atlas = ItemSet.Instance.AtlasItem;
    }
}
