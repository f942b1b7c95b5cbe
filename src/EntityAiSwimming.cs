/*
 * Makes an entity jump on 80% of updates while it is in water; the constructor turns on swimming
 * for its navigator permanently.
 */
using UnityEngine;

public class EntityAiSwimming : EntityAIBase
{
    readonly LivingEntity _entity;

    public EntityAiSwimming(LivingEntity livingEntity)
    {
        _entity = livingEntity;
        MutexBits = 4;
        livingEntity.PathNavigate.CanSwim = true;
    }

    public override bool ShouldExecute()
    {
        return _entity.IsInWater;
    }

    public override void UpdateTask()
    {
        if (Random.Range(0.0f, 1f) < 0.8f)
        {
            _entity.DoJump();
        }
    }
}
