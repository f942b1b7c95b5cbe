/*
 * Handles a thrown egg: on impact it hits any struck entity with zero damage credited to the
 * thrower, may spawn chickens at the hit point in survival mode, shows crush particles and
 * disposes itself. While enabled, a coroutine keeps it facing the main camera.
 */
using System.Collections;
using Assets.Scripts.Tools;
using UnityEngine;

/// <summary>
/// Creating a chicken.
/// </summary>
public class EggEntity : ThrowableEntity
{
    /// <summary>
    /// To create a thrown entity / item.
    /// </summary>
    public EggEntity()
    {
    }

    /// <summary>
    /// Hit.
    /// </summary>
    /// <param name="targeting">Target.</param>
    protected override void OnImpact(MovingObjectPosition targeting)
    {
        if (targeting.EntityHit != null)
        {
            targeting.EntityHit.DamageEntity(0, Thrower);
        }

        // The random roll happens before the survival check. One chicken spawns with chance 0.125.
        if (Tools.GetBoolWithProbability(0.125f) && Globals.IsSurvival)
        {
            MobGenerator.ForceSpawnMob(EntityList.Instance.MobPrefabs.Chicken, targeting.HitVec);

            // Given the first chicken, three more follow with chance 0.03, so four chickens appear
            // with overall chance 0.125 × 0.03 = 0.00375.
            if (Tools.GetBoolWithProbability(0.03f))
            {
                for (int i = 0; i < 3; i++)
                {
                    MobGenerator.ForceSpawnMob(EntityList.Instance.MobPrefabs.Chicken, targeting.HitVec);
                }
            }
        }

        // The X coordinate is inverted before conversion to a block position.
        BlockCrushParticles.Instance.ShowCrashParticles((Vector3i)Vector3Extension.InvertXCoord(targeting.HitVec), Item, 15f);
        Dispose();
    }

    /// <summary>
    /// Gets the entity item.
    /// </summary>
    protected override global::Item Item
    {
        get
        {
            return ItemSet.Instance[164];
        }
    }

    public override string Id
    {
        get {
            return "Egg"; 
        }
    }

    private void OnEnable()
    {
        StartCoroutine(UpdateRotation());
    }

    private IEnumerator UpdateRotation()
    {
        // Loops until Unity stops the coroutine, re-aiming every 0.1 seconds rather than every
        // frame.
        while (true)
        {
            gameObject.transform.LookAt(Camera.main.transform);
            yield return new WaitForSeconds(0.1f);
        }
    }
}
