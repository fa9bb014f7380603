/*
 * Drives one entry in the collection list by showing a CollectionModel's name, a New marker and a
 * colour that depend on its collection state. SetModel stores the model and redraws the entry.
 * Init must be called to wire the Toggle. When the toggle turns on, a newly got entry is marked
 * read through CollectionManager and the model is handed to CollectionPanel for display.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class CollectionItem : MonoBehaviour
{
    private Text nameText;

    /// <summary>
    /// 名称,根据收集类型而定为
    /// 人物,角色立绘
    /// 声音,声音名称
    /// </summary>
    public Text NameText
    {
        get
        {
            // Find returns null if no child called Name exists, and the GetComponent call on it
            // then throws.
            if (nameText == null)
            {
                nameText = transform.Find("Name").GetComponent<Text>();
            }
            return nameText;
        }
    }

    private Text newText;

    public Text NewText
    {
        get
        {
            if (newText == null)
            {
                newText = transform.Find("Name/New").GetComponent<Text>();
            }
            return newText;
        }
    }

    private CollectionModel model;

    public void SetModel(CollectionModel collectionModel)
    {
        model = collectionModel;
        UpdateSelfModelUI();
    }

    private Toggle m_Toggle;

    public Toggle toggle
    {
        get
        {
            if (m_Toggle == null)
            {
                m_Toggle = GetComponent<Toggle>();
            }
            return m_Toggle;
        }
    }

    public Color defaultColor = new Color(0.26f, 0.7f, 1f, 0.7f);
    public Color findColor = new Color(0.26f, 0.7f, 1f);
    public Color selectedColor = new Color(0.86f, 0.81f, 0.68f);

    /// <summary>
    /// This needs a model set through SetModel first. Unfound entries hide their name behind a
    /// localized label and cannot be selected, while found ones show the name and stay selectable.
    /// </summary>
    public void UpdateSelfModelUI()
    {
        switch (model.CollectionState)
        {
            case CollectionState.NotFind:
                NameText.text = L10NManager.instance["ui_label_unget"];
                NewText.gameObject.SetActive(false);
                NameText.color = defaultColor;
                toggle.interactable = false;
                break;
            case CollectionState.NewGet:
                NameText.text = model.collectionName;
                NewText.gameObject.SetActive(true);
                NameText.color = findColor;
                toggle.interactable = true;
                break;
            case CollectionState.HadRead:
                NameText.text = model.collectionName;
                NewText.gameObject.SetActive(false);
                NameText.color = findColor;
                toggle.interactable = true;
                break;
            default:
                throw new ArgumentOutOfRangeException();
        }
    }

    /// <summary>
    /// 当被点击时,如果是未读取状态,切换为已读取状态
    /// </summary>
    public void ChangeStateWhenClick()
    {
        switch (model.CollectionState)
        {
            case CollectionState.NotFind:
                break;
            case CollectionState.NewGet:
                // Only a NewGet entry changes state, and only through CollectionManager; clicks on
                // NotFind and HadRead entries leave the state as it is.
                CollectionManager.instance.ChangeModelState(model, CollectionState.HadRead);
                break;
            case CollectionState.HadRead:
                break;
            default:
                throw new ArgumentOutOfRangeException();
        }
    }

    public void UpdateModelToUI()
    {
        if (model == null)
        {
            return;
        }
        CollectionPanel.instance.OnShowModel(model);
    }

    public void Init()
    {
        // On selection the colour is set before the state change, and then the model goes to the
        // panel. On deselection the colour falls back by state, which requires a model to be set
        // already.
        toggle.onValueChanged.AddListener((bool isOn) =>
        {
            if (isOn)
            {
                NameText.color = selectedColor;
                ChangeStateWhenClick();
                UpdateModelToUI();
            }
            else
            {
                NameText.color = model.CollectionState == CollectionState.NotFind ? defaultColor : findColor;
            }
        });
    }
}
