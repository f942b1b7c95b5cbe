/// <summary>
/// Request for rooms matching a search string, starting at a given list index.
/// </summary>
public class RoomSearchRequest
{
    public string searchString;
    public int fromIndex;
}
