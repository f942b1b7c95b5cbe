using UnityEngine;

/// <summary>
/// Turns a mob's head toward the entity an AI task asks it to look at, at most the given yaw and
/// pitch speed (degrees) per AI update.
/// </summary>
public class LookEntityHelper
{
	// the head models look along their x axis, as EntityAiWatchClosest turns them
	private static readonly Quaternion HeadRotorOffset = Quaternion.FromToRotation(Vector3.forward, Vector3.right);
	private readonly LivingEntity _entity;
	private Vector3 _lookPosition;
	private float _yawSpeed;
	private float _pitchSpeed;
	private bool _isLooking;

	public LookEntityHelper(LivingEntity entity)
	{
		_entity = entity;
	}

	public void SetLookPositionWithEntity(Entity entity, float yawSpeed, float pitchSpeed)
	{
		_lookPosition = entity.Position + Vector3.up * entity.EyeHeight;
		_yawSpeed = yawSpeed;
		_pitchSpeed = pitchSpeed;
		_isLooking = true;
	}

	public void OnUpdateLook()
	{
		if (!_isLooking)
		{
			return;
		}
		_isLooking = false;
		var head = _entity.Head;
		if (head == null || head.parent == null)
		{
			return;
		}
		var rotation = Quaternion.LookRotation(head.parent.InverseTransformDirection(_lookPosition - head.position)) * HeadRotorOffset;
		head.localRotation = Quaternion.RotateTowards(head.localRotation, rotation, Mathf.Max(_yawSpeed, _pitchSpeed));
	}
}
