/*
 * Makes a hurt entity flee. It picks a random spot away from its revenge target, paths there with
 * SpeedModifier doubled, and picks a new spot each time the path ends. The task lasts 100 counted
 * updates, and ResetTask restores SpeedModifier to 1.
 */
using UnityEngine;

public class EntityAiPanic : EntityAIBase
{
    readonly LivingEntity _entity;
    private readonly float _speed;
    private Vector3 _position;

    private int _panicTimer;

    public EntityAiPanic(LivingEntity entity, float speed)
    {
        _entity = entity;
        _speed = speed;
        MutexBits = 1;
    }

    public override bool ShouldExecute()
    {
        if (_entity.RevengeTarget == null)
        {
            return false;
        }
        // Passes limits 9 and 4 and the attacker's position; a null result means no spot was
        // found, so panic does not start.
        Vector3? new_pos = RandomPositionGenerator.FindRandomTargetBlockAwayFrom(_entity, 9, 4, _entity.RevengeTarget.Position);
        if (new_pos == null)
        {
            return false;
        }
        _position = new_pos.Value;
        return true;

    }
    public override void StartExecuting()
    {
        _panicTimer =100;
        _entity.SpeedModifier = 2.0F;
        _entity.PathNavigate.TryMoveToXYZ(_position.x, _position.y, _position.z, _speed);
    }

    public override bool ContinueExecuting()
    {
        return _panicTimer > 0;
    }
    public override void ResetTask()
    {
        _entity.SpeedModifier = 1.0F;
        base.ResetTask();
    }
    public override void UpdateTask()
    {
        _panicTimer--;
        if (_entity.RevengeTarget == null)
            return;
        if (!_entity.PathNavigate.NoPath())
        {
            return;
        }
        Vector3? new_pos = RandomPositionGenerator.FindRandomTargetBlockAwayFrom(_entity, 9, 4, _entity.RevengeTarget.Position);
        if (new_pos == null)
        {
            return;
        }
        _position = new_pos.Value;
        _entity.PathNavigate.TryMoveToXYZ(_position.x, _position.y, _position.z, _speed);
    }
}
