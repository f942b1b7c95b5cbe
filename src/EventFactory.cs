/*
 * Builds each outgoing ClientGameEvent. Every method picks a fixed event type code, sets the
 * sending player's id where one is given, and stores a payload encoded by ObjectCodec or as raw
 * UTF-8. Nothing is sent here; callers pass the result to Client.Send. Some requests carry no
 * payload, so the type code and player id form the whole message. A few methods share one encoder
 * with different type codes or arguments.
 */
using System.Text;

using UnityEngine;

public class EventFactory
{
	public static ClientGameEvent Action(int playerId, byte action)
	{
		var result = new ClientGameEvent(34);
		result.SetPlayerId(playerId);
		// The player id goes both into the event header and into the encoded action payload.
		result.setData(ObjectCodec.EncodePlayerAction(playerId, action));
		return result;
	}

	public static ClientGameEvent BlockType(int playerId, int x, int y, int z, int chunkX, int chunkZ, byte blockType, byte prevBlockType, byte blockData, byte prevBlockData)
	{
		var result = new ClientGameEvent(27);
		result.SetPlayerId(playerId);
		// All five coordinates are narrowed to short, so values outside -32768..32767 wrap; new
		// and previous block type and data travel together.
		result.setData(ObjectCodec.EncodeBlockInfo((short)x, (short)y, (short)z, (short)chunkX, (short)chunkZ, blockType, prevBlockType, blockData, prevBlockData));
		return result;
	}

	public static ClientGameEvent Chat(int playerId, string msg)
	{
		var result = new ClientGameEvent(10);
		result.SetPlayerId(playerId);
		// The text is sent as raw UTF-8 bytes with no length prefix; the data array is the whole
		// message.
		var buf = new UTF8Encoding().GetBytes(msg);
		result.setData(buf);
		return result;
	}

	public static ClientGameEvent CheckVersion(string marketName, int buildNumber)
	{
		// No player id is set here, unlike most requests in this class.
		var result = new ClientGameEvent(21);
		result.setData(ObjectCodec.encodeCheckVersion(marketName, buildNumber));
		return result;
	}

	public static ClientGameEvent CreateRoom(int playerId, string roomName, string password, bool isReadOnly)
	{
		var result = new ClientGameEvent(14);
		result.SetPlayerId(playerId);
		result.setData(ObjectCodec.encodeRoom(roomName, password, isReadOnly));
		return result;
	}

	public static ClientGameEvent Dislike(int playerId)
	{
		// No payload: the type code and player id alone make up the request, as with Like and
		// LoadPurchasedItems.
		var result = new ClientGameEvent(50);
		result.SetPlayerId(playerId);
		return result;
	}

	public static ClientGameEvent GraphicsInited(int playerId, Vector3 at, Vector3 eye, Vector3 up)
	{
		return Pmove(37, playerId, at, eye, up);
	}

	public static ClientGameEvent JoinRoom(int playerId, string roomName, string password)
	{
		// The room name also goes to the ClientGameEvent constructor, and the payload reuses
		// CreateRoom's encoder with isReadOnly fixed at false.
		var result = new ClientGameEvent(18, roomName);
		result.SetPlayerId(playerId);
		result.setData(ObjectCodec.encodeRoom(roomName, password, false));
		return result;
	}

	public static ClientGameEvent Like(int playerId)
	{
		var result = new ClientGameEvent(49);
		result.SetPlayerId(playerId);
		return result;
	}

	public static ClientGameEvent Login(string playerName, short skinType, string clientVersion, string deviceId, string deviceName, string osVersion, string marketName)
	{
		// Uses the seven-argument encodeLoginRequest and sets no player id.
		var result = new ClientGameEvent(1);
		result.setData(ObjectCodec.encodeLoginRequest(playerName, skinType, clientVersion, deviceId, deviceName, osVersion, marketName));
		return result;
	}

	public static ClientGameEvent Move(int playerId, Vector3 at, Vector3 eye, Vector3 up)
	{
		return Pmove(30, playerId, at, eye, up);
	}

	public static ClientGameEvent Ping(int playerId, bool isPlayerActive)
	{
		var result = new ClientGameEvent(47);
		result.SetPlayerId(playerId);
		result.setData(ObjectCodec.EncodeBool(isPlayerActive));
		return result;
	}

	private static ClientGameEvent Pmove(byte eventType, int playerId, Vector3 at, Vector3 eye, Vector3 up)
	{
		// Shared by Move and GraphicsInited, which differ only in type code; the payload is a
		// MultiplayerCamera holding the player id, eye and at.
		var result = new ClientGameEvent(eventType);
		result.SetPlayerId(playerId);
		result.setData(ObjectCodec.encode(new MultiplayerCamera { playerId = playerId, eye = eye, at = at }));
		return result;
	}

	public static ClientGameEvent ReportAbuse(int playerId, int enemyId, string abuseText)
	{
		// Text longer than 300 chars is cut to its first 300; null passes through to the encoder
		// unchanged.
		if (abuseText != null && abuseText.Length > 300)
			abuseText = abuseText.Substring(0, 300);

		var result = new ClientGameEvent(52);
		result.SetPlayerId(playerId);
		result.setData(ObjectCodec.encodeReportAbuse(enemyId, abuseText));
		return result;
	}

	public static ClientGameEvent RoomList(int playerId, byte roomlistType, int fromIndex)
	{
		var result = new ClientGameEvent(24);
		result.SetPlayerId(playerId);
		result.setData(ObjectCodec.encodeRoomlistRequest(roomlistType, fromIndex));
		return result;
	}

	public static ClientGameEvent RoomSearch(int playerId, string searchString, int fromIndex)
	{
		var result = new ClientGameEvent(51);
		result.SetPlayerId(playerId);
		result.setData(ObjectCodec.EncodeRoomSearchRequest(searchString, fromIndex));
		return result;
	}

	public static ClientGameEvent LoadPurchasedItems(int playerId)
	{
		var result = new ClientGameEvent(60);
		result.SetPlayerId(playerId);
		return result;
	}

	public static ClientGameEvent SavePurchasedItems(int playerId, string purchasedItems)
	{
		var result = new ClientGameEvent(58);
		result.SetPlayerId(playerId);
		// Purchased items travel as a single string, under a different type code from the
		// payload-less load request.
		result.setData(ObjectCodec.EncodeString(purchasedItems));
		return result;
	}

	public static ClientGameEvent UpdatePlayerInfo(int id, string name, short skin)
	{
		var result = new ClientGameEvent(55);
		result.SetPlayerId(id);
		// Reuses the two-argument encodeLoginRequest overload, so only the name and skin are sent.
		result.setData(ObjectCodec.encodeLoginRequest(name, skin));
		return result;
	}

	public static ClientGameEvent ValidatePurchase(int playerId, string marketName, string bundleId, string reciept)
	{
		var result = new ClientGameEvent(62);
		result.SetPlayerId(playerId);
		// The three strings are encoded into one payload in this order.
		result.setData(ObjectCodec.EncodeString(marketName, bundleId, reciept));
		return result;
	}
}
