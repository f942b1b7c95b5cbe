using Assets.Scripts;
using UnityEngine;
using Vector3 = UnityEngine.Vector3;

/// <summary>
/// Wandering around.
/// </summary>
public class EntityAiWander : EntityAIBase
{
    #region Fields

    /// <summary>
    /// Link to entity.
    /// </summary>
    private readonly LivingEntity _entity;

    /// <summary>
    /// Walking speed.
    /// </summary>
    private readonly float _speed;

    /// <summary>
    /// Destination coordinate.
    /// </summary>
    private Vector3 _position;

    /// <summary>
    /// Previous coordinate.
    /// </summary>
    private Vector3 _prevPosition;

    /// <summary>
    /// Count tick after moving entity.
    /// </summary>
    private int _ticks;

    #endregion

    #region .ctor

    /// <summary>
    /// Initialize the parameters.
    /// </summary>
    /// <param name="entity">Entity.</param>
    /// <param name="speed">Speed.</param>
    public EntityAiWander(LivingEntity entity, float speed)
    {
        _entity = entity;
        _speed = speed;
        MutexBits = 1;
    }

    #endregion

    #region Methods

    /// <summary>
    /// Execution conditions.
    /// </summary>
    /// <returns>True if the conditions are satisfied, false otherwise.</returns>
    public override bool ShouldExecute()
    {
        if (Random.Range(0, 80) != 0)
        {
            return false;
        }

        var targetNullable = RandomPositionGenerator.FindRandomTarget(_entity, 10, 7);

        if (targetNullable == null)
        {
            return false;
        }

        _position = (Vector3)targetNullable;
        return true;
    }

    /// <summary>
    /// Proceed to execute.
    /// </summary>
    /// <returns>True if you want to continue to run, false otherwise.</returns>
    public override bool ContinueExecuting()
    {
        return !_entity.PathNavigate.NoPath();
    }

    /// <summary>
    /// Execution task.
    /// </summary>
    public override void StartExecuting()
    {
        Logger.Log(Logger.LogComponents.MobAi, "Start AIWander: (" + _entity.name + "): " + _position);
        _entity.PathNavigate.TryMoveToXYZ(_position.x, _position.y, _position.z, _speed);
        _prevPosition = _entity.Position;
    }

    /// <summary>
    /// Implementing task.
    /// </summary>
    public override void UpdateTask()
    {
        _ticks++;

        if (_ticks == 10)
        {
            _ticks = 0;

            if (_prevPosition.EqualToByPrecision(_entity.Position, 0.01f))
            {
                _entity.PathNavigate.ClearPathEntity();
            }

            _prevPosition = _entity.Position;
        }
    }

    #endregion
}
