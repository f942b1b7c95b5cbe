using UnityEngine;

/// <summary>
/// Finds a closed wooden door on the next points of the path of a mob that bumped into something,
/// and stays active until the mob has passed the door. EntityPosX/Y/Z are the door's map position
/// (x mirrored against the engine's x).
/// </summary>
public class EntityAiDoorInteract : EntityAIBase
{
	private const byte ClosedWoodenDoorId = 62;

	protected readonly LivingEntity LivingEntity;
	protected int EntityPosX;
	protected int EntityPosY;
	protected int EntityPosZ;
	protected DoorBlock TargetDoor;
	private bool _hasStoppedDoorInteraction;
	private float _entityPositionX;
	private float _entityPositionZ;

	public EntityAiDoorInteract(LivingEntity livingEntity)
	{
		LivingEntity = livingEntity;
	}

	public override bool ShouldExecute()
	{
		if (!LivingEntity.IsCollidedHorizontally)
		{
			return false;
		}
		var path = LivingEntity.PathNavigate.CurrentPath;
		if (path == null || path.IsFinished || !LivingEntity.PathNavigate.CanPassClosedWoodenDoors)
		{
			return false;
		}
		for (var i = 0; i < Mathf.Min(path.CurrentPathIndex + 2, path.PathLength); i++)
		{
			var point = path.GetPathPointFromIndex(i);
			EntityPosX = -point.X;
			EntityPosY = point.Y + 1;
			EntityPosZ = point.Z;
			if (LivingEntity.GetDistanceSqr(point.X, LivingEntity.Position.y, point.Z) <= 2.25f)
			{
				TargetDoor = FindUsableDoor(EntityPosX, EntityPosY, EntityPosZ);
				if (TargetDoor != null)
				{
					return true;
				}
			}
		}
		var position = LivingEntity.Position3i;
		EntityPosX = position.x;
		EntityPosY = position.y + 1;
		EntityPosZ = position.z;
		TargetDoor = FindUsableDoor(EntityPosX, EntityPosY, EntityPosZ);
		return TargetDoor != null;
	}

	public override bool ContinueExecuting()
	{
		return !_hasStoppedDoorInteraction;
	}

	public override void StartExecuting()
	{
		_hasStoppedDoorInteraction = false;
		_entityPositionX = -EntityPosX - LivingEntity.Position.x;
		_entityPositionZ = EntityPosZ - LivingEntity.Position.z;
	}

	/// <summary>
	/// The interaction stops once the mob is on the other side of the door.
	/// </summary>
	public override void UpdateTask()
	{
		var x = -EntityPosX - LivingEntity.Position.x;
		var z = EntityPosZ - LivingEntity.Position.z;
		if (_entityPositionX * x + _entityPositionZ * z < 0f)
		{
			_hasStoppedDoorInteraction = true;
		}
	}

	private DoorBlock FindUsableDoor(int x, int y, int z)
	{
		var blockData = MapInstance.GetBlockData(x, y, z);
		return blockData.Id == ClosedWoodenDoorId ? blockData.Block as DoorBlock : null;
	}
}
