using System;
using System.Collections;
using Assets.Scripts.Tools;
using UnityEngine;

using Random = UnityEngine.Random;

/// <summary>
/// Looking at the entity.
/// </summary>
public class EntityAiWatchClosest : EntityAIBase
{
    #region Fields

    /// <summary>
    /// Link to entity.
    /// </summary>
    private readonly LivingEntity _watcher;

    /// <summary>
    /// Closest entity.
    /// </summary>
    protected LivingEntity ClosestEntity;

    /// <summary>
    /// Maximum search distance.
    /// </summary>
    private readonly float _distance;

    /// <summary>
    /// Viewing time.
    /// </summary>
    private int _lookTime;

    /// <summary>
    /// Probability of execution.
    /// </summary>
    private readonly float _possibility;

    /// <summary>
    /// Search entity class.
    /// </summary>
    private readonly Type _watchedClassType;

    /// <summary>
    /// Square of maximum search distance.
    /// </summary>
    private readonly float _sqrDistance;

    /// <summary>
    /// The head velocity of the rotation angle around the y axis.
    /// </summary>
    private float _headYRotationVelocity;

    /// <summary>
    /// The head velocity of the rotation angle around the z axis.
    /// </summary>
    private float _headZRotationVelocity;

    #endregion

    #region .ctor

    /// <summary>
    /// Initialize the parameters.
    /// </summary>
    /// <param name="livingEntity">Entity.</param>
    /// <param name="classType">The class of the target.</param>
    /// <param name="distance">The maximum radius of the search.</param>
    public EntityAiWatchClosest(LivingEntity livingEntity, Type classType, float distance)
    {
        _watcher = livingEntity;
        _watchedClassType = classType;
        _distance = distance;
        _sqrDistance = _distance * _distance;
        _possibility = 0.02f;
        MutexBits = 2;
    }

    #endregion

    #region Methods

    private static readonly Quaternion HeadRotorOffset = Quaternion.FromToRotation(Vector3.forward, Vector3.right);

    /// <summary>
    /// Call to begin tracking the target.
    /// </summary>
    /// <returns>True if the task is launched, false otherwise.</returns>
    public override bool ShouldExecute()
    {
        if (Random.Range(0f, 1f) >= _possibility)
        {
            return false;
        }

        if (_watchedClassType == typeof(Player))
        {
            ClosestEntity = _watcher.GetDistanceSqrToEntity(Player.Instance) < _sqrDistance ? Player.Instance : null;
        }
        else
        {
            ClosestEntity = MapInstance.FindNearestEntityWithinAABB(_watchedClassType, _watcher.BoundingBox.Expand(_distance, 3, _distance), _watcher) as LivingEntity;
        }

        return ClosestEntity != null;
    }

    /// <summary>
    /// Returns whether the EntityAIBase should continue executing.
    /// </summary>
    /// <returns>True if you want to continue to run the task, false otherwise.</returns>
    public override bool ContinueExecuting()
    {
        return ClosestEntity != null && ClosestEntity.IsEntityAlive && _watcher.GetDistanceSqrToEntity(ClosestEntity) <= _sqrDistance && _lookTime > 0;
    }

    /// <summary>
    /// Execution task.
    /// </summary>
    public override void StartExecuting()
    {
        Logger.Log(Logger.LogComponents.MobAi, "Start EntityAiWatchClosest: " + _watcher.name);
        _lookTime = 100 + Random.Range(0, 40);
    }

    /// <summary>
    /// Abort, return the head rotation.
    /// </summary>
    public override void ResetTask()
    {
        _watcher.StartCoroutine(ReturnHead());
        ClosestEntity = null;
    }

    private IEnumerator ReturnHead()
    {
        if (ClosestEntity == null)
        {
            yield return null;
        }

        _headYRotationVelocity = 0f;
        _headZRotationVelocity = 0f;
        var localHeadRotation = _watcher._defaultHeadRotation;
        var countTick = 10;

        do
        {
            countTick--;

            var rotationAngles = localHeadRotation.eulerAngles;
            rotationAngles = new Vector3(rotationAngles.x, Tools.ClampAngle(rotationAngles.y, 70f), Tools.ClampAngle(rotationAngles.z, 85f));
            var y = _watcher.Head.localRotation.eulerAngles.y;
            y = Mathf.SmoothDampAngle(y, rotationAngles.y, ref _headYRotationVelocity, 0.1f, 250f);
            var z = _watcher.Head.localRotation.eulerAngles.z;
            z = Mathf.SmoothDampAngle(z, rotationAngles.z, ref _headZRotationVelocity, 0.1f, 250f);
            _watcher.Head.localRotation = Quaternion.Euler(rotationAngles.x, y, z);
            yield return new WaitForEndOfFrame();
        }
        while (localHeadRotation != _watcher.Head.localRotation && countTick > 0);

        _watcher.Head.localRotation = _watcher._defaultHeadRotation;
    }

    /// <summary>
    /// Task realization.
    /// </summary>
    public override void UpdateTask()
    {
        if (ClosestEntity == null)
        {
            return;
        }

        if (_watcher.Head == null || _watcher.Head.parent == null)
        {
            return;
        }

        Quaternion rotation;

        if (ClosestEntity != null)
        {
            rotation = Quaternion.LookRotation(_watcher.Head.parent.InverseTransformDirection(ClosestEntity.transform.position - _watcher.Head.position));
            rotation *= HeadRotorOffset;
        }
        else
        {
            rotation = _watcher._defaultHeadRotation;
        }

        var rotationAngles = rotation.eulerAngles;
        rotationAngles = new Vector3(rotationAngles.x, Tools.ClampAngle(rotationAngles.y, 70f), Tools.ClampAngle(rotationAngles.z, 85f));
        var y = _watcher.Head.localRotation.eulerAngles.y;
        y = Mathf.SmoothDampAngle(y, rotationAngles.y, ref _headYRotationVelocity, 0.1f, 250f);
        var z = _watcher.Head.localRotation.eulerAngles.z;
        z = Mathf.SmoothDampAngle(z, rotationAngles.z, ref _headZRotationVelocity, 0.1f, 250f);
        _watcher.Head.localRotation = Quaternion.Euler(rotationAngles.x, y, z);
        _lookTime--;
    }

    #endregion
}
