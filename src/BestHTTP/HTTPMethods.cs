/**
 * @enum BestHTTP.HTTPMethods
 * @var uint8_t BestHTTP.HTTPMethods::Get
 * @var uint8_t BestHTTP.HTTPMethods::Head
 * @var uint8_t BestHTTP.HTTPMethods::Post
 * @var uint8_t BestHTTP.HTTPMethods::Put
 * @var uint8_t BestHTTP.HTTPMethods::Delete
 */
namespace BestHTTP
{
    /// <summary>
    /// Stored as a byte, so the members keep their order values from 0 (Get) to 5 (Patch).
    /// </summary>
    public enum HTTPMethods : byte
    {
        Get,
        Head,
        Post,
        Put,
        Delete,
        Patch
    }
}
