/*
 * Launches the owner toward its attack target when it is on the ground and 2 to 4 units away, then
 * keeps the task running until it lands.
 */
using UnityEngine;

public class EntityAiLeapAtTarget : EntityAIBase
{
    readonly LivingEntity _leaper;
    private LivingEntity _leapTarget;
    private readonly float _leapMotionY;

    public EntityAiLeapAtTarget(LivingEntity livingEntity, float speed)
    {
        _leaper = livingEntity;
        _leapMotionY = speed;
        MutexBits = 5;
    }

    public override bool ShouldExecute()
    {
        _leapTarget = _leaper.AttackTarget;
        if (_leapTarget == null)
        {
            return false;
        }
        var distanceSqr = _leaper.GetDistanceSqrToEntity(_leapTarget);
        // Both bounds are squared distances; Random.Range(0, 5) returns 0 to 4, so there is one
        // chance in five per check.
        return distanceSqr >= 4.0d && distanceSqr <= 16.0d && _leaper.IsGrounded && Random.Range(0, 5) == 0;
    }

    public override bool ContinueExecuting()
    {
        return !_leaper.IsGrounded;
    }

    public override void StartExecuting()
    {
        var targetPos = _leapTarget.Position;
        var dx = targetPos.x - _leaper.Position.x;
        var dz = targetPos.z - _leaper.Position.z;
        var horizontalDistance = Mathf.Sqrt(dx * dx + dz * dz);
        // Adds 0.4 times the unit horizontal direction plus a fifth of the current motion; for a
        // target 3 east and 4 north, the direction is 0.6, 0.8, so x gains 0.24 plus 0.2 of its
        // old value.
        _leaper.Motion.x += dx / horizontalDistance * 0.5f * 0.8f + _leaper.Motion.x * 0.2f;
        _leaper.Motion.z += dz / horizontalDistance * 0.5f * 0.8f + _leaper.Motion.z * 0.2f;
        _leaper.Motion.y = _leapMotionY;
    }
}
