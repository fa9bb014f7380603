/*
 * Collects the settings for a new game room from the create-room form and, when the confirm button
 * is clicked, checks them and builds a GameRoomInfo. Start hides the panel by setting its
 * CanvasGroup alpha to zero. It also wires the password toggles so the password field is editable
 * only while the first toggle is selected. Each time the panel is enabled, the room name is reset
 * to the logged-in player's name plus a localized suffix. A caller attaches the confirm handler
 * through SetOnCreatedAction; on success the room becomes the lobby manager's hostGameRoomInfo
 * before the callback runs.
 */
using System;
using DallaRo.Network.Common.Models.Lobby;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class GameRoomInfoInput : MonoBehaviour {
    [Header("房间名称控件")]
    public InputField roomNameInput;
    [Header("密码选择控件")]
    public InputField passwordInput;
    [Header("是否需要密码开关")]
    public IndexToggleGroup needPasswordSwitch;
    [Header("最大人数选择器")]
    public Dropdown maxPlayerSelector;
    [Header("确定按钮")]
    public Button confirmButton;
    [Header("取消按钮")]
    public Button cancelButton;
    [Header("地图选择控件")]
    public MapFilePicker mapFilePicker;

    [HideInInspector]
    public GameRoomInfo gameRoomInfo;


    //-----------------Private--------------------
    //注册UI事件监听
    private void RegistUI() {
        // Alpha 0 hides the panel while its GameObject stays active.
        this.GetComponent<CanvasGroup>().alpha = 0;
        //密码开关：选中第一项时才允许输入密码
        foreach (var toggle in needPasswordSwitch.allToggles) {
            toggle.onValueChanged.AddListener(isOn => {
                if (isOn) {
                    // Only a selection changes the field, and deselection events are ignored, so
                    // the newly selected toggle alone decides; index 0 means a password is wanted.
                    passwordInput.interactable = toggle.index == 0;
                }
            });
        }
        // The second toggle is selected by default, meaning no password; if this changes its
        // state, the listener above locks the password field.
        needPasswordSwitch.allToggles[1].isOn = true;
    }

    void Start() {
        RegistUI();
    }

    private void OnEnable() {
        // The localized label is split by GetL10NParts and only its second part becomes the
        // suffix; if the split yields fewer than two parts, the built-in Chinese suffix is kept.
        string[] roomOfPlayerContent = CommonTools.GetL10NParts(L10NManager.instance["ui_label_roomofplayer"]);
        string postfix = "的房间";
        if (roomOfPlayerContent.Length > 1) {
            postfix = roomOfPlayerContent[1];
        }
        roomNameInput.text = UserInfoManager.instance.GetLoginUser().PlayerName + postfix;
    }

    //-----------------Public-------------
    //设置游戏房间创建成功后的操作
    public void SetOnCreatedAction(Action<GameRoomInfo> createAction) {
        // Each call adds another listener, so every attached callback runs on one click.
        confirmButton.onClick.AddListener(() => {
            gameRoomInfo = new GameRoomInfo();
            // The checks run in order, and the first failure shows a hint and returns, so
            // createAction never sees a rejected form; a null map pack skips both lock checks.
            if (mapFilePicker.currentMapPackInfo != null
               && !mapFilePicker.currentMapPackInfo.CheckUnLockState()) {
                MessageBox.ShowHint("提示", "该地图还没被解锁哦~", null);
                return;
            }

            if (mapFilePicker.currentMapPackInfo != null
                && mapFilePicker.currentMapPackInfo.packType == MapPackType.Elite
                && !mapFilePicker.currentMapPackInfo.CheckEliteLockState()) {
                MessageBox.ShowHint("提示", "请先通关普通模式再来尝试挑战模式哦~", null);
                return;
            }

            if (string.IsNullOrEmpty(roomNameInput.text)) {
                MessageBox.ShowHint("提示", "房间名不能为空哦~", null);
                return;
            }

            if (mapFilePicker.noneMapFile) {
                MessageBox.ShowHint("提示", "没有地图文件，无法开始游戏！", null);
                return;
            }


            //密码属性设置
            if (!string.IsNullOrEmpty(passwordInput.text) && needPasswordSwitch.allToggles[0].isOn) {
                gameRoomInfo.needPassword = true;
                gameRoomInfo.password = passwordInput.text;
            } else {
                gameRoomInfo.needPassword = false;
                gameRoomInfo.password = string.Empty;
            }

            gameRoomInfo.internalIP = NetworkUtil.LocalhostIP;
            gameRoomInfo.isPlaying = false;
            gameRoomInfo.maxPlayerCapacity = 5;
            gameRoomInfo.roomName = roomNameInput.text;

            CAGameLobbyManager.instance.hostGameRoomInfo = gameRoomInfo;
            createAction.Invoke(gameRoomInfo);
        });
    }
}
