/*
 * In-game menu built on FullScreenDialogBase. Awake wires the revive toggle, the restart, close
 * and lobby buttons. Its Update replaces the base one, so Escape toggles the menu only while
 * MapCreater.instance.isRun and no chat room is showing. Tab cycling and m_ESCEnable are not used
 * here.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class MutiPlayingGameMenu : FullScreenDialogBase{
    public static MutiPlayingGameMenu instance { get; private set; }

    public Toggle selfRevive;
    public Button restartButton;
    public Button closeButton;
    public Button backToLobbyButton;

    private void Awake()
    {
        instance = this;

        selfRevive.onValueChanged.AddListener(value => {
            // On selects ReviveMode.Self and off selects ReviveMode.Random.
            GameManager.instance.selfPlayer.reviveMode = value ? ReviveMode.Self : ReviveMode.Random;
        });

        restartButton.onClick.AddListener(() => {
            // The restart and the hide happen only after the player confirms.
            MessageBox.ShowConfirm("重新开始", "确认要重新开始游戏吗？", () => {
                GameManager.instance.RestartGame(true);
                Hide();
            }, null);
        });

        closeButton.onClick.AddListener(() => {
            this.Hide();
        });

        backToLobbyButton.onClick.AddListener(() => {
            // GameManager.ExitGame runs from the hide's completion, after the fade, or at once
            // when useAnimation is off.
            this.Hide(BackToLobby);
        });
    }

    public void BackToLobby()
    {
        GameManager.ExitGame();
    }

    protected override void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape) && MapCreater.instance.isRun)
        {
            if(ChatRoomUIRoot.instance != null && ChatRoomUIRoot.instance.isShow)
            {
                return;
            }
            if (isShow)
            {
                Hide();
            }else{
                Show();
            }
        }
    }
}
