/*
 * Full-screen dialog for choosing a character, with a countdown that picks one automatically.
 * While the dialog is shown, Update counts m_Timer down; when it reaches zero and nothing has been
 * chosen, AutoSelect picks a random unlocked slot. Awake and Show reset the timer and the
 * selection flag. Manual and automatic choices both pass a 1-based index to
 * OnCharacterSelectAction, which in map editing creates or updates the test player and in
 * multiplayer spawns the local player, directly on the server or through a command from a client.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class CharacterSelector : FullScreenDialogBase
{
    public float autoPickTime = 15;
    public static CharacterSelector instance;

    public IndexToggleGroup characterToggleGroup;
    public Text timerLabel;

    private float m_Timer;
    private bool m_IsSelected;

    private void Awake()
    {
        instance = this;
        ResetTimer();
    }

    public override void Show()
    {
        base.Show();
        ResetTimer();
    }

    public override void Confirm()
    {
        var currentItem = characterToggleGroup.currentToggle.GetComponent<CharacterItem>();
        if (currentItem.isLocked)
        {
            TipDisplay.instance.Show("该车辆尚未被解锁，无法使用", 2);
        }
        else
        {
            // selectedIndex is zero-based, so adding one gives the 1-based index
            // OnCharacterSelectAction expects.
            OnCharacterSelectAction(characterToggleGroup.selectedIndex + 1);
            m_IsSelected = true;
            Hide();
        }
    }

    public void AutoSelect()
    {
        OnCharacterSelectAction(GetValidIndex());
        Hide();
    }

    private int GetValidIndex()
    {
        // The integer Random.Range excludes its upper bound, so value is 1, 2 or 3 and value - 1
        // indexes one of the first three toggles; a locked pick draws again.
        var value = Random.Range(1, 4);
        var item = characterToggleGroup.allToggles[(value - 1)].GetComponent<CharacterItem>();
        if (item.isLocked)
        {
            return GetValidIndex();
        }
        else
        {
            return value;
        }
    }

    protected override void Update()
    {
        if (isShow)
        {
            if (m_Timer > 0)
            {
                m_Timer -= Time.deltaTime;
                if (timerLabel != null)
                {
                    // The custom format rounds to whole seconds inside literal text, so 7.6 shows
                    // as "(8s)".
                    timerLabel.text = m_Timer.ToString("(0s)");
                }
            }
            else
            {
                m_Timer = 0;
                if (!m_IsSelected)
                {
                    AutoSelect();
                    // Setting the flag keeps AutoSelect from firing again on later frames while
                    // the dialog stays shown.
                    m_IsSelected = true;
                }
            }
        }
    }

    public void ResetTimer()
    {
        m_Timer = autoPickTime;
        m_IsSelected = false;
    }

    /// <summary>
    /// 角色选择事件,index从1开始
    /// </summary>
    /// <param name="index"></param>
    private void OnCharacterSelectAction(int index)
    {
        GameCamera.instance.canMove = true;

        if (GameConfig.gameMode == GameMode.MapEditing)
        {
            if (MapCreater.instance.testPlayer == null)
            {
                MapCreater.instance.testPlayer = PlayerAction.CreatePlayer("TestPlayer", index - 1, MapCreater.instance.startPointGameObject.transform, true);
            }
            // Maps the selection index to a character type: 1 gives 1, 2 gives 3, 3 gives 2 and 4
            // gives 0.
            switch (index)
            {
                case 1:
                    MapCreater.instance.testPlayer.SetCharacterType(1);
                    break;
                case 2:
                    MapCreater.instance.testPlayer.SetCharacterType(3);
                    break;
                case 3:
                    MapCreater.instance.testPlayer.SetCharacterType(2);
                    break;
                case 4:
                    MapCreater.instance.testPlayer.SetCharacterType(0);
                    break;
            }
        }
        else if (GameConfig.gameMode == GameMode.MultiPlaying && CALobbyPlayer.self.isLocalPlayer) // 多人游戏
        {

            // On the host the player is spawned directly; a client sends a command and lets the
            // server spawn it.
            if (UnityEngine.Networking.NetworkServer.active) // 服务器
            {
                CALobbyPlayer.self.SpawnPlayer(index);
            }
            else
            {
                CALobbyPlayer.self.CmdSpawnPlayer(index);
            }
        }
    }
}
