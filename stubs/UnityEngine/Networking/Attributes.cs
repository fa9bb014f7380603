// Stand-in of Unity's networking (UNet HLAPI): the attributes the game puts on its network code.
// Markers: with no build step in between, [Command]/[ClientRpc]/[TargetRpc] methods are called directly
// and [SyncVar] fields are plain fields whose hook NetworkIdentity calls when the value changes.
// NetworkSettings is read by GetNetworkSendInterval.
// Plain replacement so the game's code runs here.
using System;

namespace UnityEngine.Networking
{
    [AttributeUsage(AttributeTargets.Field)]
    public class SyncVarAttribute : Attribute
    {
        public string hook;
    }

    [AttributeUsage(AttributeTargets.Method)]
    public class CommandAttribute : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Method)]
    public class ClientRpcAttribute : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Method)]
    public class TargetRpcAttribute : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Method)]
    public class ClientCallbackAttribute : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class NetworkSettingsAttribute : Attribute
    {
        public int channel = 0;
        public float sendInterval = 0.1f;
    }
}
