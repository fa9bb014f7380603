// Stand-in of Unity's networking (UNet HLAPI): NetworkIdentity, the component that gives an object its
// netId and its owner. Its state is set by NetworkServer as the object is spawned and given to a player.
// Plain replacement so the game's code runs here.
using System;

namespace UnityEngine.Networking
{
    public sealed class NetworkIdentity : MonoBehaviour
    {
        [field: NonSerialized] public NetworkInstanceId netId { get; internal set; }
        [field: NonSerialized] public bool isServer { get; internal set; }
        [field: NonSerialized] public bool isClient { get; internal set; }
        [field: NonSerialized] public bool isLocalPlayer { get; internal set; }
        [field: NonSerialized] public NetworkConnection connectionToClient { get; internal set; }
        [field: NonSerialized] public NetworkConnection connectionToServer { get; internal set; }
        [field: NonSerialized] public short playerControllerId { get; internal set; } = -1;

        internal void StartOnClient()
        {
            isClient = true;
            foreach (var b in GetComponents<NetworkBehaviour>())
            {
                b.PreStartClient();
                b.OnStartClient();
                if (isLocalPlayer) b.OnStartLocalPlayer();
            }
        }

        // Forgets the client side (the manager's StopClient).
        internal void ResetClient()
        {
            isClient = false;
            isLocalPlayer = false;
            connectionToServer = null;
        }
    }
}
