/*
 * Drives a melee chase: it starts only when a path to the live attack target can be found,
 * optionally only for targets of one exact type, then re-paths every few ticks and strikes
 * whenever the target is within reach and a 20-tick cooldown has passed.
 */
using System;
using UnityEngine;

public class EntityAiAttackOnCollide : EntityAIBase {

    private readonly LivingEntity _attacker;
    private LivingEntity _entityTarget;
    private int _attackTick = 0;
    private readonly float _speed;
    private readonly bool _findIfCantSeen;
    private PathEntity _entityPathEntity;
    private readonly Type _typeTarget;

    private int _changePathCounter;

    public EntityAiAttackOnCollide(LivingEntity livingEntity, Type type, float speed, bool findIfCantSeen) :this(livingEntity,speed,findIfCantSeen)
    {
        _typeTarget = type;
    }


    public EntityAiAttackOnCollide(LivingEntity livingEntity, float speed, bool findIfCantSeen) {
        _attacker = livingEntity;
        _speed = speed;
        _findIfCantSeen = findIfCantSeen;

        MutexBits = 3;
    }

    public override bool ShouldExecute() {

        LivingEntity target = _attacker.AttackTarget;

        if (target == null || !target.IsEntityAlive)        
            return false;
        
        if (_typeTarget != null)
        {
            var tt = target.GetType();
            // Exact type comparison, so subclasses of the requested type are rejected.
            if (_typeTarget != tt)
                return false;
        }

        _entityTarget = target;

        _entityPathEntity = _attacker.PathNavigate.GetPathToEntityLiving(_entityTarget);
        return _entityPathEntity != null;
    }

    public override bool ContinueExecuting() {
        LivingEntity livingEntity = _attacker.AttackTarget;
        if (livingEntity == null || _entityTarget == null) {
            return false;
        }
        if (!_entityTarget.IsEntityAlive) {
            return false;
        }
        // With findIfCantSeen the chase lasts while the target stays within home distance, even
        // with no path; otherwise it ends when the path runs out.
        if (_findIfCantSeen) {
            return _attacker.IsWithinHomeDistance(_entityTarget.Position3i);
        } else {
            return !_attacker.PathNavigate.NoPath();
        }
    }

    public override void StartExecuting() {
        _attacker.PathNavigate.SetPath(_entityPathEntity, _speed);
        _changePathCounter = 0;
    }

    public override void ResetTask() {
        _entityTarget = null;
        _attacker.PathNavigate.ClearPathEntity();
    }

    public override void UpdateTask() {

        if (_entityTarget == null) {
            return;
        }

        _attacker.LookHelper.SetLookPositionWithEntity(_entityTarget, 30f, 30f);

        if (_findIfCantSeen || _attacker.EntitySenses.CanSee(_entityTarget, false)) {
            // Re-paths on a random interval of 4 to 10 ticks, since Random.Range with ints
            // excludes the upper bound 7.
            if ((_changePathCounter -= 1) <= 0)
            {
                _changePathCounter = 4 + UnityEngine.Random.Range(0, 7);
                _attacker.PathNavigate.TryMoveToEntityLiving(_entityTarget, _speed);
            } 
        }

        _attackTick = Mathf.Max(_attackTick - 1, 0);

        // Reach is 2.2 times the attacker's width, squared to match GetDistanceSqrToEntity: width
        // 0.5 gives a reach of 1.1, or 1.21 squared.
        float range = (_attacker.Width * 2.2f * _attacker.Width * 2.2f);
        float dist = _attacker.GetDistanceSqrToEntity(_entityTarget);

        // Each hit resets the cooldown to 20 ticks.
        if (dist <= range && _attackTick <= 0) {
            _attackTick = 20;
            _attacker.AttackEntityAsMob(_entityTarget);
        }
    }
}
