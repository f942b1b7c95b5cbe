/// <summary>
/// A young animal walks after the nearest grown animal of its kind (the class it derives from)
/// while that one is between 3 and 16 blocks away.
/// </summary>
public class EntityAiFollowParent : EntityAIBase
{
	private readonly AgeableEntity _childAnimal;
	private readonly float _speed;
	private AgeableEntity _parentAnimal;
	private int _delayCounter;

	public EntityAiFollowParent(AgeableEntity childAnimal, float speed)
	{
		_childAnimal = childAnimal;
		_speed = speed;
	}

	public override bool ShouldExecute()
	{
		if (!_childAnimal.IsChild)
		{
			return false;
		}
		// Only entities whose type matches the child's base type inside the box grown by 8, 4 and
		// 8 are candidates; adults are picked by squared distance, and with <= a later adult at
		// equal distance replaces an earlier one.
		var entities = MapInstance.GetEntitiesWithinAABB(_childAnimal.GetType().BaseType, _childAnimal.BoundingBox.Expand(8f, 4f, 8f));
		AgeableEntity parent = null;
		var distance = float.MaxValue;
		for (var i = 0; i < entities.Count; i++)
		{
			var animal = entities[i] as AgeableEntity;
			if (animal == null || animal.IsChild)
			{
				continue;
			}
			var animalDistance = _childAnimal.GetDistanceSqrToEntity(animal);
			if (animalDistance <= distance)
			{
				distance = animalDistance;
				parent = animal;
			}
		}
		// Distances are squared: 9 is 3 blocks and 256 is 16, so an adult at squared distance 8
		// leaves the task off.
		if (parent == null || distance < 9f)
		{
			return false;
		}
		_parentAnimal = parent;
		return true;
	}

	public override bool ContinueExecuting()
	{
		// _parentAnimal is set by ShouldExecute before this runs and is cleared only in ResetTask.
		if (!_parentAnimal.IsEntityAlive)
		{
			return false;
		}
		var distance = _childAnimal.GetDistanceSqrToEntity(_parentAnimal);
		return distance >= 9f && distance <= 256f;
	}

	public override void StartExecuting()
	{
		_delayCounter = 0;
	}

	public override void ResetTask()
	{
		_parentAnimal = null;
	}

	public override void UpdateTask()
	{
		// StartExecuting sets the counter to 0, so the first update drops it to -1 and paths at
		// once; after that a new path is asked for every tenth update.
		if (--_delayCounter <= 0)
		{
			_delayCounter = 10;
			_childAnimal.PathNavigate.TryMoveToEntityLiving(_parentAnimal, _speed);
		}
	}
}
