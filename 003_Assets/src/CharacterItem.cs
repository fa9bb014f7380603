/*
 * A character entry that is locked until the logged-in user's level reaches unlockLevel, but only
 * in online multiplayer; in every other case Awake leaves it unlocked.
 */
using CAcidServerCommon.Model;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class CharacterItem : MonoBehaviour
{
    public Text lockLabel;
    public GameObject unlockInfos;
    public int unlockLevel;
    private bool m_IsLocked;

    public bool isLocked
    {
        get
        {
            return m_IsLocked;
        }
        set
        {
            m_IsLocked = value;
            // The hint is built from the first two parts of the localized text with unlockLevel
            // placed between them, and exactly one of the hint and the unlock info is active
            // afterwards.
            var s = CommonTools.GetL10NParts(L10NManager.instance["ui_hint_unlock"]);
            lockLabel.text = s[0] + unlockLevel + s[1];
            lockLabel.gameObject.SetActive(m_IsLocked);
            unlockInfos.SetActive(!m_IsLocked);
        }
    }

    public void Awake()
    {
        if (GameConfig.gameMode == GameMode.MultiPlaying && GameConfig.enableOnline)
        {
            var level = UserInfoManager.instance.GetLoginUser().Lv;
            if (level >= unlockLevel)
            {
                isLocked = false;
            }
            else
            {
                isLocked = true;
            }
        }
        else
        {
            isLocked = false;
        }
    }

}
