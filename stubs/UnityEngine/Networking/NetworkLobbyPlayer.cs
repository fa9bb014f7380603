// Stand-in of Unity's networking (UNet HLAPI): NetworkLobbyPlayer, a player's place in the lobby. Its
// ready state goes to the server, which passes it to every client's OnClientReady.
// Plain replacement so the game's code runs here.
using UnityEngine.Networking.NetworkSystem;

namespace UnityEngine.Networking
{
    public class NetworkLobbyPlayer : NetworkBehaviour
    {
        public byte slot;
        public bool readyToBegin;

        public void SendReadyToBeginMessage()
        {
            SendReady(true);
        }

        public void SendNotReadyToBeginMessage()
        {
            SendReady(false);
        }

        void SendReady(bool readyState)
        {
            var conn = connectionToServer ?? ClientScene.readyConnection;
            if (conn != null) conn.Send(MsgType.LobbyReadyToBegin, new LobbyReadyToBeginMessage { slotId = slot, readyState = readyState });
        }

        public virtual void OnClientReady(bool readyState) { }
    }
}
