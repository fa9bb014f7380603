/*
 * Builds and drives the collection screen: at Start it lists a header for each CollectionType name
 * followed by that type's models, puts all item toggles in one ToggleGroup and selects the first.
 * OnShowModel fills the detail area with placeholder text for unfound items or with localized
 * details otherwise. Update toggles the panel on the open-collection input, and Show and
 * CollectionManager.ChangeModelState both go through UpdateModelState to refresh progress text and
 * item visuals.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using System;

/// <summary>
/// 收藏物的界面
/// </summary>
public class CollectionPanel : FullScreenDialogBase {

    public static CollectionPanel instance { get; private set; }

    public Transform CollectionContent;
    public GameObject CollectionItemPrefab;
    public GameObject CollectionItemTypePrefab;

    public Text CollectionProgress;

    public Image CollectionIconImage;

    public Text CollectionNameText;

    public Text CollectionTypeText;

    public Text CollectionDescribeText;

    public Text CollectionDetailText;

    public ScrollRect detailScrollView;

    /// <summary>
    /// Items in display order, filled by ListTheCollections and refreshed by UpdateModelState.
    /// </summary>
    List<CollectionItem> collectionItemList = new List<CollectionItem>();

    /// <summary>
    /// Update reacts to the open-collection input only while this is true.
    /// </summary>
    private bool m_controlActive = true;

    private void Awake() {
        instance = this;
    }

    public void ListTheCollections() {
        // Progress text is found/total, e.g. 3 found of 12 shows "3/12".
        CollectionProgress.text = CollectionManager.instance.GetFoundModelCount() + "/" + CollectionManager.instance.AllCollectionModels.Count;
        // Old rows and the item list are cleared first so calling this again does not duplicate
        // entries.
        UnityExtendAPI.RemoveChildren(CollectionContent);
        collectionItemList.Clear();
        List<CollectionModel> models = CollectionManager.instance.AllCollectionModels;
        string[] allTypes = Enum.GetNames(typeof(CollectionType));
        foreach (string type in allTypes) {
            var typeItem = Instantiate(CollectionItemTypePrefab, CollectionContent, false);
            CollectionTypeItem ti = typeItem.GetComponent<CollectionTypeItem>();
            // Enum names are parsed back to values; a header is created even for a type with no
            // models.
            CollectionType theType = (CollectionType) Enum.Parse(typeof(CollectionType), type);
            ti.SetType(theType);
            // Within a type, items follow AllCollectionModels order, which is the CSV row order.
            foreach (CollectionModel model in models) {
                if (model.collectionType == theType) {
                    var item = Instantiate(CollectionItemPrefab, CollectionContent, false);
                    CollectionItem ci = item.GetComponent<CollectionItem>();
                    ci.SetModel(model);
                    ci.Init();
                    // A shared ToggleGroup keeps a single item selected at a time.
                    ci.toggle.group = CollectionContent.GetComponent<ToggleGroup>();
                    collectionItemList.Add(ci);
                }
            }
        }
        // Needs at least one collectible, or indexing item 0 throws.
        collectionItemList[0].toggle.isOn = true;
        // Listeners are invoked explicitly so the detail view fills even when isOn was already
        // true and setting it raised no change.
        collectionItemList[0].toggle.onValueChanged.Invoke(true);
    }

    /// <summary>
    /// 更新界面中所有的模型状态
    /// </summary>
    public void UpdateModelState() {
        CollectionProgress.text = CollectionManager.instance.GetFoundModelCount() + "/" + CollectionManager.instance.AllCollectionModels.Count;
        foreach (var item in collectionItemList) {
            item.UpdateSelfModelUI();
        }
    }

    /// <summary>
    /// 通过收藏模型来刷新面板
    /// </summary>
    public void OnShowModel(CollectionModel model) {
        // NewGet and HadRead show the same details; any other value throws.
        switch (model.CollectionState) {
            case CollectionState.NotFind:
                DoShowDefault();
                break;
            case CollectionState.NewGet:
                DoShowModel(model);
                break;
            case CollectionState.HadRead:
                DoShowModel(model);
                break;
            default:
                throw new ArgumentOutOfRangeException();
        }
    }

    /// <summary>
    /// 默认展示方式
    /// </summary>
    public void DoShowDefault() {
        string defaultDesc = L10NManager.instance["ui_label_unknown"];
        CollectionNameText.text = defaultDesc;
        CollectionDescribeText.text = defaultDesc;
        CollectionDetailText.text = defaultDesc;
        CollectionIconImage.enabled = false;
        CollectionTypeText.text = defaultDesc;
    }

    public void DoShowModel(CollectionModel model) {
        CollectionIconImage.enabled = true;
        CollectionNameText.text = model.collectionName;
        CollectionDescribeText.text = model.desc;
        CollectionDetailText.text = model.detailDesc;
        // The detail scrollbar is reset to 1 and layout rerun so every shown model starts at the
        // same scroll position.
        detailScrollView.verticalScrollbar.value = 1;
        detailScrollView.SetLayoutVertical();
        // If the sprite is not found, the previous sprite stays on the now enabled image.
        Sprite sprite = Resources.Load<Sprite>(model.GetIconPath());
        if (sprite != null) {
            CollectionIconImage.sprite = sprite;
            CollectionIconImage.SetNativeSize();
        }
        // The enum name doubles as the localization key, as in CollectionTypeItem.SetType.
        CollectionTypeText.text = L10NManager.instance[model.collectionType.ToString()];
    }

    protected override void Start() {
        base.Start();
        // Reads CollectionManager.instance and its loaded list, so both must exist by now.
        ListTheCollections();
    }

    void Update() {
        if (m_controlActive) {
            if (PlayerActionInputManager.instance.IsInputOpenCollectionOrder()) {
                if (isShow) {
                    Hide();
                } else {
                    Show();
                }
            }
        }
    }


    public override void Show() {
        base.Show();
        // Refreshes on each show because states can change while hidden, e.g. through
        // ResetAllCollections or a save load, which do not notify the panel.
        UpdateModelState();
    }
}

/// <summary>
/// 收藏物类型单元
/// </summary>
public class CollectionTypeItem : MonoBehaviour {
    public CollectionType CollectionType;

    private Text typeText;

    /// <summary>
    /// Finds the child "Content/Type" on first use and caches its Text.
    /// </summary>
    public Text TypeText {
        get {
            if (typeText == null) {
                typeText = transform.Find("Content/Type").GetComponent<Text>();
            }
            return typeText;
        }
    }

    public void SetType(CollectionType type) {
        CollectionType = type;
        TypeText.text = L10NManager.instance[CollectionType.ToString()];
    }
}
