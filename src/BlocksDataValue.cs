/// <summary>
/// Byte metadata values for block direction and state. Bed and door directions use 0-3, with 4 and
/// 8 set above that two-bit range for an empty bed or open door and for the head or top half;
/// trapdoors also use 4 for open. Furnace, ladder and torch codes form their own sets, and the same
/// number can mean different sides: 4 is FurnaceWest but LadderEast.
/// </summary>
public static class BlocksDataValue
{
	public const byte BedSouth = 0;

	public const byte BedWest = 1;

	public const byte BedNorth = 2;

	public const byte BedEast = 3;

	public const byte BedEmpty = 4;

	public const byte BedHead = 8;

	public const byte DoorNorthEast = 0;

	public const byte DoorSouthEast = 1;

	public const byte DoorSouthWest = 2;

	public const byte DoorNorthWest = 3;

	public const byte DoorOpen = 4;

	public const byte DoorTop = 8;

	public const byte TrapDoorWest = 0;

	public const byte TrapDoorSouth = 1;

	public const byte TrapDoorEast = 2;

	public const byte TrapDoorNorth = 3;

	public const byte TrapDoorOpen = 4;

	public const byte FurnaceNorth = 2;

	public const byte FurnaceSouth = 3;

	public const byte FurnaceWest = 4;

	public const byte FurnaceEast = 5;

	public const byte LadderWest = 5;

	public const byte LadderSouth = 2;

	public const byte LadderNorth = 3;

	public const byte LadderEast = 4;

	public const byte TorchOnEastSide = 1;

	public const byte TorchOnFloor = 5;

	public const byte TorchOnNorthSide = 3;

	public const byte TorchOnSouthSide = 4;

	public const byte TorchOnWestSide = 2;
}
