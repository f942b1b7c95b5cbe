/*
 * A ray with an integer origin whose direction is normalized on every assignment. GetPoint builds
 * a Unity Ray and casts the resulting float point back to Vector3i.
 */
using UnityEngine;

/// <summary>
/// A world space integer ray.
/// </summary>
public class Rayi
{
    private Vector3 _direction;

    /// <summary>
    /// Initialization
    /// </summary>
    public Rayi(Vector3i origin, Vector3 direction)
    {
        Origin = origin;
        Direction = direction;
    }

    /// <summary>
    /// The origin point of the ray.
    /// </summary>
    public Vector3i Origin { get; set; }

    /// <summary>
    /// The direction of the ray. Directions are always stored normalized.
    /// </summary>
    public Vector3 Direction
    {
        get { return _direction; }
        // Normalizing means that distance in GetPoint is in world units. A zero vector stays zero,
        // so every point equals the origin.
        set { _direction = value.normalized; }
    }

    /// <summary>
    /// Returns a point at distance units along the ray.
    /// </summary>
    public Vector3i GetPoint(int distance)
    {
        var ray = new Ray(Origin, Direction);
        // The cast to Vector3i decides how a fractional point snaps to a cell.
        return (Vector3i) ray.GetPoint(distance);
    }
    public Vector3i GetPoint(float distance)
    {
        var ray = new Ray(Origin, Direction);
        return (Vector3i) ray.GetPoint(distance);
    }
}
