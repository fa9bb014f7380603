/*
 * Tracks which keys are currently held, using IMGUI key events, and calls SteamConnector to unlock
 * ACH_HITKEYBOARD once four or more distinct keys are down together.
 */
using UnityEngine;
using System.Collections.Generic;

public class MultiKeysListener : MonoBehaviour
{
    int m_KeyCount;
    List<KeyCode> m_KeyList = new List<KeyCode>();

    void OnGUI()
    {
        Event m_Event = Event.current;
        switch (m_Event.type)
        {
            case EventType.KeyDown:
                {
                    KeyCode _code = m_Event.keyCode;
                    // KeyDown repeats while a key is held, so Contains keeps each key in the list
                    // once; KeyCode.None events are ignored.
                    if (m_Event.keyCode != KeyCode.None && !m_KeyList.Contains(_code))
                    {
                        m_KeyList.Add(_code);
                    }
                    break;
                }
            case EventType.KeyUp:
                {
                    if (m_Event.keyCode != KeyCode.None)
                    {
                        KeyCode _code = m_Event.keyCode;
                        if (m_KeyList.Contains(_code))
                        {
                            m_KeyList.Remove(_code);
                        }
                    }
                    break;
                }
        }
        m_KeyCount = m_KeyList.Count;
        // The count is checked on every OnGUI event, so the unlock call repeats while four or more
        // keys stay held.
        if (m_KeyCount >= 4)
        {
            SteamConnector.UnlockAchievement(Achievement.ACH_HITKEYBOARD);
        }
    }
}
