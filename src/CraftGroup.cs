/// <summary>
/// Crafting categories stored as a byte, with None last at value 4.
/// </summary>
public enum CraftGroup : byte
{
	Block,
	Tool,
	Armor,
	Item,
    None
}
