/*
 * A rock-material ore whose drop id depends on its own id: 16 drops 126, 56 drops 111, and every
 * other id drops itself. Id 21 drops 4 to 8 items, because Random.Range(0, 5) yields 0 to 4; every
 * other id drops exactly one.
 */
using UnityEngine;

internal class OreBlock : Block
{
    public OreBlock(byte id)
        : base(id, BlockMaterial.Rock)
    {
    }

    public override byte IdDropped(byte blockMetaData)
    {
        switch (Id)
        {
            default:
                return Id;
            case 16:
                return 126;
            case 15:
                return 15;
            case 56:
                return 111;
            case 14:
                return 14;
        }
    }

    public override int QuantityDropped()
    {
        if (Id != 21)
        {
            return 1;
        }
        return 4 + Random.Range(0, 5);
    }
}
