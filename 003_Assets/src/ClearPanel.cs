/*
 * Level-clear overlay driven by an Animator with "Show" and "Hide" states; while it is shown, the
 * game UI canvas group's alpha is 0. Show unlocks the first level of the next chapter, makes it
 * StoryMapManager's current level and saves; in the last chapter the next button is disabled
 * instead. The next button hides the panel and loads StoryMapManager's current level.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class ClearPanel : MonoBehaviour
{
    public static ClearPanel instance
    {
        get;
        private set;
    }

    private Animator m_Animator;

    [SerializeField]
    private Button m_NextLevelButton;

    // Start is called before the first frame update
    void Awake()
    {
        instance = this;
        m_Animator = GetComponent<Animator>();

        m_NextLevelButton.onClick.AddListener(LoadNextLevel);
    }

    void LoadNextLevel()
    {
        Hide();

        StoryMapManager.instance.LoadCurrentLevel();
    }

    public void Show()
    {
        m_Animator.Play("Show");
        StoryMapManager.instance.gameUICanvasGroup.alpha = 0.0f;

        var chapterID = StoryMapManager.instance.currentChapterItem.model.ID;
        var chapterIndex = StoryMapManager.instance.chapterItems.IndexOf(StoryMapManager.instance.currentChapterItem);
        // A next chapter exists only when the current one is not last in chapterItems.
        if (chapterIndex < StoryMapManager.instance.chapterItems.Count - 1)
        {
            m_NextLevelButton.interactable = true;

            var nextChapterID = StoryMapManager.instance.chapterItems[chapterIndex + 1].model.ID;

            //解锁下一章
            var levelItem = StoryMapManager.instance.levelItems[nextChapterID, 0];
            // The model is read out, unlocked and assigned back through the model property.
            LevelInfo levelInfo = levelItem.model;
            levelInfo.isLocked = false;
            levelItem.model = levelInfo;

            // Making this the current level is what lets LoadNextLevel load it.
            StoryMapManager.instance.currentLevelItem = levelItem;

            //记录解锁状态
            SaveManager.instance.Save();
        }
        else
        {
            m_NextLevelButton.interactable = false;
        }
    }

    public void Hide()
    {
        m_Animator.Play("Hide");
        StoryMapManager.instance.gameUICanvasGroup.alpha = 1.0f;
    }
}
