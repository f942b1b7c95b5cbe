// Stand-in for the game's map web service (the client's FileHelper): POST <base>upload takes the
// multipart form the client sends (field "uploadToken", file part "file" = the world's game.tar.gz)
// and answers "OK"; GET <base>rooms/<roomId>/game.tar.gz gives that room's world back.
using System;
using System.IO;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;

namespace GameServer
{
	public sealed class MapService
	{
		static readonly Regex DownloadPath = new Regex(@"/rooms/(\d+)/game\.tar\.gz$");

		readonly Server _server;
		HttpListener _listener;

		public MapService(Server server)
		{
			_server = server;
		}

		public void Start(int port)
		{
			_listener = new HttpListener();
			_listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
			_listener.Start();
			new Thread(Loop) { IsBackground = true }.Start();
		}

		public void Stop()
		{
			_listener.Close();
		}

		void Loop()
		{
			while (_listener.IsListening)
			{
				HttpListenerContext context;
				try
				{
					context = _listener.GetContext();
				}
				catch (Exception)
				{
					return;
				}
				ThreadPool.QueueUserWorkItem(_ => Handle(context));
			}
		}

		void Handle(HttpListenerContext context)
		{
			var request = context.Request;
			var response = context.Response;
			try
			{
				var path = request.Url.AbsolutePath;
				var download = DownloadPath.Match(path);
				if (request.HttpMethod == "POST" && path.EndsWith("/upload"))
				{
					var body = new MemoryStream();
					request.InputStream.CopyTo(body);
					var ok = Upload(request.ContentType, body.ToArray());
					Answer(response, ok ? 200 : 400, Encoding.ASCII.GetBytes(ok ? "OK" : "FAIL"), "text/plain");
				}
				else if (request.HttpMethod == "GET" && download.Success)
				{
					var world = _server.GetWorld(int.Parse(download.Groups[1].Value));
					if (world == null)
						Answer(response, 404, Array.Empty<byte>(), "text/plain");
					else
						Answer(response, 200, world, "application/x-gzip");
				}
				else
				{
					Answer(response, 404, Array.Empty<byte>(), "text/plain");
				}
			}
			catch (Exception e)
			{
				Console.WriteLine("map service: " + e.Message);
				try { Answer(response, 500, Array.Empty<byte>(), "text/plain"); } catch (Exception) { }
			}
		}

		bool Upload(string contentType, byte[] body)
		{
			var at = contentType == null ? -1 : contentType.IndexOf("boundary=", StringComparison.Ordinal);
			if (at < 0)
				return false;
			var delimiter = Encoding.ASCII.GetBytes("--" + contentType.Substring(at + "boundary=".Length).Trim('"'));
			string token = null;
			byte[] file = null;
			var start = IndexOf(body, delimiter, 0);
			while (start >= 0)
			{
				var partStart = start + delimiter.Length;
				var next = IndexOf(body, delimiter, partStart);
				if (next < 0)
					break;
				// A part: CRLF, headers, CRLF CRLF, content, CRLF (before the next delimiter).
				var headersEnd = IndexOf(body, Encoding.ASCII.GetBytes("\r\n\r\n"), partStart);
				if (headersEnd > 0 && headersEnd < next)
				{
					var headers = Encoding.UTF8.GetString(body, partStart, headersEnd - partStart);
					var contentStart = headersEnd + 4;
					var content = new byte[Math.Max(0, next - 2 - contentStart)];
					Array.Copy(body, contentStart, content, 0, content.Length);
					if (headers.Contains("name=\"uploadToken\""))
						token = Encoding.UTF8.GetString(content);
					else if (headers.Contains("name=\"file\""))
						file = content;
				}
				start = next;
			}
			return token != null && file != null && _server.StoreWorld(token, file);
		}

		static int IndexOf(byte[] data, byte[] pattern, int from)
		{
			for (var i = from; i <= data.Length - pattern.Length; i++)
			{
				var j = 0;
				while (j < pattern.Length && data[i + j] == pattern[j])
					j++;
				if (j == pattern.Length)
					return i;
			}
			return -1;
		}

		static void Answer(HttpListenerResponse response, int status, byte[] body, string contentType)
		{
			response.StatusCode = status;
			response.ContentType = contentType;
			response.ContentLength64 = body.Length;
			response.OutputStream.Write(body, 0, body.Length);
			response.Close();
		}
	}
}
