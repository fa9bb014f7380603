// Stand-in of the NAT Traversal plugin's NATHelper: the peer guid rooms are listed under, and the punch-through switch.
// Plain replacement: connections are made directly, so there is no punch-through to run or stop.
using UnityEngine;

namespace NATTraversal
{
    public class NATHelper : MonoBehaviour
    {
        static NATHelper s_Singleton;

        // Made on first use when no scene object carries one.
        public static NATHelper singleton
        {
            get
            {
                if (s_Singleton == null)
                    s_Singleton = new GameObject("NATHelper").AddComponent<NATHelper>();
                return s_Singleton;
            }
        }

        // This peer's id, random and non-zero.
        public ulong guid = (ulong)System.Random.Shared.NextInt64(1, long.MaxValue);

        void Awake()
        {
            if (s_Singleton == null)
                s_Singleton = this;
        }

        // Connections are direct, so no punch-through is ever under way to stop.
        public void StopPunchingThrough()
        {
        }
    }
}
