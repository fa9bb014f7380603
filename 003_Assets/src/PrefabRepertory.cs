/*
 * Scene component holding prefab and UI-root references assigned in the Inspector. It is reachable
 * through a static instance set in Awake, so the last one to wake replaces the others. CommonTools
 * instantiates its editor widget prefabs from here.
 */
using UnityEngine;
using UnityEngine.UI;

public class PrefabRepertory : MonoBehaviour
{
    public static PrefabRepertory instance;

    public Transform globalUIRoot;
    public GameObject hintMessageBox;//提示对话框
    public GameObject confirmMessageBox;//确认对话框
    public GameObject inputBox;//输入对话框

    public GameObject inputFieldPrefab;//输入框预制体
    public GameObject titledInputFieldPrefab;//带名称的输入框预制体
    public GameObject customSlider;//滑动条预制体
    public GameObject customToggle;//自定义开关
    public GameObject customButton;//自定义按钮
    public GameObject customDropdown;//自定义下拉菜单
    public GameObject customUIController;//自定义修改器预制体
    public GameObject standInputField;//标准输入框

    public GameObject gameManager;//管理器预制体
    public GameObject chatRoomManager;//聊天室预制体
    public GameObject[] playerPrefabs;//玩家预制体
    public GameObject aerocraft;//魔毯预制体
    public GameObject portalStart;//起始传送门
    public GameObject portalEnd;//终点传送门


    /// <summary>
    /// 获取一个玩家预制体
    /// </summary>
    /// <param name="characterID"></param>
    /// <returns></returns>
    public GameObject GetPlayerPrefabByID(int characterID)
    {
        // This is a linear scan in which the first prefab whose PlayerAction characterId matches
        // is returned, or null if none match. Every entry must carry a PlayerAction.
        for (int i = 0; i < this.playerPrefabs.Length; i++)
        {
            if (characterID == this.playerPrefabs[i].GetComponent<PlayerAction>().characterId)
            {
                return this.playerPrefabs[i];
            }
        }

        return null;
    }

    private void Awake()
    {
        instance = this;
    }
}
