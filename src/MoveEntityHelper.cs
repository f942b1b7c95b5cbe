/*
 * Turns an AI move target into per-tick movement for one LivingEntity. SetMoveTo stores a
 * destination and speed and arms IsUpdate. Each AI tick, OnUpdate either steers toward the target
 * (rotating smoothly in a coroutine and driving MoveStrafing with the walk animation) or, once
 * within one block, clears the entity's path and plays an idle animation. Stop disarms it and
 * halts the model.
 */
using System.Collections;
using Assets.Scripts.Tools;
using UnityEngine;
using Random = UnityEngine.Random;

public class MoveEntityHelper
{
    private const int RotationSpeed = 180;
    private readonly LivingEntity _entity;
    private Vector3 _position;
    /// <summary>
    /// True while a rotation coroutine runs, so OnUpdate never starts a second one.
    /// </summary>
    private bool _startMoving;

    public MoveEntityHelper(LivingEntity entity)
    {
        _entity = entity;
        _position = entity.Position;
    }

    public float Speed { get; private set; }

    public bool IsUpdate { get; private set; }

    public void SetMoveTo(float x, float y, float z, float speed)
    {
        _position.Set(x, y, z);
        Speed = speed;
        IsUpdate = true;
    }

    public void SetMoveTo(Vector3 destination, float speed)
    {
        _position.Set(destination.x, destination.y, destination.z);
        Speed = speed;
        IsUpdate = true;
    }

    public void Stop()
    {
        IsUpdate = false;
        _entity.Model.Stop();
    }

    IEnumerator Move(Vector3 newRotation)
    {
        _startMoving = true;

        var currentY = _entity.Rotation.y;
        var targetY = newRotation.y;
        float lastY;

        do
        {
            lastY = currentY;
            // Yaw turns at most 180 degrees per second along the shorter way. The loop ends once a
            // frame brings no change, then snaps to the exact rotation.
            currentY = Mathf.MoveTowardsAngle(currentY, targetY, RotationSpeed * Time.deltaTime);
            _entity.Rotation = new Vector3(newRotation.x, currentY, newRotation.z);
            yield return new WaitForEndOfFrame();
        }
        while (!Mathf.Approximately(lastY, currentY));

        _entity.Rotation = newRotation;
        _startMoving = false;
    }

    IEnumerator StopMoving()
    {
        _entity.MoveStrafing = 0;
        yield return null;
    }

    public void OnUpdate()
    {
        // MoveStrafing is zeroed every tick, so the entity walks only on ticks when it is still
        // far from the target.
        _entity.MoveStrafing = 0f;

        if (_entity == null)
        {
            return;
        }

        if (IsUpdate)
        {
            var deltaTargetX = _position.x - _entity.Position.x;
            var deltaTargetZ = _position.z - _entity.Position.z;
            var deltaTargetPositionSqr = deltaTargetX * deltaTargetX + deltaTargetZ * deltaTargetZ;

            // The squared horizontal distance is compared with 1, so height is ignored. For
            // example, dx 0.6 and dz 0.7 give 0.85, which counts as arrived.
            if (deltaTargetPositionSqr >= 1f)
            {
                var newRotation = Quaternion.LookRotation(_position - _entity.Position).eulerAngles;
                var targetRotation = new Vector3(0f, newRotation.y, 0f);
                _entity.MoveStrafing = Speed;

                if (!_startMoving)
                {
                    _entity.StartCoroutine(Move(targetRotation));
                }

                if (!_entity.Model.IsPlaying("Walk"))
                {
                    _entity.Model.Play("Walk", _entity.SpeedModifier, true);
                }
            }
            else
            {
                _entity.MoveStrafing = 0f;
                _entity.PathNavigate.ClearPathEntity();

                _entity.StartCoroutine(PlayIdleAnimation());
                IsUpdate = false;
            }
        }
    }

    IEnumerator PlayIdleAnimation()
    {
        yield return new WaitForSeconds(_entity.Model.Play(_entity.IdleAnimations.GetRandomItem<IAnimation>().GetAnimation()));
    }

    float LimitAngle(float min, float max, float angle)
    {
        // The difference max minus min is wrapped, clamped to ±angle and added to min. For min
        // 350, max 10 and angle 15, -340 wraps to 20, clamps to 15, and the result is 365.
        var wrappedAngle = WrapAngleTo180(max - min);

        if (wrappedAngle > angle)
        {
            wrappedAngle = angle;
        }

        if (wrappedAngle < -angle)
        {
            wrappedAngle = -angle;
        }

        return min + wrappedAngle;
    }

    float WrapAngleTo180(float angle)
    {
        // The C# remainder keeps the dividend's sign, and the two corrections then bring the value
        // into [-180, 180). For example, 540 becomes -180 and -190 becomes 170.
        angle = angle % 360f;

        if (angle >= 180f)
        {
            angle -= 360f;
        }

        if (angle < -180f)
        {
            angle += 360f;
        }

        return angle;
    }
}
