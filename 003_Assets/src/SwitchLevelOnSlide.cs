/*
 * Turns a horizontal swipe into a move to the neighbouring level on the story map by selecting
 * that level's toggle.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class SwitchLevelOnSlide : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
{
    private float m_MaxDeltaX;
    public float sensitivity = 30;

    public void OnBeginDrag(PointerEventData eventData)
    {
        m_MaxDeltaX = 0;
    }

    /// <summary>
    /// Keeps the single largest per-frame horizontal movement of the drag, with its sign; for
    /// example, deltas 5, 12 and -8 leave 12.
    /// </summary>
    public void OnDrag(PointerEventData eventData)
    {
        float deltaX = eventData.delta.x;
        if (deltaX >= 0)
        {
            if (Mathf.Abs(m_MaxDeltaX) < deltaX)
            {
                m_MaxDeltaX = deltaX;
            }
        }
        else
        {
            if (-Mathf.Abs(m_MaxDeltaX) > deltaX)
            {
                m_MaxDeltaX = deltaX;
            }
        }
    }

    public void OnEndDrag(PointerEventData eventData)
    {
        if (Mathf.Abs(m_MaxDeltaX) >= sensitivity)
        {
            int chapterID = StoryMapManager.instance.currentLevelItem.model.chapterID;
            int levelID = StoryMapManager.instance.currentLevelItem.model.ID;
            // A rightward swipe goes to the previous level and a leftward one to the next; results
            // outside 0 to 9 are ignored.
            if (m_MaxDeltaX > 0)
            {
                levelID--;
            }
            else
            {
                levelID++;
            }
            if(levelID < 0 || levelID > 9)
            {
                return;
            }
            StoryMapManager.instance.levelItems[chapterID, levelID].toggle.isOn = true;
        }
    }
}
