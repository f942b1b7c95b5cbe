using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Runtime.CompilerServices;
using UnityEngine;
using Xunit;

// The multiplayer jobs through the client's own Multiplayer/NetworkWorker/FileHelper against the server stand-in
// (stubs/GameServer) on loopback ports chosen free at run time. The other player is a bare socket speaking
// with the client's own EventFactory and EventParser.
public class MultiplayerTests : IDisposable
{
	// Constants reads the server's address and ports once, so they are set before any test runs.
	internal static class Ports
	{
		public static int Web, Game;

		[ModuleInitializer]
		internal static void Init()
		{
			Web = FreePort();
			Game = FreePort();
			System.Environment.SetEnvironmentVariable("GAME_SERVER", "127.0.0.1");
			System.Environment.SetEnvironmentVariable("GAME_SERVER_WEB_PORT", Web.ToString());
			System.Environment.SetEnvironmentVariable("GAME_SERVER_PORT", Game.ToString());
		}

		static int FreePort()
		{
			var listener = new TcpListener(IPAddress.Loopback, 0);
			listener.Start();
			int port = ((IPEndPoint)listener.LocalEndpoint).Port;
			listener.Stop();
			return port;
		}
	}

	readonly GameServer.Server _server = new GameServer.Server();
	readonly GameServer.MapService _maps;
	readonly Multiplayer _mp = Multiplayer.Instance;

