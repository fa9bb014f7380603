/*
 * ToggleGroup that identifies its toggles by sibling index and raises OnSelectionChange with that
 * index whenever a toggle turns on. allToggles is rebuilt from the direct children on every
 * access. Start links each child toggle to this group, adds the listener and selects defaultIndex.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System;

/// <summary>
/// 此Group需要知道Group中每个Toggle的Index
/// </summary>
public class IndexToggleGroup : ToggleGroup {
    public event Action<int> OnSelectionChange;

    private List<IndexToggle> m_AllToggles = new List<IndexToggle>();
    /// <summary>
    /// Each read clears and refills the same list instance. Children without an IndexToggle are
    /// skipped, so list positions can differ from sibling indices.
    /// </summary>
    public List<IndexToggle> allToggles {
        get
        {
            m_AllToggles.Clear();
            for(int i = 0; i < this.transform.childCount; i++)
            {
                IndexToggle toggle = this.transform.GetChild(i).GetComponent<IndexToggle>();
                if(toggle != null)
                {
                    m_AllToggles.Add(toggle);
                }
            }
            return m_AllToggles;
        }
    }

    public int defaultIndex = 0;
	public int selectedIndex {
        get {
            // Returns 0 when no toggle is on. Otherwise it casts the first active toggle and
            // returns its sibling index.
            List<Toggle> toggleList = new List<Toggle>();
            toggleList.AddRange(base.ActiveToggles());
            if(toggleList.Count == 0){
                return 0;
            }
            IndexToggle toggle = (IndexToggle) toggleList[0];
            return toggle.index;
        }

        set {
            // Negative values are ignored and large ones are clamped: with 5 toggles, a value of 9
            // selects index 4.
            if(this.allToggles.Count == 0 || value < 0)
                return;
            value = Mathf.Clamp(value, 0, this.allToggles.Count - 1);
            this.allToggles[value].isOn = true;
        }
    }

    public IndexToggle currentToggle {
        get {
            // Uses the sibling index from selectedIndex as a position in allToggles.
            return this.allToggles[this.selectedIndex];
        }
    }

    protected override void Start() {
        base.Start();

        foreach(IndexToggle toggle in allToggles){
            toggle.group = this;
            toggle.onValueChanged.AddListener((bool isOn) => {
                if(isOn && null != OnSelectionChange){
                    OnSelectionChange(this.selectedIndex);
                }
            });

            // Runs the listeners with false, which the listener added above ignores.
            toggle.onValueChanged.Invoke(false);
        }

        this.selectedIndex = this.defaultIndex;

        // Invokes true on the selected toggle so subscribers receive the initial selection even
        // when setting isOn changed nothing.
        if(allToggles.Count > 0 && this.defaultIndex < allToggles.Count){
            allToggles[this.selectedIndex].onValueChanged.Invoke(true);
        }
    }

}
