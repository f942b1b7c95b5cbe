/*
 * Drives a ranged mob: while its attack target lives, it runs toward the target until within
 * attack distance with steady line of sight, keeps looking at it, and fires on a countdown whose
 * length grows with distance. ShouldExecute refreshes the cached target on every call,
 * ContinueExecuting reuses it, and ResetTask restores speed and clears the counters.
 */
using System;
using UnityEngine;

public class EntityAiArrowAttack : EntityAIBase {

    /** the entity the AI instance has been applied to */
    private readonly LivingEntity _entityHost;
    /** The entity (as a RangedAttackMob) the AI instance has been applied to. */
    private readonly IRangedAttackMob _rangedAttackEntityHost;
    /** The entity that is the target of this AI instance. */
    private LivingEntity _attackTarget;
    /** A decrementing tick that spawns a ranged attack once this value reaches 0. It is then set back to a value
    	 * between the minimum and maximum ranged attack time. */
    private int _rangedAttackTime = -1;
    /// <summary>
    /// Speed passed to the navigator when chasing, separate from SpeedModifier.
    /// </summary>
    private readonly float _entityMoveSpeed;
    /** The number of consecutive ticks the target has been visible. */
    private int _clearPathTicks = 0;
    /** The minimum time an AI instance waits before it initiates a new ranged attack. */
    private readonly int _minRangedAttackTime;
    /** The maximum time an AI instance has to shoot the ranged attack. */
    private readonly int _maxRangedAttackTime;
    /** The maximum distance the AI instance is able to shoot the ranged attack. */
    private readonly float _attackDistance;
    /** Maximum distance^2 the AI instance is able to shoot the ranged attack. */
    private readonly float _sqrAttackDistance;

    /// <summary>
    /// Min and max are equal here, so every shot waits minRangedAttackTime ticks regardless of
    /// distance.
    /// </summary>
    public EntityAiArrowAttack(IRangedAttackMob rangedAttackMob, float speed, int minRangedAttackTime, float attackDistance)
        :this(rangedAttackMob, speed, minRangedAttackTime,minRangedAttackTime, attackDistance)
    {}

    public EntityAiArrowAttack(
        IRangedAttackMob rangedAttackMob, 
        float speed, 
        int minRangedAttackTime, 
        int maxRangedAttackTime, 
        float attackDistance) {
        // The host must be both a LivingEntity and an IRangedAttackMob, otherwise construction
        // fails.
        LivingEntity host = rangedAttackMob as LivingEntity;
        if ( host == null ) {
            throw new ArgumentException("ArrowAttackGoal requires Mob implements RangedAttackMob");
        }
        _rangedAttackEntityHost = rangedAttackMob;
        _entityHost = host;

        _entityMoveSpeed = speed;
        _minRangedAttackTime = minRangedAttackTime;
        _maxRangedAttackTime = maxRangedAttackTime;
        _attackDistance = attackDistance;
        _sqrAttackDistance = attackDistance*attackDistance;
        MutexBits = 3;
    }

    /**
     * Returns whether the EntityAIBase should begin execution.
     */
    public override bool ShouldExecute() {

        _attackTarget = _entityHost.AttackTarget;

        return _attackTarget != null && _attackTarget.IsEntityAlive;
    }

    /**
     * Returns whether the task should keep running: while there is a live target or a path left to follow.
     */
    public override bool ContinueExecuting() {
        // Keeps running after the target is lost until the current path runs out.
        return ShouldExecute() || !_entityHost.PathNavigate.NoPath();
    }

    /**
     * Resets the task
     */
    public override void ResetTask() {
        _entityHost.SpeedModifier = 1f;
        _attackTarget = null;
        _clearPathTicks = 0;
		_rangedAttackTime = -1;
    }

    public override void UpdateTask() {

        if (_attackTarget == null) {
            return;
        }
        // Squared distance to the bottom of the target's bounding box, compared against
        // _sqrAttackDistance.
        float distanceToEntity = _entityHost.GetDistanceSqr(_attackTarget.Position.x, _attackTarget.BoundingBox.MinY, _attackTarget.Position.z);
        bool canSee = _entityHost.EntitySenses.CanSee(_attackTarget, false);
        if(canSee)
        {
            _clearPathTicks++;
        }
        else
        {
            _clearPathTicks = 0;
        }
        if (distanceToEntity <= _sqrAttackDistance)
        {
            // Within range the mob stops only after 20 consecutive ticks of sight; until then it
            // keeps its current path.
            if (_clearPathTicks >= 20)
            {
                _entityHost.SpeedModifier = 1f;
                _entityHost.PathNavigate.ClearPathEntity();
            }
        }
        else
        {
            // Out of range the speed modifier doubles and a new path to the target is requested on
            // every tick.
            _entityHost.SpeedModifier = 2f;
            _entityHost.PathNavigate.TryMoveToEntityLiving(_attackTarget, _entityMoveSpeed);

        }

        _entityHost.LookHelper.SetLookPositionWithEntity(_attackTarget, 30f, 30f);

        float rangedAttackProgress;

        
        // Firing happens only on the tick the countdown reaches exactly 0. If the target is out of
        // range or hidden then, the count passes to -1 next tick and the else branch sets a new
        // wait without firing.
        if ((_rangedAttackTime -= 1) == 0) {
            if (distanceToEntity > _sqrAttackDistance || !canSee)
            {
                return;
            }
            rangedAttackProgress = Mathf.Sqrt(distanceToEntity) / _attackDistance;
            _rangedAttackEntityHost.AttackEntityWithRangedAttack(_attackTarget);
            // The next wait is min plus the distance fraction of (max - min): distance 10,
            // attackDistance 20, min 20 and max 60 give 0.5*40+20 = 40 ticks.
            _rangedAttackTime = Mathf.FloorToInt(rangedAttackProgress * (_maxRangedAttackTime - _minRangedAttackTime) + _minRangedAttackTime);
        } else if (_rangedAttackTime < 0) {

            // Here the distance may exceed range, so the wait can pass max: distance 30 with the
            // numbers above gives 1.5*40+20 = 80 ticks.
            rangedAttackProgress = Mathf.Sqrt(distanceToEntity) / _attackDistance;
            _rangedAttackTime = Mathf.FloorToInt(rangedAttackProgress * (_maxRangedAttackTime - _minRangedAttackTime) + _minRangedAttackTime);
            	
        }
    }
}
