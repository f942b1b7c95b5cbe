/// <summary>
/// Tool tiers: which blocks a pickaxe of the tier may harvest, its durability, speed on the proper
/// material, damage bonus and enchantability.
/// </summary>
public class ToolMaterial
{
	public static ToolMaterial Wood = new ToolMaterial(0, 59, 2f, 0, 15);
	public static ToolMaterial Stone = new ToolMaterial(1, 131, 4f, 1, 5);
	public static ToolMaterial Iron = new ToolMaterial(2, 250, 6f, 2, 14);
	public static ToolMaterial Emerald = new ToolMaterial(3, 1561, 8f, 3, 10);
	public static ToolMaterial Gold = new ToolMaterial(0, 32, 12f, 0, 22);
	public static ToolMaterial Custom = new ToolMaterial(0, 238, 1f, 0, 0);

	private ToolMaterial(int miningLevel, short maxDurability, float efficiencyOnProperMaterial, int damageVsEntity, int enchantability)
	{
		MiningLevel = miningLevel;
		MaxDurability = maxDurability;
		EfficiencyOnProperMaterial = efficiencyOnProperMaterial;
		DamageVsEntity = damageVsEntity;
		Enchantability = enchantability;
	}

	public int MiningLevel { get; private set; }
	public short MaxDurability { get; private set; }
	public float EfficiencyOnProperMaterial { get; private set; }
	public int DamageVsEntity { get; private set; }
	public int Enchantability { get; private set; }
}
