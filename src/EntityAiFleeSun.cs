/*
 * By day, while the mob's own cell has full sky light, ShouldExecute looks for shelter and stores
 * the found spot in _shelter. StartExecuting then sends the path navigator there, and the task
 * lasts while the navigator still has a path. Without shelter or by night the task stays off.
 */
using UnityEngine;

/// <summary>
/// By day a mob that stands under the open sky walks to a nearby shaded spot.
/// </summary>
public class EntityAiFleeSun : EntityAIBase
{
	private readonly Mob _entity;
	private readonly float _speed;
	private Vector3 _shelter;

	public EntityAiFleeSun(Mob entity, float speed)
	{
		_entity = entity;
		_speed = speed;
		MutexBits = 1;
	}

	public override bool ShouldExecute()
	{
		if (!TimeController.IsDay() || !IsUnderSky(_entity.Position3i))
		{
			return false;
		}
		var shelter = FindPossibleShelter();
		if (shelter == null)
		{
			return false;
		}
		_shelter = shelter.Value;
		return true;
	}

	public override bool ContinueExecuting()
	{
		return !_entity.PathNavigate.NoPath();
	}

	public override void StartExecuting()
	{
		_entity.PathNavigate.TryMoveToXYZ(_shelter.x, _shelter.y, _shelter.z, _speed);
	}

	private Vector3? FindPossibleShelter()
	{
		var position = _entity.Position3i;
		for (var i = 0; i < 10; i++)
		{
			// Unity's integer Random.Range leaves out its upper bound, so offsets run from -10 to
			// 9 on x and z and from -3 to 2 on y; ten misses return null.
			var x = position.x + Random.Range(-10, 10);
			var y = position.y + Random.Range(-3, 3);
			var z = position.z + Random.Range(-10, 10);
			var candidate = new Vector3i(x, y, z);
			if (!IsUnderSky(candidate) && _entity.GetBlockPathWeight(x, y, z) < 0f)
			{
				// The map x is negated for the engine position, the same mirroring
				// EntityAiDoorInteract uses for path points.
				return new Vector3(-x, y, z);
			}
		}
		return null;
	}

	private bool IsUnderSky(Vector3i mapPosition)
	{
		// Only sky light 15 or more counts as open sky, so a cell at 14 already passes as shade.
		return MapInstance.GetBlockData(mapPosition).SkyLight >= 15;
	}
}
