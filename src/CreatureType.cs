/// <summary>
/// Creature categories: monsters, ordinary creatures, water creatures and ambient creatures.
/// </summary>
public enum CreatureType
{
	Monster,
	Creature,
	WaterCreature,
	Ambient,
}
