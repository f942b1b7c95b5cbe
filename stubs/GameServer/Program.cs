// Stand-in for the game's multiplayer server, written from the client's code alone (no server code was
// at hand): the game protocol on TCP (GAME_SERVER_PORT, default 443, the port the client's menu uses)
// and the map web service on HTTP (GAME_SERVER_WEB_PORT, default 80, Constants.WorldWebPort), both on
// the loopback address. Start the game with GAME_SERVER=127.0.0.1 and the same two ports.
using System;
using System.Threading;

namespace GameServer
{
	public static class Program
	{
		public static void Main()
		{
			var port = int.Parse(Environment.GetEnvironmentVariable("GAME_SERVER_PORT") ?? "443");
			var webPort = int.Parse(Environment.GetEnvironmentVariable("GAME_SERVER_WEB_PORT") ?? "80");
			var server = new Server();
			server.Start(port);
			new MapService(server).Start(webPort);
			Console.WriteLine("game server on 127.0.0.1:" + port + ", map service on http://127.0.0.1:" + webPort + "/");
			Thread.Sleep(Timeout.Infinite);
		}
	}
}
