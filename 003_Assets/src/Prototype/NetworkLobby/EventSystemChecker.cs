/*
 * On Awake, if the scene has no EventSystem, creates one with a StandaloneInputModule forced
 * active, so UI pointer events such as drags reach their handlers.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace Prototype.NetworkLobby
{
    //Required when Using Event data.
    public class EventSystemChecker : MonoBehaviour
    {
        // Use this for initialization
        void Awake()
        {
            if (!FindObjectOfType<EventSystem>())
            {
                GameObject eventSystem = new GameObject("EventSystem");
                eventSystem.AddComponent<EventSystem>();
                eventSystem.AddComponent<StandaloneInputModule>().forceModuleActive = true;
            }
        }
    }
}
