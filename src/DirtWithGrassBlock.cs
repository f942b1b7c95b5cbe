/*
 * Grass-topped dirt that switches its four side textures to a snow-side texture when metadata is
 * 1, keeping that flag in step with the block above. OnNeighborBlockChange sets 1 under Snow or
 * CraftedSnow material and 0 otherwise, and GetFace reads it.
 */
using UnityEngine;

internal class DirtWithGrassBlock : Block
{
    private Rect _snowSide;

    public DirtWithGrassBlock(byte id) : base(id, BlockMaterial.Ground)
    {
    }

    public override void SetFaces(params byte[] tc)
    {
        base.SetFaces(tc);

        // Snow side comes from atlas coordinates (4, 4), set after the base faces.
        _snowSide = ConvertCoords(Atlas, (short)4, (short)4);
    }

    public override Rect GetFace(CubeFace face, CardinalDirections dir, byte metaData)
    {
        switch (face)
        {
            case CubeFace.Front:
            case CubeFace.Back:
            case CubeFace.Right:
            case CubeFace.Left:

                if (metaData == 1)
                {
                    return _snowSide;
                }
                break;
        }

        return base.GetFace(face, dir, metaData);
    }

    public override byte IdDropped(byte blockMetaData)
    {
        return 3;
    }

    public override void OnNeighborBlockChange(Map map, Vector3i position)
    {
        Block neighborTop = map.GetBlock(position + Vector3i.Up);
        BlockData blockData = map.GetBlockData(position);

        //see if there is a snow layer or a layer crafted by the player from snow blocks above it
        byte newData = (byte)(neighborTop != null && (neighborTop.Material == BlockMaterial.Snow || neighborTop.Material == BlockMaterial.CraftedSnow) ? 1 : 0);

        //Recompute the light if needed
        if (newData != blockData.Data)
        {
            blockData.SetData(newData);
            map.SetBlockAndRecompute(blockData, position, true);
        }
    }
}
