/// <summary>
/// Defines armor materials and armor items. Each material has a durability factor, four damage
/// reductions indexed by ArmorType, and enchantability. The indexer multiplies a slot's base value
/// in MaxDamageArray by the factor, and ItemArmor uses it for MaxDurability. For example, an iron
/// chestplate lasts 16*15=240 and a diamond helmet 11*33=363.
/// </summary>
public class ArmorMaterial
{
	public enum ArmorMaterialType : byte
	{
		Leather,
		Chain,
		Iron,
		Gold,
		Diamond
	}

	/// <summary>
	/// Reduction arrays are ordered helmet, chestplate, leggings, boots.
	/// </summary>
	public static ArmorMaterial Leather = new ArmorMaterial(5, new byte[] { 1, 3, 2, 1 }, 15, ArmorMaterialType.Leather);
	public static ArmorMaterial Chain = new ArmorMaterial(15, new byte[] { 2, 5, 4, 1 }, 12, ArmorMaterialType.Chain);
	public static ArmorMaterial Iron = new ArmorMaterial(15, new byte[] { 2, 6, 5, 2 }, 9, ArmorMaterialType.Iron);
	public static ArmorMaterial Gold = new ArmorMaterial(7, new byte[] { 2, 5, 3, 1 }, 25, ArmorMaterialType.Gold);
	public static ArmorMaterial Diamond = new ArmorMaterial(33, new byte[] { 3, 8, 6, 3 }, 10, ArmorMaterialType.Diamond);

	private ArmorMaterial(short maxDamageFactor, byte[] damageReductionAmountArray, int enchantability, ArmorMaterialType type)
	{
		MaxDamageFactor = maxDamageFactor;
		DamageReductionAmountArray = damageReductionAmountArray;
		Enchantability = enchantability;
		Type = type;
	}

	public short MaxDamageFactor { get; private set; }
	public byte[] DamageReductionAmountArray { get; private set; }
	public int Enchantability { get; private set; }
	public ArmorMaterialType Type { get; private set; }

	public short this[ItemArmor.ArmorType armorType]
	{
		get { return (short)(ItemArmor.MaxDamageArray[(byte)armorType] * MaxDamageFactor); }
	}
}

public class ItemArmor : Item
{
	public enum ArmorType : byte
	{
		Helmet,
		ChestPlate,
		Leggins,
		Boots
	}

	public static byte[] MaxDamageArray = new byte[] { 11, 16, 15, 13 };

	public ItemArmor(byte id, ArmorType armorType, ArmorMaterial armorMaterial) : base(id)
	{
		Type = armorType;
		Material = armorMaterial;
		MaxStackSize = 1;
		// A diamond chestplate picks index 1 and gets reduction 8.
		DamageReduceAmount = armorMaterial.DamageReductionAmountArray[(byte)armorType];
		MaxDurability = armorMaterial[armorType];
	}

	public byte DamageReduceAmount { get; private set; }
	public ArmorMaterial Material { get; private set; }
	public ArmorType Type { get; private set; }
}
