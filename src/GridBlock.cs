/*
 * Base class for transparent, non-cube blocks drawn with a single stored atlas tile. SetFaces
 * reads only the first two coordinates, GetFace ignores its argument, and GetDirection always
 * returns North.
 */
using UnityEngine;

public abstract class GridBlock : Block
{
    private Rect _face;

    protected GridBlock(byte id, BlockMaterial material)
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
        SetFace(ConvertCoords(Atlas, tc[0], tc[1], 1f, 1f));
    }

    public override CardinalDirections GetDirection(int direction)
    {
        return CardinalDirections.North;
    }

    public void SetFace(Rect face)
    {
        _face = face;
    }

    public virtual Rect GetFace(int metaData)
    {
        return _face;
    }
}
