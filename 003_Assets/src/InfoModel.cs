/*
 * Holds one info message row: an ID, how long it stays on screen, and either a localization key or
 * raw text. TalkText uses the localized lookup whenever TalkTextKey is non-empty.
 */
using System;
using UnityEngine;

[System.Serializable]
public class InfoModel
{
    public int ID;
    public float TalkLastTime = 0.5f;
    private string m_TalkText;

    public string TalkTextKey;
    public string TalkText
    {
        get
        {
            if (string.IsNullOrEmpty(TalkTextKey))
            {
                return m_TalkText;
            }
            return L10NManager.instance[TalkTextKey];
        }
        set
        {
            m_TalkText = value;
        }
    }

    public bool isPlayOver = false;
}
