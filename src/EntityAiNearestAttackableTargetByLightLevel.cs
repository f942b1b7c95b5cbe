/// <summary>
/// Task of search enemies for monsters with regard to light levels.
/// </summary>
public class EntityAiNearestAttackableTargetByLightLevel : EntityAiNearestAttackableTarget
{
    #region Fields

    /// <summary>
    /// Level of light.
    /// </summary>
    private int _lightLevel;

    #endregion

    #region .ctor

    /// <summary>
    /// Initialize the parameters.
    /// </summary>
    /// <param name="livingEntity">Entity.</param>
    /// <param name="type">A search target class.</param>
    /// <param name="distance">The radius of the search.</param>
    /// <param name="chance">The probability of performing search task.</param>
    /// <param name="shouldCheckSight">If you set to true, the task will perform a check line of sight.</param>
    /// <param name="lightLevel">Level of light.</param>
    public EntityAiNearestAttackableTargetByLightLevel(LivingEntity livingEntity, System.Type type, float distance, int chance, bool shouldCheckSight, int lightLevel)
        : this(livingEntity, type, distance, chance, shouldCheckSight, lightLevel, false)
    {
    }

    /// <summary>
    /// Initialize the parameters.
    /// </summary>
    /// <param name="livingEntity">Entity.</param>
    /// <param name="type">A search target class.</param>
    /// <param name="distance">The radius of the search.</param>
    /// <param name="chance">The probability of performing search task.</param>
    /// <param name="shouldCheckSight">If you set to true, the task will perform a check line of sight.</param>
    /// <param name="lightLevel">Level of light.</param>
    /// <param name="par6">Flag passed on to the base task.</param>
    public EntityAiNearestAttackableTargetByLightLevel(LivingEntity livingEntity, System.Type type, float distance, int chance, bool shouldCheckSight, int lightLevel, bool par6)
        : base(livingEntity, type, distance, chance, shouldCheckSight, par6)
    {
        _lightLevel = lightLevel;
    }

    #endregion

    #region Methods

    /// <summary>
    /// Execution conditions.
    /// </summary>
    /// <returns>True if the conditions are satisfied, false otherwise.</returns>
    public override bool ShouldExecute()
    {
        return TaskOwner.Model.GetLight() <= _lightLevel && base.ShouldExecute();
    }

    /// <summary>
    /// Proceed to execute.
    /// </summary>
    /// <returns>True if you want to continue to run, false otherwise.</returns>
    public override bool ContinueExecuting()
    {
        return TaskOwner.Model.GetLight() <= _lightLevel && base.ContinueExecuting();
    }

    /// <summary>
    /// Whenever this task is interrupted, the value is reset to zero.
    /// </summary>
    public override void ResetTask()
    {
        TaskOwner.AttackTarget = null;
    }

    #endregion
}
