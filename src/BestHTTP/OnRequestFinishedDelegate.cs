/*
 * Callback signature that receives the original request together with its response.
 */
namespace BestHTTP
{
    public delegate void OnRequestFinishedDelegate(HTTPRequest originalRequest, HTTPResponse response);
}
