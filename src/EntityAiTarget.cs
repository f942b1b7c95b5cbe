/// <summary>
/// Shared logic for tasks that set an attack target. The target is kept only while it is alive and
/// within TargetDistance, and, if sight checks are on, not unseen for more than 60 checks in a row.
/// AttackTarget is cleared when the task stops, and IsSuitableTarget screens a candidate before a
/// subclass starts.
/// </summary>
public abstract class EntityAiTarget : EntityAIBase
{
    protected LivingEntity TaskOwner;
    protected float TargetDistance;
    protected bool ShouldCheckSight;
    private int _checkSightCounter;
    protected readonly float TargetDistanceSqr;

    protected EntityAiTarget(LivingEntity livingEntity, float targetDistance, bool shouldCheckSight)
        : this(livingEntity, targetDistance, shouldCheckSight, false)
    {
    }

    protected EntityAiTarget(LivingEntity livingEntity, float targetDistance, bool shouldCheckSight, bool par4)
    {
        _checkSightCounter = 0;
        TaskOwner = livingEntity;
        TargetDistance = targetDistance;
        // Computed once and readonly, so assigning TargetDistance later does not change the range
        // that ContinueExecuting tests.
        TargetDistanceSqr = TargetDistance*TargetDistance;
        ShouldCheckSight = shouldCheckSight;
    }

    public override bool ContinueExecuting()
    {
        var attackTarget = TaskOwner.AttackTarget;
        if (attackTarget == null || !attackTarget.IsEntityAlive || TaskOwner.GetDistanceSqrToEntity(attackTarget) > TargetDistanceSqr)
        {
            return false;
        }
        if (!ShouldCheckSight) return true;
        if (TaskOwner.EntitySenses.CanSee(attackTarget, false))
        {
            _checkSightCounter = 0;
        }
        else if (++_checkSightCounter > 60)
        {
            return false;
        }
        return true;
    }

    public override void StartExecuting()
    {
        _checkSightCounter = 0;
    }

    public override void ResetTask()
    {
        TaskOwner.AttackTarget = null;
    }

    protected bool IsSuitableTarget(LivingEntity livingEntity, bool par2)
    {
        if (livingEntity == null)
        {
            return false;
        }
        if (livingEntity == TaskOwner)
        {
            return false;
        }
        if (!livingEntity.IsEntityAlive)
        {
            return false;
        }
        if (!TaskOwner.IsWithinHomeDistance(livingEntity.Position3i.x, livingEntity.Position3i.y, livingEntity.Position3i.z))
        {
            return false;
        }
        if (ShouldCheckSight && !TaskOwner.EntitySenses.CanSee(livingEntity, false))
        {
            return false;
        }
        // A candidate passes only if it is not null, not the owner, alive, within home distance,
        // and visible when sight checks are on.
        return true;
    }
}
