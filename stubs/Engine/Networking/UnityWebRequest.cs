// Stand-in for UnityEngine.Networking's UnityWebRequest and handlers, and UnityEngine's WWWForm, over HttpClient; engine not available here.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine
{
    public class WWWForm
    {
        readonly List<string> fields = new List<string>();
        public void AddField(string fieldName, string value) => fields.Add(Uri.EscapeDataString(fieldName) + "=" + Uri.EscapeDataString(value ?? ""));
        internal byte[] data => Encoding.UTF8.GetBytes(string.Join("&", fields));
    }
}

namespace UnityEngine.Networking
{
    public class DownloadHandler
    {
        public byte[] data { get; internal set; }
        public string text => data == null ? null : Encoding.UTF8.GetString(data);
    }

    public class DownloadHandlerBuffer : DownloadHandler { }

    public class UploadHandler
    {
        internal byte[] data;
    }

    public class UploadHandlerRaw : UploadHandler
    {
        public UploadHandlerRaw(byte[] data) { this.data = data; }
    }

    public class UnityWebRequestAsyncOperation : AsyncOperation
    {
        internal volatile bool done;
        public override bool isDone => done;
    }

    public class UnityWebRequest : IDisposable
    {
        public enum Result { InProgress, Success, ConnectionError, ProtocolError, DataProcessingError }

        static readonly HttpClient client = new HttpClient();
        readonly string url;
        readonly Dictionary<string, string> headers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

        public string method { get; set; }
        public DownloadHandler downloadHandler { get; set; }
        public UploadHandler uploadHandler { get; set; }
        public Result result { get; private set; } = Result.InProgress;
        public string error { get; private set; }
        public long responseCode { get; private set; }

        public UnityWebRequest(string url, string method) { this.url = url; this.method = method; }

        public static UnityWebRequest Get(string url) => new UnityWebRequest(url, "GET") { downloadHandler = new DownloadHandlerBuffer() };

        public static UnityWebRequest Post(string url, WWWForm form)
        {
            var r = new UnityWebRequest(url, "POST") { downloadHandler = new DownloadHandlerBuffer(), uploadHandler = new UploadHandlerRaw(form.data) };
            r.SetRequestHeader("Content-Type", "application/x-www-form-urlencoded");
            return r;
        }

        public static UnityWebRequest Delete(string url) => new UnityWebRequest(url, "DELETE");

        public void SetRequestHeader(string name, string value) => headers[name] = value;

        // Requests sent and not yet answered; the host waits for them.
        internal static int inFlight;

        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            var op = new UnityWebRequestAsyncOperation();
            Interlocked.Increment(ref inFlight);
            Task.Run(async () => { await Run(); op.done = true; Interlocked.Decrement(ref inFlight); });
            return op;
        }

        async Task Run()
        {
            try
            {
                var msg = new HttpRequestMessage(new HttpMethod(method), Target(url));
                if (uploadHandler != null)
                {
                    msg.Content = new ByteArrayContent(uploadHandler.data);
                    msg.Content.Headers.ContentType = MediaTypeHeaderValue.Parse(headers.GetValueOrDefault("Content-Type", "application/octet-stream"));
                }
                foreach (var h in headers.Where(h => !h.Key.Equals("Content-Type", StringComparison.OrdinalIgnoreCase)))
                    msg.Headers.TryAddWithoutValidation(h.Key, h.Value);
                using var resp = await client.SendAsync(msg);
                byte[] body = await resp.Content.ReadAsByteArrayAsync();
                if (downloadHandler != null) downloadHandler.data = body;
                responseCode = (long)resp.StatusCode;
                if (responseCode >= 400) { error = "HTTP/1.1 " + responseCode + " " + resp.ReasonPhrase; result = Result.ProtocolError; }
                else result = Result.Success;
            }
            catch (Exception e)
            {
                error = "Cannot connect to destination host: " + e.Message;
                result = Result.ConnectionError;
            }
        }

        // With STUB_SERVICES set, non-loopback hosts go to $STUB_SERVICES/<host>/<path and query>.
        static Uri Target(string url)
        {
            var uri = new Uri(url);
            string stub = Environment.GetEnvironmentVariable("STUB_SERVICES");
            return string.IsNullOrEmpty(stub) || uri.IsLoopback ? uri : new Uri(stub.TrimEnd('/') + "/" + uri.Host + uri.PathAndQuery);
        }

        public void Dispose() { }
    }
}
