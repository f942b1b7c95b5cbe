/*
 * Projectile a PumpkinHead throws. It is never saved, skips entity lighting, and has fixed speed
 * and accuracy values. On impact it damages whatever it hit with the thrower's attack points,
 * shows crush particles at the impact point and disposes itself.
 */
using UnityEngine;

public class PumpkinHeadHead : ThrowableEntity
{

    public override string Id
    {
        get
        {
            return "PumpkinHeadHead";
        }
    }

    public override bool CanBeSaved
    {
        get
        {
            return false;
        }
    }

    protected override void OnImpact(MovingObjectPosition movingobjectposition)
    {
        var pumpkinHead = Thrower as PumpkinHead;
        // If the thrower is not a PumpkinHead, or the impact is on the thrower itself, the method
        // returns without damaging anything or disposing the projectile.
        if (pumpkinHead == null || ReferenceEquals(movingobjectposition.EntityHit, pumpkinHead))
        {
            return;
        }

        if (movingobjectposition.EntityHit != null)
        {
            // The thrower is passed as the source, so a Mob that is hit gets knockback and sets
            // the thrower as its revenge target.
            movingobjectposition.EntityHit.DamageEntity(pumpkinHead.AttackPoints, Thrower);
        }

        BlockCrushParticles.Instance.ShowCrashParticles(
            Vector3i.Unity2MapPosition(Position),
            Item,
            15);
        Dispose();
    }

    protected override Item Item
    {
        get { return ItemSet.Instance[86]; }
    }

    protected override void ProcessEntityLighting()
    {
        //empty
    }

    protected override float ThrowSpeed
    {
        get
        {
            return 3;
        }
    }

    protected override float Accuracy
    {
        get
        {
            return 0.7f;
        }
    }
}
