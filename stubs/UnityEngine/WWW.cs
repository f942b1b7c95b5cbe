// Stand-in for the game engine's WWW (UnityEngine): the request really runs with .NET's
// HttpClient (http://, https://) or reads the file (file://); a coroutine can yield it until it is done.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
    public class WWW : IDisposable
    {
        static readonly HttpClient _client = new HttpClient { Timeout = TimeSpan.FromSeconds(60) };
        readonly Task _task;
        byte[] _bytes = new byte[0];
        string _error;
        Dictionary<string, string> _headers = new Dictionary<string, string>();

        public WWW(string url) : this(url, (HttpContent)null) { }

        WWW(string url, HttpContent content)
        {
            this.url = url;
            _task = Task.Run(() => Fetch(url, content));
        }

        async Task Fetch(string url, HttpContent content)
        {
            try
            {
                if (url.StartsWith("file://", StringComparison.OrdinalIgnoreCase))
                {
                    _bytes = await File.ReadAllBytesAsync(new Uri(url).LocalPath);
                    return;
                }
                using HttpResponseMessage response = content == null ? await _client.GetAsync(url) : await _client.PostAsync(url, content);
                var headers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
                foreach (var h in response.Headers) headers[h.Key.ToUpperInvariant()] = string.Join(", ", h.Value);
                foreach (var h in response.Content.Headers) headers[h.Key.ToUpperInvariant()] = string.Join(", ", h.Value);
                headers["STATUS"] = "HTTP/" + response.Version + " " + (int)response.StatusCode + " " + response.ReasonPhrase;
                _headers = headers;
                _bytes = await response.Content.ReadAsByteArrayAsync();
                if (!response.IsSuccessStatusCode) _error = (int)response.StatusCode + " " + response.ReasonPhrase;
            }
            catch (Exception e)
            {
                _error = e.InnerException?.Message ?? e.Message;
            }
        }

        public string url { get; }

        public bool isDone => _task.IsCompleted;

        public string error => isDone ? _error : null;

        public byte[] bytes => isDone ? _bytes : new byte[0];

        public string text => isDone ? Encoding.UTF8.GetString(_bytes) : "";

        public Dictionary<string, string> responseHeaders => isDone ? _headers : new Dictionary<string, string>();

        public Texture2D texture => new Texture2D(2, 2);

        public Texture2D textureNonReadable => texture;

        public void Dispose() { }

        public static string EscapeURL(string s, Encoding e) => System.Web.HttpUtility.UrlEncode(s, e);
    }
}
