/*
 * Callback signature that takes the request plus int downloaded and downloadLength counts.
 */
namespace BestHTTP
{
    public delegate void OnDownloadProgressDelegate(HTTPRequest originalRequest, int downloaded, int downloadLength);
}
