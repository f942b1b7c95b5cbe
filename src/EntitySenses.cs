using System.Collections;
using Assets.Scripts.Tools;
using UnityEngine;
using Vector3 = UnityEngine.Vector3;

/// <summary>
/// The organs sense.
/// </summary>
public class EntitySenses
{
    #region Fields

    /// <summary>
    /// Link to entity.
    /// </summary>
    private readonly LivingEntity _entity;

    /// <summary>
    /// The sensed entity.
    /// </summary>
    private readonly ArrayList _seenEntities = new ArrayList();

    /// <summary>
    /// The not sensed entity.
    /// </summary>
    private readonly ArrayList _unseenEntities = new ArrayList();

    #endregion

    #region .ctor

    /// <summary>
    /// Initialize the parameters.
    /// </summary>
    /// <param name="livingEntity">Entity.</param>
    public EntitySenses(LivingEntity livingEntity)
    {
        _entity = livingEntity;
    }

    #endregion

    #region Methods

    /// <summary>
    /// Clear the cache organs felt.
    /// </summary>
    public void ClearSensingCache()
    {
        _seenEntities.Clear();
        _unseenEntities.Clear();
    }

    /// <summary>
    /// Check capture target.
    /// </summary>
    /// <param name="targetEntity">Entity.</param>
    /// <param name="check">Need check for obstacles.</param>
    /// <returns>True if feel something, and false if not.</returns>
    public bool CanSee(Entity targetEntity, bool check = false)
    {
        if (!check)
        {
            return true;
        }

        if (_seenEntities.Contains(targetEntity))
        {
            return true;
        }

        if (_unseenEntities.Contains(targetEntity))
        {
            return false;
        }

        Vector3 targetPosition = targetEntity.Position;
        targetPosition.y += targetEntity.EyeHeight;
        Vector3 position = _entity.Position;
        position.y += _entity.EyeHeight;

        var ray = new Ray(position, (targetPosition - position).normalized);
        var distance = Vector3.Distance(position, targetPosition);
        var raycast = RayBoxCollision.Raycast(Map.Instance, true, ray, distance);
        var result = raycast == null;

        if (result)
        {
            _seenEntities.Add(targetEntity);
        }
        else
        {
            _unseenEntities.Add(targetEntity);
        }

        return result;
    }

    #endregion
}
