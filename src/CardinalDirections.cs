/// <summary>
/// Six directions with fixed codes 0-5, plus None = 6 for no direction.
/// </summary>
public enum CardinalDirections
{
    North = 0,
    South = 1,
    East = 2,
    West = 3,
    Top = 4,
    Bottom = 5,
    None = 6
}
