/*
 * Edits one ActionGroup in a window: its actions appear as toggle items under ContentTransform,
 * and the user can add, remove and reorder them, then save them back to the group. Start hides the
 * window, fills the action-type dropdown from ActionItemPrefabs and wires the buttons, in that
 * order. Assigning CurrentEditActionGroup rebuilds the list from clones of the group's actions.
 * Edits therefore stay on the panel's models until Save copies fresh clones back, along with the
 * plot, BCU index and event chosen in the dropdowns. freshModelList holds the models created since
 * the last load, and each one gets UpdateStartParameters after a successful save.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
public class ActionGroupEditPanel : MonoBehaviour {
    public static ActionGroupEditPanel instance {
        get;
        private set;
    }

    /// <summary>
    /// Gives single-instance access; the last panel to wake becomes instance.
    /// </summary>
    private void Awake() {
        instance = this;
    }

    public Toggle switchToggle;
    public GameObject window;
    public PlotsIdDropDown PlotDropdown;
    public Dropdown BCUIndexDropdown;
    public ActionEventDropDown EventDropDown;
    public Dropdown ActionTypeSelectDropdown;
    public Dropdown ActionListDropdown;
    public Button AddActionButton;
    public Button RemoveActionButton;
    public Button SaveButton;
    public Button TestButton;
    public Button UpMoveButton;
    public Button DownMoveButton;
    /// <summary>
    /// 当前编辑的行为组
    /// </summary>
    private ActionGroup m_CurrentEditActionGroup;
    public ActionGroup CurrentEditActionGroup {
        get {
            return m_CurrentEditActionGroup;
        }
        set {
            // Reloads only when a different group is assigned, so setting the same reference again
            // keeps the current unsaved list.
            if(m_CurrentEditActionGroup != value) {
                m_CurrentEditActionGroup = value;
                LoadGroupActionEditData();
            }
            m_CurrentEditActionGroup = value;
        }
    }
    [Header("=========每样行为放一个就够了===============")]
    public GameObject[] ActionItemPrefabs;
    public Transform ContentTransform;
    //存储下拉菜单中每一项和每个Prefab的对应关系
    private List<EditorActionModelBase> editorActionModelList = new List<EditorActionModelBase>();
    private EditorActionModelBase currentEditorModelSelectedInDropdown;
    /// <summary>
    /// Set by OnOneActionModelSelected when a list item is picked and cleared after a removal;
    /// Remove, Up and Down act on it.
    /// </summary>
    private EditorActionModelBase currentSelectedActionModelBase;
    private EditorActionModelBase tempModel;
    /// <summary>
    /// Holds the models instantiated by Add or by LoadGroupActionEditData since the last load; each
    /// load with a non-null group clears it.
    /// </summary>
    private List<EditorActionModelBase> freshModelList = new List<EditorActionModelBase>();
    //初始化下拉菜单
    private void InitDropOptions() {
        ActionListDropdown.options.Clear();
        List<Dropdown.OptionData> L = new List<Dropdown.OptionData>();
        // Makes one option per prefab, labelled with its model's Describe text; at least one
        // prefab is needed because index 0 is read below.
        for (int i = 0; i < ActionItemPrefabs.Length; i++) {
            EditorActionModelBase model = ActionItemPrefabs[i].GetComponent<EditorActionModelBase>();
            Dropdown.OptionData OD = new Dropdown.OptionData(model.Describe);
            L.Add(OD);
            editorActionModelList.Add(model);
        }
        ActionListDropdown.options = L;
        ActionListDropdown.onValueChanged.AddListener((value) => {
            currentEditorModelSelectedInDropdown = editorActionModelList[value];
        });
        currentEditorModelSelectedInDropdown = editorActionModelList[0];
    }
    /// <summary>
    /// Checks only that a group is assigned and its GameObject still exists; whether every action
    /// is filled in is checked by the Save handler.
    /// </summary>
    public bool TryToSave() {
        if(CurrentEditActionGroup == null || CurrentEditActionGroup.gameObject == null) {
            return false;
        }
        return true;
    }
    #region Base Function
    public void Show() {
        // Opens only when the switch toggle exists and is on; otherwise the call does nothing.
        if(switchToggle != null && switchToggle.isOn) {
            window.SetActive(true);
        }
    }
    public void Hide(){
        window.SetActive(false);
    }
    private void RegistUIAction() {
        //删除之前的面板
        UnityExtendAPI.RemoveChildren(ContentTransform);
        if(TestButton != null) {
            TestButton.onClick.AddListener(() => {
                ActionGroupController.instance.ReStartCurrentActionGroup();
            }); 
        }
        //点击添加按钮时
        AddActionButton.onClick.AddListener(() => {
            print("Add " + currentEditorModelSelectedInDropdown.Describe);
            // Instantiates by the dropdown's current value, not by
            // currentEditorModelSelectedInDropdown. The new item is appended as the last child and
            // joins the content's ToggleGroup, so one item is selected at a time.
            GameObject go = GameObject.Instantiate(ActionItemPrefabs[ActionListDropdown.value], ContentTransform, false);
            go.GetComponent<Toggle>().group = ContentTransform.GetComponent<ToggleGroup>();
            tempModel = go.GetComponent<EditorActionModelBase>();
            freshModelList.Add(tempModel);
        });
        //点击移除按钮时
        RemoveActionButton.onClick.AddListener(() => {
            if(currentSelectedActionModelBase == null) {
                return;
            }
            print("Remove " + currentEditorModelSelectedInDropdown.Describe);
            //获取当前选中的item索引
            int indexToDestory = currentSelectedActionModelBase.transform.GetSiblingIndex();
            freshModelList.Remove(currentSelectedActionModelBase);
            // DestroyImmediate removes the child at once, so the GetComponentsInChildren call
            // below no longer sees it.
            GameObject.DestroyImmediate(currentSelectedActionModelBase.gameObject);
            currentSelectedActionModelBase = null;
            //切换toggle
            Toggle[] toggles = ContentTransform.GetComponentsInChildren<Toggle>();
            if(toggles.Length > 0){
                // Selects the item now at the removed index, or the new last item. For example,
                // removing index 2 of 3 leaves 2 toggles and selects index Min(2, 1) = 1.
                toggles[Mathf.Min(indexToDestory, toggles.Length - 1)].isOn = true;
            }
        });
        //保存
        SaveButton.onClick.AddListener(() => {
            if (TryToSave()) {
                EditorActionModelBase[] models = ContentTransform.GetComponentsInChildren<EditorActionModelBase>();
                List<ActionBase> actions = new List<ActionBase>();
                bool allReady = true;
                // Models are read in child order, so the saved ActionList follows the on-screen
                // order. The first model lacking InitAction or UsefulSet is selected, a hint is
                // shown and the loop stops, which leaves the group unchanged.
                for (int i = 0; i < models.Length; i++) {
                    if (models[i].InitAction && models[i].UsefulSet) {
                        actions.Add((ActionBase)models[i].actionBase.Clone());
                    } else {
                        models[i].GetComponent<Toggle>().isOn = true;
                        HintTextUI.instance.ShowMessage("有未赋值的行为", 1f, 0.5f);
                        allReady = false;
                        break;
                    }
                }
                if (allReady) {
                    // PlotID and BCUIndex are parsed from the selected option text, so those
                    // options must hold integers; the event is the dropdown index cast to
                    // StoryEvent.
                    CurrentEditActionGroup.PlotID = int.Parse(PlotDropdown.options[PlotDropdown.value].text);
                    CurrentEditActionGroup.BCUIndex = int.Parse(BCUIndexDropdown.options[BCUIndexDropdown.value].text);
                    CurrentEditActionGroup.ActionEvent = (StoryEvent)EventDropDown.value;
                    CurrentEditActionGroup.ActionList.Clear();
                    // Clones are stored, so later edits on the panel do not change the saved
                    // actions.
                    CurrentEditActionGroup.ActionList.AddRange(actions);
                    foreach (var item in freshModelList) {
                        item.UpdateStartParameters();
                    }
                    HintTextUI.instance.ShowMessage("保存成功...", 1f, 0.5f);
                }
            }
            else {
                HintTextUI.instance.ShowMessage("保存失败...", 1f, 0.5f);
            }
        });
        //点击上移按钮时
        UpMoveButton.onClick.AddListener(() => {
            if (currentSelectedActionModelBase) {
                MoveToggleItem(true);
            }
        });
        //点击下移按钮时
        DownMoveButton.onClick.AddListener(() => {
            if (currentSelectedActionModelBase) {
                MoveToggleItem(false);
            }
        });
    }

    private void MoveToggleItem(bool Up) {
        // The new position is one less or one more than the current sibling index, clamped to the
        // ends. For example, with 4 items, moving the last one down gives Min(4, 3) = 3, so it
        // stays last.
        int indexToDestory = currentSelectedActionModelBase.transform.GetSiblingIndex();
        EditorActionModelBase[] models = ContentTransform.GetComponentsInChildren<EditorActionModelBase>();
        List<EditorActionModelBase> list = new List<EditorActionModelBase>(models);
        list.Remove(currentSelectedActionModelBase);
        int newIndex = Up ? Mathf.Max(indexToDestory - 1, 0) : Mathf.Min(indexToDestory + 1, models.Length - 1);
        // After Remove the list has Length - 1 entries, so inserting at Length - 1 appends at the
        // end.
        list.Insert(newIndex, currentSelectedActionModelBase);
        // Detaching and then reattaching each item makes it the last child, so the children end up
        // in list order.
        foreach (var item in list) {
            item.transform.SetParent(null);
            item.transform.SetParent(ContentTransform);
        }
    }
    /// <summary>
    /// 当下位置的模块被选中时
    /// </summary>
    /// <param name="model"></param>
    public void OnOneActionModelSelected(EditorActionModelBase model) {
        currentSelectedActionModelBase = model;
    }
    #endregion
    void Start() {
        Hide();
        InitDropOptions();
        RegistUIAction();
    }

    public void LoadGroupActionEditData() {
        //先移除现有的所有行为展板
        RemoveAllActionsInList();
        // The plot dropdown keeps this index 0 when the group's PlotID matches no option.
        PlotDropdown.value = 0;
        if (CurrentEditActionGroup == null) {
            return;
        }
        freshModelList.Clear();
        print("Fresh List Clear");
        foreach (var item in CurrentEditActionGroup.ActionList) {
            // Actions with no matching prefab are skipped and not shown. Since Save rebuilds
            // ActionList from the shown models, a save does not keep them.
            GameObject go = GetItemPrefab(item);
            if (go == null) {
                continue;
            }
            GameObject g = GameObject.Instantiate(go, ContentTransform, false);
            g.GetComponent<Toggle>().group = ContentTransform.GetComponent<ToggleGroup>();
            tempModel = g.GetComponent<EditorActionModelBase>();
            // Each item edits a clone; InitAction is set so that Save accepts the item if its
            // UsefulSet also holds.
            tempModel.actionBase = (ActionBase)item.Clone();
            tempModel.InitAction = true;
            freshModelList.Add(tempModel);
        }
        EventDropDown.value = (int)CurrentEditActionGroup.ActionEvent;
        int index = 0;
        foreach (var item in PlotDropdown.options) {
            if (int.Parse(item.text) == CurrentEditActionGroup.PlotID) {
                PlotDropdown.value = index;
                break;
            }
            index++;
        }
        // BCUIndex n selects option n - 1, clamped to 0..4; for example, 3 selects index 2 and 9
        // selects index 4.
        BCUIndexDropdown.value = Mathf.Clamp(CurrentEditActionGroup.BCUIndex - 1, 0, 4);
    }
    /// <summary>
    /// Returns the first prefab whose model reports the action's exact runtime type and accepts it
    /// through CheckExtraCondition, so prefab order decides between prefabs of the same type;
    /// returns null if none match.
    /// </summary>
    public GameObject GetItemPrefab(ActionBase actionBase) {
        for (int i = 0; i < ActionItemPrefabs.Length; i++) {
            EditorActionModelBase model = ActionItemPrefabs[i].GetComponent<EditorActionModelBase>();
            //检测类型和附加条件
            if (model.GetModelActionType() == actionBase.GetType() && model.CheckExtraCondition(actionBase)) {
                return ActionItemPrefabs[i];
            }
        }
        return null;
    }
    public void RemoveAllActionsInList() {
        UnityExtendAPI.RemoveChildren(ContentTransform);
    }
}
