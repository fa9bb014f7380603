/*
 * Provides a left/right option picker over a list of T, with the display left to subclasses
 * through RefreshShownValue. Every change goes through the index setter, which wraps or clamps the
 * index, refreshes the display, raises the index and value events, and shows or hides the arrow
 * buttons. The options setter resets the selection to defaultIndex, and the value setter selects
 * by looking the item up in the list.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public abstract class SelectorBase<T> : MonoBehaviour
{

    public int defaultIndex = 0;

    [SerializeField]
    protected Button m_LeftButton;
    [SerializeField]
    protected Button m_RightButton;

    /// <summary>
    /// When true, stepping past either end wraps around; when false, the index is clamped and the
    /// arrow at that end is hidden.
    /// </summary>
    public bool loopSwitch = true;

    protected List<T> m_Options = new List<T>();

    //index change callback
    public class SelectorIndexEvent : UnityEvent<int> { }
    protected SelectorIndexEvent m_OnIndexChanged = new SelectorIndexEvent();

    //value change callback
    public class SelectorValueEvent : UnityEvent<T> { }
    protected SelectorValueEvent m_OnValueChanged = new SelectorValueEvent();

    protected int m_Index = 0;


    public SelectorIndexEvent onIndexChanged
    {
        get { return m_OnIndexChanged; }
        set { m_OnIndexChanged = value; }
    }

    public SelectorValueEvent onValueChanged
    {
        get { return m_OnValueChanged; }
        set { m_OnValueChanged = value; }
    }

    public List<T> options
    {
        get { return m_Options; }
        // Replacing the list re-selects defaultIndex clamped into range. With an empty list the
        // index setter that follows does nothing, and the old index and events stay as they were.
        set { m_Options = value; index = Mathf.Clamp(defaultIndex, 0, m_Options.Count - 1); }
    }

    public int index
    {
        get
        {
            return m_Index;
        }
        set
        {
            // An empty option list makes the whole setter a no-op, so no events fire and the
            // buttons keep their state.
            int optionsCount = m_Options.Count;
            if (optionsCount > 0)
            {
                // Wrapping example with 3 options: stepping right from 2 gives 3, which becomes 0;
                // stepping left from 0 gives -1, which becomes 2.
                if (loopSwitch)
                {
                    if (value < 0)
                    {
                        value = optionsCount - 1;
                    }
                    if (value > optionsCount - 1)
                    {
                        value = 0;
                    }
                }

                // Without looping the clamp holds the index at the ends, so 3 becomes 2. The
                // events below still fire even when the index did not change.
                m_Index = Mathf.Clamp(value, 0, optionsCount - 1);
                RefreshShownValue();
                m_OnIndexChanged.Invoke(m_Index);
                m_OnValueChanged.Invoke(m_Options[m_Index]);

                // With one option, or no looping, arrows that cannot move are hidden, and with
                // looping both always stay visible.
                if (!loopSwitch)
                {
                    //Set Active
                    if (optionsCount > 1)
                    {
                        m_LeftButton.gameObject.SetActive((m_Index > 0));
                        m_RightButton.gameObject.SetActive((m_Index < optionsCount - 1));
                    }
                    else
                    {
                        m_LeftButton.gameObject.SetActive(false);
                        m_RightButton.gameObject.SetActive(false);
                    }
                }
                else
                {
                    m_LeftButton.gameObject.SetActive(true);
                    m_RightButton.gameObject.SetActive(true);
                }
            }
        }
    }

    public T value
    {
        get
        {
            if (m_Options.Count > 0)
            {
                return m_Options[index];
            }
            return default(T);
        }
        set
        {
            // Items missing from the list are ignored and the selection stays, and IndexOf uses
            // T's equality.
            int newIndex = m_Options.IndexOf(value);
            if (newIndex >= 0)
            {
                index = newIndex;
            }

        }
    }

    /// <summary>
    /// Subclasses overriding Awake must call this, or the arrow buttons do nothing.
    /// </summary>
    protected virtual void Awake()
    {
        m_LeftButton.onClick.AddListener(MoveLeft);
        m_RightButton.onClick.AddListener(MoveRight);
    }

    private void MoveLeft()
    {
        index--;
    }

    private void MoveRight()
    {
        index++;
    }

    public abstract void RefreshShownValue();
}
