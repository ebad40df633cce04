// Stand-in for Unity's networking (WWW, WWWForm, Ping): real HTTP through one shared HttpClient. When
// GAME_SERVER is set, every http(s) request goes to that server instead (same path and query, the
// original host in X-Forwarded-Host); the BestHTTP and UniRx stand-ins send through Net too.
// Not Unity itself.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine
{
    /// <summary>The shared HTTP path of every engine and library stand-in.</summary>
    internal static class Net
    {
        internal const string NoNetwork = "Cannot resolve destination host";
        internal static readonly HttpClient Client = new HttpClient(new SocketsHttpHandler
        {
            UseCookies = false,
            AutomaticDecompression = DecompressionMethods.All,
        });

        /// <summary>Points an http(s) URI at GAME_SERVER when it is set; returns the original host to forward, or null.</summary>
        internal static Uri Redirect(Uri uri, out string forwardedHost)
        {
            forwardedHost = null;
            var server = Environment.GetEnvironmentVariable("GAME_SERVER");
            if (string.IsNullOrEmpty(server) || (uri.Scheme != Uri.UriSchemeHttp && uri.Scheme != Uri.UriSchemeHttps)) return uri;
            forwardedHost = uri.Authority;
            return new Uri(server.TrimEnd('/') + uri.PathAndQuery);
        }

        /// <summary>A request with the body and headers; Content-* headers go on the content.</summary>
        internal static HttpRequestMessage Request(string method, string url, byte[] body, IDictionary<string, string> headers)
        {
            var req = new HttpRequestMessage(new HttpMethod(method), url);
            if (body != null) req.Content = new ByteArrayContent(body);
            if (headers != null)
                foreach (var h in headers)
                {
                    if (h.Key.StartsWith("Content-", StringComparison.OrdinalIgnoreCase))
                    {
                        if (req.Content == null) req.Content = new ByteArrayContent(new byte[0]);
                        req.Content.Headers.Remove(h.Key);
                        req.Content.Headers.TryAddWithoutValidation(h.Key, h.Value);
                    }
                    else
                    {
                        req.Headers.Remove(h.Key);
                        req.Headers.TryAddWithoutValidation(h.Key, h.Value);
                    }
                }
            return req;
        }

        /// <summary>Sends through the shared client after the redirect; no network throws HttpRequestException(NoNetwork).</summary>
        internal static Task<HttpResponseMessage> Send(HttpRequestMessage request, CancellationToken cancel = default)
        {
            if (!Application.NetworkOn) return Task.FromException<HttpResponseMessage>(new HttpRequestException(NoNetwork));
            request.RequestUri = Redirect(request.RequestUri, out var host);
            if (host != null)
            {
                request.Headers.Remove("X-Forwarded-Host");
                request.Headers.TryAddWithoutValidation("X-Forwarded-Host", host);
            }
            return Client.SendAsync(request, cancel);
        }

        /// <summary>The file a file:// URL names: "file:///abs", also "file:///" + "/abs" or a relative path.</summary>
        internal static string LocalPath(string url)
        {
            var path = Uri.UnescapeDataString(url.Substring("file:".Length)).TrimStart('/');
            return !File.Exists("/" + path) && File.Exists(path) ? path : "/" + path;
        }

        /// <summary>Unity's error text for a status: null for 2xx, else like "404 Not Found".</summary>
        internal static string StatusError(HttpResponseMessage response)
        {
            if (response.IsSuccessStatusCode) return null;
            var reason = string.IsNullOrEmpty(response.ReasonPhrase)
                ? Regex.Replace(response.StatusCode.ToString(), "(?<=[a-z])(?=[A-Z])", " ")
                : response.ReasonPhrase;
            return (int)response.StatusCode + " " + reason;
        }
    }

    public sealed class WWW : CustomYieldInstruction, IDisposable
    {
        readonly CancellationTokenSource cancel = new CancellationTokenSource();
        readonly string url;
        volatile bool done;
        byte[] body = new byte[0];
        string err;

        public WWW(string url) : this(url, null, null, "GET") { }
        public WWW(string url, WWWForm form) : this(url, form.data, form.headers, "POST") { }
        public WWW(string url, byte[] postData, Dictionary<string, string> headers) : this(url, postData, headers, postData == null ? "GET" : "POST") { }
        WWW(string url, byte[] postData, Dictionary<string, string> headers, string method)
        {
            this.url = url;
            if (method == "POST" && (headers == null || !headers.Keys.Any(k => k.Equals("Content-Type", StringComparison.OrdinalIgnoreCase))))
                headers = new Dictionary<string, string>(headers ?? new Dictionary<string, string>()) { ["Content-Type"] = "application/x-www-form-urlencoded" };
            Task.Run(() => Fetch(method, postData, headers));
        }

        async Task Fetch(string method, byte[] postData, Dictionary<string, string> headers)
        {
            try
            {
                if (url.StartsWith("file://", StringComparison.OrdinalIgnoreCase))
                {
                    var path = Net.LocalPath(url);
                    if (File.Exists(path)) body = File.ReadAllBytes(path);
                    else err = "Couldn't open file " + path;
                    return;
                }
                using (var req = Net.Request(method, url, postData, headers))
                using (var resp = await Net.Send(req, cancel.Token))
                {
                    body = await resp.Content.ReadAsByteArrayAsync();
                    err = Net.StatusError(resp);
                }
            }
            catch (HttpRequestException ex) when (ex.Message == Net.NoNetwork) { err = Net.NoNetwork; }
            catch (HttpRequestException ex) when (ex.InnerException is System.Net.Sockets.SocketException se && se.SocketErrorCode == System.Net.Sockets.SocketError.HostNotFound) { err = Net.NoNetwork; }
            catch (OperationCanceledException) { err = cancel.IsCancellationRequested ? "Request aborted" : "Request timeout"; }
            catch (Exception ex) { err = ex.InnerException?.Message ?? ex.Message; }
            finally { done = true; }
        }

        public bool isDone => done;
        /// <summary>
        /// Jumps from 0 straight to 1 on completion, unlike Unity, whose progress rises in steps
        /// while the download runs.
        /// </summary>
        public float progress => done ? 1f : 0f;
        /// <summary>Null on success, else Unity's text ("404 Not Found", "Cannot resolve destination host"...).</summary>
        public string error => done ? err : null;
        public byte[] bytes => done ? body : new byte[0];
        public string text
        {
            get
            {
                if (!done) return "";
                var skip = body.Length >= 3 && body[0] == 0xEF && body[1] == 0xBB && body[2] == 0xBF ? 3 : 0;
                return Encoding.UTF8.GetString(body, skip, body.Length - skip);
            }
        }
        public override bool keepWaiting => !done;
        public void Dispose() => cancel.Cancel();
    }

    public sealed class WWWForm
    {
        readonly List<(string name, byte[] value, string fileName, string mime)> fields = new List<(string, byte[], string, string)>();
        bool hasFiles;
        readonly string boundary;

        public WWWForm()
        {
            const string chars = "ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789";
            var rnd = new System.Random();
            boundary = new string(Enumerable.Range(0, 40).Select(_ => chars[rnd.Next(chars.Length)]).ToArray());
        }

        public void AddField(string fieldName, string value) => fields.Add((fieldName, Encoding.UTF8.GetBytes(value ?? ""), null, null));
        public void AddField(string fieldName, int i) => AddField(fieldName, i.ToString(System.Globalization.CultureInfo.InvariantCulture));
        public void AddBinaryData(string fieldName, byte[] contents, string fileName = null, string mimeType = null)
        {
            hasFiles = true;
            fields.Add((fieldName, contents ?? new byte[0], fileName ?? fieldName + ".dat", mimeType ?? "application/octet-stream"));
        }

        /// <summary>A new dictionary each time, holding the Content-Type that matches data.</summary>
        public Dictionary<string, string> headers => new Dictionary<string, string>
        {
            ["Content-Type"] = hasFiles ? "multipart/form-data; boundary=\"" + boundary + "\"" : "application/x-www-form-urlencoded"
        };

        /// <summary>url-encoded fields, or multipart/form-data once binary data was added.</summary>
        public byte[] data
        {
            get
            {
                if (!hasFiles)
                    return Encoding.UTF8.GetBytes(string.Join("&", fields.Select(f =>
                        WebUtility.UrlEncode(f.name) + "=" + WebUtility.UrlEncode(Encoding.UTF8.GetString(f.value)))));
                var ms = new MemoryStream();
                void W(string s) { var b = Encoding.UTF8.GetBytes(s); ms.Write(b, 0, b.Length); }
                foreach (var f in fields)
                {
                    W("--" + boundary + "\r\n");
                    if (f.fileName == null)
                        W("Content-Type: text/plain; charset=\"utf-8\"\r\nContent-disposition: form-data; name=\"" + f.name + "\"\r\n\r\n");
                    else
                        W("Content-disposition: form-data; name=\"" + f.name + "\"; filename=\"" + f.fileName + "\"\r\nContent-Type: " + f.mime + "\r\n\r\n");
                    ms.Write(f.value, 0, f.value.Length);
                    W("\r\n");
                }
                W("--" + boundary + "--\r\n");
                return ms.ToArray();
            }
        }
    }

    /// <summary>Sends nothing: done at once (time 1 ms) while the device's network is on, else never (time -1).</summary>
    public sealed class Ping
    {
        readonly bool reached = Application.NetworkOn;
        public Ping(string address) { }
        public bool isDone => reached;
        public int time => reached ? 1 : -1;
    }
}
