/// <summary>
/// Ids of the server's events about the players of a room, as in GameEvent.
/// </summary>
public enum GameEventType
{
	PlayerLeftRoom = GameEvent.SB_LOGOUT,
	PlayerDisconnected = GameEvent.S_PLAYER_DISCONNECTED,
	PlayersInfoResponse = GameEvent.S_PLAYERS_INFO,
	PlayerConnected = GameEvent.SB_PLAYER_JOINED_ROOM,
	PlayerInfoUpdated = GameEvent.SB_PLAYER_UPDATED,
}
