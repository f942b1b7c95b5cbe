/*
 * Wraps the base network client as one shared instance that sends game actions to the server and
 * turns incoming server events into C# events for the game and UI. Outgoing methods build a packet
 * with EventFactory and Send it, and nearly all of them throw until a successful login has stored
 * PlayerId. Incoming events arrive in OnReceived, are routed by their numeric EventType, and
 * update shared state (PlayerId, room flags, the Enemies map) or build up multi-packet room and
 * block lists before raising them. After a transport reconnect, the cached login and room details
 * are replayed in a fixed chain: login, then join the same room, then re-send graphics
 * initialization from the player's current position.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Sockets;
using static Assets.Scripts.Enums.LangResources;
using UnityEngine;

public class Multiplayer : Client
{
    /// <summary>
    /// Maps login error codes to localized text. -100 is the code Connect raises itself when the
    /// socket throws. Any code not listed, including 0, gives the unknown-error message.
    /// </summary>
    public static string GetErrorLoginMessage(sbyte errorCode)
    {
        switch (errorCode)
        {
            case -3:
                return Errors.ErrorLoginIpBlacklisted;
            case -4:
                return Errors.ErrorLoginDeviceIdBlacklisted;
            case -5:
                return Errors.ErrorLoginBadWord;
            case (sbyte)-6:
                return Errors.ErrorLoginTooLong;
            case (sbyte)-7:
                return Errors.ErrorLoginNameForbidden;
            case (sbyte)-8:
                return Errors.ErrorLoginNullPlayerName;
            case (sbyte)-100:
                return Errors.ErrorConnection;
            default:
                return Errors.ErrorLoginUnknownError;
        }
    }

    /// <summary>
    /// Only -3 (wrong password) has its own message. Every other code, 0 included, gives the
    /// generic join failure.
    /// </summary>
    public static string GetErrorJoinRoomMessage(sbyte errorCode)
    {
        switch (errorCode)
        {
            case (sbyte)-3:
                return Errors.EnterRoomFailedWrongPassword;
            default:
                return Errors.EnterRoomFailed;
        }
    }

    /// <summary>
    /// Codes -3, -6, -7 and -8 have their own messages. Any other code falls through to the generic
    /// create-room failure.
    /// </summary>
    public static string GetErrorCreateRoomMessage(sbyte errorCode)
    {
        switch (errorCode)
        {
            case (sbyte)-3:
                return Errors.CreateRoomFailedExist;
            case (sbyte)-6:
                return Errors.CreateRoomFailedNameContainsBadWord;
            case (sbyte)-7:
                return Errors.CreateRoomFailedNameIsTooLong;
            case (sbyte)-8:
                return Errors.CreateRoomFailedNameContainsForbiddenCharacters;
            default:
                return Errors.CreateRoomFailed;
        }
    }

    #region Fields

    /// <summary>
    /// Other players in the current room, keyed by player id. Players-list and player-joined events
    /// add to it, player-left events remove from it, and Disconnect, HardDisconnect and
    /// reconnection empty it.
    /// </summary>
    public readonly Dictionary<int, PlayerInfo> Enemies = new Dictionary<int, PlayerInfo>();

    /// <summary>
    /// Number of ModifiedBlocksEvent packets taken in since the last flush. GetModifiedBlocks
    /// compares it with the packet count the server announces.
    /// </summary>
    private int _getBlockPacketCount;

    private readonly List<BlockInfo> _blocks = new List<BlockInfo>();

    /// <summary>
    /// One accumulator per room sort type, so a room listing split over several packets can be
    /// collected before it is raised.
    /// </summary>
    private readonly List<RoomPack> _roomsSearch = new List<RoomPack>();
    private readonly List<RoomPack> _roomsByPlayerNumber = new List<RoomPack>();
    private readonly List<RoomPack> _roomsByRating = new List<RoomPack>();
    private readonly List<RoomPack> _roomsReadOnly = new List<RoomPack>();
    /// <summary>
    /// Packets received so far for the listing currently in progress of each sort type. Each is
    /// reset to 0 when its last packet arrives, and lists are raised only while all four are 0.
    /// </summary>
    private int _receivedRoomByPlayerNumberPackets;
    private int _receivedRoomReadOnlyPackets;
    private int _receivedRoomByRatingPackets;
    private int _receivedRoomSearchPackets;

    /// <summary>
    /// Last login parameters, kept so the parameterless Login can resend them after a reconnect.
    /// </summary>
    private string _name;
    private short _skin;
    private string _clientVersion;
    private string _deviceId;
    /// <summary>
    /// Password of the room last joined or created. The private JoinRoom sends it again when
    /// rejoining after a reconnect.
    /// </summary>
    private string _joinedRoomPass;
    /// <summary>
    /// Set while a reconnect sequence is running, so that a second reconnect notice does not start
    /// another one. Successful re-login, login failure, connection loss and both disconnect methods
    /// clear it.
    /// </summary>
    private bool _reconnecting;

    #endregion

    #region Events

    public event Action<int> LoginOk;
    public event Action<sbyte, string> LoginFail;

    public event Action CheckVersionOk;
    public event Action<sbyte, string> CheckVersionFail;

    public event Action<RoomType, List<RoomPack>> RoomListed;
    
    public event Action<List<RoomPack>> SearchRoomListed;

    public event Action RoomJoined;
    public event Action<sbyte, string> RoomJoinFailed;

    public event Action<string> CreateRoomOk;
    public event Action<sbyte> CreateRoomFailed;

    public event Action<string, bool> ChatMsgReceived;

    public event Action<List<PlayerInfo>> PlayersListReceived;

    public event Action<MultiplayerCamera> EnemyMoved;
    public event Action<PlayerAction> EnemyActioned;
    public event Action<PlayerInfo> PlayerJoinedRoom;
    public event Action<int> PlayerLeftRoom;
    public event Action PlayerMovedResponse;

    public event Action<List<BlockInfo>> ModifiedBlocks;
    public event Action<BlockInfo> ModifiedBlock;

    public event Action ConnectionLost;

    public event Action<string> PopupMessage;

    public event Action GraphicsInitializedResponse;

    public event Action<PlayerInfo> PlayerInfoUpdated;

    #endregion

    #region Properties

    /// <summary>
    /// Assigned once by the static constructor. The constructor is private, so this is the only
    /// instance.
    /// </summary>
    public static Multiplayer Instance { get; private set; }

    /// <summary>
    /// -1 means not logged in. Guarded methods throw InvalidOperationException while it is -1, and
    /// it is set from the login response.
    /// </summary>
    public int PlayerId { get; private set; }
    public bool IsUserActive { get; set; }
    public string JoinedRoomName { get; private set; }
    public bool IsReadOnly { get; private set; }
    public bool IsOwner { get; private set; }
    public bool GraphicsInnited { get; private set; }

    #endregion

    static Multiplayer()
    {
        if (null == Instance)
        {
            Instance = new Multiplayer();
        }
    }

    private Multiplayer()
    {
        PlayerId = -1;
    }

    #region Setters

    /// <summary>
    /// A SocketException from the base connect is reported as a login failure with code -100 and
    /// turns into a false return. Other exception types still propagate to the caller.
    /// </summary>
    public override bool Connect(string host, int port, int recvTimeout = 2000)
    {
        try
        {
            return base.Connect(host, port, recvTimeout);
        }
        catch (SocketException)
        {
            DoLoginFail(-100, null);
            return false;
        }
    }
    
    /// <summary>
    /// Besides disconnecting, clears room state and detaches both reconnection handlers, so that a
    /// later LoginOk or RoomJoined is not taken as part of a reconnect. Removing a handler that is
    /// not attached has no effect.
    /// </summary>
    public override void Disconnect()
    {
        Enemies.Clear();
        base.Disconnect();
        GraphicsInnited = false;
        _reconnecting = false;
        RoomJoined -= OnReconnectionRoomJoined;
        LoginOk -= OnReconnectionLoginOk;
    }

    /// <summary>
    /// Does the same local cleanup as Disconnect around the base class's hard disconnect.
    /// </summary>
    public override void HardDisconnect()
    {
        Enemies.Clear();
        base.HardDisconnect();
        GraphicsInnited = false;
        _reconnecting = false;
        RoomJoined -= OnReconnectionRoomJoined;
        LoginOk -= OnReconnectionLoginOk;
    }

    #endregion

    #region Actions

    /// <summary>
    /// Needs no login. The answer arrives as event 22 and raises CheckVersionOk or
    /// CheckVersionFail.
    /// </summary>
    public void CheckVersion(string marketName, int buildNumber)
    {
        var eventToSend = EventFactory.CheckVersion(marketName, buildNumber);
        Send(eventToSend);
    }

    /// <summary>
    /// Stores the parameters before sending so that reconnection can replay the same login. The
    /// answer is event 2.
    /// </summary>
    public void Login(string name, short skin, string clientVersion, string deviceId)
    {
        _name = name;
        _skin = skin;
        _clientVersion = clientVersion;
        _deviceId = deviceId;
        Login();
    }

    private void Login()
    {
        // Device model and OS are read from Unity's SystemInfo on each call, so a replayed login
        // sends current values.
        var operatingSystem = SystemInfo.operatingSystem;
        var eventToSend = EventFactory.Login(_name, _skin, _clientVersion, _deviceId, SystemInfo.deviceModel,
            operatingSystem, "GooglePlay");

        Send(eventToSend);
    }

    /// <summary>
    /// The server may answer in several packets. RoomListResponse collects them and raises the list
    /// once it is complete.
    /// </summary>
    public void ListRooms(RoomType type, int fromIndex)
    {
        if (PlayerId == -1)
        {
            throw new InvalidOperationException();
        }

        var eventToSend = EventFactory.RoomList(PlayerId, (byte) type, fromIndex);
        Send(eventToSend);
    }

    /// <summary>
    /// The room name and password are recorded before the request goes out, so JoinedRoomName holds
    /// the requested room even if the join then fails.
    /// </summary>
    public void JoinRoom(string roomName, string password)
    {
        JoinedRoomName = roomName;
        _joinedRoomPass = password;
        JoinRoom();
    }

    /// <summary>
    /// Parameterless form that sends the stored name and password. Reconnection uses it to rejoin
    /// the same room.
    /// </summary>
    private void JoinRoom()
    {
        if (PlayerId == -1)
        {
            throw new InvalidOperationException();
        }

        var eventToSend = EventFactory.JoinRoom(PlayerId, JoinedRoomName, _joinedRoomPass);
        Send(eventToSend);
    }

    public void SendChatMessage(string message)
    {
        if (PlayerId == -1)
        {
            throw new InvalidOperationException();
        }

        var eventToSend = EventFactory.Chat(PlayerId, message);
        Send(eventToSend);
    }


    #endregion

    #region Event Responses

    /// <summary>
    /// Marks graphics as initialized right after sending, without waiting for the server's event
    /// 38. Disconnect and HardDisconnect reset the flag.
    /// </summary>
    public void GraphicsInitialized(Vector3 at, Vector3 eye, Vector3 up)
    {
        if (PlayerId == -1)
        {
            throw new InvalidOperationException();
        }

        var eventToSend = EventFactory.GraphicsInited(PlayerId, at, eye, up);
        Send(eventToSend);

        GraphicsInnited = true;
    }

    public void MyLocationChanged(Vector3 at, Vector3 eye)
    {
        if (PlayerId == -1)
        {
            throw new InvalidOperationException();
        }

        // Move packets always carry Vector3.up as the up vector.
        var eventToSend = EventFactory.Move(PlayerId, at, eye, Vector3.up);
        Send(eventToSend);
    }

    public void ActionPerform(ActionType actionType)
    {
        if (PlayerId == -1)
        {
            throw new InvalidOperationException();
        }

        var eventToSend = EventFactory.Action(PlayerId, (byte)actionType);
        Send(eventToSend);
    }

    public void SetBlock(Vector3i cursorPosition, byte blockId, byte prevBlockId, byte blockData, byte prevBlockData)
    {
        if (PlayerId == -1)
        {
            throw new InvalidOperationException();
        }

        // Splits the world cursor position into a chunklet column plus a position inside it. The
        // next line puts back the world y, so only x and z are made local, and the chunklet
        // position is sent with x and z only.
        var localPosition = Chunklet.ToLocalPosition(cursorPosition);
        localPosition.y = cursorPosition.y;
        var chunkletPosition = Chunklet.ToChunkletPosition(cursorPosition);
        var eventToSend = EventFactory.BlockType(PlayerId, localPosition.x, localPosition.y, localPosition.z,
            chunkletPosition.x, chunkletPosition.z,
            blockId, prevBlockId, blockData,
            prevBlockData);
        Send(eventToSend);
    }

    /// <summary>
    /// Results come back as sort type 0 packets and are raised through SearchRoomListed.
    /// </summary>
    public void RoomSearch(string searchText, int fromIndex)
    {
        if (PlayerId == -1)
        {
            throw new InvalidOperationException();
        }

        Send(EventFactory.RoomSearch(PlayerId, searchText, fromIndex));
    }

    public void CreateRoom(string roomName, string password, bool isReadOnly)
    {
        if (PlayerId == -1)
        {
            throw new InvalidOperationException();
        }

        // Room flags and name are set before the server answers. A failed create (event 15 with an
        // error) leaves them set; only a join response overwrites IsReadOnly and IsOwner.
        IsReadOnly = isReadOnly;
        IsOwner = true;
        JoinedRoomName = roomName;
        _joinedRoomPass = password;
        Send(EventFactory.CreateRoom(PlayerId, roomName, password, isReadOnly));
    }

    public void Like()
    {
        if (PlayerId == -1)
        {
            throw new InvalidOperationException();
        }

        Send(EventFactory.Like(PlayerId));
    }

    public void Dislike()
    {
        if (PlayerId == -1)
        {
            throw new InvalidOperationException();
        }

        Send(EventFactory.Dislike(PlayerId));
    }

    public void ReportAbuse(int enemyId, string abuseText)
    {
        if (PlayerId == -1)
        {
            throw new InvalidOperationException();
        }

        Send(EventFactory.ReportAbuse(PlayerId, enemyId, abuseText));
    }

    public void LoadPurchasedItems()
    {
        if (PlayerId == -1)
        {
            throw new InvalidOperationException();
        }

        Send(EventFactory.LoadPurchasedItems(PlayerId));
    }

    public void SavePurchasedItems(string purchasedItems)
    {
        if (PlayerId == -1)
        {
            throw new InvalidOperationException();
        }

        Send(EventFactory.SavePurchasedItems(PlayerId, purchasedItems));
    }

    public void UpdateProfile(string name, short skin)
    {
        if (PlayerId == -1)
        {
            throw new InvalidOperationException();
        }

        Send(EventFactory.UpdatePlayerInfo(PlayerId, name, skin));
    }

    /// <summary>
    /// The server answers with event 63, which OnValidatePurchaseResponse passes on to
    /// StoreManager.
    /// </summary>
    public void ValidatePurchase(string marketName, string bundleId, string receipt)
    {
        if (PlayerId == -1)
        {
            throw new InvalidOperationException();
        }

        Send(EventFactory.ValidatePurchase(PlayerId, marketName, bundleId, receipt));
    }

    #endregion

    /// <summary>
    /// These Do/On helpers raise their event only when it has subscribers, because invoking a null
    /// event would throw NullReferenceException.
    /// </summary>
    private void DoLoginOk(int playerId)
    {
        if (null != LoginOk)
        {
            LoginOk(playerId);
        }
    }

    private void DoLoginFail(sbyte errorId, string message)
    {
        if (null != LoginFail)
        {
            LoginFail(errorId, message);
        }
    }

    private void DoCheckVersionOk()
    {
        if (null != CheckVersionOk)
        {
            CheckVersionOk();
        }
    }

    private void DoCheckVersionFail(sbyte errorId, string clientMessage)
    {
        if (null != CheckVersionFail)
        {
            CheckVersionFail(errorId, clientMessage);
        }
    }

    /// <summary>
    /// The three browsing sort types go to RoomListed and search results go to SearchRoomListed.
    /// Any other RoomType value throws ArgumentOutOfRangeException.
    /// </summary>
    private void DoRoomListed(RoomType type, List<RoomPack> rooms)
    {
        switch (type)
        {
            case RoomType.RoomsByPlayerNumber:
            case RoomType.RoomsByRating:
            case RoomType.RoomsReadOnly:
                if (null != RoomListed)
                {
                    RoomListed(type, rooms);
                }
                break;
            case RoomType.RoomsSearch:
                if (null != SearchRoomListed)
                {
                    SearchRoomListed(rooms);
                }
                break;
            default:
                throw new ArgumentOutOfRangeException("type");
        }
    }

    private void DoRoomJoined()
    {
        if (null != RoomJoined)
        {
            RoomJoined();
        }
    }

    private void DoRoomJoinFailed(sbyte error, string message)
    {
        if (null != RoomJoinFailed)
        {
            RoomJoinFailed(error, message);
        }
    }

    protected virtual void DoCreateRoomOk(string uploadToken)
    {
        if (null != CreateRoomOk)
        {
            CreateRoomOk(uploadToken);
        }
    }

    protected virtual void DoCreateRoomFailed(sbyte error)
    {
        if (null != CreateRoomFailed)
        {
            CreateRoomFailed(error);
        }
    }

    private void OnChatMsgReceived(string msg, bool isSystemMessage)
    {
        if (null != ChatMsgReceived)
        {
            ChatMsgReceived(msg, isSystemMessage);
        }
    }

    private void DoPlayersListReceived(List<PlayerInfo> players)
    {
        if (null != PlayersListReceived)
        {
            PlayersListReceived(players);
        }
    }

    private void DoEnemyMoved(MultiplayerCamera position)
    {
        if (null != EnemyMoved)
        {
            EnemyMoved(position);
        }
    }

    public void OnPlayerActioned(PlayerAction enemyAction)
    {
        if (EnemyActioned != null)
        {
            EnemyActioned(enemyAction);
        }
    }

    private void DoPlayerJoinedRoom(PlayerInfo player)
    {
        if (null != PlayerJoinedRoom)
        {
            PlayerJoinedRoom(player);
        }
    }

    private void DoPlayerLeftRoom(int playerId)
    {
        if (null != PlayerLeftRoom)
        {
            PlayerLeftRoom(playerId);
        }
    }

    public void OnPlayerMovedResponse()
    {
        if (null != PlayerMovedResponse)
        {
            PlayerMovedResponse();
        }
    }

    /// <summary>
    /// Appends each packet's rooms to the list for its sort type and counts the packet. A sort
    /// type's listing is complete when its count equals packetCount, or when packetCount is 0, and
    /// its counter then returns to 0. For example, a by-rating listing in 3 packets counts 1, 2,
    /// then 3, which matches and resets. A sortType not handled below (such as 2) adds nothing but
    /// still reaches the completion check.
    /// </summary>
    private void RoomListResponse(RoomlistEvent @event)
    {
        var info = @event.GetRoomsPacket();

        // The switch uses the raw numbers; the case comments give the RoomType each number stands
        // for.
        switch ((int) info.sortType)
        {
            case 0: // RoomsSearch:
                _roomsSearch.AddRange(info.rooms);
                _receivedRoomSearchPackets++;

                if (_receivedRoomSearchPackets == info.packetCount || info.packetCount == 0)
                {
                    _receivedRoomSearchPackets = 0;
                }

                break;

            case 1: //RoomsByPlayerNumber:

                _roomsByPlayerNumber.AddRange(info.rooms);
                _receivedRoomByPlayerNumberPackets++;

                if (_receivedRoomByPlayerNumberPackets == info.packetCount || info.packetCount == 0)
                {
                    _receivedRoomByPlayerNumberPackets = 0;
                }

                break;

            case 4: // RoomsReadOnly:

                _roomsReadOnly.AddRange(info.rooms);
                _receivedRoomReadOnlyPackets++;

                if (_receivedRoomReadOnlyPackets == info.packetCount || info.packetCount == 0)
                {
                    _receivedRoomReadOnlyPackets = 0;
                }

                break;

            case 3: // RoomsByRating:

                _roomsByRating.AddRange(info.rooms);
                _receivedRoomByRatingPackets++;

                if (_receivedRoomByRatingPackets == info.packetCount || info.packetCount == 0)
                {
                    _receivedRoomByRatingPackets = 0;
                }

                break;
        }

        // Lists are raised only when no sort type is part-way through a transfer. If packets of
        // two types interleave, both lists are raised together once the later one finishes.
        if ((0 == _receivedRoomSearchPackets) &&
            (0 == _receivedRoomReadOnlyPackets) &&
            (0 == _receivedRoomByPlayerNumberPackets) &&
            (0 == _receivedRoomByRatingPackets))
        {
            // Search results are raised even when empty. The other types below are raised only
            // when they hold rooms, each sorted by its own comparer first.
            DoRoomListed(RoomType.RoomsSearch, _roomsSearch);
            _roomsSearch.Clear();

            if (_roomsReadOnly.Count > 0)
            {
                _roomsReadOnly.Sort(new RoomPack.RoomComparatorByEntranceCount());

                DoRoomListed(RoomType.RoomsReadOnly, _roomsReadOnly);
                // The same list object handed to subscribers is cleared right afterwards, so a
                // handler must copy it to keep the rooms.
                _roomsReadOnly.Clear();
            }

            if (_roomsByPlayerNumber.Count > 0)
            {
                _roomsByPlayerNumber.Sort(new RoomPack.RoomComparatorByUsers());

                DoRoomListed(RoomType.RoomsByPlayerNumber, _roomsByPlayerNumber);
                _roomsByPlayerNumber.Clear();
            }

            if (_roomsByRating.Count > 0)
            {
                _roomsByRating.Sort(new RoomPack.RoomComparatorByRaiting());

                DoRoomListed(RoomType.RoomsByRating, _roomsByRating);
                _roomsByRating.Clear();
            }
        }
    }

    private void DoModifiedBlocks(List<BlockInfo> blocks)
    {
        if (null != ModifiedBlocks)
        {
            ModifiedBlocks(blocks);
        }
    }

    private void DoModifiedBlock(BlockInfo block)
    {
        if (null != ModifiedBlock)
        {
            ModifiedBlock(block);
        }
    }

    /// <summary>
    /// Abandons any reconnect in progress and detaches its handlers before notifying listeners.
    /// </summary>
    private void OnConnectionLost()
    {
        _reconnecting = false;
        LoginOk -= OnReconnectionLoginOk;
        RoomJoined -= OnReconnectionRoomJoined;

        if (null != ConnectionLost)
        {
            ConnectionLost();
        }
    }

    private void OnPopupMessage(string message)
    {
        if (null != PopupMessage)
        {
            PopupMessage(message);
        }
    }

    private void OnGraphicsInitializedResponse()
    {
        if (null != GraphicsInitializedResponse)
        {
            GraphicsInitializedResponse();
        }
    }

    /// <summary>
    /// Null events are ignored. The base class sees each event before it is dispatched here, and
    /// event types not listed get no handling in this method.
    /// </summary>
    protected override void OnReceived(ClientGameEvent @event)
    {
        if (null == @event)
        {
            return;
        }

        base.OnReceived(@event);

        sbyte error = @event.GetError();

        switch (@event.EventType)
        {
            case 25: // server rooms list :
                RoomListResponse((RoomlistEvent)@event);
                break;

            case 32: // on other player move
                // The newest camera is stored for players already in Enemies. EnemyMoved is raised
                // even for ids that are not in the map.
                var camera = ((PlayerMoveEvent)@event).getCamera();

                if (Enemies.ContainsKey(camera.playerId))
                {
                    Enemies[camera.playerId].Camera = camera;
                }

                DoEnemyMoved(camera);
                break;

            case 36: // on other player action

                var playerAction = ((PlayerActionEvent)@event).getPlayerAction();

                OnPlayerActioned(playerAction);

                break;

            case 33: // on other player left game

                var playerId = ((PlayerDisconnectedEvent)@event).getEnemyId();
                // Removing an id that is not present does nothing, and PlayerLeftRoom is raised
                // anyway.
                Enemies.Remove(playerId);

                DoPlayerLeftRoom(playerId);

                break;


            case 40: //updateBlocks
                GetModifiedBlocks((ModifiedBlocksEvent) @event);
                break;

            case 29: //updateBlock
                DoModifiedBlock(((SetBlockTypeEvent) @event).BlockInfo);
                break;

            case 31: //PLAYER_MOVED_EVENT:
                OnPlayerMovedResponse();
                break;

            case 54: // popup message event
                // The as-casts in these cases skip an event of the wrong class without error,
                // whereas the direct casts in other cases would throw InvalidCastException.
                var popupMessageEvent = @event as PopupMessageEvent;

                if (popupMessageEvent != null)
                {
                    OnPopupMessage(popupMessageEvent.Message);
                }
                break;

            case 38: // graphics inited response
                OnGraphicsInitializedResponse();
                break;

            case 59: //save purchases response
                OnSavePurchasesResponse();
                break;

            case 61: //load purchases response
                var loadPurchases = @event as LoadPurchasesResponseEvent;
                if (loadPurchases != null) OnLoadPurchasesResponse(loadPurchases.Purchases);
                break;
            
            case 57: // update player response
                var updatePlayerInfoResponse = @event as UpdatePlayerInfoResponse;

                if (updatePlayerInfoResponse != null)
                {
                    OnPlayerInfoUpdated(updatePlayerInfoResponse.Player);
                }
                break;

            case 56: // profile updated (no result):
                OnProfileUpdated();
                break;

            case 63: // validate purchase response
                var validatePurchase = @event as ValidatePurchaseResponseEvent;

                if (validatePurchase != null)
                {
                    OnValidatePurchaseResponse(validatePurchase.Status, validatePurchase.Receipt);
                }
                break;

            case 22: // check version response:
                var versionResponse = (CheckVersionResponseEvent)@event;
                if (error == 0)
                {
                    DoCheckVersionOk();
                }
                else
                {
                    var errorMessage = versionResponse.getClientMessage();
                    DoCheckVersionFail(error, errorMessage);
                }
                break;

            case 2:
                var loginResponse = (LoginResponseEvent)@event;

                if (error == 0)
                {
                    // When the name in the response differs from the stored player name, the
                    // stored one is replaced. LoginOk fires before ShouldValidatePurchases is
                    // updated, so LoginOk handlers still see the previous value.
                    PlayerId = loginResponse.LoginId;

                    if (loginResponse.PlayerName != OptionsStorage.PlayerName)
                    {
                        OptionsStorage.SetPlayerName(loginResponse.PlayerName);
                    }

                    DoLoginOk(PlayerId);
                    OptionsStorage.ShouldValidatePurchases = loginResponse.ShouldValidatePurchases;
                }
                else
                {
                    // A failed login ends any reconnect in progress, so its handler is detached
                    // before the failure is reported.
                    _reconnecting = false;
                    LoginOk -= OnReconnectionLoginOk;
                    DoLoginFail(error, ((LoginResponseEvent)@event).Message);
                }

                break;

            case 19: // response on join room request:

                if (error == 0)
                {
                    var responseEvent = (JoinRoomResponseEvent)@event;
                    // A successful join replaces the owner and read-only flags that CreateRoom may
                    // have set, using the values from the server.
                    IsReadOnly = responseEvent.IsReadOnly;
                    IsOwner = responseEvent.IsOwner;

                    DoRoomJoined();
                }
                else
                {
                    DoRoomJoinFailed(error, ((JoinRoomResponseEvent)@event).Message);
                }

                break;

            case 11: // chat message:

                OnChatMsgReceived(((ChatEvent)@event).getChatMessage(), ((ChatEvent)@event).IsSystemMessage);

                break;


            case 15: // create room response:

                if (error == 0)
                {
                    DoCreateRoomOk(((CreateRoomResponseEvent)@event).getUploadToken());
                }
                else
                {
                    DoCreateRoomFailed(error);
                }

                break;

            case 45: // players list (room joined):
                var players = ((PlayersInfoEvent)@event).PlayersInfo;

                // Enemies is updated before subscribers hear of the list. RefreshEnemies only
                // adds, so entries already present are kept and none are removed.
                RefreshEnemies(players);
                DoPlayersListReceived(players);
                break;

            case 46: // new player joined room

                var newPlayerJoinedEvent = (PlayerJoinedRoomEvent)@event;

                // A duplicate join keeps the first PlayerInfo stored, but PlayerJoinedRoom is
                // still raised.
                if (!Enemies.ContainsKey(newPlayerJoinedEvent.Player.Id))
                {
                    Enemies.Add(newPlayerJoinedEvent.Player.Id, newPlayerJoinedEvent.Player);
                }

                DoPlayerJoinedRoom(newPlayerJoinedEvent.Player);

                break;
        }
    }

    protected override void WorkerOnConnectionLost()
    {
        OnConnectionLost();
    }

    /// <summary>
    /// Only one reconnect sequence runs at a time. Every enemy is removed, with PlayerLeftRoom
    /// raised for each; the keys are copied with ToList first because removing from a Dictionary
    /// while enumerating its Keys throws. The chain then runs LoginOk into OnReconnectionLoginOk,
    /// which rejoins, and RoomJoined into OnReconnectionRoomJoined.
    /// </summary>
    protected override void WorkerOnReconnected()
    {
        if (_reconnecting)
        {
            return;
        }

        _reconnecting = true;

        foreach (var enemyKey in Enemies.Keys.ToList())
        {
            Enemies.Remove(enemyKey);

            DoPlayerLeftRoom(enemyKey);
        }

        Logger.LogError(Logger.LogComponents.Transport, "LoginOk += OnReconnectionLoginOk");
        LoginOk += OnReconnectionLoginOk;
        Login();
    }

    /// <summary>
    /// Detaching itself while LoginOk is being raised is allowed, because a C# multicast delegate
    /// invokes the list it had when the call started. The RoomJoined handler is attached before
    /// JoinRoom sends, so the join response cannot arrive before there is a handler.
    /// </summary>
    private void OnReconnectionLoginOk(int i)
    {
        _reconnecting = false;

        Logger.LogError(Logger.LogComponents.Transport, "LoginOk -= OnReconnectionLoginOk");
        LoginOk -= OnReconnectionLoginOk;

        Logger.LogError(Logger.LogComponents.Transport, "RoomJoined += OnReconnectionRoomJoined");
        RoomJoined += OnReconnectionRoomJoined;

        PlayerId = i;

        JoinRoom();
    }

    /// <summary>
    /// Detaches itself so that later ordinary joins do not re-send graphics initialization. It
    /// records whether this is the first location change from the player's current position, then
    /// sends GraphicsInitialized with Vector3.one in the first slot and that position in the
    /// second.
    /// </summary>
    private void OnReconnectionRoomJoined()
    {
        Logger.LogError(Logger.LogComponents.Transport, "RoomJoined -= OnReconnectionRoomJoined");
        RoomJoined -= OnReconnectionRoomJoined;

        Vector3 at;
        float theta;
        MultiplayerGame.Instance.IsPlayerLocationChangedFirstTime = Player.Instance.GetCurrentPositionAndRotation(out at,
            out theta);

        GraphicsInitialized(Vector3.one, at, Vector3.up);
    }
    private void OnSavePurchasesResponse()
    {
        Logger.Log(Logger.LogComponents.InApps, "All purchases saved");
    }

    /// <summary>
    /// The purchases string from event 61 is handed to Account to decode.
    /// </summary>
    private void OnLoadPurchasesResponse(string purchases)
    {
        Account.Instance.DecodePurchases(purchases);
    }

    private void OnValidatePurchaseResponse(int status, string receipt)
    {
        // The integer status from event 63 is cast straight to StoreManager's enum before being
        // passed on with the receipt.
        var validateStatus = (StoreManager.ValidatePurchaseStatus) status;
        StoreManager.Instance.OnValidatePurchase(validateStatus, receipt);
    }

    private void OnProfileUpdated()
    {
        Logger.Log(Logger.LogComponents.ProfileEvents, "Profile updated");
    }

    private void OnPlayerInfoUpdated(PlayerInfo playerInfo)
    {
        if (PlayerInfoUpdated != null)
        {
            PlayerInfoUpdated.Invoke(playerInfo);
        }
    }

    #region Private helpers

    /// <summary>
    /// The prefix increment counts the current packet before the compare. With PacketCount 2, the
    /// first packet makes the count 1 and only accumulates; the second makes it 2, raises
    /// ModifiedBlocks with both packets' blocks, then clears the list and resets the count.
    /// Handlers must copy the list, because it is cleared right after the event.
    /// </summary>
    private void GetModifiedBlocks(ModifiedBlocksEvent ev)
    {
        ModifiedBlockPack pack = ev.Blocks;
        _blocks.AddRange(pack.Blocks);

        if (++_getBlockPacketCount == ev.Blocks.PacketCount)
        {
            DoModifiedBlocks(_blocks);
            _blocks.Clear();
            _getBlockPacketCount = 0;
        }
    }

    /// <summary>
    /// Adds every player in the list except the local PlayerId that is not already in Enemies.
    /// </summary>
    private void RefreshEnemies(List<PlayerInfo> playerList)
    {
        for (int i = 0; i < playerList.Count; i++)
        {
            PlayerInfo playerInfo = playerList[i];

            if (playerInfo.Id == PlayerId)
            {
                continue;
            }

            if (!Enemies.ContainsKey(playerInfo.Id))
            {
                Enemies.Add(playerInfo.Id, playerInfo);
            }
        }
    }

    #endregion
}
