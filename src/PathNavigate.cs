using UnityEngine;

/// <summary>
/// Leads a mob along a path: finds paths through the map's PathFinder with the mob's abilities
/// (doors, water), follows the current path point by point and hands each point to the move helper.
/// Coordinates are the engine's (x not mirrored), as the AI tasks give them.
/// </summary>
public class PathNavigate
{
	#region Fields

	private readonly Mob _entity;
	private readonly Map _map;
	private readonly int _searchRange;
	private float _speed;
	private int _totalTicks;
	private int _ticksAtLastPosition;
	private Vector3 _lastPosition;

	#endregion

	public PathNavigate(Mob entity, Map map, int searchRange)
	{
		_entity = entity;
		_map = map;
		_searchRange = searchRange;
		CanPassOpenWoodenDoors = true;
	}

	#region Properties

	public PathEntity CurrentPath { get; private set; }

	public bool AvoidsWater { get; set; }

	public bool CanSwim { get; set; }

	public bool CanPassOpenWoodenDoors { get; set; }

	public bool CanPassClosedWoodenDoors { get; set; }

	public bool IsAvoidSun { get; set; }

	#endregion

	#region Methods

	public PathEntity GetPathToXYZ(float x, float y, float z)
	{
		return _map.GetEntityPathToXYZ(_entity, Mathf.RoundToInt(x), Mathf.RoundToInt(y), Mathf.RoundToInt(z),
			_searchRange, CanPassOpenWoodenDoors, CanPassClosedWoodenDoors, AvoidsWater, CanSwim);
	}

	public bool TryMoveToXYZ(float x, float y, float z, float speed)
	{
		return SetPath(GetPathToXYZ(x, y, z), speed);
	}

	public PathEntity GetPathToEntityLiving(LivingEntity entity)
	{
		return _map.GetPathEntityToEntity(_entity, entity, _searchRange, CanPassOpenWoodenDoors,
			CanPassClosedWoodenDoors, AvoidsWater, CanSwim);
	}

	public bool TryMoveToEntityLiving(LivingEntity entity, float speed)
	{
		var path = GetPathToEntityLiving(entity);
		return path != null && SetPath(path, speed);
	}

	/// <summary>
	/// Follows the path (a new one only when it differs from the current one); false when there
	/// is nothing to follow.
	/// </summary>
	public bool SetPath(PathEntity pathEntity, float speed)
	{
		if (pathEntity == null)
		{
			CurrentPath = null;
			return false;
		}
		if (!pathEntity.IsSamePath(CurrentPath))
		{
			CurrentPath = pathEntity;
		}
		if (IsAvoidSun)
		{
			RemoveSunnyPath();
		}
		if (CurrentPath.PathLength == 0)
		{
			return false;
		}
		_speed = speed;
		_ticksAtLastPosition = _totalTicks;
		_lastPosition = _entity.Position;
		return true;
	}

	public bool NoPath()
	{
		return CurrentPath == null || CurrentPath.IsFinished;
	}

	public void ClearPathEntity()
	{
		CurrentPath = null;
	}

	public void OnUpdateNavigation()
	{
		_totalTicks++;
		if (NoPath())
		{
			return;
		}
		PathFollow();
		if (!NoPath())
		{
			_entity.MoveHelper.SetMoveTo(CurrentPath.GetPosition(_entity), _speed * _entity.SpeedModifier);
		}
	}

	/// <summary>
	/// Passes the points the mob has reached (within one block, as MoveEntityHelper counts them),
	/// and drops the path when the mob has not moved for 100 ticks.
	/// </summary>
	private void PathFollow()
	{
		var position = _entity.Position;
		// the move helper counts a point within one block as reached and then drops the path
		const float reach = 1f;
		for (var i = CurrentPath.CurrentPathIndex; i < CurrentPath.PathLength; i++)
		{
			var point = CurrentPath.GetVectorFromIndex(_entity, i);
			var dx = point.x - position.x;
			var dz = point.z - position.z;
			if (dx * dx + dz * dz >= reach || Mathf.Abs(CurrentPath.GetPathPointFromIndex(i).Y - Mathf.FloorToInt(_entity.BoundingBox.MinY + 0.5f)) > 1)
			{
				break;
			}
			CurrentPath.CurrentPathIndex = i + 1;
		}
		if (_totalTicks - _ticksAtLastPosition > 100)
		{
			if ((position - _lastPosition).sqrMagnitude < 2.25f)
			{
				ClearPathEntity();
			}
			_ticksAtLastPosition = _totalTicks;
			_lastPosition = position;
		}
	}

	/// <summary>
	/// Cuts the path at the first point under the open sky.
	/// </summary>
	private void RemoveSunnyPath()
	{
		if (IsUnderSky(_entity.Position3i))
		{
			return;
		}
		for (var i = 0; i < CurrentPath.PathLength; i++)
		{
			var point = CurrentPath.GetPathPointFromIndex(i);
			if (IsUnderSky(new Vector3i(-point.X, point.Y, point.Z)))
			{
				CurrentPath.PathLength = i;
				return;
			}
		}
	}

	private bool IsUnderSky(Vector3i mapPosition)
	{
		return _map.GetBlockData(mapPosition).SkyLight >= 15;
	}

	#endregion
}
