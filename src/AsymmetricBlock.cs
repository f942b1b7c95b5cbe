/*
 * Describes a directional block whose reference vertices are the corners of one box derived from a
 * sample state, and whose mesh building is handed whole to the cubic builder's asymmetric-cube
 * routine.
 */
using UnityEngine;

public class AsymmetricBlock : DirectionalBlock
{
    public AsymmetricBlock(byte id, BlockMaterial material)
            : base(id, material)
    {
    }

    protected override Vector3[][] InitVertices()
    {
        // Sample data lets the inherited offset and size methods fix the box that the vertices
        // outline.
        BlockData blockData = new BlockData(this, 0, 1, 1);
        return CubicBlockBuilder.Bounds2Vertices(new Bounds(
                GetCenterOffset(blockData),
                GetSize(blockData)));
    }

    public override bool Build(
            Vector3i localPos,
            Vector3i worldPos,
            Map map,
            MeshData mesh,
            bool onlyLight,
            BlockData blockData,
            Block block,
            CubeFace? onlyFace = null)
    {
        return CubicBlockBuilder.BuildAsymmetricCube(localPos, worldPos, map, mesh,
                onlyLight, blockData, block, onlyFace);
    }
}
