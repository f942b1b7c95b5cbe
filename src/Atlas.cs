/*
 * Holds one texture atlas asset: its material, a tile grid of Width by Height, an alpha flag and a
 * pack type used to pick atlases, with plain accessors and a copy method.
 */
using UnityEngine;

public class Atlas : ScriptableObject
{

    public enum AtlasTypeEnum { Classic, Medieval, Modern, Technology };
    public AtlasTypeEnum AtlasType;

    public Material Material;
    public bool Alpha;

    public int Width = 1;
    public int Height = 1;

    public void SetMaterial(Material material)
    {
        this.Material = material;
    }

    public Material GetMaterial()
    {
        return Material;
    }

    public void SetWidth(int width)
    {
        this.Width = width;
    }


    public int GetWidth()
    {
        return Width;
    }

    public void SetHeight(int height)
    {
        this.Height = height;
    }

    public int GetHeight()
    {
        return Height;
    }

    public void SetAlpha(bool alpha)
    {
        this.Alpha = alpha;
    }

    public bool IsAlpha()
    {
        return Alpha;
    }

    /// <summary>
    /// The tiles across the texture share one UV unit, so Width 16 gives a tile 0.0625 wide; Height
    /// works the same way below.
    /// </summary>
    public float GetTileSizeX()
    {
        return (1f / (float)Width);
    }

    public float GetTileSizeY()
    {
        return (1f / (float)Height);
    }

    public Atlas Clone()
    {
        Atlas atlas = ScriptableObject.CreateInstance<Atlas>();
        atlas.SetAlpha(Alpha);
        atlas.SetWidth(Width);
        atlas.SetHeight(Height);
        // The material is duplicated so callers can swap the copy's shader without touching the
        // source asset.
        atlas.SetMaterial(new Material(Material));
        atlas.AtlasType = AtlasType;
        return atlas;
    }
}
