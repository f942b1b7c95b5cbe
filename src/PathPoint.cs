using UnityEngine;

/// <summary>
/// A cell of a path search (X in the engine's x, as PathFinder uses it): the chain back to the
/// start, the distances of the search and its place in the open set.
/// </summary>
public class PathPoint
{
	public PathPoint(int x, int y, int z)
	{
		X = x;
		Y = y;
		Z = z;
		Index = -1;
	}

	public int X { get; private set; }

	public int Y { get; private set; }

	public int Z { get; private set; }

	/// <summary>
	/// The point the search came from.
	/// </summary>
	public PathPoint Previous { get; set; }

	/// <summary>
	/// True once the point has been taken from the open set (closed).
	/// </summary>
	public bool IsFirst { get; set; }

	/// <summary>
	/// Distance travelled from the start.
	/// </summary>
	public float TotalPathDistance { get; set; }

	/// <summary>
	/// Estimated distance from this point to the target.
	/// </summary>
	public float DistanceToNext { get; set; }

	/// <summary>
	/// TotalPathDistance plus DistanceToNext: the key of the open set.
	/// </summary>
	public float DistanceToTarget { get; set; }

	/// <summary>
	/// Place in the open set, -1 when not in it.
	/// </summary>
	public int Index { get; set; }

	public bool IsAssigned
	{
		get { return Index >= 0; }
	}

	public Vector3 PointVec
	{
		get { return new Vector3(X, Y, Z); }
	}

	public float SqrDistanceTo(PathPoint pathPoint)
	{
		float x = pathPoint.X - X;
		float y = pathPoint.Y - Y;
		float z = pathPoint.Z - Z;
		return x * x + y * y + z * z;
	}

	public float DistanceTo(PathPoint pathPoint)
	{
		return Mathf.Sqrt(SqrDistanceTo(pathPoint));
	}

	/// <summary>
	/// A key of 8 bits of y and 12 bits each of x and z: unique among the points of one search.
	/// </summary>
	public static int MakeHash(int x, int y, int z)
	{
		return (y & 0xFF) | ((x & 0xFFF) << 8) | ((z & 0xFFF) << 20);
	}
}
