/// <summary>
/// A mob that implements this makes a ranged attack on a given LivingEntity.
/// </summary>
public interface IRangedAttackMob
{
	void AttackEntityWithRangedAttack(LivingEntity livingEntity);
}
