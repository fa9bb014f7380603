// Stand-in of Unity's networking (UNet HLAPI): NetworkBehaviour, the base of the game's networked
// components. The state comes from the object's NetworkIdentity; the On* methods are called as the
// object is spawned. Plain replacement so the game's code runs here.
using System;

namespace UnityEngine.Networking
{
    [RequireComponent(typeof(NetworkIdentity))]
    public class NetworkBehaviour : MonoBehaviour
    {
        [NonSerialized] NetworkIdentity m_Identity;

        NetworkIdentity identity
        {
            get
            {
                if (m_Identity == null) m_Identity = GetComponent<NetworkIdentity>();
                return m_Identity;
            }
        }

        public bool isServer { get { return identity.isServer && NetworkServer.active; } }
        public bool isClient { get { return identity.isClient; } }
        public bool isLocalPlayer { get { return identity.isLocalPlayer; } }
        public NetworkInstanceId netId { get { return identity.netId; } }
        public NetworkConnection connectionToClient { get { return identity.connectionToClient; } }
        public NetworkConnection connectionToServer { get { return identity.connectionToServer; } }
        public short playerControllerId { get { return identity.playerControllerId; } }

        public virtual void OnStartServer() { }
        public virtual void PreStartClient() { }
        public virtual void OnStartClient() { }
        public virtual void OnStartLocalPlayer() { }

        // The send interval from the class's [NetworkSettings], else 0.1 s.
        public virtual float GetNetworkSendInterval()
        {
            var settings = (NetworkSettingsAttribute)Attribute.GetCustomAttribute(GetType(), typeof(NetworkSettingsAttribute));
            return settings != null ? settings.sendInterval : 0.1f;
        }
    }
}
