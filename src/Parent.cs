/// <summary>
/// Named GUI parent slots, such as the hotbar or stats, with None as 0.
/// </summary>
public enum Parent
{
    None,
    ProgressBarCancel,
    MenuButton,
    ChatButton,
    Hotbar,
    PositionInfo,
    Stats,
}
