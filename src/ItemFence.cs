/// <summary>
/// Places blocks like ItemBlock, but stacks to 64 and uses the item atlas.
/// </summary>
public class ItemFence : ItemBlock
{
    public ItemFence(byte id) : base(id)
    {
        MaxStackSize = 64;
        IsBlock = false;
        Atlas = ItemSet.Instance.AtlasItem;
    }
}
