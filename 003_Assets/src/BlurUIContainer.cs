/*
 * Moves UI elements under this object for a while and later puts them back where they were. Add
 * stores each RectTransform's original parent, anchored position and scale in a dictionary keyed
 * by the rect, and Remove restores those values and drops the entry. Add skips a rect that is
 * already stored, and Remove skips one that is not, so repeated calls change nothing.
 */
using UnityEngine;
using System.Collections.Generic;

public class BlurUIContainer : MonoBehaviour 
{
    public static BlurUIContainer instance { get; private set; }

    public struct UIInfo
    {
        public Transform parent;
        public Vector2 anchorPostion;
        public Vector3 scale;
    }

    private Dictionary<RectTransform, UIInfo> m_OriginInfoDic = new Dictionary<RectTransform, UIInfo>();

    void Awake()
    {
        instance = this;
    }

    public void Add(RectTransform rect)
    {
        if (m_OriginInfoDic.ContainsKey(rect))
        {
            return;
        }
        var info = new UIInfo();
        info.parent = rect.parent;
        info.anchorPostion = rect.anchoredPosition;
        info.scale = rect.localScale;

        m_OriginInfoDic.Add(rect, info);

        // SetParent keeps the world position by default, so the local scale and anchored position
        // are written back afterwards to keep the old local values.
        rect.SetParent(transform);
        rect.localScale = info.scale;
        rect.anchoredPosition = info.anchorPostion;
    }

    public void Remove(RectTransform rect)
    {
        if (!m_OriginInfoDic.ContainsKey(rect))
        {
            return;
        }

        var info = m_OriginInfoDic[rect];
        rect.SetParent(info.parent);
        rect.localScale = info.scale;
        rect.anchoredPosition = info.anchorPostion;

        m_OriginInfoDic.Remove(rect);
    }

}
