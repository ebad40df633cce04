// Stand-in helper shared by the BestHTTP and UniRx stand-ins: real HTTP with HttpClient on a background task,
// the reply handed back on the main thread (Engine.Post). It applies the engine's GAME_SERVER redirect and the
// device network switch (UnityEngine.Net), and reads file:// URLs from disk. Not part of either library.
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
        /// <summary>The reply: status 0 and an error when nothing came back.</summary>
        internal sealed class Reply
        {
            public int Status;
            public string Reason;
            public byte[] Body = new byte[0];
            public Exception Error;
        }

        /// <summary>Sends the request (POST when there is a body, else GET); done runs on the main thread.</summary>
        internal static void Send(string url, Dictionary<string, string> headers, byte[] body, Action<Reply> done)
        {
            Task.Run(async () =>
            {
                var reply = new Reply();
                try
                {
                    if (url.StartsWith("file:", StringComparison.OrdinalIgnoreCase)) reply.Body = File.ReadAllBytes(Net.LocalPath(url));
                    else await SendHttp(url, headers, body, reply);
                    if (reply.Status == 0) reply.Status = 200;
                }
                catch (Exception ex) { reply.Status = 0; reply.Error = ex; }
                Engine.Post(() => done(reply));
            });
        }

        static async Task SendHttp(string url, Dictionary<string, string> headers, byte[] body, Reply reply)
        {
            using (var request = Net.Request(body != null ? "POST" : "GET", url, body, headers))
            {
                using (var response = await Net.Send(request))
                {
                    reply.Status = (int)response.StatusCode;
                    reply.Reason = response.ReasonPhrase;
                    reply.Body = await response.Content.ReadAsByteArrayAsync();
                }
            }
        }
    }
}
