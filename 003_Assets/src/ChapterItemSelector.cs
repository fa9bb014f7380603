/*
 * Selector over chapter items that shows the selected chapter's localized title and marks only the
 * current option as shown.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class ChapterItemSelector : SelectorBase<ChapterItem>
{
    [SerializeField]
    private Text m_ChapterTitleLabel;

    protected override void Awake()
    {
        base.Awake();
        this.onValueChanged.AddListener(OnChapterChange);
    }

    private void OnChapterChange(ChapterItem ci)
    {
        var key = ci.model.nameKey;
        var title = L10NManager.instance[key];
        // When localization returns null or empty, the raw name key is displayed instead.
        if (string.IsNullOrEmpty(title))
        {
            title = key;
        }
        this.m_ChapterTitleLabel.text = title;
    }

    public override void RefreshShownValue()
    {
        // The count check keeps m_Index from being used to index an empty option list.
        if (m_Options.Count > 0)
        {
            m_Options.ForEach(o => o.isShow = false);
            m_Options[m_Index].isShow = true;
        }
    }
}
