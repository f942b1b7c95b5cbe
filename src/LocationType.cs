/// <summary>
/// Screens and menus the game can show, from the main menu and world setup to HUDs, inventory,
/// crafting and containers, with None as 0.
/// </summary>
public enum LocationType
{
	None,
    MainMenu,
    Options,
    Help,
    SelectWorld,
    CreateWorld,
    ProgressBar,
    HUDCreative,
    HUDSurvival,
    HUDMultiplayer,
    MultiplayerSelectMap,
    PlayersList,
    ReportAbuse,
    UploadWorld,
    SearchWorld,
    Inventory,
    Craft,
    Armor,
    Furnace,
    Chest,
	GameMenu
}
