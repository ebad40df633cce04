/*
 * Declares native-ad callback signatures: no-argument and error-string forms, a bool validation
 * result, and internal forms that add a leading int uniqueId.
 */
namespace AudienceNetwork
{
    public delegate void FBNativeAdBridgeCallback();
    public delegate void FBNativeAdBridgeErrorCallback(string error);

    public delegate void FBNativeAdHandlerValidationCallback(bool success);

    internal delegate void FBNativeAdBridgeExternalCallback(int uniqueId);
    internal delegate void FBNativeAdBridgeErrorExternalCallback(int uniqueId, string error);
}
