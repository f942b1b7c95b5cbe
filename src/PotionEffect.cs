/// <summary>
/// A potion effect active on a player: which potion, how many ticks are left and its strength.
/// </summary>
public class PotionEffect
{
	private const byte MilkBucketId = 158;

	public PotionEffect(byte potionId, int duration, byte amplifier)
	{
		PotionId = potionId;
		Duration = duration;
		Amplifier = amplifier;
	}

	public byte PotionId { get; private set; }

	public int Duration { get; private set; }

	public byte Amplifier { get; private set; }

	/// <summary>
	/// Takes over the stronger amplifier, or the longer duration at the same amplifier.
	/// </summary>
	public void Combine(PotionEffect potionEffect)
	{
		if (potionEffect.Amplifier > Amplifier)
		{
			Amplifier = potionEffect.Amplifier;
			Duration = potionEffect.Duration;
		}
		else if (potionEffect.Amplifier == Amplifier && Duration < potionEffect.Duration)
		{
			Duration = potionEffect.Duration;
		}
	}

	/// <summary>
	/// Performs the effect on this tick when the potion is ready and counts the duration down.
	/// </summary>
	/// <returns>False when the effect has run out.</returns>
	public bool OnUpdate(PlayerEntity playerEntity)
	{
		if (Duration > 0)
		{
			var potion = Potion.GetPotion(PotionId);
			if (potion != null && potion.IsReady(Duration, Amplifier))
			{
				potion.PerformEffect(playerEntity, Amplifier);
			}
			Duration--;
		}
		return Duration > 0;
	}

	/// <summary>
	/// Milk cures every effect.
	/// </summary>
	public bool IsCurativeItem(ItemStack itemStack)
	{
		return itemStack != null && itemStack.ItemId == MilkBucketId;
	}
}
