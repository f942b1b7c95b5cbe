/// <summary>
/// While the owner is in love, finds the nearest animal within 8 units that it can mate with, walks
/// to it, and after 60 updates spawns a child if the pair are within 3 units. No MutexBits are set,
/// so the mask is 0 and this task never conflicts with others.
/// </summary>
public class EntityAiMate : EntityAIBase
{
    readonly AnimalEntity _animal;
    private AnimalEntity _targetMate;
    private int _spawnBabyDelay;
    private readonly float _moveSpeed;

    public EntityAiMate(AnimalEntity animal, float speed)
    {
        _animal = animal;
        _moveSpeed = speed;
    }

    public override bool ShouldExecute()
    {
        if (!_animal.IsInLove)
        {
            return false;
        }
        _targetMate = GetNearbyMate();
        return _targetMate != null;
    }

    private AnimalEntity GetNearbyMate()
    {
        // Keeps only results that are AnimalEntity and pass CanMateWith; the nearest by squared
        // distance wins, and the result is null when there is none.
        var entitiesWithinAABB = MapInstance.GetEntitiesWithinAABB(typeof(AnimalEntity), _animal.BoundingBox.Expand(8, 8, 8));
        var nearestDistanceSqr = float.MaxValue;
        AnimalEntity nearestMate = null;
        for (var index = 0; index < entitiesWithinAABB.Count; ++index)
        {
            var candidate = entitiesWithinAABB[index] as AnimalEntity;
            if (candidate != null && _animal.CanMateWith(candidate) && _animal.GetDistanceSqrToEntity(candidate) < nearestDistanceSqr)
            {
                nearestMate = candidate;
                nearestDistanceSqr = _animal.GetDistanceSqrToEntity(candidate);
            }
        }
        return nearestMate;
    }

    public override bool ContinueExecuting()
    {
        return _targetMate != null && _targetMate.IsEntityAlive && _targetMate.IsInLove && _spawnBabyDelay < 60;
    }

    public override void UpdateTask()
    {
        if (_targetMate == null)
        {
            return;
        }
        _animal.LookHelper.SetLookPositionWithEntity(_targetMate, 10F, 0.0F);
        if (_targetMate == null)
        {
            return;
        }
        _animal.PathNavigate.TryMoveToEntityLiving(_targetMate, _moveSpeed);
        // ContinueExecuting fails once the count reaches 60, so the spawn check runs only on the
        // 60th update; if the pair are 3 or more units apart then, no child is made.
        _spawnBabyDelay++;
        if (_spawnBabyDelay >= 60 && _animal.GetDistanceSqrToEntity(_targetMate) < 9)
        {
            SpawnBaby();
        }
    }

    private void SpawnBaby()
    {
        var child = _animal.CreateChild(_targetMate);
        // When CreateChild returns null, both parents stay in love and keep their ages.
        if (child != null)
        {
            _animal.GrowingAge = 6000;
            _targetMate.GrowingAge = 6000;
            _animal.ResetInLove();
            _targetMate.ResetInLove();
            child.GrowingAge = -24000;
            _animal.SetBreedingParticlesEnabled(false);
            _targetMate.SetBreedingParticlesEnabled(false);
        }
    }

    public override void ResetTask()
    {
        _animal.PathNavigate.ClearPathEntity();
        // Clearing the count makes the next run start its 60-update wait from zero.
        _targetMate = null;
        _spawnBabyDelay = 0;
    }
}
