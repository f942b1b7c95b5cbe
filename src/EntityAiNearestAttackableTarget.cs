/*
 * Picks the player as attack target when the player is in range, with a random gate on how often
 * it tries. Only the Player type is handled, so any other target type never starts the task.
 */
using System;

public class EntityAiNearestAttackableTarget : EntityAiTarget
{
    private LivingEntity _targetEntity;
    private readonly Type _targetType;
    private readonly int _targetChance;

    public EntityAiNearestAttackableTarget(LivingEntity livingEntity, Type type, float distance, int chance, bool shouldCheckSight)
        : this(livingEntity, type, distance, chance, shouldCheckSight, false)
    {
    }

    public EntityAiNearestAttackableTarget(LivingEntity livingEntity, Type type, float distance, int chance, bool shouldCheckSight, bool par6)
        : base(livingEntity, distance, shouldCheckSight, par6)
    {
        _targetType = type;
        TargetDistance = distance;
        _targetChance = chance;
        MutexBits = 1;
    }


    public override bool ShouldExecute()
    {
        // With chance 10, only one check in ten goes on; a chance of 0 or less skips the gate.
        if (_targetChance > 0 && UnityEngine.Random.Range(0, _targetChance) != 0)
        {
            return false;
        }
        if (_targetType == typeof(Player))
        {
            var pl = Player.Instance;
            // Compares squared distances, so range 16 accepts the player when closer than 16
            // units.
            if (TaskOwner.GetDistanceSqrToEntity(pl) < TargetDistanceSqr)
            {
                _targetEntity = pl;
                return true;
            }
        }

        return false;
    }

    public override void StartExecuting()
    {
        TaskOwner.AttackTarget = _targetEntity;
        base.StartExecuting();
    }
}
