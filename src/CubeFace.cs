/// <summary>
/// The six cube faces, numbered 0 to 5 in declaration order.
/// </summary>
public enum CubeFace {
    Front,
    Back,
    Right,
    Left,
    Top,
    Bottom
}
