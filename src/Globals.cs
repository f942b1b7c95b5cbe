/*
 * Holds process-wide static game state (game type, map type, mob type, multiplayer flag, selected
 * saved game and world name) and derives mode rules from it. Readers such as
 * Constants.SaveSubDirName query these values on every access, so a setter takes effect
 * immediately without any notification.
 */
using System;
using Assets.Scripts.Tools;
using Assets.Scripts.Tools.FileProcessing;

public class Globals
{
    private static MobType _mobType = MobType.Normal;

    private static MapType _mapType;

    private static GameType _gameType;

    public static bool IsMultiplayerMode { get; set; }
    public static float DigTime
    {
        get
        {
            // Multiplayer Creative gives 2.2, single-player Creative gives 0.3, and Survival gives
            // 0.75 whatever the multiplayer flag.
            return IsMultiplayerMode && _gameType == GameType.Creative ? 2.2f : (_gameType == GameType.Creative ? 0.3f : 0.75f);
        }
    }
    public static MapType MapType
    {
        get { return _mapType; }
        set { _mapType = value; }
    }
    public static MobType MobType
    {
        get { return _mobType; }
        set { _mobType = value; }
    }

    public static GameType GameType
    {
        get { return _gameType; }
        set 
        { 
            _gameType = value; 
        }
    }
	public static bool IsSurvival
	{
		get
		{
			return GameType == GameType.Survival;
		}
	}
    public static bool IsGenerated
    {
        get
        {
            // Saved maps count as not generated and Random or Flat maps as generated. Any other
            // MapType value throws ArgumentOutOfRangeException.
            switch (MapType)
            {
                case MapType.Saved:
                    return false;
                case MapType.Random:
                case MapType.Flat:
                    return true;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }
    }
    public static float InteractionDistance
    {
        get
        {
            // The reach is 10 in Creative and 6 in any other game type.
            return _gameType == GameType.Creative ? 10f : 6f;
        }
    }

    public static SavedGame SavedGame { get; set; }
    public static string WorldName { get; set; }
    public static bool IsGameMode { get; set; }
}
