/// <summary>
/// Integer column or chunk position (X, Z) in map space.
/// </summary>
public struct Vector2i
{
    public static readonly Vector2i Zero = new Vector2i(0, 0);
    public static readonly Vector2i Forward = new Vector2i(0, 1);
    public static readonly Vector2i Back = new Vector2i(0, -1);
    /// <summary>
    /// Right is -1 on X and Left is +1, the same mirrored map convention Vector3i uses.
    /// </summary>
    public static readonly Vector2i Right = new Vector2i(-1, 0);
    public static readonly Vector2i Left = new Vector2i(1, 0);

    /// <summary>
    /// North, South, East, West, as the first four of Vector3i.Directions.
    /// </summary>
    public static readonly Vector2i[] Directions = { Forward, Back, Right, Left };

    public static readonly Vector2i[] DiagonalDirections =
    {
        new Vector2i(1, 1), new Vector2i(1, -1), new Vector2i(-1, 1), new Vector2i(-1, -1)
    };

    /// <summary>
    /// Chaining to this() fully initialises the struct so the auto-properties can be assigned.
    /// </summary>
    public Vector2i(int x, int z) : this()
    {
        X = x;
        Z = z;
    }

    public int X { get; private set; }

    public int Z { get; private set; }

    /// <summary>
    /// Set changes this value in place. Called on the static readonly Zero, it changes only a copy.
    /// </summary>
    public void Set(int x, int z)
    {
        X = x;
        Z = z;
    }

    /// <summary>
    /// Returns the exact integer square of the distance, with no square root. For example, (0, 0)
    /// and (3, 4) give 25.
    /// </summary>
    public static int DistanceSquared(Vector2i a, Vector2i b)
    {
        int dx = a.X - b.X;
        int dz = a.Z - b.Z;
        return dx * dx + dz * dz;
    }

    #region Operators

    public static Vector2i operator +(Vector2i a, Vector2i b)
    {
        return new Vector2i(a.X + b.X, a.Z + b.Z);
    }

    public static Vector2i operator -(Vector2i a, Vector2i b)
    {
        return new Vector2i(a.X - b.X, a.Z - b.Z);
    }

    public static bool operator ==(Vector2i a, Vector2i b)
    {
        return a.X == b.X && a.Z == b.Z;
    }

    public static bool operator !=(Vector2i a, Vector2i b)
    {
        return !(a == b);
    }

    #endregion

    public override bool Equals(object obj)
    {
        // A boxed value of any other type, or null, gives false.
        return obj is Vector2i && this == (Vector2i)obj;
    }

    public override int GetHashCode()
    {
        // Built only from X and Z, so vectors that are equal under == get equal hashes.
        return (X * 73856093) ^ (Z * 83492791);
    }

    public override string ToString()
    {
        // Prints as "(X, Z)", for example "(3, -4)".
        return string.Format("({0}, {1})", X, Z);
    }
}
