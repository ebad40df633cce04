// Stand-in for UniRx's ObservableWWW and Subscribe (namespace UniRx), in the forms PhoenixSDK calls: each
// request is real HTTP through HttpClient with the GAME_SERVER redirect (BestHTTP.StandinHttp), sent when
// subscribed; the reply reaches onNext or onError on the main thread. A non-2xx status or no reply is an
// error (WWWErrorException). Not the library.
using System;
using System.Collections.Generic;
using System.Text;
using BestHTTP;
using UnityEngine;

namespace UniRx
{
    public static class ObservableWWW
    {
        public static IObservable<string> Get(string url, Dictionary<string, string> headers)
            => new WWWObservable<string>(url, headers, null, AsText);

        public static IObservable<byte[]> GetAndGetBytes(string url)
            => new WWWObservable<byte[]>(url, null, null, body => body);

        public static IObservable<string> Post(string url, byte[] postData)
            => new WWWObservable<string>(url, null, postData, AsText);

        public static IObservable<string> Post(string url, byte[] postData, Dictionary<string, string> headers)
            => new WWWObservable<string>(url, headers, postData, AsText);

        public static IObservable<string> Post(string url, WWWForm content)
            => new WWWObservable<string>(url, content.headers, content.data, AsText);

        /// <summary>The form's own headers (its Content-Type), then the given ones on top.</summary>
        public static IObservable<string> Post(string url, WWWForm content, Dictionary<string, string> headers)
        {
            var merged = content.headers;
            foreach (var h in headers ?? new Dictionary<string, string>()) merged[h.Key] = h.Value;
            return new WWWObservable<string>(url, merged, content.data, AsText);
        }

        static string AsText(byte[] body) => Encoding.UTF8.GetString(body).TrimStart('\uFEFF');
    }

    /// <summary>One request, sent on each subscription.</summary>
    sealed class WWWObservable<T> : IObservable<T>
    {
        readonly string url;
        readonly Dictionary<string, string> headers;
        readonly byte[] body;
        readonly Func<byte[], T> result;

        internal WWWObservable(string url, Dictionary<string, string> headers, byte[] body, Func<byte[], T> result)
        {
            this.url = url;
            this.headers = headers == null ? null : new Dictionary<string, string>(headers);
            this.body = body;
            this.result = result;
        }

        public IDisposable Subscribe(IObserver<T> observer)
        {
            var subscription = new Subscription();
            StandinHttp.Send(url, headers, body, reply =>
            {
                if (subscription.Disposed) return;
                if (reply.Error != null)
                    observer.OnError(new WWWErrorException(0, reply.Error.Message, null));
                else if (reply.Status < 200 || reply.Status >= 300)
                    observer.OnError(new WWWErrorException(reply.Status, reply.Reason, Encoding.UTF8.GetString(reply.Body)));
                else
                {
                    observer.OnNext(result(reply.Body));
                    observer.OnCompleted();
                }
            });
            return subscription;
        }

        sealed class Subscription : IDisposable
        {
            public bool Disposed;
            public void Dispose() => Disposed = true;
        }
    }

    /// <summary>A failed request: the status line (or the transport error) and the reply body.</summary>
    public class WWWErrorException : Exception
    {
        readonly string text;

        internal WWWErrorException(int statusCode, string reason, string text)
            : base(statusCode > 0 ? statusCode + " " + reason : reason)
        {
            this.text = text;
        }

        public override string ToString() => string.IsNullOrEmpty(text) ? Message : Message + " " + text;
    }

    public static class ObservableExtensions
    {
        /// <summary>With no error handler an error is thrown on the main thread, as UniRx does.</summary>
        public static IDisposable Subscribe<T>(this IObservable<T> source, Action<T> onNext)
            => source.Subscribe(new Observer<T>(onNext, ex => throw ex));

        public static IDisposable Subscribe<T>(this IObservable<T> source, Action<T> onNext, Action<Exception> onError)
            => source.Subscribe(new Observer<T>(onNext, onError));

        sealed class Observer<T> : IObserver<T>
        {
            readonly Action<T> onNext;
            readonly Action<Exception> onError;
            public Observer(Action<T> onNext, Action<Exception> onError) { this.onNext = onNext; this.onError = onError; }
            public void OnNext(T value) => onNext(value);
            public void OnError(Exception error) => onError(error);
            public void OnCompleted() { }
        }
    }
}
