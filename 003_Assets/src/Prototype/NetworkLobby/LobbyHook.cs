/*
 * An abstract base whose one virtual method is an empty default; a subclass overrides it to act on
 * the lobby and game player objects.
 */
using UnityEngine;
using UnityEngine.Networking;

namespace Prototype.NetworkLobby
{
    public abstract class LobbyHook : MonoBehaviour
    {
        //This hook is invoked when a player is spawned in the game scene
        //You can override it to do your custom game initialization.
        public virtual void OnLobbyServerSceneLoadedForPlayer(NetworkManager manager, GameObject lobbyPlayer, GameObject gamePlayer)
        {
        }
    }
}
