/*
 * Manages picking, previewing, placing, selecting and deleting map components while editing a map.
 * Loaded component rows fill the picker's toggles, and switching a toggle on creates a sprite-only
 * preview that follows the cursor each frame, optionally snapped to the grid. Placement clones the
 * picked prefab and registers it with MapCreater. Single and box selection both work on
 * MapCreater's placed-component list, and the edit mode decides which one is active and which one
 * the Delete key acts on. The singleton is only assigned in InitScrollView, so other callers rely
 * on that having run first.
 */
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class ComponentPicker : TogglePickerBase
{
    #region singleton
    public static ComponentPicker instance { get; private set; }
    #endregion

    #region private variates
    /// <summary>
    /// Changed only through the editMode setter, which also resets selection and the rectangle
    /// selector.
    /// </summary>
    ComponentEditMode m_EditMode = ComponentEditMode.PropertyEdit;
    List<ComponentInfo> m_AllComponentInfos = new List<ComponentInfo>();
    List<ComponentBase> m_ComponentAreas = new List<ComponentBase>();
    /// <summary>
    /// Components caught by a box selection; they are dragged together with the left mouse button
    /// and deleted together in non-property modes.
    /// </summary>
    List<ComponentBase> m_TempSelectedComponents = new List<ComponentBase>();
    #endregion
    #region inspector variantes
    [HideInInspector]
    public GameObject currentComponent;
    public SpriteRenderer currentComponentInstance;
    [HideInInspector]
    public ComponentBase currentSelectedComponent;
    public ScrollRect adornmentScrollView;
    [HideInInspector]
    public bool isComponentAreasActive = false;
    #endregion

    #region public api
    public ComponentEditMode editMode
    {
        get { return m_EditMode; }
        set
        {
            // The field is set before CancelAllSelect runs, because that call reads editMode to
            // decide whether rectangle drawing is allowed.
            m_EditMode = value;
            CancelAllSelect();
            Clean();
            //依编辑模式做初始化
            switch (m_EditMode)
            {
                case ComponentEditMode.PropertyEdit:
                    RectSelector.instance.Reset();
                    break;
                case ComponentEditMode.MultipleTranslate:
                    // In box-select mode the rectangle selector reports each finished rectangle to
                    // OnRectDrawEnd.
                    RectSelector.instance.Init(Color.cyan, OnRectDrawEnd);
                    break;
                default:
                    break;
            }
        }
    }
    public List<ComponentInfo> allComponentInfos
    {
        get { return m_AllComponentInfos; }
    }
    public GameObject startPointPrefab
    {
        get
        {
            // Relies on the start point being the first row loaded by LoadData, and throws if no
            // rows were loaded.
            return m_AllComponentInfos[0].componentPrefab;
        }
    }
    [HideInInspector]
    public bool hasCompPicked { get; set; }
    /// <summary>
    /// Side length of one snapping cell used by FixPosition.
    /// </summary>
    const float gridSize = 0.21333332f;

    public void AddComponentArea(ComponentBase ca)
    {
        // Only areas and managers are tracked; any other component type is ignored.
        if (ca is ComponentArea || ca is ComponentManager)
            m_ComponentAreas.Add(ca);
    }
    public void RemoveComponentArea(ComponentBase ca)
    {
        m_ComponentAreas.Remove(ca);
    }
    public void SetComponentAreasActive(bool isActive)
    {
        // Outside map editing the call does nothing, and isComponentAreasActive keeps its old
        // value.
        if (GameConfig.gameMode == GameMode.MapEditing)
        {
            isComponentAreasActive = isActive;
            m_ComponentAreas.ForEach((ca) =>
               {
                   // Active areas are drawn in front on the Default layer at order 10, and
                   // inactive ones are pushed behind on the Ground layer at order -10.
                   ca.spriteRenderer.sortingOrder = (isComponentAreasActive == true ? 10 : -10);
                   ca.spriteRenderer.sortingLayerName = (isComponentAreasActive == true ? "Default" : "Ground");
                   // Colliders are left alone while the map is running, so only the drawing order
                   // changes then.
                   if (!MapCreater.instance.isRun)
                       ca.mainCollider.enabled = isActive;
               });
        }
    }
    #endregion

    #region protected methods
    protected override void InitScrollView()
    {
        base.InitScrollView();
        // The singleton is set here rather than in Awake, so instance stays null until the scroll
        // view is built.
        instance = this;
        List<Toggle> toggles = new List<Toggle>();
        GameObject item = null;
        // With no toggle prefab or no loaded rows, no toggles are built.
        if (toggleItemPrefab && m_AllComponentInfos.Count > 0)
        {
            for (int i = 0; i < m_AllComponentInfos.Count; i++)
            {
                ComponentInfo info = m_AllComponentInfos[i];
                // Adornments are listed in their own scroll view, and everything else goes into
                // the main content.
                if (!info.isAdornment)
                    item = Instantiate(toggleItemPrefab, m_ContentTran);
                else
                    item = Instantiate(toggleItemPrefab, adornmentScrollView.content.transform);
                item.transform.localScale = Vector3.one;
                ToggleItemBase tog = item.GetComponent<ToggleItemBase>();
                // A row with no prefab keeps the toggle's default icon.
                ComponentBase componentBase = info.componentPrefab != null ? info.componentPrefab.GetComponent<ComponentBase>() : null;
                if (componentBase != null)
                {
                    tog.icon = componentBase.spriteRenderer.sprite;
                    tog.iconColor = componentBase.spriteRenderer.color;
                }
                tog.itemName = info.nameKey;
                tog.hintTitle = info.nameKey;
                tog.hintContent = info.descKey;
                Toggle toggle = tog.toggle;
                toggle.onValueChanged.AddListener(isOn =>
                {
                    if (isOn)
                        AutoPickComponent(m_AllComponentInfos[toggles.IndexOf(toggle)].componentPrefab);
                });
                toggle.group = m_ToggleGroup;
                toggles.Add(toggle);
            }
            // All toggles start off, so nothing is picked until the user chooses one.
            m_ToggleGroup.SetAllTogglesOff();
        }
    }
    #endregion

    #region public methods
    public void AutoPickComponent(GameObject componentPrefab)
    {
        // Picking turns on placement and drops any selection, so picking and selecting never
        // happen at the same time.
        hasCompPicked = true;
        MapCreater.instance.canPlaceComponent = true;
        CancelAllSelect();
        if (currentComponentInstance != null)
        {
            // Only one preview exists at a time, so the old one is destroyed before the new one is
            // made.
            Destroy(currentComponentInstance.gameObject);
        }
        currentComponent = componentPrefab;
        // The preview is a bare sprite with no behaviour of the prefab, so it only shows where the
        // component will go.
        currentComponentInstance = new GameObject(currentComponent.name).AddComponent<SpriteRenderer>();
        currentComponentInstance.transform.SetParent(MapCreater.instance.transform);
        if (currentComponent.name == "Helper_PathPoint")
        {
            // Path point previews are shrunk to a tenth of their size.
            currentComponentInstance.transform.localScale = Vector3.one * 0.1f;
        }
        SpriteRenderer tmp = currentComponent.GetComponent<SpriteRenderer>();
        currentComponentInstance.sprite = tmp.sprite;
        currentComponentInstance.color = tmp.color;
        currentComponentInstance.sortingOrder = 10;
        currentComponentInstance.tag = "Untagged";
        currentComponentInstance.gameObject.SetAllLayer(8);
        currentComponentInstance.gameObject.SetActive(true);
    }
    /// <summary>
    /// Reads columns in the fixed order id, name key, description key, price and adornment flag,
    /// and appends one entry per row in table order.
    /// </summary>
    public override void LoadData()
    {
        SqliteConnector connector = SqliteConnector.DBGameConfig;
        Mono.Data.Sqlite.SqliteDataReader data = connector.ReadFullTable("ComponentInfoList");
        try
        {
            while (data.Read())
            {
                string id = data.GetString(0);
                string nameKey = data.GetString(1);
                string descKey = data.GetString(2);
                int price = data.GetInt16(3);
                bool isAdornment = data.GetBoolean(4);
                ComponentInfo info = new ComponentInfo(id, nameKey, descKey, price, isAdornment);
                m_AllComponentInfos.Add(info);
            }
        }
        finally
        {
            // The reader is closed even if reading a column throws.
            data.Close();
        }
    }
    public override void Clean()
    {
        base.Clean();
        currentComponent = null;
        if (currentComponentInstance != null)
        {
            Destroy(currentComponentInstance.gameObject);
        }
        hasCompPicked = false;
    }
    /// <summary>
    /// Snaps a world point to the cell grid, and each axis gets an offset of half a cell or a full
    /// cell depending on whether the map height (for x) or width (for y) is even or odd.
    /// </summary>
    public static Vector3 FixPosition(Vector3 temp)
    {
        Vector3 vector3;
        int t = 0;
        if (temp.x > 0)
            t = 0;
        else
            t = -1;
        // Example: x = -0.5 gives -2.34, truncated to -2, then -3 cells = -0.64; with an even
        // height the half-cell offset 0.10666666 makes it about -0.5333.
        float newX = ((int)(temp.x / gridSize) + t) * gridSize
            + 0.10666666f * (MapCreater.instance.mapGridSize.height % 2 + 1);
        if (temp.y > 0)
            t = 0;
        else
            t = -1;
        float newY = ((int)(temp.y / gridSize) + t) * gridSize
            + 0.10666666f * (MapCreater.instance.mapGridSize.width % 2 + 1);
        vector3 = new Vector3(newX, newY, temp.z);
        return vector3;
    }
    public bool isControlDown
    {
        get;
        set;
    }
    void Update()
    {
        #region 组件放置部分
        if (GameConfig.gameMode != GameMode.MapEditing)
        {
            return;
        }
        // The preview follows the cursor, snapped only when the camera's fix-position option is
        // on.
        if (currentComponentInstance)
            if (GameCamera.instance.IsOpenFixComponentPosition() == true)
                currentComponentInstance.transform.position = FixPosition(CursorController.instance.currentWorldPos);
            else
                currentComponentInstance.transform.position = CursorController.instance.currentWorldPos;

        #endregion

        if (Input.GetMouseButtonDown(MouseKeyCode.rightBtn))
        {
            tempMousePos = Input.mousePosition;
        }
        // Escape, or a right click that is released over the scene without the mouse moving since
        // the press, drops the current pick and all selections.
        if (Input.GetKeyDown(KeyCode.Escape) ||
            ((
            Input.GetMouseButtonUp(MouseKeyCode.rightBtn) && !EventSystem.current.IsPointerOverGameObject()
            ) && Vector2.Distance(Input.mousePosition, tempMousePos) <= .1f))
        {
            Clean();
            CancelAllSelect();
        }
        if (Input.GetMouseButtonDown(MouseKeyCode.leftBtn))
        {
            tempMousePos = Input.mousePosition;
        }

        #region 拖动最后的统一拖动部分
        // While the left button is held, every box-selected component moves by the mouse axis
        // deltas scaled by 0.15 and refreshes its position.
        if (Input.GetMouseButton(MouseKeyCode.leftBtn))
        {
            if (m_TempSelectedComponents.Count >= 0)
            {
                foreach (var component in m_TempSelectedComponents)
                {
                    component.transform.position +=
                        new Vector3(Input.GetAxis("Mouse X"), Input.GetAxis("Mouse Y"))* 0.15f;
                    component.ForceUpdatePosition();
                }
            }
        }
        #endregion

        isControlDown = Input.GetKey(KeyCode.LeftControl);
        switch (editMode)
        {
            case ComponentEditMode.PropertyEdit:
                if (currentSelectedComponent && Input.GetKeyDown(KeyCode.Delete))
                {
                    RemoveComponent(currentSelectedComponent);
                }
                break;
            default:
                // Every mode except property edit deletes the whole box selection; RemoveComponent
                // does not touch m_TempSelectedComponents, so looping over it here is fine, and it
                // is cleared afterwards.
                if (m_TempSelectedComponents.Count > 0 && Input.GetKeyDown(KeyCode.Delete))
                {
                    foreach (var item in m_TempSelectedComponents)
                    {
                        RemoveComponent(item);
                    }
                    m_TempSelectedComponents.Clear();
                }
                break;
        }
    }
    /// <summary>
    /// 删除组件
    /// </summary>
    public static void RemoveComponent(ComponentBase component)
    {
        // Components that are not in the placed list are ignored, so removing the same one twice
        // does nothing.
        if (MapCreater.instance.allPlacedComponents.Contains(component))
        {
            MapCreater.instance.allPlacedComponents.Remove(component);
            MapCreater.instance.AllPlacedComponentDict.Remove(component.GetComponentID());
            component.OnRemoved();
            Destroy(component.gameObject);
            // Destroy is deferred until the end of the frame, so the name is still readable here;
            // removing a Helper_ component leaves the edit panel open.
            if (GameConfig.gameMode == GameMode.MapEditing && !component.name.StartsWith("Helper_"))
                ComponentEditPanel.instance.Hide();
        }
    }
    /// <summary>
    /// 选中组件
    /// </summary>
    /// <param name="component"></param>
    public void SelectComponent(ComponentBase component)
    {
        // Ignored in box-select mode and while the map is running.
        if (editMode == ComponentEditMode.MultipleTranslate)
        {
            return;
        }
        if (MapCreater.instance.isRun)
        {
            return;
        }
        foreach (var item in MapCreater.instance.allPlacedComponents)
        {
            // Exactly one placed component, the given one, ends up flagged, and a component that
            // is not in the list leaves none flagged.
            item.isSelected = item == component ? true : false;
        }
        currentSelectedComponent = component;
    }
    /// <summary>
    /// 强制选中组件
    /// </summary>
    /// <param name="component"></param>
    public void ForceSelectComponent(ComponentBase component)
    {
        CancelAllSelect();
        // The selection is applied after a 0.02 second delay, so during that interval nothing is
        // selected and the edit panel stays hidden.
        StartCoroutine(TelvaTix.DelayDoAction_Coroutine(0.02f, () =>
        {
            currentSelectedComponent = component;
            component.isSelected = true;
        }));
    }
    /// <summary>
    /// 取消所有选中
    /// </summary>
    public void CancelAllSelect()
    {
        foreach (var item in MapCreater.instance.allPlacedComponents)
        {
            item.isSelected = false;
            item.isMultipleSelected = false;
        }
        currentSelectedComponent = null;
        ComponentEditPanel.instance.Hide();
        m_TempSelectedComponents.Clear();
        // Rectangle drawing is allowed again only in box-select mode.
        RectSelector.instance.canDraw = editMode == ComponentEditMode.MultipleTranslate;
    }
    /// <summary>
    /// 放置选中的组件
    /// </summary>
    public static GameObject PlaceCurrentComponent()
    {
        if (instance.currentComponent == null)
        {
            Debug.LogError("当前未选中要放置的组件");
            return null;
        }
        // Uses the raw mouse position through the main camera and snaps it the same way the
        // preview does, so the placed item lands where the preview was drawn.
        if (GameCamera.instance.IsOpenFixComponentPosition() == true)
        {
            return PlaceComponent(instance.currentComponent, MapCreater.instance.componentLayer,
            FixPosition(Camera.main.ScreenToWorldPoint(Input.mousePosition)));
        }
        else
        {
            return PlaceComponent(instance.currentComponent, MapCreater.instance.componentLayer,
            Camera.main.ScreenToWorldPoint(Input.mousePosition));
        }
    }
    /// <summary>
    /// 放置组件
    /// </summary>
    /// <param name="componentPrefab"></param>
    /// <param name="layer"></param>
    /// <param name="pos"></param>
    /// <param name="callOnPlaced"></param>
    /// <returns></returns>
    public static GameObject PlaceComponent(GameObject componentPrefab, Transform layer, Vector3 pos, bool callOnPlaced = true)
    {
        GameObject component = null;
        component = Instantiate(componentPrefab, layer, false);
        // Z takes the y value, so items higher on the map sit deeper along z; the z of pos is
        // discarded.
        component.transform.position = new Vector3(pos.x, pos.y, pos.y);
        component.name = componentPrefab.name;

        ComponentBase cb = component.GetComponent<ComponentBase>();
        // The component is registered before OnPlaced runs, so its handler already finds it in the
        // map's collections.
        MapCreater.instance.AddComponentSafe(cb);
        if (callOnPlaced)
        {
            cb.OnPlaced();
        }
        component.SetActive(true);
        return component;
    }
    /// <summary>
    /// 添加多选状态下的组件列表
    /// </summary>
    /// <param name="cb"></param>
    public void AddMultipleSelectedComponent(ComponentBase cb)
    {
        // Duplicates are ignored, so a component caught by several rectangles is moved and deleted
        // only once.
        if (!m_TempSelectedComponents.Contains(cb))
        {
            cb.isMultipleSelected = true;
            m_TempSelectedComponents.Add(cb);
        }
    }
    /// <summary>
    /// 删除多选状态下的组件列表
    /// </summary>
    /// <param name="cb"></param>
    public void RemoveMultipleSelectedComponent(ComponentBase cb)
    {
        if (m_TempSelectedComponents.Contains(cb))
        {
            cb.isMultipleSelected = false;
            m_TempSelectedComponents.Remove(cb);
        }
    }
    #endregion

    #region private methods
    /// <summary>
    /// Screen position of the last left or right mouse press, used to tell a click from a drag.
    /// </summary>
    Vector3 tempMousePos;
    void OnRectDrawEnd(Rect rect)
    {
        foreach (var item in MapCreater.instance.allPlacedComponents)
        {
            // Each placed component is tested by its screen position against the drawn rectangle.
            if (rect.Contains(item.GetScreenPos()))
            {
                AddMultipleSelectedComponent(item);
            }
        }
        // Once anything has been caught, further drawing is blocked until CancelAllSelect allows
        // it again.
        RectSelector.instance.canDraw = m_TempSelectedComponents.Count == 0;
    }
    #endregion
}
