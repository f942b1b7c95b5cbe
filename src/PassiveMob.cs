/*
 * Animal that fights back in melee: an attack plays a random attack animation and sound, then
 * damages the target with itself as the source. Targeting a player makes it angry. It spawns at
 * light levels 1 to 15 and by default produces no child.
 */
using Assets.Scripts.Tools;
using UnityEngine;
using Tools = Assets.Scripts.Tools.Tools;

public abstract class PassiveMob : AnimalEntity
{
    public virtual bool IsAngry { get; set; }

    public override void AttackEntityAsMob(Entity entity)
    {
        Model.Stop();
        Model.Play(Tools.GetRandomItem(AttackAnimation).GetAnimation());
        PlayAttackSound();

        // Passing this as the source lets a Mob target set its revenge target and knockback.
        entity.DamageEntity(AttackPoints, this);
    }

    public override LivingEntity AttackTarget
    {
        set
        {
            // The setter sets IsAngry only for a Player and never clears it.
            if (value is Player)
            {
                IsAngry = true;
            }
            base.AttackTarget = value;
        }
    }

    public override int GetMinRequiredSpawnLight() { return 1; }

    public override int GetMaxRequiredSpawnLight() { return 15; }

    public override AgeableEntity CreateChild(AgeableEntity ageableEntity) { return null; }
}
