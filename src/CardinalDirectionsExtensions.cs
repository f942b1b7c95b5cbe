/// <summary>
/// Extension method that maps each of the six cardinal directions to its opposite along the same
/// axis.
/// </summary>
public static class CardinalDirectionsExtensions
{
    /// <summary>
    /// Pairs are Bottom/Top, North/South and West/East; any other value, including None, falls to
    /// the default and yields None.
    /// </summary>
    public static CardinalDirections Inverse(this CardinalDirections dir)
    {
        switch (dir)
        {
            case CardinalDirections.Bottom:
                return CardinalDirections.Top;
            case CardinalDirections.Top:
                return CardinalDirections.Bottom;
            case CardinalDirections.North:
                return CardinalDirections.South;
            case CardinalDirections.South:
                return CardinalDirections.North;
            case CardinalDirections.West:
                return CardinalDirections.East;
            case CardinalDirections.East:
                return CardinalDirections.West;
            default:
                return CardinalDirections.None;
        }
    }
}
