/*
 * Unlocks the hooked achievement on Steam when a Player-tagged collider enters this trigger,
 * except while editing maps.
 */
using UnityEngine;

public class AchHook : MonoBehaviour {
    void OnTriggerEnter2D(Collider2D collision) {
        if (collision.CompareTag("Player") && GameConfig.gameMode != GameMode.MapEditing) {
            SteamConnector.UnlockAchievement(Achievement.ACH_HOOKED);
        }

    }
}
