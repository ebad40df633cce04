using System;

namespace BestHTTP
{
    /// <summary>
    /// This function gets called when a new redirection retrieved from a response.
    /// </summary>
    public delegate bool OnBeforeRedirectionDelegate(HTTPRequest originalRequest, HTTPResponse response, Uri redirectUri);
}
