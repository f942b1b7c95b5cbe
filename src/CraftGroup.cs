/// <summary>
/// Crafting categories stored as a byte, with None last at value 4. The craft window's tabs call
/// Tool Weapon and Item Other; a recipe made without a group is Misc and shows under Other.
/// </summary>
public enum CraftGroup : byte
{
	Block,
	Tool,
	Armor,
	Item,
    None,
	Weapon = Tool,
	Other = Item,
	Misc = Other
}
