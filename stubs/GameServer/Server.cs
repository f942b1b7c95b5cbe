// Stand-in for the game's multiplayer server: the game protocol over TCP, written from the client's
// code alone (Multiplayer, NetworkWorker, EventFactory, ObjectCodec, the *Event parsers, MainMenu,
// MultiplayerGame). Players, rooms, modified blocks and uploaded worlds live in memory.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace GameServer
{
	public sealed class Player
	{
		readonly object _sendLock = new object();

		public Player(TcpClient tcp)
		{
			Tcp = tcp;
			Stream = tcp.GetStream();
		}

		public TcpClient Tcp { get; }
		public NetworkStream Stream { get; }
		public int Id;
		public string Name;
		public short Skin;
		public string DeviceId;
		public Room Room;
		/// <summary>Set by the client's "graphics inited" (37); before it the client drops or cannot take room events.</summary>
		public bool InScene;
		/// <summary>The camera record (40 bytes) the others get in 45/46.</summary>
		public byte[] Camera = new byte[40];

		public void Send(byte type, sbyte error = 0, byte[] data = null)
		{
			var frame = Codec.Encode(type, error, data);
			lock (_sendLock)
			{
				try
				{
					Stream.Write(frame, 0, frame.Length);
				}
				catch (Exception)
				{
					Tcp.Close();
				}
			}
		}
	}

	public sealed class Room
	{
		public int Id;
		public string Name;
		public string Password;
		public bool ReadOnly;
		public string OwnerDevice;
		public string UploadToken;
		/// <summary>The uploaded game.tar.gz; the room is listed and joinable once it is here.</summary>
		public byte[] World;
		public int Entrances;
		public int Rating;
		public readonly List<Player> Players = new List<Player>();
		/// <summary>Blocks placed or broken since the upload, by world position: the 12-byte BlockInfo.</summary>
		public readonly Dictionary<(int, int, int), byte[]> Blocks = new Dictionary<(int, int, int), byte[]>();
	}

	public sealed class Server
	{
		/// <summary>SearchWnd asks for the next page when a page held 50 rooms.</summary>
		const int PageSize = 50;
		const short MaxUsers = 16;
		/// <summary>The build number the client sends with its version check (MainMenu: CheckVersion("GooglePlay", 28)).</summary>
		const int CurrentBuild = 28;
		const int BlocksPerPacket = 400;

		readonly object _gate = new object();
		readonly List<Player> _players = new List<Player>();
		readonly List<Room> _rooms = new List<Room>();
		int _lastPlayerId;
		int _lastRoomId;
		TcpListener _listener;
		volatile bool _running;

		public int Port => ((IPEndPoint)_listener.LocalEndpoint).Port;

		public void Start(int port)
		{
			_listener = new TcpListener(IPAddress.Loopback, port);
			_listener.Start();
			_running = true;
			new Thread(AcceptLoop) { IsBackground = true }.Start();
			new Thread(KeepAliveLoop) { IsBackground = true }.Start();
		}

		public void Stop()
		{
			_running = false;
			_listener.Stop();
			lock (_gate)
				foreach (var player in _players.ToList())
					player.Tcp.Close();
		}

		#region Map service

		/// <summary>Stores the world uploaded with the token that 15 gave; the room gets listed.</summary>
		public bool StoreWorld(string token, byte[] archive)
		{
			lock (_gate)
			{
				var room = _rooms.FirstOrDefault(r => r.UploadToken != null && r.UploadToken == token);
				if (room == null) return false;
				room.World = archive;
				room.UploadToken = null;
				Log("world of room " + room.Id + " '" + room.Name + "' stored, " + archive.Length + " bytes");
				return true;
			}
		}

		public byte[] GetWorld(int roomId)
		{
			lock (_gate)
				return _rooms.FirstOrDefault(r => r.Id == roomId)?.World;
		}

		#endregion

		void AcceptLoop()
		{
			while (_running)
			{
				TcpClient tcp;
				try
				{
					tcp = _listener.AcceptTcpClient();
				}
				catch (Exception)
				{
					return;
				}
				tcp.NoDelay = true;
				tcp.SendTimeout = 2000;
				new Thread(() => Serve(tcp)) { IsBackground = true }.Start();
			}
		}

		/// <summary>The client's reader drops the connection after 2 s without data, so every client gets a
		/// ping response (48) well within that; the client only notes it as a ping answer.</summary>
		void KeepAliveLoop()
		{
			while (_running)
			{
				Thread.Sleep(700);
				List<Player> players;
				lock (_gate)
					players = _players.ToList();
				foreach (var player in players)
					player.Send(48);
			}
		}

		void Serve(TcpClient tcp)
		{
			var player = new Player(tcp);
			lock (_gate)
				_players.Add(player);
			Log("connection from " + tcp.Client.RemoteEndPoint);
			try
			{
				Frame frame;
				while ((frame = Codec.Read(player.Stream)) != null)
				{
					try
					{
						Handle(player, frame);
					}
					catch (Exception e) when (e is IndexOutOfRangeException || e is ArgumentException)
					{
						Log("malformed event " + frame.Type + " from player " + player.Id + ": " + e.Message);
					}
				}
			}
			catch (Exception e) when (e is IOException || e is ObjectDisposedException || e is InvalidDataException)
			{
			}
			finally
			{
				lock (_gate)
				{
					Leave(player);
					_players.Remove(player);
				}
				tcp.Close();
				Log("player " + player.Id + " '" + player.Name + "' disconnected");
			}
		}

		void Handle(Player player, Frame frame)
		{
			var r = new PayloadReader(frame.Data);
			if (frame.Type == 37)
			{
				// The joining client turns its event processing back on just after sending 37; what
				// arrives before that is dropped, so the answer waits a moment.
				Thread.Sleep(100);
			}
			lock (_gate)
			{
				if (player.Id == 0 && frame.Type != 21 && frame.Type != 1)
					return;
				switch (frame.Type)
				{
					case 21:
						r.Latin1();
						player.Send(22, (sbyte)(r.Int32() >= CurrentBuild ? 0 : -1));
						break;
					case 1:
						Login(player, r);
						break;
					case 24:
						ListRooms(player, r.Byte(), r.Int32());
						break;
					case 51:
						var text = r.Latin1() ?? string.Empty;
						SendRooms(player, 0, Listed().Where(room => room.Name.Contains(text, StringComparison.OrdinalIgnoreCase))
							.OrderByDescending(room => room.Players.Count), r.Int32());
						break;
					case 14:
						CreateRoom(player, r.Latin1(), r.Latin1(), r.Byte() == 1);
						break;
					case 18:
						JoinRoom(player, r.Latin1(), r.Latin1());
						break;
					case 37:
						EnterScene(player, r);
						break;
					case 30:
						Move(player, frame.Data);
						break;
					case 27:
						SetBlock(player, frame.Data);
						break;
					case 34:
						r.Int32();
						var action = new PayloadWriter();
						action.Int32(player.Id);
						action.Byte(r.Byte());
						SendToOthers(player, 36, action.ToArray());
						break;
					case 10:
						Chat(player, Encoding.UTF8.GetString(frame.Data));
						break;
					case 47:
						player.Send(48);
						break;
					case 49:
					case 50:
						if (player.Room != null)
							player.Room.Rating += frame.Type == 49 ? 1 : -1;
						break;
					case 52:
						ReportAbuse(player, r.Int32(), r.Latin1());
						break;
					case 55:
						UpdateProfile(player, r.Latin1(), r.Int16());
						break;
					default:
						Log("event " + frame.Type + " from player " + player.Id + " not handled");
						break;
				}
			}
		}

		void Login(Player player, PayloadReader r)
		{
			var name = r.Latin1();
			var skin = r.Int16();
			r.Latin1();
			var deviceId = r.Latin1();
			if (string.IsNullOrEmpty(name))
			{
				var error = new PayloadWriter();
				error.Int64(0);
				error.Byte(0);
				error.Int16(0);
				player.Send(2, -8, error.ToArray());
				return;
			}
			// The client reads player names char by char as UTF-8: only ASCII goes back.
			player.Name = new string(name.Select(c => c < 128 ? c : '?').ToArray());
			player.Skin = skin;
			player.DeviceId = deviceId;
			if (player.Id == 0)
				player.Id = ++_lastPlayerId;
			var w = new PayloadWriter();
			w.Int32(player.Id);
			w.Str(player.Name);
			w.Bool(true);
			player.Send(2, 0, w.ToArray());
			Log("player " + player.Id + " '" + player.Name + "' logged in");
		}

		IEnumerable<Room> Listed()
		{
			return _rooms.Where(room => room.World != null);
		}

		void ListRooms(Player player, byte type, int fromIndex)
		{
			switch (type)
			{
				case 1:
					SendRooms(player, type, Listed().OrderByDescending(room => room.Players.Count), fromIndex);
					break;
				case 3:
					SendRooms(player, type, Listed().OrderByDescending(room => room.Rating), fromIndex);
					break;
				case 4:
					SendRooms(player, type, Listed().Where(room => room.ReadOnly).OrderByDescending(room => room.Entrances), fromIndex);
					break;
			}
		}

		void SendRooms(Player player, byte sortType, IEnumerable<Room> rooms, int fromIndex)
		{
			var all = rooms.ToList();
			var w = new PayloadWriter();
			w.Int32(0);
			w.Int32(1);
			w.Int16((short)all.Count);
			w.Byte(sortType);
			foreach (var room in all.Skip(Math.Max(fromIndex, 0)).Take(PageSize))
			{
				w.Int32(room.Id);
				w.Str(room.Name);
				w.Bool(room.Password.Length > 0);
				w.Int16((short)room.Players.Count);
				w.Int16(MaxUsers);
				w.Int32(room.Entrances);
				w.Int32(room.Rating);
				w.Bool(room.ReadOnly);
			}
			player.Send(25, 0, w.ToArray());
		}

		void CreateRoom(Player player, string name, string password, bool readOnly)
		{
			sbyte error = 0;
			if (string.IsNullOrEmpty(name))
				error = -4;
			else if (name.Any(c => c >= 128))
				error = -8;
			else if (_rooms.Any(room => string.Equals(room.Name, name, StringComparison.OrdinalIgnoreCase)))
				error = -3;
			if (error != 0)
			{
				player.Send(15, error);
				return;
			}
			Leave(player);
			var created = new Room
			{
				Id = ++_lastRoomId,
				Name = name,
				Password = password ?? string.Empty,
				ReadOnly = readOnly,
				OwnerDevice = player.DeviceId,
				UploadToken = Guid.NewGuid().ToString("N"),
			};
			_rooms.Add(created);
			created.Players.Add(player);
			player.Room = created;
			player.Send(15, 0, Encoding.UTF8.GetBytes(created.UploadToken));
			Log("player " + player.Id + " created room " + created.Id + " '" + name + "'");
		}

		void JoinRoom(Player player, string name, string password)
		{
			var room = Listed().FirstOrDefault(candidate => candidate.Name == name);
			sbyte error = 0;
			if (room == null)
				error = -1;
			else if (room.Password.Length > 0 && password != room.Password)
				error = -3;
			else if (room.Players.Count >= MaxUsers && !room.Players.Contains(player))
				error = -2;
			if (error != 0)
			{
				player.Send(19, error);
				Log("player " + player.Id + " refused room '" + name + "': " + error);
				return;
			}
			Leave(player);
			room.Players.Add(player);
			room.Entrances++;
			player.Room = room;
			var w = new PayloadWriter();
			w.Bool(player.DeviceId == room.OwnerDevice);
			w.Bool(room.ReadOnly);
			player.Send(19, 0, w.ToArray());
			Log("player " + player.Id + " joined room " + room.Id + " '" + room.Name + "'");
		}

		void EnterScene(Player player, PayloadReader r)
		{
			var room = player.Room;
			if (room == null)
				return;
			// 37 carries (1,1,1) in the "at" slot and the player's position in the "eye" slot: the record
			// the others get has them the other way round, like every move (30).
			r.Int32();
			var at = r.Bytes(12);
			var eye = r.Bytes(12);
			var camera = new PayloadWriter();
			camera.Int32(player.Id);
			camera.Bytes(eye);
			camera.Bytes(at);
			camera.Bytes(new byte[12]);
			player.Camera = camera.ToArray();
			player.InScene = true;

			player.Send(38);
			var others = new PayloadWriter();
			foreach (var other in room.Players.Where(p => p != player && p.InScene))
				WritePlayerInfo(others, other);
			player.Send(45, 0, others.ToArray());
			var blocks = room.Blocks.Values.ToList();
			var packetCount = Math.Max(1, (blocks.Count + BlocksPerPacket - 1) / BlocksPerPacket);
			for (var i = 0; i < packetCount; i++)
			{
				var w = new PayloadWriter();
				w.Int32(i);
				w.Int32(packetCount);
				foreach (var block in blocks.Skip(i * BlocksPerPacket).Take(BlocksPerPacket))
					w.Bytes(block);
				player.Send(40, 0, w.ToArray());
			}

			var joined = new PayloadWriter();
			WritePlayerInfo(joined, player);
			SendToOthers(player, 46, joined.ToArray());
			SendToOthers(player, 11, ChatPayload(1, player.Name, string.Empty));
		}

		/// <summary>Positions are relayed as sent. On the wire a position is in the saved world's convention
		/// (level.dat Player/Pos: x = 0.5 - engine x, z = engine z + 0.5, Level.cs), which the client's
		/// decoder (ObjectCodec.decode) turns back into engine coordinates.</summary>
		void Move(Player player, byte[] camera)
		{
			if (player.Room == null || camera.Length != 40)
				return;
			var w = new PayloadWriter();
			w.Int32(player.Id);
			w.Bytes(camera.Skip(4).ToArray());
			player.Camera = w.ToArray();
			player.Send(31);
			SendToOthers(player, 32, player.Camera);
		}

		void SetBlock(Player player, byte[] data)
		{
			var room = player.Room;
			if (room == null || data.Length < 12)
				return;
			if (room.ReadOnly && player.DeviceId != room.OwnerDevice)
			{
				player.Send(54, 0, PopupPayload(1, string.Empty));
				return;
			}
			var r = new PayloadReader(data);
			int x = r.Int16(), y = r.Int16(), z = r.Int16(), chunkX = r.Int16(), chunkZ = r.Int16();
			var block = data.Take(12).ToArray();
			room.Blocks[((chunkX << 4) + x, y, (chunkZ << 4) + z)] = block;
			Log("player " + player.Id + " set block (" + ((chunkX << 4) + x) + ", " + y + ", " + ((chunkZ << 4) + z) + ") to " + block[10]);
			SendToOthers(player, 29, block);
		}

		void Chat(Player player, string text)
		{
			if (player.Room == null)
				return;
			var payload = ChatPayload(0, player.Name, player.Name + "> " + text);
			foreach (var member in player.Room.Players.Where(p => p.InScene))
				member.Send(11, 0, payload);
		}

		void ReportAbuse(Player player, int accusedId, string text)
		{
			var accused = _players.FirstOrDefault(p => p.Id == accusedId);
			Log("player " + player.Id + " reports player " + accusedId + ": " + text);
			player.Send(54, 0, PopupPayload(2, accused?.Name ?? string.Empty));
		}

		void UpdateProfile(Player player, string name, short skin)
		{
			if (!string.IsNullOrEmpty(name))
				player.Name = new string(name.Select(c => c < 128 ? c : '?').ToArray());
			player.Skin = skin;
			player.Send(56);
			var w = new PayloadWriter();
			w.Int32(player.Id);
			w.Str(player.Name);
			w.Int16(player.Skin);
			SendToOthers(player, 57, w.ToArray());
		}

		/// <summary>Takes the player out of its room; the others see it leave (33 and a "left" line).</summary>
		void Leave(Player player)
		{
			var room = player.Room;
			if (room == null)
				return;
			if (player.InScene)
			{
				var w = new PayloadWriter();
				w.Int32(player.Id);
				SendToOthers(player, 33, w.ToArray());
				SendToOthers(player, 11, ChatPayload(3, player.Name, string.Empty));
			}
			room.Players.Remove(player);
			player.Room = null;
			player.InScene = false;
		}

		void SendToOthers(Player player, byte type, byte[] data)
		{
			if (player.Room == null)
				return;
			foreach (var other in player.Room.Players.Where(p => p != player && p.InScene))
				other.Send(type, 0, data);
		}

		static void WritePlayerInfo(PayloadWriter w, Player player)
		{
			w.Int32(player.Id);
			w.Str(player.Name);
			w.Int16(player.Skin);
			w.Bytes(player.Camera);
		}

		static byte[] ChatPayload(byte kind, string senderName, string text)
		{
			var w = new PayloadWriter();
			w.Byte(kind);
			w.Str(senderName);
			w.Str(text);
			return w.ToArray();
		}

		static byte[] PopupPayload(byte kind, string accusedName)
		{
			var w = new PayloadWriter();
			w.Byte(kind);
			w.Int64(0);
			w.Str(accusedName);
			w.Str(string.Empty);
			return w.ToArray();
		}

		static void Log(string line)
		{
			Console.WriteLine(DateTime.Now.ToString("HH:mm:ss ") + line);
		}
	}
}
