/*
 * Contract that reports whether a protocol is closed and has a method that handles its events.
 */
namespace BestHTTP
{
    public interface IProtocol
    {
        bool IsClosed { get; }

        void HandleEvents();
    }
}
