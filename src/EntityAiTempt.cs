using System;
using UnityEngine;

public class EntityAiTempt : EntityAIBase
{
    #region Fields

    private readonly Mob _temptedEntity;

    private readonly float _speed;

    private float _x;

    private float _y;

    private float _z;

    private float _rotationPitch;

    private float _rotationYaw;

    private PlayerEntity _temptingPlayer;

    private int _delayTemptCounter;

    /// <summary>
    /// Id item of jigger.
    /// </summary>
    private readonly int _breedingFood;

    /// <summary>
    /// Boolean flag to determine if the animal is scared by the player moving.
    /// </summary>
    private readonly bool _scaredByPlayerMovement;

    /// <summary>
    /// Specifies whether the AI of the animal is allowed to go through the water.
    /// </summary>
    private bool _avoidsWater;

    #endregion

    #region .ctor

    /// <summary>
    /// Initialize the parameters.
    /// </summary>
    /// <param name="creatureEntity">The entity to be tempted.</param>
    /// <param name="speed">The speed with which the entity moves to the player.</param>
    /// <param name="breedingFoodId">Item id of the jigger.</param>
    /// <param name="scaredByPlayer">Is the animal scared by the player moving.</param>
    public EntityAiTempt(Mob creatureEntity, float speed, int breedingFoodId, bool scaredByPlayer)
    {
        _temptedEntity = creatureEntity;
        _breedingFood = breedingFoodId;
        _speed = speed;
        _scaredByPlayerMovement = scaredByPlayer;
        MutexBits = 3;
    }

    #endregion

    #region Methods

    /// <summary>
    /// Call to begin tempting the entity.
    /// </summary>
    /// <returns>False if not starting the task, true otherwise</returns>
    public override bool ShouldExecute()
    {
        if (_delayTemptCounter > 0)
        {
            _delayTemptCounter--;
            return false;
        }

        _temptingPlayer = Player.Instance;

        if (_temptingPlayer.GetDistanceSqrToEntity(_temptedEntity) > 100)
        {
            return false;
        }

        var itemStack = _temptingPlayer.Inventory.CurrentItem;

        return itemStack != null && itemStack.ItemId == _breedingFood;
    }

    /// <summary>
    /// Returns whether the EntityAIBase should continue executing.
    /// </summary>
    /// <returns>False if not continuing the task, true otherwise</returns>
    public override bool ContinueExecuting()
    {
        if (_scaredByPlayerMovement)
        {
            if (_temptedEntity.GetDistanceSqrToEntity(_temptingPlayer) < 36)
            {
                if (_temptingPlayer.GetDistanceSqr(_x, _y, _z) > 0.01f)
                {
                    return false;
                }
            }
            else
            {
                _x = _temptingPlayer.Position.x;
                _y = _temptingPlayer.Position.y;
                _z = _temptingPlayer.Position.z;
            }
        }

        return ShouldExecute();
    }

    /// <summary>
    /// Execute a one shot task or start executing a continuous task.
    /// </summary>
    public override void StartExecuting()
    {
        _x = _temptingPlayer.Position.x;
        _y = _temptingPlayer.Position.y;
        _z = _temptingPlayer.Position.z;
        _avoidsWater = _temptedEntity.PathNavigate.AvoidsWater;
        _temptedEntity.PathNavigate.AvoidsWater = false;
    }

    /// <summary>
    /// Resets the task.
    /// </summary>
    public override void ResetTask()
    {
        _temptingPlayer = null;
        _temptedEntity.PathNavigate.ClearPathEntity();
        _delayTemptCounter = 100;
        _temptedEntity.PathNavigate.AvoidsWater = _avoidsWater;
    }

    /// <summary>
    /// Updates the task.
    /// </summary>
    public override void UpdateTask()
    {
        if (_temptingPlayer == null)
        {
            return;
        }

        _temptedEntity.LookHelper.SetLookPositionWithEntity(_temptingPlayer, 30f, 0f);

        if (_temptedEntity.GetDistanceSqrToEntity(_temptingPlayer) < 6.25f) //2.5f * 2.5f
        {
            _temptedEntity.PathNavigate.ClearPathEntity();
        }
        else
        {
            _temptedEntity.PathNavigate.TryMoveToEntityLiving(_temptingPlayer, _speed);
        }
    }

    #endregion
}
