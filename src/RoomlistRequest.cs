/// <summary>
/// Request for a room list of the type given by one of the constants, starting at a given index.
/// </summary>
public class RoomlistRequest
{
    public const byte ROOMLIST_SEARCH_RESULT = 0;
    public const byte ROOMLIST_TYPE_ACTIVE_PLAYERS = 1;
    public const byte ROOMLIST_TYPE_RATING = 3;
    public const byte ROOMLIST_TYPE_READONLY = 4;
	public byte roomlistType;
	public int fromIndex;
}