	public MultiplayerTests()
	{
		Host.Reset();
		_server.Start(Ports.Game);
		_maps = new GameServer.MapService(_server);
		_maps.Start(Ports.Web);
		// The client keeps the worker it found first; each test has its own scene.
		typeof(Client).GetField("_worker", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(_mp, null);
		new GameObject("NetworkWorker").AddComponent<NetworkWorker>();
		new GameObject("FileHelper").AddComponent<FileHelper>();
		Host.Frame();
	}

	sealed class QuietProgressBar : ProgressBar
	{
		public override void SetProgress(int value, string text = null) { }
	}

	public void Dispose()
	{
		ProgressBar.SetTestInstance(null);
		_mp.HardDisconnect();
		_server.Stop();
		_maps.Stop();
		Host.Reset();
		Globals.IsMultiplayerMode = false;	// a test that ends in a room leaves it set; the menu's start clears it
	}

	static void Until(Func<bool> done, string what, int seconds = 10)
	{
		var clock = System.Diagnostics.Stopwatch.StartNew();
		while (!done())
		{
			Assert.True(clock.ElapsedMilliseconds < seconds * 1000, "timed out waiting for " + what);
			Host.Frame();
			System.Threading.Thread.Sleep(10);
		}
	}

	int GoOnline(string name)
	{
		bool versionOk = false;
		int id = -1;
		_mp.CheckVersionOk += () => versionOk = true;
		_mp.LoginOk += playerId => id = playerId;
		Assert.True(_mp.Connect("127.0.0.1", _server.Port, 2000));
		_mp.ProcessEvents = true;
		_mp.CheckVersion("GooglePlay", 28);
		Until(() => versionOk, "the version check");
		_mp.Login(name, 0, "2.6", name + "-device");
		Until(() => id > 0, "the login");
		return id;
	}

	// A saved world's two files, packed by the client's FileHelper as it does before the upload.
	static byte[] PackedWorld()
	{
		var world = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "mp-world-" + Guid.NewGuid().ToString("N")));
		Directory.CreateDirectory(Path.Combine(world.FullName, "region"));
		File.WriteAllText(Path.Combine(world.FullName, "level.dat"), "level");
		File.WriteAllText(Path.Combine(world.FullName, "region", "r.0.0.mcr"), "region");
		return File.ReadAllBytes(FileHelper.Instance.CompressMap(world).FullName);
	}

	/// <summary>The other player: a socket that frames the client's own events as NetworkWriter does.</summary>
	sealed class Peer : IDisposable
	{
		readonly TcpClient _tcp = new TcpClient();
		readonly NetworkStream _stream;
		public int Id;

		public Peer(int port, string name)
		{
			_tcp.Connect(IPAddress.Loopback, port);
			_tcp.ReceiveTimeout = 5000;
			_stream = _tcp.GetStream();
			Send(EventFactory.Login(name, 0, "2.6", name + "-device", "pc", "os", "GooglePlay"));
			Id = ((LoginResponseEvent)Expect(GameEvent.S_LOGIN_RESP)).LoginId;
		}

		public void Send(ClientGameEvent ev)
		{
			var body = new MemoryStream();
			int length = ev.Write(new BEBinaryWriter(body));
			var frame = new MemoryStream();
			var writer = new BEBinaryWriter(frame);
			writer.Write(28);
			writer.Write(length);
			writer.Write(body.ToArray(), 0, length);
			_stream.Write(frame.ToArray());
		}

		/// <summary>The next event of that type, parsed by the client's EventParser; keep-alives are passed over.</summary>
		public ClientGameEvent Expect(byte type)
		{
			while (true)
			{
				var prefix = new byte[8];
				_stream.ReadExactly(prefix);
				var body = new byte[(prefix[4] << 24) | (prefix[5] << 16) | (prefix[6] << 8) | prefix[7]];
				_stream.ReadExactly(body);
				var ev = EventParser.Parse(new BEBinaryReader(new MemoryStream(body)));
				if (ev != null && ev.EventType == type)
					return ev;
			}
		}

		/// <summary>Creates a room holding the world and enters it.</summary>
		public void HostRoom(GameServer.Server server, string room, string password, byte[] world)
		{
			Send(EventFactory.CreateRoom(Id, room, password, false));
			Assert.True(server.StoreWorld(((CreateRoomResponseEvent)Expect(GameEvent.S_CREATE_ROOM_RESP)).getUploadToken(), world));
			Send(EventFactory.GraphicsInited(Id, Vector3.one, new Vector3(0.5f, 70f, 0.5f), Vector3.up));
			Expect(GameEvent.S_PLAYER_GRAPHICS_INITED_RESP);
		}

		public void Dispose() => _tcp.Close();
	}

	// The client joins the peer's room and enters it; returns the players it was told of.
	List<PlayerInfo> EnterPeersRoom(Peer peer)
	{
		peer.HostRoom(_server, "Castle", "", PackedWorld());
		bool joined = false;
		List<PlayerInfo> players = null;
		_mp.RoomJoined += () => joined = true;
		_mp.PlayersListReceived += list => players = list;
		_mp.JoinRoom("Castle", null);
		Until(() => joined, "the join");
		_mp.GraphicsInitialized(Vector3.one, new Vector3(0.5f, 70f, 0.5f), Vector3.up);
		Until(() => players != null, "the players in the room");
		return players;
	}

	[Fact]
	public void EnteringANameGoesOnlineWithAPlayerId()
	{
		int id = GoOnline("Alice");

		Assert.True(id > 0);
		Assert.Equal(id, _mp.PlayerId);
	}

	[Fact]
	public void CreatingARoomUploadsTheSavedWorldForJoiners()
	{
		GoOnline("Alice");
		string token = null;
		bool uploaded = false;
		_mp.CreateRoomOk += t => token = t;
		FileHelper.Instance.FileUploadOk += () => uploaded = true;
		byte[] world = PackedWorld();
		// The upload reports its progress to the menu's bar; here a bar that shows nothing, never woken.
		var bar = new GameObject("ProgressBar");
		bar.SetActive(false);
		ProgressBar.SetTestInstance(bar.AddComponent<QuietProgressBar>());
		_mp.CreateRoom("Castle", "secret", false);
		Until(() => token != null, "the upload token");
		var archive = new FileInfo(Path.Combine(OptionsStorage.PersistentDataPath, "Upload", "game.tar.gz"));
		File.WriteAllBytes(archive.FullName, world);
		FileHelper.Instance.UploadMapfile(archive, token);
		Until(() => uploaded, "the upload's OK");

		Assert.Equal(world, _server.GetWorld(1));
		Assert.True(_mp.IsOwner);
	}

	[Fact]
	public void RoomsAreListedAndFoundByName()
	{
		using var peer = new Peer(_server.Port, "Bob");
		peer.HostRoom(_server, "Castle", "secret", PackedWorld());
		GoOnline("Alice");
		List<RoomPack> listed = null, found = null;
		_mp.RoomListed += (type, rooms) => { if (type == RoomType.RoomsByPlayerNumber) listed = rooms.ToList(); };
		_mp.SearchRoomListed += rooms => found = rooms.ToList();
		_mp.ListRooms(RoomType.RoomsByPlayerNumber, 0);
		_mp.ListRooms(RoomType.RoomsReadOnly, 0);
		_mp.ListRooms(RoomType.RoomsByRating, 0);
		_mp.RoomSearch("cast", 0);
		Until(() => listed != null && found != null, "the room lists");

		Assert.Equal("Castle", Assert.Single(listed).Name);
		Assert.True(listed[0].HasPassword);
		Assert.Equal("Castle", Assert.Single(found).Name);
	}

	[Fact]
	public void AWrongPasswordIsRefused()
	{
		using var peer = new Peer(_server.Port, "Bob");
		peer.HostRoom(_server, "Castle", "secret", PackedWorld());
		GoOnline("Alice");
		sbyte error = 0;
		_mp.RoomJoinFailed += (code, message) => error = code;
		_mp.JoinRoom("Castle", "wrong");
		Until(() => error != 0, "the refusal");

		Assert.Equal(-3, error);
	}

	[Fact]
	public void JoiningWithThePasswordDownloadsTheWorldAndEntersWithTheOthers()
	{
		using var peer = new Peer(_server.Port, "Bob");
		byte[] world = PackedWorld();
		peer.HostRoom(_server, "Castle", "secret", world);
		GoOnline("Alice");
		bool joined = false, entered = false;
		FileInfo downloaded = null;
		List<PlayerInfo> players = null;
		_mp.RoomJoined += () => joined = true;
		_mp.GraphicsInitializedResponse += () => entered = true;
		_mp.PlayersListReceived += list => players = list;
		FileHelper.Instance.DownloadFileCompleted += file => downloaded = file;
		_mp.JoinRoom("Castle", "secret");
		Until(() => joined, "the join");
		bool accessError = false;
		FileHelper.Instance.DownLoadMapFile(1, ref accessError);
		Until(() => downloaded != null, "the world's download");
		byte[] archive = File.ReadAllBytes(downloaded.FullName);
		var level = FileHelper.Instance.DecompressMap(downloaded);
		_mp.GraphicsInitialized(Vector3.one, new Vector3(0.5f, 70f, 0.5f), Vector3.up);
		Until(() => entered && players != null, "the room");

		Assert.Equal(world, archive);
		Assert.True(File.Exists(Path.Combine(level.FullName, "region", "r.0.0.mcr")));
		Assert.Equal("Bob", Assert.Single(players).Name);
		Assert.Equal(_mp.PlayerId, ((PlayerJoinedRoomEvent)peer.Expect(GameEvent.SB_PLAYER_JOINED_ROOM)).Player.Id);
	}

	[Fact]
	public void ABlockPlacedByOneAppearsForTheOther()
	{
		using var peer = new Peer(_server.Port, "Bob");
		GoOnline("Alice");
		EnterPeersRoom(peer);
		BlockInfo received = null;
		_mp.ModifiedBlock += block => received = block;

		_mp.SetBlock(new Vector3i(18, 40, -3), 5, 0, 0, 0);
		var atPeer = ((SetBlockTypeEvent)peer.Expect(GameEvent.S_SET_BLOCK_TYPE)).BlockInfo;
		peer.Send(EventFactory.BlockType(peer.Id, 2, 41, 13, 1, -1, 0, 5, 0, 0));
		Until(() => received != null, "the peer's block");

		Assert.Equal((18, 40, -3, 5), ((atPeer.chunkX << 4) + atPeer.x, (int)atPeer.y, (atPeer.chunkZ << 4) + atPeer.z, atPeer.blockType));
		Assert.Equal((18, 41, -3, 0), ((received.chunkX << 4) + received.x, (int)received.y, (received.chunkZ << 4) + received.z, received.blockType));
	}

	[Fact]
	public void MovesAreSeenAtTheEnginePositionOfTheMover()
	{
		using var peer = new Peer(_server.Port, "Bob");
		GoOnline("Alice");
		EnterPeersRoom(peer);
		MultiplayerCamera seen = null;
		_mp.EnemyMoved += camera => seen = camera;

		// On the wire a position is in the saved world's convention, as Player.GetCurrentPositionAndRotation gives it.
		var engine = new Vector3(-12f, 65f, 30f);
		peer.Send(EventFactory.Move(peer.Id, new Vector3(0.5f - engine.x, engine.y, engine.z + 0.5f), Vector3.forward, Vector3.up));
		Until(() => seen != null, "the peer's move");
		_mp.MyLocationChanged(new Vector3(1f, 66f, 2f), Vector3.forward);

		Assert.Equal(peer.Id, seen.playerId);
		Assert.Equal(engine, seen.at);
		Assert.Equal(_mp.PlayerId, ((PlayerMoveEvent)peer.Expect(GameEvent.S_PLAYER_MOVE)).getCamera().playerId);
	}

	[Fact]
	public void ChatArrivesAtBothWithTheSendersName()
	{
		using var peer = new Peer(_server.Port, "Bob");
		GoOnline("Alice");
		EnterPeersRoom(peer);
		var lines = new List<string>();
		_mp.ChatMsgReceived += (text, system) => lines.Add(text);

		_mp.SendChatMessage("[FFFFFF]hello");
		Until(() => lines.Count == 1, "the chat line");

		Assert.Equal("Alice> [FFFFFF]hello", lines[0]);
		var atPeer = (ChatEvent)peer.Expect(GameEvent.SB_CHAT_MSG);
		if (atPeer.IsSystemMessage) atPeer = (ChatEvent)peer.Expect(GameEvent.SB_CHAT_MSG); // Alice's "joined" line
		Assert.Equal("Alice> [FFFFFF]hello", atPeer.getChatMessage());
	}

	[Fact]
	public void PlayersListHasTheOtherAndLosesHimWhenHeLeaves()
	{
		var peer = new Peer(_server.Port, "Bob");
		GoOnline("Alice");
		EnterPeersRoom(peer);
		Assert.Equal("Bob", _mp.Enemies[peer.Id].Name);
		int left = 0;
		_mp.PlayerLeftRoom += id => left = id;

		peer.Dispose();
		Until(() => left != 0, "the leave");

		Assert.Equal(peer.Id, left);
		Assert.Empty(_mp.Enemies);
	}

	// The players list that comes while the menu holds the events back (the world's download) reaches the room when they flow again.
	[Fact]
	public void PlayersListHeldBackDuringTheLoadReachesTheRoom()
	{
		using var peer = new Peer(_server.Port, "Bob");
		GoOnline("Alice");
		peer.HostRoom(_server, "Castle", "", PackedWorld());
		bool joined = false;
		_mp.RoomJoined += () => joined = true;
		_mp.JoinRoom("Castle", null);
		Until(() => joined, "the join");
		_mp.ProcessEvents = false;
		var worker = (NetworkWorker)typeof(Client).GetField("_worker", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(_mp);
		_mp.GraphicsInitialized(Vector3.one, new Vector3(0.5f, 70f, 0.5f), Vector3.up);
		Until(() => worker.PlayerInfos != null, "the held-back players list");
		_mp.ProcessEvents = true;

		Assert.Equal("Bob", _mp.Enemies[peer.Id].Name);
	}

	// Job 1 and its save, then back in the menu; the data folder.
	static string SavedWorldInTheMenu()
	{
		string data = GameSceneTests.StartWorld(false);
		Host.Execute("click UI/_menuButton");
		Host.Execute("click " + GameSceneTests.WhenShown("UI/Camera/Panel/GameMenuWndPrefab(Clone)/QuitBtn"));
		GameSceneTests.WhenShown("UIRoot/Anchor/MainMenu/MainButtonsAnchor/MultiPlayerButton");
		return data;
	}

	// Online, the frames keep pace with real time: the menu's pings wait 5 s of game time for their answer.
	static string Shown(string path)
	{
		Until(() => Host.Find(path)?.activeInHierarchy == true, path, 30);
		return path;
	}

	static void OnlineFromTheMenu(string name)
	{
		OptionsStorage.PlayerName = name;	// as saved by the name prompt of an earlier start
		Host.Execute("click UIRoot/Anchor/MainMenu/MainButtonsAnchor/MultiPlayerButton");
		Shown("UIRoot/Anchor/MultiPlayerWndPrefab(Clone)/OnlineList");
	}

	// Going online with no server listening: the menu shows the connection error and the game goes on, a second tap
	// the same (the failed connect's callback had ended the process).
	[Fact]
	public void GoingOnlineWithNoServerShowsTheConnectionError()
	{
		_server.Stop();
		try
		{
			System.Environment.SetEnvironmentVariable("GAME_DATA_DIR", Path.Combine(Path.GetTempPath(), "offline-test-" + Guid.NewGuid().ToString("N")));
			OptionsStorage._persistentDataPath = null;
			Host.Reset();
			Program.RegisterScenes();
			OptionsStorage.EulaAccepted = true;
			OptionsStorage.PlayerName = "Alice";
			Application.LoadLevel("Menu");
			for (int tap = 0; tap < 2; tap++)
			{
				Host.Execute("click " + Shown("UIRoot/Anchor/MainMenu/MainButtonsAnchor/MultiPlayerButton"));
				Assert.Equal("ErrorConnection", Host.Find(Shown("UIRoot/Anchor/MainMenu/MessageWndPrefab(Clone)/TextLabel")).GetComponent<UILabel>().text);
				Host.Execute("click UIRoot/Anchor/MainMenu/MessageWndPrefab(Clone)/OkButton");
			}
		}
		finally
		{
			GameSceneTests.End();
		}
	}

	// Job 5 through Program's scenes: Alice uploads her world as the password room "Castle" and plays in it; Bob
	// comes in. Her connection is reset: she logs in again and rejoins the room with its password, seen by Bob.
	[Fact]
	public void TheOwnerOfAPasswordRoomRejoinsItAfterADrop()
	{
		try
		{
			SavedWorldInTheMenu();
			OnlineFromTheMenu("Alice");
			Host.Execute("click UIRoot/Anchor/MultiPlayerWndPrefab(Clone)/CreateRoomButton");
			Host.Execute("type " + Shown("UIRoot/Anchor/CreateRoomWndPrefab(Clone)/Input") + " Castle");
			Host.Execute("type UIRoot/Anchor/CreateRoomWndPrefab(Clone)/PasswordInput secret");
			Host.Execute("click UIRoot/Anchor/CreateRoomWndPrefab(Clone)/OkButton");
			Until(() => _mp.GraphicsInnited && Application.loadedLevelName == "Game", "Alice in her room", 60);
			using var peer = new Peer(_server.Port, "Bob");
			peer.Send(EventFactory.JoinRoom(peer.Id, "Castle", "secret"));
			peer.Expect(GameEvent.S_JOIN_ROOM_RESP);
			peer.Send(EventFactory.GraphicsInited(peer.Id, Vector3.one, new Vector3(0.5f, 70f, 0.5f), Vector3.up));
			int owner = ((PlayersInfoEvent)peer.Expect(GameEvent.S_PLAYERS_INFO)).PlayersInfo.Single().Id;
			Until(() => _mp.Enemies.ContainsKey(peer.Id), "Bob at Alice's");

			// The server's end of Alice's connection is reset, as a dropped network does.
			var players = (List<GameServer.Player>)typeof(GameServer.Server).GetField("_players", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(_server);
			players.Single(p => p.Id == owner).Tcp.Client.Close(0);
			Assert.Equal(owner, ((PlayerDisconnectedEvent)peer.Expect(GameEvent.S_PLAYER_DISCONNECTED)).getEnemyId());
			Until(() => _mp.Enemies.ContainsKey(peer.Id) && _mp.PlayerId != owner, "Alice back in the room");

			var back = ((PlayerJoinedRoomEvent)peer.Expect(GameEvent.SB_PLAYER_JOINED_ROOM)).Player;
			Assert.Equal((_mp.PlayerId, "Alice"), (back.Id, back.Name));
		}
		finally
		{
			GameSceneTests.End();
		}
	}

	// Job 5, Bob's side: a player who never saved a world joins Alice's password room, leaves it, likes it and saves
	// the downloaded world under a name of his own: Single player lists it.
	[Fact]
	public void AJoinerSavesTheDownloadedWorldUnderHisName()
	{
		try
		{
			var saved = new DirectoryInfo(Path.Combine(SavedWorldInTheMenu(), "Saved"));
			using var peer = new Peer(_server.Port, "Alice");
			peer.HostRoom(_server, "Castle", "secret", File.ReadAllBytes(FileHelper.Instance.CompressMap(saved.GetDirectories("TestWorld", SearchOption.AllDirectories).Single()).FullName));
			saved.Delete(true);
			OnlineFromTheMenu("Bob");
			Host.Execute("click " + Shown("UIRoot/Anchor/MultiPlayerWndPrefab(Clone)/OnlineList/Table/00000"));
			Host.Execute("type " + Shown("UIRoot/Anchor/InputWndPrefab(Clone)/Input") + " secret");
			Host.Execute("click UIRoot/Anchor/InputWndPrefab(Clone)/OkButton");
			Until(() => _mp.GraphicsInnited && Application.loadedLevelName == "Game" && ProgressBar.Instance == null, "Bob in the room", 60);
			Host.Execute("click UI/_menuButton");
			Host.Execute("click " + Shown("UI/Camera/Panel/GameMenuWndPrefab(Clone)/QuitBtn"));
			Host.Execute("click " + Shown("UI/Camera/Panel/DialogWndPrefab(Clone)/OkButton"));
			Host.Execute("type " + Shown("UI/Camera/Panel/InputWndPrefab(Clone)/Input") + " BobCastle");
			Host.Execute("click UI/Camera/Panel/InputWndPrefab(Clone)/OkButton");
			Host.Execute("click " + Shown("UIRoot/Anchor/MainMenu/SinglePlayerButton"));

			Assert.Equal("BobCastle", Host.Find(Shown("UIRoot/Anchor/SinglePlayerWndPrefab(Clone)/_savedGamesUITable/00000/Label")).GetComponent<UILabel>().text);
			Assert.True(File.Exists(Path.Combine(saved.FullName, "Creative", "BobCastle", "level.dat")));
		}
		finally
		{
			GameSceneTests.End();
		}
	}

	// A declined overwrite leaves the menu holding that local world; a room joined afterwards is still its download.
	[Fact]
	public void AJoinerAfterADeclinedOverwritePlaysTheDownloadedWorld()
	{
		try
		{
			var saved = new DirectoryInfo(Path.Combine(SavedWorldInTheMenu(), "Saved"));
			using var peer = new Peer(_server.Port, "Alice");
			peer.HostRoom(_server, "Castle", "secret", File.ReadAllBytes(FileHelper.Instance.CompressMap(saved.GetDirectories("TestWorld", SearchOption.AllDirectories).Single()).FullName));
			Host.Execute("click " + Shown("UIRoot/Anchor/MainMenu/SinglePlayerButton"));
			Host.Execute("click " + Shown("UIRoot/Anchor/SinglePlayerWndPrefab(Clone)/_newGameButton"));
			Host.Execute("type " + Shown("UIRoot/Anchor/NewGameWndPrefab(Clone)/Input") + " TestWorld");
			Host.Execute("click UIRoot/Anchor/NewGameWndPrefab(Clone)/CreativeChkBx");
			Host.Execute("click UIRoot/Anchor/NewGameWndPrefab(Clone)/OkButton");
			Host.Execute("click " + Shown("UIRoot/Anchor/DialogWndPrefab(Clone)/CancelButton"));
			Host.Execute("click " + Shown("UIRoot/Anchor/SinglePlayerWndPrefab(Clone)/_backButton"));
			Shown("UIRoot/Anchor/MainMenu/MainButtonsAnchor/MultiPlayerButton");
			OnlineFromTheMenu("Bob");
			Host.Execute("click " + Shown("UIRoot/Anchor/MultiPlayerWndPrefab(Clone)/OnlineList/Table/00000"));
			Host.Execute("type " + Shown("UIRoot/Anchor/InputWndPrefab(Clone)/Input") + " secret");
			Host.Execute("click UIRoot/Anchor/InputWndPrefab(Clone)/OkButton");
			Until(() => _mp.GraphicsInnited && Application.loadedLevelName == "Game" && ProgressBar.Instance == null, "Bob in the room", 60);

			Assert.Contains("Downloaded", Globals.SavedGame.Path.FullName);
		}
		finally
		{
			GameSceneTests.End();
		}
	}

	// The server stops while Alice plays in her room: the game tries to reconnect, gives up and shows the save prompt.
	[Fact]
	public void TheGameShowsTheSavePromptWhenTheServerStops()
	{
		try
		{
			SavedWorldInTheMenu();
			OnlineFromTheMenu("Alice");
			Host.Execute("click UIRoot/Anchor/MultiPlayerWndPrefab(Clone)/CreateRoomButton");
			Host.Execute("type " + Shown("UIRoot/Anchor/CreateRoomWndPrefab(Clone)/Input") + " Castle");
			Host.Execute("click UIRoot/Anchor/CreateRoomWndPrefab(Clone)/OkButton");
			Until(() => _mp.GraphicsInnited && Application.loadedLevelName == "Game", "Alice in her room", 60);

			_server.Stop();

			Assert.Equal("ErrorConnectionLost", Host.Find(Shown("UI/Camera/Panel/InputWndPrefab(Clone)/Message")).GetComponent<UILabel>().text);
		}
		finally
		{
			GameSceneTests.End();
		}
	}
}
