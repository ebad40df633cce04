// Stand-in helper shared by the BestHTTP and UniRx stand-ins: real HTTP with HttpClient on a background task,
// the reply handed back on the main thread (Engine.Post). It applies the engine's GAME_SERVER redirect and the
// device network switch, and reads file:// URLs from disk. Not part of either library.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Threading.Tasks;
using UnityEngine;

namespace BestHTTP
{
    internal static class StandinHttp
    {
        static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(60) };

        /// <summary>The reply: status 0 and an error when nothing came back.</summary>
        internal sealed class Reply
        {
            public int Status;
            public string Reason;
            public byte[] Body = new byte[0];
            public Exception Error;
        }

        /// <summary>
        /// The GAME_SERVER redirect (the same rule as the engine's WWW): when the env var is set, an http(s)
        /// request goes to that server with the same path and query, and the original host is sent in
        /// X-Forwarded-Host. The one place to point at the engine's own helper.
        /// </summary>
        internal static Uri Redirect(Uri uri, out string forwardedHost)
        {
            forwardedHost = null;
            var server = Environment.GetEnvironmentVariable("GAME_SERVER");
            if (string.IsNullOrEmpty(server) || (uri.Scheme != Uri.UriSchemeHttp && uri.Scheme != Uri.UriSchemeHttps)) return uri;
            forwardedHost = uri.Authority;
            return new Uri(new Uri(server), uri.PathAndQuery);
        }

        /// <summary>Sends the request (POST when there is a body, else GET); done runs on the main thread.</summary>
        internal static void Send(string url, Dictionary<string, string> headers, byte[] body, Action<Reply> done)
        {
            Task.Run(async () =>
            {
                var reply = new Reply();
                try
                {
                    if (url.StartsWith("file:", StringComparison.OrdinalIgnoreCase)) reply.Body = ReadFile(url);
                    else if (!Application.NetworkOn) throw new HttpRequestException("Cannot resolve destination host (the device network is off)");
                    else await SendHttp(url, headers, body, reply);
                    if (reply.Status == 0) reply.Status = 200;
                }
                catch (Exception ex) { reply.Status = 0; reply.Error = ex; }
                Engine.Post(() => done(reply));
            });
        }

        static async Task SendHttp(string url, Dictionary<string, string> headers, byte[] body, Reply reply)
        {
            var target = Redirect(new Uri(url), out var forwardedHost);
            using (var request = new HttpRequestMessage(body != null ? HttpMethod.Post : HttpMethod.Get, target))
            {
                if (body != null) request.Content = new ByteArrayContent(body);
                if (forwardedHost != null) request.Headers.TryAddWithoutValidation("X-Forwarded-Host", forwardedHost);
                foreach (var h in headers ?? new Dictionary<string, string>())
                    if (!request.Headers.TryAddWithoutValidation(h.Key, h.Value) && request.Content != null)
                    {
                        request.Content.Headers.Remove(h.Key);
                        request.Content.Headers.TryAddWithoutValidation(h.Key, h.Value);
                    }
                using (var response = await client.SendAsync(request))
                {
                    reply.Status = (int)response.StatusCode;
                    reply.Reason = response.ReasonPhrase;
                    reply.Body = await response.Content.ReadAsByteArrayAsync();
                }
            }
        }

        /// <summary>file:///abs/path, also with a doubled slash ("file:///" + "/abs/path") or a relative path.</summary>
        static byte[] ReadFile(string url)
        {
            var path = url.Substring("file:".Length).TrimStart('/');
            return File.ReadAllBytes(!File.Exists("/" + path) && File.Exists(path) ? path : "/" + path);
        }
    }
}
