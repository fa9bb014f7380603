/*
 * On click, sets the global game mode to the inspector value, MultiPlaying by default.
 */
using UnityEngine;

/// <summary>
/// 切换游戏模式
/// </summary>
public class SwitchGameModeOnClick : OnClickBehaviour {

    public GameMode gameMode = GameMode.MultiPlaying;

    protected override void OnClick()
    {
        GameConfig.gameMode = gameMode;
    }
}
