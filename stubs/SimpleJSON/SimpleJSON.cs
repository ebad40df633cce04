// Stand-in for SimpleJSON: src only names the namespace (`using SimpleJSON;` in PhoenixSDK.cs) and calls
// nothing in it, so the namespace is all there is. Not SimpleJSON itself.
namespace SimpleJSON
{
}
