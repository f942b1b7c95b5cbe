/*
 * A plant block with a full-width box 0.47 high, lowered by 0.234375. It drops one item of id 153
 * about one time in ten and nothing otherwise.
 */
using UnityEngine;

internal class GrassBlock : PlantBlock
{
    private readonly Vector3 _size = new Vector3(1f, 0.47f, 1f);

    public GrassBlock(byte id, BlockMaterial material)
        : base(id, material)
    {
    }

    public override int QuantityDropped()
    {
        if (Random.Range(0, 10) != 0)
        {
            return 0;
        }
        return 1;
    }

    public override byte IdDropped(byte blockMetaData)
    {
        return 153;
    }

    public override Vector3 GetSize(BlockData blockData)
    {
        return _size;
    }

    public override Vector3 GetCenterOffset(BlockData blockData)
    {
        return new Vector3(0f, -0.234375f, 0f);
    }
}
