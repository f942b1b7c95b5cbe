/// <summary>
/// Room list modes stored as bytes; RoomsByRating is 3, so no member has the value 2, and
/// RoomsReadOnly is 4.
/// </summary>
public enum RoomType : byte
{
	RoomsSearch,
	RoomsByPlayerNumber,
	RoomsByRating = 3,
	RoomsReadOnly
}
