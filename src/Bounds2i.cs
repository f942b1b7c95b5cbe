using System.Collections.Generic;

/// <summary>
/// Rectangle of columns or chunks in map space; Min and Max are both inclusive.
/// </summary>
public struct Bounds2i
{
    // Far enough for any chunk position, near enough that callers may scale it by 16 in int.
    private const int InfiniteLimit = int.MaxValue >> 5;

    public static readonly Bounds2i Infinite =
        new Bounds2i(new Vector2i(-InfiniteLimit, -InfiniteLimit), new Vector2i(InfiniteLimit, InfiniteLimit));

    public Vector2i Min;
    public Vector2i Max;

    public Bounds2i(Vector2i min, Vector2i max)
    {
        Min = min;
        Max = max;
    }

    public Bounds2i(Vector2i center, int radius)
    {
        Min = new Vector2i(center.X - radius, center.Z - radius);
        Max = new Vector2i(center.X + radius, center.Z + radius);
    }

    /// <summary>
    /// Number of cells along X and Z.
    /// </summary>
    public Vector2i Size
    {
        get { return new Vector2i(Max.X - Min.X + 1, Max.Z - Min.Z + 1); }
    }

    public bool Contains(Vector2i position)
    {
        return position.X >= Min.X && position.X <= Max.X && position.Z >= Min.Z && position.Z <= Max.Z;
    }

    /// <summary>
    /// Clears the list and fills it with every cell of the bounds.
    /// </summary>
    public void GetVectorsIntoList(ref List<Vector2i> list)
    {
        list.Clear();
        for (int x = Min.X; x <= Max.X; x++)
        {
            for (int z = Min.Z; z <= Max.Z; z++)
            {
                list.Add(new Vector2i(x, z));
            }
        }
    }

    /// <summary>
    /// Clears the list and fills it with the cells of these bounds that are not in the other.
    /// </summary>
    public void Substract(Bounds2i other, ref List<Vector2i> list)
    {
        list.Clear();
        for (int x = Min.X; x <= Max.X; x++)
        {
            for (int z = Min.Z; z <= Max.Z; z++)
            {
                var position = new Vector2i(x, z);
                if (!other.Contains(position))
                {
                    list.Add(position);
                }
            }
        }
    }

    public static bool operator ==(Bounds2i a, Bounds2i b)
    {
        return a.Min == b.Min && a.Max == b.Max;
    }

    public static bool operator !=(Bounds2i a, Bounds2i b)
    {
        return !(a == b);
    }

    public override bool Equals(object obj)
    {
        return obj is Bounds2i && this == (Bounds2i)obj;
    }

    public override int GetHashCode()
    {
        return Min.GetHashCode() ^ (Max.GetHashCode() << 1);
    }
}
