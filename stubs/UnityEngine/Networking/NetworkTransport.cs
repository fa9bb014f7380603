// Stand-in of Unity's networking (UNet HLAPI): NetworkTransport, the low-level layer. Here connections are
// objects in one process (see NetworkConnection), so the layer holds nothing to shut down.
// Plain replacement so the game's code runs here.
namespace UnityEngine.Networking
{
    public static class NetworkTransport
    {
        public static void Shutdown()
        {
        }
    }
}
