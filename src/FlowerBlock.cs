/*
 * A small plant with a fixed 0.19 by 0.6 by 0.19 box, lowered by 0.22. It reports itself as a Crop
 * plant for ids 154, 195 and 196, and as Plains for every other id.
 */
using UnityEngine;

public class FlowerBlock : PlantBlock, IPlantable
{
    private readonly Vector3 _size = new Vector3(0.19f, 0.6f, 0.19f);

    private readonly Vector3 _centerOffset = new Vector3(0f, -0.22f, 0f);

    public FlowerBlock(byte id)
        : base(id, BlockMaterial.Plants)
    {
    }

    public override Vector3 GetSize(BlockData blockData)
    {
        return _size;
    }

    public override Vector3 GetCenterOffset(BlockData blockData)
    {
        return _centerOffset;
    }

    public EnumPlantType GetPlantType(Map map, int x, int y, int z)
    {
        if (Id == 154)
        {
            return EnumPlantType.Crop;
        }
        if (Id == 196)
        {
            return EnumPlantType.Crop;
        }
        if (Id == 195)
        {
            return EnumPlantType.Crop;
        }
        return EnumPlantType.Plains;
    }

    public int GetPlantId(Map map, int x, int y, int z)
    {
        return Id;
    }

    public virtual bool CanThisPlantGrowOnThisBlockId(byte id)
    {
        // Accepts only ground ids 2, 3 and 60. Subclasses can override this.
        return id == 2 || id == 3 || id == 60;
    }
}
