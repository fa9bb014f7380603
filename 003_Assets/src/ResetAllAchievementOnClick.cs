/*
 * Asks for confirmation on click, then clears all Steam achievements and stats through
 * SteamConnector.
 */
using UnityEngine;
using UnityEngine.Events;

public class ResetAllAchievementOnClick :OnClickBehaviour {
    protected override void OnClick() {
        MessageBox.ShowConfirm("清空成就", "该操作将会清除所有成就和统计信息，是否继续？", () => {
            Debug.Log("成就与统计信息已清空");
            SteamConnector.ResetAllAchievements();
        });
    }
}
