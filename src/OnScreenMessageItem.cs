/// <summary>
/// A plain pair holding an on-screen message and an integer key.
/// </summary>
public class OnScreenMessageItem
{
    public OnScreenMessage Item;
    public int Key;
}
