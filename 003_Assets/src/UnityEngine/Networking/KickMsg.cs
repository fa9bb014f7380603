/*
 * Declares a network message type that carries no data of its own.
 */
namespace UnityEngine.Networking
{
    public class KickMsg : MessageBase
    {
    }
}
