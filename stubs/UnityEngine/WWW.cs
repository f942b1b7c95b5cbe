// Stand-in for the game engine's WWW and WWWForm (UnityEngine): the request really runs with .NET's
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

        public WWW(string url, WWWForm form) : this(url, form?.Content()) { }

        public WWW(string url, byte[] postData) : this(url, postData == null ? null : new ByteArrayContent(postData)) { }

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

        public float progress => isDone ? 1f : 0f;

        public string error => isDone ? _error : null;

        public byte[] bytes => isDone ? _bytes : new byte[0];

        public string text => isDone ? Encoding.UTF8.GetString(_bytes) : "";

        public Dictionary<string, string> responseHeaders => isDone ? _headers : new Dictionary<string, string>();

        public Texture2D texture => new Texture2D(2, 2);

        public Texture2D textureNonReadable => texture;

        public void Dispose() { }

        public static string EscapeURL(string s) => EscapeURL(s, Encoding.UTF8);

        public static string EscapeURL(string s, Encoding e) => System.Web.HttpUtility.UrlEncode(s, e);

        public static string UnEscapeURL(string s) => System.Web.HttpUtility.UrlDecode(s, Encoding.UTF8);
    }

    public class WWWForm
    {
        readonly List<(string name, string value)> _fields = new List<(string, string)>();
        readonly List<(string name, byte[] data, string fileName, string mime)> _files = new List<(string, byte[], string, string)>();

        public void AddField(string fieldName, string value) => _fields.Add((fieldName, value));

        public void AddField(string fieldName, int i) => _fields.Add((fieldName, i.ToString()));

        public void AddBinaryData(string fieldName, byte[] contents) => AddBinaryData(fieldName, contents, "file.dat", "application/octet-stream");

        public void AddBinaryData(string fieldName, byte[] contents, string fileName) => AddBinaryData(fieldName, contents, fileName, "application/octet-stream");

        public void AddBinaryData(string fieldName, byte[] contents, string fileName, string mimeType) => _files.Add((fieldName, contents, fileName, mimeType));

        internal HttpContent Content()
        {
            if (_files.Count == 0)
            {
                var pairs = new List<KeyValuePair<string, string>>();
                foreach (var f in _fields) pairs.Add(new KeyValuePair<string, string>(f.name, f.value));
                return new FormUrlEncodedContent(pairs);
            }
            var multi = new MultipartFormDataContent();
            foreach (var f in _fields) multi.Add(new StringContent(f.value), f.name);
            foreach (var f in _files)
            {
                var part = new ByteArrayContent(f.data);
                part.Headers.ContentType = new System.Net.Http.Headers.MediaTypeHeaderValue(f.mime);
                multi.Add(part, f.name, f.fileName);
            }
            return multi;
        }
    }
}
