using System;
using UnityEngine;

/// <summary>
/// Integer position of a block, chunklet or direction in map space. Map space is the engine's
/// space mirrored in X: the block at map (x, y, z) is the unit cube centred on engine (-x, y, z).
/// </summary>
public struct Vector3i
{
    public int x;
    public int y;
    public int z;

    public static readonly Vector3i Zero = new Vector3i(0, 0, 0);
    public static readonly Vector3i Up = new Vector3i(0, 1, 0);
    public static readonly Vector3i Down = new Vector3i(0, -1, 0);
    public static readonly Vector3i Forward = new Vector3i(0, 0, 1);
    public static readonly Vector3i Back = new Vector3i(0, 0, -1);
    // East: map -x is engine +x.
    public static readonly Vector3i Right = new Vector3i(-1, 0, 0);
    public static readonly Vector3i Left = new Vector3i(1, 0, 0);

    /// <summary>
    /// In CubeFace order (Front, Back, Right, Left, Top, Bottom), which is also the order of
    /// CardinalDirections (North, South, East, West, Top, Bottom).
    /// </summary>
    public static readonly Vector3i[] Directions = { Forward, Back, Right, Left, Up, Down };

    public static readonly Vector3i[] DiagonalDirections =
    {
        new Vector3i(1, 0, 1), new Vector3i(1, 0, -1), new Vector3i(-1, 0, 1), new Vector3i(-1, 0, -1)
    };

    public Vector3i(int x, int y, int z)
    {
        this.x = x;
        this.y = y;
        this.z = z;
    }

    public int Z { get { return z; } }

    public int this[int index]
    {
        get
        {
            switch (index)
            {
                case 0: return x;
                case 1: return y;
                case 2: return z;
                default: throw new IndexOutOfRangeException("Invalid Vector3i index " + index);
            }
        }
        set
        {
            switch (index)
            {
                case 0: x = value; break;
                case 1: y = value; break;
                case 2: z = value; break;
                default: throw new IndexOutOfRangeException("Invalid Vector3i index " + index);
            }
        }
    }

    public void Set(int newX, int newY, int newZ)
    {
        x = newX;
        y = newY;
        z = newZ;
    }

    public Vector3i InvertX()
    {
        return new Vector3i(-x, y, z);
    }

    public Vector3i InvertXCoord()
    {
        return new Vector3i(-x, y, z);
    }

    /// <summary>
    /// Turns by a multiple of 90 degrees about Y as the engine turns the mirrored vector, so a
    /// block's direction follows its mesh turned by Quaternion.Euler(0, degrees, 0).
    /// </summary>
    public Vector3i RotateAroundYAxis(int degrees)
    {
        int quarters = ((degrees / 90) % 4 + 4) % 4;
        Vector3i result = this;
        for (int i = 0; i < quarters; i++)
        {
            result = new Vector3i(-result.z, result.y, result.x);
        }
        return result;
    }

    public int DistanceSquared(Vector3i other)
    {
        return DistanceSquared(this, other);
    }

    #region Static methods

    /// <summary>
    /// Blocks are centred on whole numbers, so halves round up: floor(f + 0.5).
    /// </summary>
    public static int RoundToInt(float f)
    {
        return Mathf.FloorToInt(f + 0.5f);
    }

    public static Vector3i Unity2MapPosition(Vector3 position)
    {
        return new Vector3i(RoundToInt(-position.x), RoundToInt(position.y), RoundToInt(position.z));
    }

    public static Vector3i Unity2MapPosition(Vector3i position)
    {
        return new Vector3i(-position.x, position.y, position.z);
    }

    public static Vector3 Map2UnityPosition(Vector3i position)
    {
        return new Vector3(-position.x, position.y, position.z);
    }

    public static int DistanceSquared(Vector3i a, Vector3i b)
    {
        int dx = a.x - b.x;
        int dy = a.y - b.y;
        int dz = a.z - b.z;
        return dx * dx + dy * dy + dz * dz;
    }

    public static int ManhattanDistance(Vector3i a, Vector3i b)
    {
        return Math.Abs(a.x - b.x) + Math.Abs(a.y - b.y) + Math.Abs(a.z - b.z);
    }

    #endregion

    #region Operators

    public static Vector3i operator +(Vector3i a, Vector3i b)
    {
        return new Vector3i(a.x + b.x, a.y + b.y, a.z + b.z);
    }

    public static Vector3i operator -(Vector3i a, Vector3i b)
    {
        return new Vector3i(a.x - b.x, a.y - b.y, a.z - b.z);
    }

    public static Vector3i operator +(Vector3i a, CardinalDirections direction)
    {
        return a + (Vector3i)direction;
    }

    public static bool operator ==(Vector3i a, Vector3i b)
    {
        return a.x == b.x && a.y == b.y && a.z == b.z;
    }

    public static bool operator !=(Vector3i a, Vector3i b)
    {
        return !(a == b);
    }

    public static explicit operator Vector3i(CardinalDirections direction)
    {
        return direction == CardinalDirections.None ? Zero : Directions[(int)direction];
    }

    /// <summary>
    /// Rounds each component as RoundToInt does; X is not mirrored.
    /// </summary>
    public static explicit operator Vector3i(Vector3 v)
    {
        return new Vector3i(RoundToInt(v.x), RoundToInt(v.y), RoundToInt(v.z));
    }

    public static implicit operator Vector3(Vector3i v)
    {
        return new Vector3(v.x, v.y, v.z);
    }

    public static explicit operator Vector2i(Vector3i v)
    {
        return new Vector2i(v.x, v.z);
    }

    public static explicit operator Vector3i(Vector2i v)
    {
        return new Vector3i(v.X, 0, v.Z);
    }

    #endregion

    public override bool Equals(object obj)
    {
        return obj is Vector3i && this == (Vector3i)obj;
    }

    public override int GetHashCode()
    {
        return (x * 73856093) ^ (y * 19349663) ^ (z * 83492791);
    }

    public override string ToString()
    {
        return string.Format("({0}, {1}, {2})", x, y, z);
    }
}
