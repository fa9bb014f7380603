/*
 * Drives one selectable level button. Its toggle joins the toggle group of whichever level screen
 * exists, StoryMapManager first and LevelManager otherwise. Turning the toggle on makes this item
 * that manager's current level and enables the select button only for unlocked levels. The images
 * swap between plain, highlighted and locked looks.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class LevelItem : MonoBehaviour
{
    private Image m_Image;
    [SerializeField]
    private Image m_HighlightedImage;
    [SerializeField]
    private Image m_LockImage;
    [SerializeField]
    private Image m_LockImageHighlighted;

    private Toggle m_Toggle;
    public Toggle toggle
    {
        get
        {
            return m_Toggle;
        }
    }

    private LevelInfo m_Model = new LevelInfo();
    public LevelInfo model
    {
        get
        {
            return m_Model;
        }
        // Assigning a model refreshes the lock visuals, so a caller that edits a level's isLocked
        // must assign the model back for the change to show. The setter relies on Awake having
        // already filled m_Image.
        set
        {
            m_Model = value;

            this.m_Image.enabled = !m_Model.isLocked;
            m_LockImage.gameObject.SetActive(m_Model.isLocked);
        }
    }

    public ChapterItem parentChapterItem { get; set; }

    private void Awake()
    {
        m_Image = GetComponent<Image>();
        m_Toggle = GetComponent<Toggle>();

        // If StoryMapManager.instance is null, LevelManager.instance must already exist, or this
        // line throws.
        m_Toggle.group = StoryMapManager.instance != null ? StoryMapManager.instance.toggleGroup : LevelManager.instance.toggleGroup;

        m_LockImageHighlighted.enabled = false;
        m_HighlightedImage.gameObject.SetActive(false);

        m_Toggle.onValueChanged.AddListener(OnToggleChange);
    }

    private void OnToggleChange(bool isOn)
    {
        if (isOn)
        {
            if (StoryMapManager.instance != null)
            {
                StoryMapManager.instance.currentLevelItem = this;
            
                StoryMapManager.instance.SetSelectLevelButtonInteractable(!model.isLocked);
            }
            else
            {
                LevelManager.instance.currentLevelItem = this;
                LevelManager.instance.SetSelectLevelButtonInteractable(!model.isLocked);
            }
        }

        // Locked items swap between the two lock images, and unlocked items swap between the plain
        // and highlighted images. This runs for both on and off, so deselecting restores the plain
        // look.
        if (model.isLocked)
        {
            m_LockImage.enabled = !isOn;
            m_LockImageHighlighted.enabled = isOn;
        }
        else
        {
            m_Image.enabled = !isOn;
            m_HighlightedImage.gameObject.SetActive(isOn);
        }
    }
}
