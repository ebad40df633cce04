namespace BestHTTP
{
    /// <summary>
    /// connection is active again, so remove it from inactive, connected connections list
    /// </summary>
    /// <param name="conn"></param>
    internal delegate void HTTPConnectionRecycledDelegate(ConnectionBase conn);
}
