/*
 * Base for non-cube, transparent blocks meshed by CrossBuilder, using one atlas face taken from
 * the first two SetFaces values. Subclasses can vary the face by metadata through the virtual
 * GetFace, while previews always ask for GetFace(0).
 */
using UnityEngine;

public abstract class CrossBlock : Block
{
    private Rect _face;

    protected CrossBlock(byte id, BlockMaterial material)
        : base(id, material)
    {
        IsCube = false;
        Transparent = true;
    }

    public override Rect GetPreviewFace(CubeFace face, byte metaData = 0)
    {
        return GetFace(0);
    }

    public override void SetFaces(params byte[] tc)
    {
        SetFace(ConvertCoords(Atlas, tc[0], tc[1]));
    }

    /// <summary>
    /// These blocks have no facing, so every direction value maps to North.
    /// </summary>
    public override CardinalDirections GetDirection(int direction)
    {
        return CardinalDirections.North;
    }

    public void SetFace(Rect face)
    {
        _face = face;
    }

    public virtual Rect GetFace(byte metaData)
    {
        return _face;
    }

    public override bool Build(Vector3i localPos, Vector3i worldPos, Map map, MeshData mesh, bool onlyLight, BlockData blockData,
Block block, CubeFace? onlyFace = new CubeFace?())
    {
        return CrossBuilder.BuildCross(localPos, worldPos, map, mesh, onlyLight, blockData);
    }

    public override MeshData BuildTool(byte metaData = 0)
    {
        return CrossBuilder.BuildCrossTool(this);
    }

    /// <summary>
    /// Dropped items of this kind are shown at 0.4 scale on every axis.
    /// </summary>
    public override Vector3 DroppabelItemScale()
    {
        return new Vector3(0.4f, 0.4f, 0.4f);
    }
}
