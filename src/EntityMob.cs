/*
 * Base for hostile mobs: it warns when no attack animation exists, ages faster in light, prefers
 * dark cells when finding paths, deals a fixed 3 damage per attack, and gives spawn light limits
 * of 1 and 8.
 */
using System.Linq;
using UnityEngine;

/// <summary>
///     Base class for hostile mobs
/// </summary>
public abstract class EntityMob : Mob
{
    #region Unity messages

    protected override void AwakeInternal()
    {
        base.AwakeInternal();

        if (AttackAnimation == null ||
            AttackAnimation.Count() == 0)
            Logger.LogWarning(Logger.LogComponents.Entity, "Mob " + name + " has not attack animation");
    }

    public override void OnLivingUpdate()
    {
        // Above light 7, Age gains 2 extra before the base living update runs.
        if (Model.GetLight() > 7)
        {
            Age += 2;
        }
        base.OnLivingUpdate();
    }

    #endregion Unity messages

    public override float GetBlockPathWeight(int x, int y, int z)
    {
        var data = Entity.Map.GetBlockData(x, y, z);
        // Brighter cells get lower weight, with a floor of 1 on the light. Sky light 10, offset 0
        // and block light 3 give about -0.17, while full darkness gives about 0.43.
        return 0.5f -
               Mathf.Max(new[] {1, data.SkyLight + SunLightController.CurrentLightLevelOffset, data.BlockLight}) / 15f;
    }

    public override void AttackEntityAsMob(Entity entity)
    {
        entity.DamageEntity(AttackPoints, this);
    }

    public override int AttackPoints
    {
        get { return 3; }
    }

    public override CreatureType CreatureType
    {
        get { return global::CreatureType.Monster; }
    }

    public override int GetMinRequiredSpawnLight()
    {
        return 1;
    }

    public override int GetMaxRequiredSpawnLight()
    {
        return 8;
    }
}
