/*
 * A UI entry that holds a ChapterInfo model and shows or hides itself through its CanvasGroup.
 * When hidden it is fully transparent and ignores clicks and raycasts.
 */
using UnityEngine;
using UnityEngine.UI;

public class ChapterItem : MonoBehaviour {
    
    private ChapterInfo m_Model = new ChapterInfo();
    public ChapterInfo model { get { return m_Model; } set { m_Model = value; } }

    private CanvasGroup m_CanvasGroup;

    private bool m_IsShow;
    public bool isShow
    {
        get
        {
            return m_IsShow;
        }

        set
        {
            m_IsShow = value;
            m_CanvasGroup.alpha = m_IsShow ? 1 : 0;
            m_CanvasGroup.interactable = m_IsShow;
            m_CanvasGroup.blocksRaycasts = m_IsShow;
        }
    }
    /// <summary>
    /// Fetching the CanvasGroup here lets the isShow setter run from Awake onward.
    /// </summary>
    void Awake()
    {
        m_CanvasGroup = GetComponent<CanvasGroup>();
    }
}
