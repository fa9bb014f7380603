/*
 * Holds one dialogue line: who speaks, which side their portrait shows on, how long it lasts, its
 * localized text, and the ID of the line that follows.
 */
using System;
using UnityEngine;

[System.Serializable]
public class TalkModel
{
    public int ID;
    public int TalkerID;
    public TalkerHeadPortraitPosition HeadPortraitPosition;
    /// <summary>
    /// Defaults to -1 and is overwritten with the CSV value when loaded.
    /// </summary>
    public int NextTalkId = -1;
    public float TalkLastTime = 0.5f;
    public string TalkKey;
    public string TalkText
    {
        get
        {
            return L10NManager.instance[TalkKey];
        }
    }

    public bool isPlayOver = false;
}
