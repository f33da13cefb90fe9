// Part of the stand-in for the Unity engine: UnityEngine.Networking.UnityWebRequest handed on
// to HttpClient (real network calls). The request runs on a worker task; the operation that
// SendWebRequest returns becomes isDone when that task ends, so a coroutine that yields it
// resumes on the first frame after the answer (or the error) arrived.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine.Networking
{
    public class DownloadHandler : IDisposable
    {
        internal volatile bool _done;
        public virtual byte[] data => null;
        public virtual string text { get { var d = data; return d == null ? null : DecodeText(d); } }
        internal static string DecodeText(byte[] d)
        {
            string s = new UTF8Encoding(false).GetString(d);
            return s.Length > 0 && s[0] == '\uFEFF' ? s.Substring(1) : s;
        }
        // Worker-side hooks.
        internal virtual void Begin(long? contentLength) { }
        internal virtual void Receive(byte[] buffer, int count) { }
        internal virtual void Complete(bool ok) { _done = true; }
        public virtual void Dispose() { }
    }

    public sealed class DownloadHandlerBuffer : DownloadHandler
    {
        readonly MemoryStream _ms = new MemoryStream();
        byte[] _bytes;
        public override byte[] data { get { lock (_ms) return _bytes ?? _ms.ToArray(); } }
        internal override void Receive(byte[] buffer, int count) { lock (_ms) _ms.Write(buffer, 0, count); }
        internal override void Complete(bool ok) { lock (_ms) _bytes = _ms.ToArray(); base.Complete(ok); }
    }

    public sealed class DownloadHandlerFile : DownloadHandler
    {
        readonly string _path;
        FileStream _fs;
        public bool removeFileOnAbort { get; set; }
        public DownloadHandlerFile(string path) { _path = path; }
        public override string text => null;
        internal override void Begin(long? contentLength)
        {
            string dir = Path.GetDirectoryName(Path.GetFullPath(_path));
            if (!string.IsNullOrEmpty(dir)) Directory.CreateDirectory(dir);
            _fs = new FileStream(_path, FileMode.Create, FileAccess.Write, FileShare.Read);
        }
        internal override void Receive(byte[] buffer, int count) => _fs?.Write(buffer, 0, count);
        internal override void Complete(bool ok)
        {
            try { _fs?.Dispose(); } catch { }
            _fs = null;
            if (!ok && removeFileOnAbort) { try { File.Delete(_path); } catch { } }
            base.Complete(ok);
        }
        public override void Dispose() { try { _fs?.Dispose(); } catch { } }
    }

    public class UploadHandler : IDisposable
    {
        internal byte[] _data;
        public byte[] data => _data;
        public string contentType { get; set; }
        public float progress { get; internal set; }
        public virtual void Dispose() { }
    }

    public sealed class UploadHandlerRaw : UploadHandler
    {
        public UploadHandlerRaw(byte[] data) { _data = data ?? Array.Empty<byte>(); }
    }

    public class UnityWebRequestAsyncOperation : AsyncOperation
    {
        public UnityWebRequest webRequest { get; internal set; }
    }

    public class UnityWebRequest : IDisposable
    {
        public const string kHttpVerbGET = "GET";
        public const string kHttpVerbPOST = "POST";

        public enum Result { InProgress = 0, Success = 1, ConnectionError = 2, ProtocolError = 3, DataProcessingError = 4 }

        static readonly HttpClient _client = new HttpClient(new SocketsHttpHandler
        {
            AutomaticDecompression = DecompressionMethods.All,
            PooledConnectionLifetime = TimeSpan.FromMinutes(5),
        })
        { Timeout = Timeout.InfiniteTimeSpan };

        readonly Dictionary<string, string> _headers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        Dictionary<string, string> _responseHeaders;
        CancellationTokenSource _cts;
        UnityWebRequestAsyncOperation _op;
        volatile int _result = (int)Result.InProgress;
        volatile string _error;
        long _responseCode;
        long _received, _total = -1;
        bool _aborted;

        public string url { get; set; }
        public string method { get; set; } = kHttpVerbGET;
        public int timeout { get; set; }
        public DownloadHandler downloadHandler { get; set; }
        public UploadHandler uploadHandler { get; set; }
        public bool disposeDownloadHandlerOnDispose { get; set; } = true;
        public bool disposeUploadHandlerOnDispose { get; set; } = true;

        public UnityWebRequest() { }
        public UnityWebRequest(string url, string method) { this.url = url; this.method = method; }
        public UnityWebRequest(string url, string method, DownloadHandler downloadHandler, UploadHandler uploadHandler)
        { this.url = url; this.method = method; this.downloadHandler = downloadHandler; this.uploadHandler = uploadHandler; }

        public static UnityWebRequest Get(string uri) => new UnityWebRequest(uri, kHttpVerbGET, new DownloadHandlerBuffer(), null);

        public Result result => (Result)_result;
        public string error => _error;
        public long responseCode => Interlocked.Read(ref _responseCode);
        public bool isDone => _op != null && _op.isDone;
        public float downloadProgress
        {
            get
            {
                if (_op == null) return -1f;
                if (isDone) return 1f;
                long total = Interlocked.Read(ref _total);
                return total > 0 ? Mathf.Clamp01((float)Interlocked.Read(ref _received) / total) : 0f;
            }
        }

        public void SetRequestHeader(string name, string value)
        {
            if (_op != null) throw new InvalidOperationException("UnityWebRequest has already been sent; its headers cannot be changed");
            _headers[name] = value;
        }

        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            if (_op != null) throw new InvalidOperationException("UnityWebRequest has already been sent");
            _op = new UnityWebRequestAsyncOperation { webRequest = this };
            _cts = timeout > 0 ? new CancellationTokenSource(TimeSpan.FromSeconds(timeout)) : new CancellationTokenSource();
            HttpRequestMessage msg;
            try { msg = BuildMessage(); }
            catch (Exception e)
            {
                Finish(Result.ConnectionError, e is UriFormatException || e is ArgumentException ? "Cannot resolve destination host" : e.Message);
                return _op;
            }
            var token = _cts.Token;
            Task.Run(() => Run(msg, token));
            return _op;
        }

        HttpRequestMessage BuildMessage()
        {
            var msg = new HttpRequestMessage(new HttpMethod(string.IsNullOrEmpty(method) ? kHttpVerbGET : method), new Uri(url, UriKind.Absolute));
            if (uploadHandler?.data != null)
            {
                msg.Content = new ByteArrayContent(uploadHandler.data);
                string ct = uploadHandler.contentType ?? "application/octet-stream";
                msg.Content.Headers.ContentType = MediaTypeHeaderValue.Parse(ct);
            }
            bool ua = false;
            foreach (var kv in _headers)
            {
                if (kv.Key.Equals("User-Agent", StringComparison.OrdinalIgnoreCase)) ua = true;
                if (msg.Headers.TryAddWithoutValidation(kv.Key, kv.Value)) continue;
                if (msg.Content != null)
                {
                    msg.Content.Headers.Remove(kv.Key);
                    msg.Content.Headers.TryAddWithoutValidation(kv.Key, kv.Value);
                }
            }
            if (!ua) msg.Headers.TryAddWithoutValidation("User-Agent", "UnityPlayer/" + Application.unityVersion + " (UnityWebRequest/1.0)");
            return msg;
        }

        async Task Run(HttpRequestMessage msg, CancellationToken token)
        {
            var dh = downloadHandler;
            try
            {
                using (msg)
                using (var resp = await _client.SendAsync(msg, HttpCompletionOption.ResponseHeadersRead, token).ConfigureAwait(false))
                {
                    Interlocked.Exchange(ref _responseCode, (long)resp.StatusCode);
                    var rh = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
                    foreach (var h in resp.Headers) rh[h.Key] = string.Join(", ", h.Value);
                    foreach (var h in resp.Content.Headers) rh[h.Key] = string.Join(", ", h.Value);
                    _responseHeaders = rh;
                    if (uploadHandler != null) uploadHandler.progress = 1f;
                    long? len = resp.Content.Headers.ContentLength;
                    Interlocked.Exchange(ref _total, len ?? -1);
                    dh?.Begin(len);
                    using (var s = await resp.Content.ReadAsStreamAsync(token).ConfigureAwait(false))
                    {
                        var buf = new byte[81920];
                        int n;
                        while ((n = await s.ReadAsync(buf, 0, buf.Length, token).ConfigureAwait(false)) > 0)
                        {
                            dh?.Receive(buf, n);
                            Interlocked.Add(ref _received, n);
                        }
                    }
                    int code = (int)resp.StatusCode;
                    if (code >= 400)
                    {
                        dh?.Complete(false);
                        Finish(Result.ProtocolError, "HTTP/1.1 " + code + " " + resp.ReasonPhrase);
                    }
                    else
                    {
                        dh?.Complete(true);
                        Finish(Result.Success, null);
                    }
                }
            }
            catch (OperationCanceledException)
            {
                dh?.Complete(false);
                Finish(Result.ConnectionError, _aborted ? "Request aborted" : "Request timeout");
            }
            catch (HttpRequestException e)
            {
                dh?.Complete(false);
                Finish(Result.ConnectionError, e.HttpRequestError == HttpRequestError.NameResolutionError ? "Cannot resolve destination host" : "Cannot connect to destination host");
            }
            catch (Exception e)
            {
                dh?.Complete(false);
                Finish(Result.DataProcessingError, e.Message);
            }
        }

        void Finish(Result r, string err)
        {
            _error = err;
            _result = (int)r;
            _op.MarkDone();
        }

        public void Abort()
        {
            if (_op == null || _op.isDone) return;
            _aborted = true;
            try { _cts?.Cancel(); } catch { }
        }

        public void Dispose()
        {
            Abort();
            if (disposeDownloadHandlerOnDispose) downloadHandler?.Dispose();
            if (disposeUploadHandlerOnDispose) uploadHandler?.Dispose();
        }
    }
}
