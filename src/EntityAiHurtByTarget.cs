/// <summary>
/// Sets the owner's attack target to whoever last hurt it. Optionally, it also gives that target to
/// every nearby entity of the owner's exact runtime type that has no attack target yet.
/// </summary>
public class EntityAiHurtByTarget : EntityAiTarget
{
    readonly bool _broadcastTarget;
    private LivingEntity _entityPathNavigate;

    public EntityAiHurtByTarget(LivingEntity livingEntity, bool broadcastTarget)
        : base(livingEntity, 16, false)
    {
        _broadcastTarget = broadcastTarget;
        // The base constructor gets range 16 with no sight check; mask 1 is the same mask that
        // panic and the nearest-target search use.
        MutexBits = 1;
    }

    public override bool ShouldExecute()
    {
        return IsSuitableTarget(TaskOwner.RevengeTarget, true);
    }

    public override bool ContinueExecuting()
    {
        // True only once the revenge target differs from the one stored at start, so the next
        // scheduler update stops the task unless that target has changed.
        return TaskOwner.RevengeTarget != null && TaskOwner.RevengeTarget != _entityPathNavigate;
    }

    public override void StartExecuting()
    {
        TaskOwner.AttackTarget = TaskOwner.RevengeTarget;
        _entityPathNavigate = TaskOwner.RevengeTarget;
        if (_broadcastTarget)
        {
            var areaToScan = TaskOwner.GetType();
            // The box starts as one unit from the owner's position and grows by TargetDistance
            // horizontally and by 10 vertically.
            var entitiesWithinAABB = MapInstance.GetEntitiesWithinAABB(areaToScan,
                AABB.NewBoundingBox(TaskOwner.Position.x, TaskOwner.Position.y, TaskOwner.Position.z,
                    TaskOwner.Position.x + 1,
                    TaskOwner.Position.y + 1, TaskOwner.Position.z + 1).Expand(TargetDistance, 10, TargetDistance));
            for (var ii = 0; ii < entitiesWithinAABB.Count; ii++)
            {
                var livingEntity = (LivingEntity)entitiesWithinAABB[ii];
                if (TaskOwner != livingEntity && livingEntity.AttackTarget == null)
                {
                    livingEntity.AttackTarget = TaskOwner.RevengeTarget;
                }
            }
        }

        base.StartExecuting();
    }

    /// <summary>
    /// Left empty, so unlike the base task, the attack target is kept when this task stops.
    /// </summary>
    public override void ResetTask()
    {
    }
}
