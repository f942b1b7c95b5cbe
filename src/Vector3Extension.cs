/*
 * Vector3 helpers for per-axis tolerance equality, mirroring, squared distance, and finding where
 * the segment from obj to vec reaches a given x, y or z.
 */
using UnityEngine;

public static class Vector3Extension
{
    /// <summary>
    /// Tolerance for EqualTo; every axis difference must be strictly below it.
    /// </summary>
    private const float Epsilon = 0.1f;
    public static bool EqualTo(this Vector3 obj, Vector3 vec)
    {
        return (Mathf.Abs(obj.x - vec.x) < Epsilon && Mathf.Abs(obj.y - vec.y) < Epsilon && Mathf.Abs(obj.z - vec.z) < Epsilon);
    }

    public static bool EqualToByPrecision(this Vector3 obj, Vector3 vec, float precision)
    {
        return (Mathf.Abs(obj.x - vec.x) < precision && Mathf.Abs(obj.y - vec.y) < precision && Mathf.Abs(obj.z - vec.z) < precision);
    }

    public static Vector3 InvertXCoord(this Vector3 obj)
    {
        return new Vector3(-obj.x, obj.y, obj.z);
    }

    ///<summary>
    /// x, y or z must be constant
    ///</summary>
    public static Vector3? GetIntermediateWithXValue(this Vector3 obj, Vector3 vec, float x)
    {
        float diffX = vec.x - obj.x, diffY = vec.y - obj.y, diffZ = vec.z - obj.z;
        // Segments almost flat in x, with a squared difference under 1e-7, return null instead of
        // dividing by nearly zero.
        if (diffX * diffX < 0.0000001f) return null;
        // f is the fraction along the segment, so obj.x 0, vec.x 10 and x 4 give f 0.4; an f
        // outside 0..1 lies beyond the endpoints and yields null.
        float f = (x - obj.x) / diffX;
        return (f >= 0 && f <= 1) ? new Vector3(obj.x + diffX * f, obj.y + diffY * f, obj.z + diffZ * f) : (Vector3?)null;
    }

    ///<summary>
    /// x, y or z must be constant
    ///</summary>
    public static Vector3? GetIntermediateWithYValue(this Vector3 obj, Vector3 vec, float y)
    {
        float diffX = vec.x - obj.x, diffY = vec.y - obj.y, diffZ = vec.z - obj.z;
        // Same scheme as the x version, solved along y.
        if (diffY * diffY < 0.0000001f) return null;
        float f = (y - obj.y) / diffY;
        return (f >= 0 && f <= 1) ? new Vector3(obj.x + diffX * f, obj.y + diffY * f, obj.z + diffZ * f) : (Vector3?)null;
    }

    ///<summary>
    /// x, y or z must be constant
    ///</summary>
    public static Vector3? GetIntermediateWithZValue(this Vector3 obj, Vector3 vec, float z)
    {
        float diffX = vec.x - obj.x, diffY = vec.y - obj.y, diffZ = vec.z - obj.z;
        // Same scheme, solved along z.
        if (diffZ * diffZ < 0.0000001f) return null;
        var f = (z - obj.z) / diffZ;
        return (f >= 0 && f <= 1) ? new Vector3(obj.x + diffX * f, obj.y + diffY * f, obj.z + diffZ * f) : (Vector3?)null;
    }

    public static float SquareDistanceTo(this Vector3 obj, Vector3 vec)
    {
        var difX = vec.x - obj.x;
        var difY = vec.y - obj.y;
        var difZ = vec.z - obj.z;
        // Squared length without a square root; compare it with squared thresholds.
        return difX * difX + difY * difY + difZ * difZ;
    }
}
