// Stand-in for the BestHTTP library's request and response (beside the game's own BestHTTP delegates and
// enums in src/BestHTTP/): a real GET through HttpClient with the GAME_SERVER redirect; the callback runs on
// the main thread, with a null response when nothing came back (network off, no server). Not the library.
using System;
using System.Text;

namespace BestHTTP
{
    public class HTTPRequest
    {
        readonly Uri uri;
        readonly OnRequestFinishedDelegate callback;

        public HTTPRequest(Uri uri, OnRequestFinishedDelegate callback)
        {
            this.uri = uri;
            this.callback = callback;
        }

        public HTTPRequest Send()
        {
            StandinHttp.Send(uri.AbsoluteUri, null, null, reply =>
                callback?.Invoke(this, reply.Error == null ? new HTTPResponse(reply.Status, reply.Body) : null));
            return this;
        }
    }

    public class HTTPResponse
    {
        readonly int statusCode;
        readonly byte[] data;

        internal HTTPResponse(int statusCode, byte[] data)
        {
            this.statusCode = statusCode;
            this.data = data;
        }

        public bool IsSuccess => (statusCode >= 200 && statusCode < 300) || statusCode == 304;
        public string DataAsText => data == null ? null : Encoding.UTF8.GetString(data);
    }

    /// <summary>Named by the game's HTTPConnectionRecycledDelegate; no connection pool here.</summary>
    internal class ConnectionBase
    {
    }
}
