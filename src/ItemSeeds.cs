/// <summary>
/// Places a fixed block id instead of its own item id by overriding GetBlockId, and reports that
/// block as a crop through IPlantable.
/// </summary>
public class ItemSeeds : ItemBlock, IPlantable
{
    private byte _blockId;

    public ItemSeeds(byte id, byte blockId) : base(id)
    {
        _blockId = blockId;
        IsBlock = false;
    }

    protected override int GetBlockId(Item item)
    {
        return _blockId;
    }

    public EnumPlantType GetPlantType(Map map, int x, int y, int z)
    {
        return EnumPlantType.Crop;
    }

    public int GetPlantId(Map map, int x, int y, int z)
    {
        return _blockId;
    }
}
