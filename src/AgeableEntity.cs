using System;

/// <summary>
/// The basic class for mobs who support aging.
/// </summary>
public abstract class AgeableEntity : Mob
{
    #region Fields

    /// <summary>
    /// Allows other classes have access to change mob state.
    /// </summary>
    public event Action NotifyChangeMobState;

    #endregion

    #region Properties

    /// <summary>
    /// Number of seconds to mob age.
    /// </summary>
    public int GrowingAge
    {
        get;
        set;
    }

    /// <summary>
    /// Whether the mob is a child.
    /// </summary>
    public override bool IsChild
    {
        get
        {
            return GrowingAge < 0;
        }
    }

    #endregion

    #region Methods

    /// <summary>
    /// Creates a child of this mob.
    /// </summary>
    /// <param name="ageableEntity">The partner mob.</param>
    /// <returns>The child mob.</returns>
    public abstract AgeableEntity CreateChild(AgeableEntity ageableEntity);

    /// <summary>
    /// Calls at every tick of the world.
    /// </summary>
    public override void OnLivingUpdate()
    {
        base.OnLivingUpdate();
        var d = GrowingAge;

        if (GrowingAge < 0)
        {
            GrowingAge = GrowingAge + 1;
        }
        else if (GrowingAge > 0)
        {
            GrowingAge = GrowingAge - 1;
        }

        if (d < 0 && GrowingAge == 0)
        {
            OnChangeMobState();
        }
    }

    /// <summary>
    /// Allows other classes have access to change mob state.
    /// </summary>
    protected void OnChangeMobState()
    {
        if (NotifyChangeMobState != null)
        {
            NotifyChangeMobState();
        }
    }

    /// <summary>
    /// Used when you consume a bonus item.
    /// </summary>
    public override void EatGrassBonus()
    {
        base.EatGrassBonus();

        if (!IsChild)
        {
            return;
        }

        var t = GrowingAge + 1200;

        if (t > 0)
        {
            t = 0;
            OnChangeMobState();
        }

        GrowingAge = t;
    }
    #endregion
}
