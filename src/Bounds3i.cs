using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Box of cells in map space; Min and Max are both inclusive. Enumerates its cells.
/// </summary>
public struct Bounds3i : IEnumerable<Vector3i>
{
    public Vector3i Min;
    public Vector3i Max;

    public Bounds3i(Vector3i min, Vector3i max)
    {
        Min = min;
        Max = max;
    }

    public Bounds3i(Vector3i center, int radius)
    {
        Min = new Vector3i(center.x - radius, center.y - radius, center.z - radius);
        Max = new Vector3i(center.x + radius, center.y + radius, center.z + radius);
    }

    public Vector3i Center
    {
        get { return new Vector3i((Min.x + Max.x) >> 1, (Min.y + Max.y) >> 1, (Min.z + Max.z) >> 1); }
    }

    public bool Contains(Vector3i position)
    {
        return position.x >= Min.x && position.x <= Max.x &&
               position.y >= Min.y && position.y <= Max.y &&
               position.z >= Min.z && position.z <= Max.z;
    }

    /// <summary>
    /// Engine-space box covering the cells: cells are unit cubes centred on whole numbers and X
    /// is mirrored.
    /// </summary>
    public static Bounds MapToUnityBounds(Bounds3i bounds)
    {
        var center = new Vector3(-(bounds.Min.x + bounds.Max.x) * 0.5f, (bounds.Min.y + bounds.Max.y) * 0.5f,
            (bounds.Min.z + bounds.Max.z) * 0.5f);
        var size = new Vector3(bounds.Max.x - bounds.Min.x + 1, bounds.Max.y - bounds.Min.y + 1,
            bounds.Max.z - bounds.Min.z + 1);
        return new Bounds(center, size);
    }

    /// <summary>
    /// Cells touched by an engine-space box, rounded as Map does for an AABB.
    /// </summary>
    public static Bounds3i UnityToMapBounds(Bounds bounds)
    {
        return new Bounds3i(
            new Vector3i(Vector3i.RoundToInt(-bounds.max.x), Vector3i.RoundToInt(bounds.min.y), Vector3i.RoundToInt(bounds.min.z)),
            new Vector3i(Vector3i.RoundToInt(-bounds.min.x), Vector3i.RoundToInt(bounds.max.y), Vector3i.RoundToInt(bounds.max.z)));
    }

    public IEnumerator<Vector3i> GetEnumerator()
    {
        for (int x = Min.x; x <= Max.x; x++)
        {
            for (int y = Min.y; y <= Max.y; y++)
            {
                for (int z = Min.z; z <= Max.z; z++)
                {
                    yield return new Vector3i(x, y, z);
                }
            }
        }
    }

    IEnumerator IEnumerable.GetEnumerator()
    {
        return GetEnumerator();
    }
}
