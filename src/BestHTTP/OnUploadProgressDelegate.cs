namespace BestHTTP
{
    /// <summary>
    /// Callback signature that takes the request plus long uploaded and uploadLength counts, where
    /// download progress uses int.
    /// </summary>
    public delegate void OnUploadProgressDelegate(HTTPRequest originalRequest, long uploaded, long uploadLength);
}
