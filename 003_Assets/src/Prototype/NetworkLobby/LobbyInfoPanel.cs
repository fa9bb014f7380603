/*
 * Shows a message with a single button and makes itself visible. Every button press hides the
 * panel again. Each Display call removes earlier listeners, so only the latest callback runs.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

namespace Prototype.NetworkLobby
{
    public class LobbyInfoPanel : MonoBehaviour
    {
        public Text infoText; //a canvas text for displaying infos to the user
        public Text buttonText;
        public Button singleButton;

        public void Display(string info, string buttonInfo, UnityAction buttonClbk)
        {
            infoText.text = info;
            buttonText.text = buttonInfo;
            singleButton.onClick.RemoveAllListeners();
            if (buttonClbk != null)
            {
                singleButton.onClick.AddListener(buttonClbk);
            }
            // The hide listener is added after the callback, so the callback runs first; with a
            // null callback, the button only closes the panel.
            singleButton.onClick.AddListener(() => { gameObject.SetActive(false); });
            gameObject.SetActive(true);
        }
    }
}
