/*
 * A fixed array of path points with a cursor that callers advance one point at a time until
 * IsFinished. GetVectorFromIndex turns a point into a position offset by the entity's width.
 * IsSamePath and IsDestinationSame let callers tell whether a new path or destination differs from
 * this one.
 */
using UnityEngine;

public class PathEntity
{
    readonly PathPoint[] _points;

    public PathEntity(PathPoint[] arrayOfPathPoint)
    {
        _points = arrayOfPathPoint;
        // IsFinished and FinalPathPoint use PathLength rather than the array length, and its
        // setter is public.
        PathLength = arrayOfPathPoint.Length;
    }

    public int CurrentPathIndex { get; set; }

    public int PathLength { get; set; }

    public void IncrementPathIndex()
    {
        CurrentPathIndex += 1;
    }

    public bool IsFinished
    {
        get
        {
            return CurrentPathIndex >= PathLength;
        }
    }

    public PathPoint FinalPathPoint
    {
        get
        {
            return PathLength > 0 ? _points[PathLength - 1] : null;
        }
    }

    public PathPoint GetPathPointFromIndex(int index)
    {
        return _points[index];
    }

    public Vector3 GetVectorFromIndex(Entity entity, int index)
    {
        // Blocks are centred on whole numbers: the centre of the floor(width + 1) cells from the
        // point. For width 0.6, point X 5 gives 5; for width 1.4, 5.5. Y is used unchanged.
        var x = _points[index].X + ((int)(entity.Width + 1.0f) - 1) * 0.5f;
        var y = _points[index].Y;
        var z = _points[index].Z + ((int)(entity.Width + 1.0f) - 1) * 0.5f;
        return new Vector3(x, y, z);
    }

    public Vector3 GetPosition(Entity entity)
    {
        return GetVectorFromIndex(entity, CurrentPathIndex);
    }

    public bool IsSamePath(PathEntity pathEntity)
    {
        if (pathEntity == null)
        {
            return false;
        }

        if (pathEntity._points.Length != _points.Length)
        {
            return false;
        }

        for (var i = 0; i < _points.Length; i++)
        {
            if (_points[i].X != pathEntity._points[i].X || _points[i].Y != pathEntity._points[i].Y || _points[i].Z != pathEntity._points[i].Z)
            {
                return false;
            }
        }

        return true;
    }

    public bool IsDestinationSame(Vector3 vec3)
    {
        var elem = FinalPathPoint;
        // Only X and Z are compared, after truncating the vector toward zero, so 3.9 matches 3 and
        // -0.5 matches 0. An empty path never matches.
        return elem != null && (elem.X == (int)vec3.x && elem.Z == (int)vec3.z);
    }
}
