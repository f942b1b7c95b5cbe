/*
 * Moves a thrown object tick by tick. Initialize sets the start box at the ray origin and sets
 * Motion along the ray. Each OnEntityUpdate casts one step of Motion from NextPosition. On a hit
 * it calls OnImpact and then ImpactAction, and does not move. Otherwise it moves the box and
 * position by Motion, scales Motion by 0.99 and subtracts 0.03 from its y. At the default throw
 * speed, the first step is about 1.5 units long.
 */
using System;
using UnityEngine;

/// <summary>
/// A thrown entity (egg, spawner, pumpkin head): flies from the ray it was thrown along, slowed by
/// the air and pulled down each tick, and calls OnImpact with the first block or entity (other than
/// its thrower) on its way.
/// </summary>
public abstract class ThrowableEntity : Entity, IProjectile
{
	private const float Gravity = 0.03f;
	private const float AirResistance = 0.99f;

	public event Action ImpactAction;

	protected ThrowableEntity()
	{
		SetSize(0.25f, 0.25f);
	}

	#region Properties

	public Entity Thrower { get; private set; }

	protected abstract Item Item { get; }

	protected virtual float ThrowSpeed
	{
		get { return 1.5f; }
	}

	protected virtual float Accuracy
	{
		get { return 1f; }
	}

	#endregion

	#region Methods

	protected override void AwakeInternal()
	{
		base.AwakeInternal();
		Enabled = true;
	}

	public void Initialize(Item item, LivingEntity thrower, Ray ray)
	{
		Initialize(thrower, ray);
	}

	public void Initialize(LivingEntity thrower, Ray ray)
	{
		Thrower = thrower;
		NextPosition = ray.origin;
		// The box sits with its bottom at the ray origin, centred horizontally, HalfWidth to each
		// side.
		BoundingBox.SetBounds(ray.origin.x - HalfWidth, ray.origin.y, ray.origin.z - HalfWidth,
			ray.origin.x + HalfWidth, ray.origin.y + Height, ray.origin.z + HalfWidth);
		SetThrowableHeading(ray.direction.x, ray.direction.y, ray.direction.z, ThrowSpeed, Accuracy);
	}

	/// <summary>
	/// Sets the motion along the direction at the speed, scattered by the accuracy.
	/// </summary>
	public void SetThrowableHeading(float x, float y, float z, float speed, float accuracy)
	{
		// A random offset of length up to 0.0075 times accuracy is added to the unit direction.
		// The sum is not normalised again, so the speed can differ from the requested one by that
		// fraction.
		var direction = new Vector3(x, y, z).normalized + UnityEngine.Random.insideUnitSphere * 0.0075f * accuracy;
		Motion = direction * speed;
	}

	protected abstract void OnImpact(MovingObjectPosition movingObjectPosition);

	public override void OnEntityUpdate()
	{
		var start = NextPosition;
		var hit = FindHit(start, Motion);
		if (hit != null)
		{
			OnImpact(hit);
			OnImpactAction();
			return;
		}
		BoundingBox.Offset(Motion.x, Motion.y, Motion.z);
		NextPosition = start + Motion;
		// For example, a level throw at 1.5 becomes 1.485 horizontally after one tick, and its y
		// motion goes from 0 to -0.03.
		Motion *= AirResistance;
		Motion.y -= Gravity;
	}

	private MovingObjectPosition FindHit(Vector3 start, Vector3 motion)
	{
		var length = motion.magnitude;
		// A zero motion cannot form a ray, so the object reports no hit.
		if (length <= 0f)
		{
			return null;
		}
		var ray = new Ray(start, motion);
		MovingObjectPosition result = null;
		var nearest = length;
		var blockHit = RayBoxCollision.Intersection(Map, ray, length);
		if (blockHit.HasValue)
		{
			// The hit point lies on a block face. Pushing it 0.01 along the ray makes the rounding
			// pick the block that was hit, in map coordinates.
			var blockPosition = Vector3i.Unity2MapPosition(blockHit.Value + ray.direction * 0.01f);
			nearest = (blockHit.Value - start).magnitude;
			result = new MovingObjectPosition(blockPosition.x, blockPosition.y, blockPosition.z, -1, blockHit.Value);
		}
		// The entity search covers the whole swept box grown by 1 unit, so entities near the path
		// are tested.
		var entities = Map.GetEntitiesWithinAABBExcludingEntity(this, BoundingBox.AddCoord(motion.x, motion.y, motion.z).Expand(1f, 1f, 1f));
		for (var i = 0; i < entities.Count; i++)
		{
			var entity = entities[i];
			// Skipping the thrower keeps the object from hitting whoever threw it at launch.
			if (!entity.CanBeCollidedWith || ReferenceEquals(entity, Thrower))
			{
				continue;
			}
			var box = entity.BoundingBox.Expand(0.3f, 0.3f, 0.3f);
			var distance = RayBoxCollision.RayBoxIntersection(ray, box.Center, box.Size);
			// nearest starts at the block hit distance, or at the step length when no block is
			// hit. An entity at an equal or smaller distance replaces the block hit, and the
			// closest such entity wins.
			if (distance <= nearest)
			{
				nearest = distance;
				// An entity hit carries zero block coordinates. Its point is on the ray at the hit
				// distance.
				result = new MovingObjectPosition(0, 0, 0, -1, start + ray.direction * distance) { EntityHit = entity };
			}
		}
		return result;
	}

	private void OnImpactAction()
	{
		if (ImpactAction != null)
		{
			ImpactAction();
		}
	}

	#endregion
}
