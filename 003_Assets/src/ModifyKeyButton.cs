/*
 * Button for rebinding a key. A click toggles a listening state and shows a prompt. While it
 * listens, OnGUI takes the next key-down as the new keyCode, and the keyCode setter restores the
 * label.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

/// <summary>
/// 设定键盘按键的按钮
/// </summary>
public class ModifyKeyButton : CustomButton {
    /// <summary>
    /// 修改当前的键值
    /// </summary>
    private KeyCode m_KeyCode;
    public KeyCode keyCode {
        get
        {
            return m_KeyCode;
        }
        set
        {
            m_KeyCode = value;
            // Sets the label to the enum name, so KeyCode.Space shows "Space".
            this.buttonName = m_KeyCode.ToString();
        }
    }

    private bool m_IsSelected;

    protected override void Start()
    {
        base.Start();
        this.onClick.AddListener(() =>
        {
            m_IsSelected = !m_IsSelected;
            // A second click cancels listening and shows the current key again.
            this.nameLabel.text = m_IsSelected ? L10NManager.instance["ui_label_setting_preeskey"] : keyCode.ToString();
        });
    }

    private void OnGUI()
    {
        if (m_IsSelected)
        {
            if (EventSystem.current.currentSelectedGameObject != this.gameObject)
            {
                m_IsSelected = false;
                // Assigning keyCode to itself runs the setter, which replaces the prompt with the
                // key name.
                keyCode = keyCode;
            }

            Event e = Event.current;
            if (e.rawType == EventType.KeyDown && e.isKey)
            {
                // A key event carrying KeyCode.None keeps the old key but still ends listening.
                if (e.keyCode != KeyCode.None)
                {
                    keyCode = e.keyCode;
                }
                else
                {
                    keyCode = keyCode;
                }
                m_IsSelected = false;
            }
        }
    }
}
