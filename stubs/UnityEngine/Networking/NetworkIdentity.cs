// Stand-in of Unity's networking (UNet HLAPI): NetworkIdentity, the component that gives an object its
// netId and its owner. Its state is set by NetworkServer as the object is spawned and given to a player.
// On the client side it calls the [SyncVar] hooks. Plain replacement so the game's code runs here.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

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

        // The client side's last seen value of each [SyncVar] field that has a hook.
        [NonSerialized] Dictionary<(NetworkBehaviour, FieldInfo), object> m_SyncVars;

        internal void StartOnClient()
        {
            isClient = true;
            m_SyncVars = new Dictionary<(NetworkBehaviour, FieldInfo), object>();
            foreach (var b in GetComponents<NetworkBehaviour>())
            {
                foreach (var f in b.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                    if (f.GetCustomAttribute<SyncVarAttribute>()?.hook != null) m_SyncVars[(b, f)] = f.GetValue(b);
                b.PreStartClient();
                b.OnStartClient();
                if (isLocalPlayer) b.OnStartLocalPlayer();
            }
        }

        // Forgets the client side (the manager's StopClient).
        internal void ResetClient()
        {
            m_SyncVars = null;
            isClient = false;
            isLocalPlayer = false;
            connectionToServer = null;
        }

        // The engine calls a [SyncVar]'s hook with the new value when the server's update changes it on the client.
        // Server and client share the object here, so NetworkServer has each spawned object look once a frame.
        internal void CallSyncVarHooks()
        {
            if (m_SyncVars == null) return;
            foreach (var pair in m_SyncVars.ToArray())
            {
                object value = pair.Key.Item2.GetValue(pair.Key.Item1);
                if (Equals(value, pair.Value)) continue;
                m_SyncVars[pair.Key] = value;
                Engine.Call(pair.Key.Item1, pair.Key.Item2.GetCustomAttribute<SyncVarAttribute>().hook, value, true);
            }
        }
    }
}
