/*
 * Builds and runs a tile map made of a ground grid layer, two terrain grid layers (allTerrainGrids
 * and allTerrainGrids_1), terrain extension objects and placed components, and keeps one static
 * instance that other code reaches through MapCreater.instance. A map is built either blank from a
 * grid size or from JSON map data, in coroutines bracketed by PreInitMap, which clears old
 * content, and AfterInitMap, which sizes the camera limits and border walls once the grids exist.
 * In editing mode Update paints terrain and places components on every frame, the currentLayer
 * setter switches colliders per layer, and SaveMap2JsonFile writes the same JSON layout that the
 * loader reads. Run and Stop flip m_IsRun, call Run or Stop on every component and extension grid,
 * and toggle colliders, helpers and camera effects. When needDynamicLoad is set, LoadDynamic
 * instead fills a fixed window of pooled grids from the per-cell info arrays around a moving
 * centre.
 */
using DG.Tweening;
using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System.Linq;
using UnityEngine.Events;
using UnityEngine.Networking;
using LitJson;

/// <summary>
/// 地图创建类
/// </summary>
public partial class MapCreater : MonoBehaviour
{
    /// <summary>
    /// Chooses the save target in SaveMap2JsonFile: when true the story map folder with a .json
    /// extension, otherwise the map folder with .ewmap.
    /// </summary>
    public bool IsStoryEditMode = false;
    public void SetIsStoryEditMode(bool isStoryMode)
    {
        IsStoryEditMode = isStoryMode;
    }
    /// <summary>
    /// Assigned at the end of Awake and cleared in OnDestroy; the static
    /// PlaceTerrainExAboveTerrainGrid registers its result through it, so a MapCreater must be
    /// awake before that method is called.
    /// </summary>
    public static MapCreater instance { get; private set; }

    /// <summary>
    /// Resolved from the layer name "ComponentLayer" in Start, so it reads 0 until Start has run.
    /// </summary>
    public static int componentLayerIndex { get; private set; }

    /// <summary>
    /// 地图网格尺寸
    /// </summary>
    public Size mapGridSize;

    /// <summary>
    /// Heavy guide lines are drawn every 4 small cells; with UNIT_LENGTH 0.64 the large step in
    /// PreInitMap is 2.56 world units.
    /// </summary>
    const int LARGE_GL_GRID_SIDE_LEN = 4;   //大网格线间距（为小网格的单位长度的倍数关系）
    /// <summary>
    /// Every grid-to-world conversion multiplies by this value; a map 100 cells wide spans 64 world
    /// units.
    /// </summary>
    public const float UNIT_LENGTH = 0.64f; //单位网格长度（一个Grid.prefab的本地边长）

    public const string MAP_BORDER_TAG = "MapBorderCollider";
    [Range(1f, 128f)]
    public const int MAP_GRID_LENGTH = 100;

    #region Layers

    /// <summary>
    /// 地面图层Grid数组
    /// </summary>
    public GroundGrid[,] allGroundGrids { get; private set; }

    /// <summary>
    /// Per-cell ground data read only by LoadDynamic, which copies isShow, position and sprite from
    /// it into pooled GroundGrid objects; indexed [row x, column y] like allGroundGrids.
    /// </summary>
    public GroundGridInfo[,] allGroundGridInfos { get; private set; }

    /// <summary>
    /// 地形图层Grid数组
    /// </summary>
    public TerrainGrid[,] allTerrainGrids { get; private set; }

    /// <summary>
    /// Per-cell main terrain data used by LoadDynamic for the pooled window and for the single grid
    /// that follows the secondary player.
    /// </summary>
    public TerrainGridInfo[,] allTerrainGridInfos { get; private set; }

    /// <summary>
    /// 地形1图层Grid数组
    /// </summary>
    public TerrainGrid[,] allTerrainGrids_1 { get; private set; }

    /// <summary>
    /// Per-cell terrain_1 data that LoadDynamic copies into m_TerrainGrid_1List.
    /// </summary>
    public TerrainGridInfo[,] allTerrainGridInfos_1 { get; private set; }

    /// <summary>
    /// 地形扩展图层TerrainGridEx的列表
    /// </summary>
    public List<TerrainGridEx> allSubTerrainGrids { get; private set; }

    /// <summary>
    /// 组件图层list
    /// </summary>
    [HideInInspector]
    public List<ComponentBase> allPlacedComponents { get; private set; }

    /// <summary>
    /// The list rejects a second add of the same object, but the dictionary is keyed by component
    /// ID, so a different component with an ID already in use replaces the earlier one in the
    /// dictionary while both stay in the list.
    /// </summary>
    public void AddComponentSafe(ComponentBase cb)
    {
        if (!allPlacedComponents.Contains(cb))
        {
            allPlacedComponents.Add(cb);
            if (AllPlacedComponentDict.ContainsKey(cb.GetComponentID()))
            {
                AllPlacedComponentDict[cb.GetComponentID()] = cb;
            }
            else
            {
                AllPlacedComponentDict.Add(cb.GetComponentID(), cb);
            }
        }
    }

    /// <summary>
    /// Kept in step with allPlacedComponents by AddComponentSafe, RemoveComponent and
    /// RemoveAllComponents; FindComponentByID looks components up here instead of scanning the
    /// list.
    /// </summary>
    public Dictionary<int, ComponentBase> AllPlacedComponentDict = new Dictionary<int, ComponentBase>();

    /// <summary>
    /// Returns null for an unknown ID, because TryGetValue leaves result at its default when the
    /// key is absent.
    /// </summary>
    public ComponentBase FindComponentByID(int componentID)
    {
        ComponentBase result = null;

        AllPlacedComponentDict.TryGetValue(componentID, out result);

        return result;
    }

    /// <summary>
    /// 地图尺寸
    /// </summary>
    public Vector2 mapSize
    {
        get
        {
            // x comes from width and y from height; a 100 by 60 grid gives (64, 38.4). Rows
            // (width) run along world Y and columns (height) along world X, so horizontal extents
            // elsewhere use mapSize.y.
            Vector2 size = new Vector2(mapGridSize.width * UNIT_LENGTH, mapGridSize.height * UNIT_LENGTH);
            return size;
        }
    }

    public SpriteRendererGroup srg
    {
        get
        {
            // Cached on first access; componentLayer is found in Awake, so this must not be read
            // before Awake.
            if (m_Srg == null)
            {
                m_Srg = componentLayer.GetComponent<SpriteRendererGroup>();
            }
            return m_Srg;
        }
    }
    [HideInInspector]
    public Transform componentLayer;
    [HideInInspector]
    public Transform helperLayer;

    /// <summary>
    /// Assigned only in editing mode, and PreInitMap only touches it in that mode.
    /// </summary>
    private GLGridCreator m_GridCreator;

    private SpriteRendererGroup m_Srg;

    /// <summary>
    /// Found on the object named "ScreenUI" in editing mode; Run plays its "Run" state and Stop its
    /// "Stop" state.
    /// </summary>
    private Animator m_EditingUIAnimator;

    [SerializeField]
    private GameObject m_MapBorder;

    /// <summary>
    /// The four BoxCollider2D walls on m_MapBorder; AfterInitMap treats index 0 as the right wall,
    /// 1 as left, 2 as top and 3 as bottom, so at least four must exist.
    /// </summary>
    private BoxCollider2D[] m_MapBorderColliders;

    private MapLayer m_currentLayer;
    /// <summary>
    /// Reassigning the current value (this.currentLayer = this.currentLayer) reapplies the layer's
    /// collider and alpha state, which AfterInitMap, SaveMap2JsonFile and Stop rely on.
    /// </summary>
    public MapLayer currentLayer
    {
        get { return m_currentLayer; }
        set
        {
            m_currentLayer = value;

            if (GameConfig.gameMode == GameMode.MapEditing)
            {
                // While the map runs, the colliders set up by Run are left untouched.
                if (isRun) return;

                CursorController.instance.isBlockCurorShow = false;

                //Default Layer 状态设置
                Set2DCollidersStatus(false);
                // Every collider under the map and the border walls go off first; each case below
                // then re-enables only what its layer needs.
                SetMapBorderCollidersStatus(false);

                switch (m_currentLayer)
                {
                    case MapLayer.GroundLayer:
                        break;
                    case MapLayer.TerrainLayer:
                        RectSelector.instance.Reset();
                        // The block cursor is shown only in single-cell fill mode, not in flood
                        // fill.
                        CursorController.instance.isBlockCurorShow = TerrainPicker.instance.fillMode == TerrainFillMode.Single;
                        if (ComponentPicker.instance.currentComponentInstance)
                        {
                            ComponentPicker.instance.currentComponentInstance.gameObject.SetActive(false);
                        }
                        // The component layer sprites are dimmed to 0.7 while terrain is edited
                        // and restored to 1.0 for the component layer and on Run.
                        srg.alpha = 0.7f;

                        if (allTerrainGrids != null)
                        {
                            foreach (var grid in allTerrainGrids)
                            {
                                if (grid != null)
                                {
                                    grid.canInteractive = true;
                                }
                            }
                        }
                        break;
                    case MapLayer.ComponentLayer:
                        if (ComponentPicker.instance.currentComponentInstance)
                        {
                            ComponentPicker.instance.currentComponentInstance.gameObject.SetActive(true);
                        }
                        srg.alpha = 1.0f;

                        print("###############################OPENT RUNTIME COLLIDER########################");
                        // Re-enables every collider under componentLayer and helperLayer except
                        // those tagged RuntimeCollider, which Set2DCollidersStatus just disabled;
                        // runtime colliders stay off until Run.
                        Collider2D[] cols1 = componentLayer.GetComponentsInChildren<Collider2D>();
                        foreach (var col in cols1)
                        {
                            if (col.tag != "RuntimeCollider")
                            {
                                col.enabled = true;
                            }
                        }

                        Collider2D[] cols2 = helperLayer.GetComponentsInChildren<Collider2D>();
                        foreach (var col in cols2)
                        {
                            if (col.tag != "RuntimeCollider")
                            {
                                col.enabled = true;
                            }
                        }
                        break;
                }
            }
        }
    }

    private void Set2DCollidersStatus(bool status)
    {
        // GetComponentsInChildren without includeInactive returns only colliders on active
        // objects, so colliders under inactive children keep their previous state.
        Collider2D[] cols = GetComponentsInChildren<Collider2D>();
        foreach (Collider2D col in cols)
        {
            col.enabled = status;
        }
    }

    private void SetMapBorderCollidersStatus(bool flag)
    {
        foreach (Collider2D col in m_MapBorderColliders)
        {
            col.enabled = flag;
        }
    }

    private void SetAllComponentRuntimeCollidersStatus(bool status)
    {
        // Touches only colliders tagged RuntimeCollider under componentLayer; Run turns them on
        // and Stop turns them off.
        Collider2D[] cols = componentLayer.GetComponentsInChildren<Collider2D>();
        foreach (Collider2D col in cols)
        {
            if (col.CompareTag("RuntimeCollider"))
            {
                col.enabled = status;
            }
        }
    }

    #endregion

    private void Awake()
    {
        // LoadDynamic allocates its pooled window on the first call after this reset.
        m_LoadDynamicInit = false;      //将m_loadDynamicInit设为false标志暂未进行初始化
        // Empty 0x0 arrays let foreach, GetLength and null checks work before any map has been
        // built; the info arrays are not created here.
        allGroundGrids = new GroundGrid[0, 0];
        allGroundGridInfos = new GroundGridInfo[0, 0];
        allTerrainGrids = new TerrainGrid[0, 0];
        allTerrainGrids_1 = new TerrainGrid[0, 0];
        allSubTerrainGrids = new List<TerrainGridEx>();
        allPlacedComponents = new List<ComponentBase>();
        // Both layers are looked up as direct children by name, so the map prefab must contain
        // children named "ComponentLayer" and "HelperLayer".
        componentLayer = this.transform.Find("ComponentLayer");
        helperLayer = this.transform.Find("HelperLayer");

        if (GameConfig.gameMode == GameMode.MapEditing)
        {
            m_GridCreator = Camera.main.GetComponent<GLGridCreator>();
            m_EditingUIAnimator = GameObject.Find("ScreenUI").GetComponent<Animator>();
        }

        // m_MapBorder is a serialized field and must be assigned in the inspector.
        m_MapBorderColliders = m_MapBorder.GetComponents<BoxCollider2D>();

        instance = this;
    }

    private void Start()
    {
        // In editing mode a blank map of the inspector's mapGridSize is built at once; the other
        // modes wait for an explicit init call.
        componentLayerIndex = LayerMask.NameToLayer("ComponentLayer");

        switch (GameConfig.gameMode)
        {
            case GameMode.MapEditing:
                this.InitMapWithGridSizeAndName(mapGridSize, "新的地图-1");
                break;
            case GameMode.MultiPlaying:

                break;
            case GameMode.StoryMode:

                break;
        }
    }

    #region Map Create
    /// <summary>
    /// Load progress from 0 to 100: PreInitMap resets it to 0, the JSON loader raises it to 50
    /// across components, then sets 80 and 100, and AfterInitMap sets 100.
    /// </summary>
    public int mapInitProgress;

    private void PreInitMap(Size pMapGridSize)
    {
        // The loading fade and tip appear only for file loads in editing mode; AfterInitMap shows
        // the matching completion tip and fades out.
        if (GameConfig.gameMode == GameMode.MapEditing)
        {
            if (isLoadFromFile)
            {
                SceneSwitcher.instance.background.FadeIn(null);
                TipDisplay.instance.Show("地图加载中，请稍后");
            }
        }

        this.mapInitProgress = 0;
        if (GameConfig.gameMode == GameMode.MapEditing)
        {
            //设置GL辅助线绘制
            m_GridCreator.gridSizeX = pMapGridSize.height * UNIT_LENGTH;
            m_GridCreator.gridSizeY = pMapGridSize.width * UNIT_LENGTH;
            m_GridCreator.smallStep = UNIT_LENGTH;
            m_GridCreator.largeStep = UNIT_LENGTH * LARGE_GL_GRID_SIDE_LEN;
            m_GridCreator.startX = -pMapGridSize.height * UNIT_LENGTH / 2;
            m_GridCreator.startY = -pMapGridSize.width * UNIT_LENGTH / 2;

            Camera miniMapCamera = MiniMapController.miniMapCamera;
        }

        //初始化地图之前销毁所有放置的组件
        RemoveAllComponents();
        ResetSomeEffector();

        //初始化地图之前重置镜头位置
        GameCamera.instance.cameraPos = Vector2.zero;

        //清除所有动态飘动道具
        PoolRepertory.flyingPropsPool.DespawnAll();

        // Under dynamic loading the pooled grids are kept for reuse; otherwise every pooled sprite
        // grid is returned and the extension list emptied.
        if (!needDynamicLoad)
        {
            allSubTerrainGrids.Clear();
            PoolRepertory.spriteGridsPool.DespawnAll();
        }
    }

    private void AfterInitMap(System.Action callBack)
    {
        // Cursor is one cell square.
        CursorController.instance.cursorSize = new Vector2(UNIT_LENGTH, UNIT_LENGTH);

        // Camera limits keep one cell inside each half extent; for 100 by 60 cells mapSize is (64,
        // 38.4), so maxCamPosY is 31.36 and maxCamPosX is 18.56.
        float maxCamPosY = (instance.mapSize.x / 2f) - UNIT_LENGTH;
        float maxCamPosX = (instance.mapSize.y / 2f) - UNIT_LENGTH;
        GameCamera.instance.cameraPosThreshold = new Vector2(maxCamPosX, maxCamPosY);

        if (GameConfig.gameMode == GameMode.MapEditing)
        {
            if (isLoadFromFile)
            {
                TipDisplay.instance.Show("地图加载完成", 1.0f);
                SceneSwitcher.instance.background.FadeOut(null);

                // Uses startPointGameObject, which the JSON loader sets when it instantiates a
                // component tagged StartPoint.
                GameCamera.instance.cameraPos = startPoint.transform.position;
            }
        }

        // Each wall is 16 units thick and placed outside the map. For 60 columns the side walls
        // are (16, 54.4) at x offset ±26.56, so their inner faces sit at ±18.56, the same as
        // maxCamPosX; for 100 rows the top and bottom walls are (80, 16) at y offset ±39.36 with
        // inner faces at ±31.36.
        float backEdgeColliderLength = 16f;
        this.m_MapBorderColliders[0].size = new Vector2(backEdgeColliderLength, this.mapSize.y + backEdgeColliderLength);
        m_MapBorderColliders[0].offset = new Vector2((this.mapSize.y + backEdgeColliderLength) / 2 - UNIT_LENGTH, 0);
        this.m_MapBorderColliders[1].size = new Vector2(backEdgeColliderLength, this.mapSize.y + backEdgeColliderLength);
        m_MapBorderColliders[1].offset = new Vector2(-(this.mapSize.y + backEdgeColliderLength) / 2 + UNIT_LENGTH, 0);
        this.m_MapBorderColliders[2].size = new Vector2(this.mapSize.x + backEdgeColliderLength, backEdgeColliderLength);
        m_MapBorderColliders[2].offset = new Vector2(0, (this.mapSize.x + backEdgeColliderLength) / 2 - UNIT_LENGTH);
        this.m_MapBorderColliders[3].size = new Vector2(this.mapSize.x + backEdgeColliderLength, backEdgeColliderLength);
        m_MapBorderColliders[3].offset = new Vector2(0, -(this.mapSize.x + backEdgeColliderLength) / 2 + UNIT_LENGTH);

        // Reapplies the editing collider state now that the new content exists.
        this.currentLayer = this.currentLayer;      //设置当前图层状态 临时使用

        // 设置地形，地面网格 检查是否可见（动态加载时已在解析网格信息时处理）
        if (!needDynamicLoad)
        for (int x = 0; x < mapGridSize.height; x++)
        {
            // Marks the outer ring: this loop hides ground and sets terrain index -1 in rows 0 and
            // width-1 for every column, and the next loop does the same for columns 0 and
            // height-1, so all border cells are covered. With dynamic loading the info arrays
            // carry this instead.
            allGroundGrids[0, x].isShow = false;
            allGroundGrids[mapGridSize.width - 1, x].isShow = false;
            allTerrainGrids[0, x].terrainIndex = -1;
            allTerrainGrids[mapGridSize.width - 1, x].terrainIndex = -1;
        }
        if (!needDynamicLoad)
        for (int y = 0; y < mapGridSize.width; y++)
        {
            allGroundGrids[y, 0].isShow = false;
            allGroundGrids[y, mapGridSize.height - 1].isShow = false;
            allTerrainGrids[y, 0].terrainIndex = -1;
            allTerrainGrids[y, mapGridSize.height - 1].terrainIndex = -1;
        }

        TempObjPool.instance.Clear();

        // The callback runs after grids, walls and camera limits are ready, but before progress
        // reports 100.
        if (callBack != null)
        {
            callBack();
        }

        mapInitProgress = 100;
    }

    private void ResetSomeEffector()
    {
        // Wind is reset only when a WindController instance exists.
        if (WindController.instance)
        {
            WindController.instance.Reset();
        }
    }

    public void RemoveAllComponents()
    {
        // Clearing the net sync state here means a following JSON load starts with no pending
        // network components.
        SyncNetComponentsStateData.Clear();
        NetComponoentData.Clear();
        HadResetSyncNetComponentData = true;

        List<ComponentBase> removeList = new List<ComponentBase>();
        List<ComponentBase> netRemoveList = new List<ComponentBase>();
        foreach (var component in allPlacedComponents)
        {
            //去除包含有Helper字符串的物件，因为这些物件可能是组件调用的辅助物件
            if (component != null && !component.name.StartsWith("Helper"))
            {
                removeList.Add(component);
                // Only in multiplayer are network components collected for network destruction as
                // well.
                if (GameConfig.gameMode == GameMode.MultiPlaying && component.isNetComponent)
                {
                    netRemoveList.Add(component);
                }
            }
        }
        // Collecting first and notifying afterwards keeps allPlacedComponents from being
        // enumerated while OnRemoved runs.
        foreach (var component in removeList)
        {
            component.OnRemoved();
        }
        foreach (var component in netRemoveList)
        {
            // Network components are detached so they are no longer children when componentLayer
            // is emptied; only the server destroys them over the network.
            component.transform.parent = null;
            if (NetworkServer.active)
            {
                NetworkServer.Destroy(component.gameObject);
            }
        }
        // Both layer roots are emptied after the per-component calls.
        UnityExtendAPI.RemoveChildren(componentLayer);
        allPlacedComponents.Clear();
        AllPlacedComponentDict.Clear();
        UnityExtendAPI.RemoveChildren(helperLayer);
    }

    public void RemoveComponent(ComponentBase component)
    {
        // OnRemoved runs before the GameObject is destroyed or detached.
        component.OnRemoved();
        // On a multiplayer client a network component is only detached from its parent; the server
        // is the only side that destroys it.
        if (GameConfig.gameMode == GameMode.MultiPlaying && component.isNetComponent)
        {
            component.transform.parent = null;
            if (NetworkServer.active)
            {
                NetworkServer.Destroy(component.gameObject);
            }
        }
        else
        {
            Destroy(component.gameObject);
        }
        allPlacedComponents.Remove(component);
        // Removal from the dictionary is by ID, so whatever entry holds this ID is dropped.
        AllPlacedComponentDict.Remove(component.GetComponentID());
    }

    /// <summary>
    /// Set by the init entry points; when true in editing mode, loading shows a fade and tip and
    /// the camera moves to the start point afterwards.
    /// </summary>
    public bool isLoadFromFile { get; set; }

    public void InitMapWithGridSizeAndName(Size pMapGridSize, string pMapName, System.Action callBack = null)
    {
        this.isLoadFromFile = false;
        // The map is built over several frames, so callers that need the result must use callBack.
        StartCoroutine(this.InitMapWithGridSizeAndName_Async(pMapGridSize, pMapName, callBack));
    }

    IEnumerator InitMapWithGridSizeAndName_Async(Size pMapGridSize, string pMapName, System.Action callBack = null)
    {
        // Both builders switch dynamic loading off, so the full grid arrays are used.
        this.needDynamicLoad = false;

        this.mapName = pMapName;

        mapGridSize = pMapGridSize;

        PreInitMap(mapGridSize);

        // Builds one row per frame for each of three layers, so a 100-row map takes about 300
        // frames. Cell (x, y) sits at (-halfMaxX + 0.64·y + 0.32, halfMaxY - 0.64·x + 0.32); for
        // 100 by 60 cells, (0,0) lands at (-18.88, 31.68) and (99,59) at (18.88, -31.68).
        allGroundGrids = new GroundGrid[pMapGridSize.width, pMapGridSize.height];
        float halfMaxX = mapSize.y / 2;
        float halfMaxY = mapSize.x / 2 - UNIT_LENGTH;
        float halfGridLength = 0.32f;
        Vector3 gridPos = Vector3.zero;
        // Depth order: ground at z 60, terrain at 50, terrain_1 and extension objects at 40.
        gridPos.z = 60f;
        for (int x = 0; x < mapGridSize.width; x++)
        {
            for (int y = 0; y < mapGridSize.height; y++)
            {
                Transform gridTransform = PoolRepertory.spriteGridsPool.Spawn("GroundGrid");

                gridPos.x = -halfMaxX + UNIT_LENGTH * y + halfGridLength;
                gridPos.y = halfMaxY - UNIT_LENGTH * x + halfGridLength;

                gridTransform.position = gridPos;
                GroundGrid grid = gridTransform.GetComponent<GroundGrid>();
                // Every ground cell starts visible with the default ground sprite; AfterInitMap
                // then hides the border ring.
                grid.isShow = true;
                grid.SetGroundSprite(TerrainPicker.groundTerrain.terrainSprite);
                grid.location = new Location(x, y);
                allGroundGrids[x, y] = grid;
            }

            yield return null;
        }

        // The menu bar shows the new size only in editing mode.
        if (GameConfig.gameMode == GameMode.MapEditing)
        {
            MenuBarController.instance.SetMapGridSize(mapGridSize);
        }

        allTerrainGrids = new TerrainGrid[mapGridSize.width, mapGridSize.height];
        gridPos.z = 50f;

        for (int x = 0; x < mapGridSize.width; x++)
        {
            for (int y = 0; y < mapGridSize.height; y++)
            {
                Transform gridTransform = PoolRepertory.spriteGridsPool.Spawn("TerrainGrid");

                gridPos.x = -halfMaxX + UNIT_LENGTH * y + halfGridLength;
                gridPos.y = halfMaxY - UNIT_LENGTH * x + halfGridLength;

                gridTransform.position = gridPos;
                TerrainGrid grid = gridTransform.GetComponent<TerrainGrid>();
                // Main terrain cells start empty: index 0, no effect, hidden.
                grid.effect = TerrainEffect.None;
                grid.terrainIndex = 0;
                grid.isShow = false;
                grid.location = new Location(x, y);
                allTerrainGrids[x, y] = grid;
            }

            yield return null;
        }

        allTerrainGrids_1 = new TerrainGrid[mapGridSize.width, mapGridSize.height];
        gridPos.z = 40f;

        for (int x = 0; x < mapGridSize.width; x++)
        {
            for (int y = 0; y < mapGridSize.height; y++)
            {
                Transform gridTransform = PoolRepertory.spriteGridsPool.Spawn("TerrainGrid");

                gridPos.x = -halfMaxX + UNIT_LENGTH * y + halfGridLength;
                gridPos.y = halfMaxY - UNIT_LENGTH * x + halfGridLength;

                gridTransform.position = gridPos;
                TerrainGrid grid = gridTransform.GetComponent<TerrainGrid>();
                grid.effect = TerrainEffect.None;
                grid.terrainIndex = 0;
                grid.isShow = false;
                // terrain_1 cells start non-interactive; Run later sets canInteractive to match
                // isShow.
                grid.canInteractive = false;
                grid.location = new Location(x, y);
                allTerrainGrids_1[x, y] = grid;
            }

            yield return null;
        }

        AfterInitMap(callBack);
    }

    public void InitMapWithJsonFile(string filePath, MapFileType fileType = MapFileType.FileSystem, System.Action callBack = null)
    {
        // Flags a file load so PreInitMap and AfterInitMap show the loading fade and move the
        // camera to the start point.
        this.isLoadFromFile = true;
        StartCoroutine(this.InitMapWithJsonFile_Async(filePath, fileType, callBack));
    }

    /// <summary>
    /// Client-side bookkeeping for network components: NetComponoentData keeps the JSON of each
    /// deferred component by ID, SyncNetComponentsStateData records whether it has spawned, and the
    /// JSON loader waits until every flag is true.
    /// </summary>
    public bool HadResetSyncNetComponentData = true;
    public Dictionary<int, JsonData> NetComponoentData = new Dictionary<int, JsonData>();
    public Dictionary<int, bool> SyncNetComponentsStateData = new Dictionary<int, bool>();

    /// <summary>
    /// Marks a network component as spawned, adding the ID if it was not registered; once every
    /// flag is true the loader's WaitUntil finishes.
    /// </summary>
    public void OnNetComponentSpwanOver(int componentId)
    {
        if (SyncNetComponentsStateData.ContainsKey(componentId))
        {
            SyncNetComponentsStateData[componentId] = true;
        }
        else
        {
            SyncNetComponentsStateData.Add(componentId, true);
        }
    }

    IEnumerator InitMapWithJsonFile_Async(string filePath, MapFileType fileType = MapFileType.FileSystem, System.Action callBack = null)
    {
        this.needDynamicLoad = false;

        int operCount = 0;
        int currentOperCount = 0;

        // gridSize is read from mapGridSize after ReadMapFile returns; the loops below use
        // gridSize and mapGridSize together for array sizes and flat indexes.
        JsonData mapData = ReadMapFile(filePath, fileType);
        Size gridSize = mapGridSize;

        if (GameConfig.gameMode == GameMode.MapEditing)
        {
            MenuBarController.instance.SetMapGridSize(mapGridSize);
        }

        JsonData subTerrainLayer_1Infos = null;
        int subTerrainLayer_1InfosCount = 0;
        // The extension layer is optional; if its entries cannot be read, the exception is
        // swallowed and the layer is treated as absent.
        if (mapData.Contains("subTerrainLayer_1Info"))
        {
            try
            {
                subTerrainLayer_1Infos = mapData["subTerrainLayer_1Info"]["terrainInfos"];
                subTerrainLayer_1InfosCount = subTerrainLayer_1Infos.Count;
            }
            catch (Exception)
            { };
        }

        // componentInfos is required; its count sets the denominator for load progress.
        JsonData componentInfos = mapData["componentLayerInfo"]["componentInfos"];
        operCount = componentInfos.Count;

        PreInitMap(gridSize);

        bool isModified = false;
        #region 处理地图版本更新问题、新版本已经删除用不到的地面层相关数据
        // Older files carry groundLayerInfo; it is removed and isModified set so the file is
        // rewritten in the new format at the end.
        if (mapData.Contains("groundLayerInfo"))
        {
            isModified = true;
            mapData.Remove("groundLayerInfo");
        }
        #endregion

        float halfMaxX = mapSize.y / 2;
        float halfMaxY = mapSize.x / 2 - UNIT_LENGTH;
        float halfGridLength = 0.32f;
        Vector3 gridPos = Vector3.zero;
        gridPos.z = 60f;
        // Unlike the blank builder, the ground layer here is built in one frame without yielding.
        allGroundGrids = new GroundGrid[gridSize.width, gridSize.height];
        for (int x = 0; x < gridSize.width; x++)
        {
            for (int y = 0; y < gridSize.height; y++)
            {
                Transform gridTransform = PoolRepertory.spriteGridsPool.Spawn("GroundGrid");

                gridPos.x = -halfMaxX + UNIT_LENGTH * y + halfGridLength;
                gridPos.y = halfMaxY - UNIT_LENGTH * x + halfGridLength;

                gridTransform.position = gridPos;
                GroundGrid grid = gridTransform.GetComponent<GroundGrid>();
                grid.isShow = true;
                grid.SetGroundSprite(TerrainPicker.groundTerrain.terrainSprite);
                grid.location = new Location(x, y);
                allGroundGrids[x, y] = grid;
            }
        }

        JsonData terrainInfos_1 = null;

        // terrainInfos_1 is optional; without it every terrain_1 cell stays hidden at index 0.
        if (mapData["terrainLayerInfo"].Contains("terrainInfos_1"))
        {
            terrainInfos_1 = mapData["terrainLayerInfo"]["terrainInfos_1"];
        }

        allTerrainGrids_1 = new TerrainGrid[mapGridSize.width, mapGridSize.height];
        gridPos.z = 40f;

        for (int x = 0; x < mapGridSize.width; x++)
        {
            for (int y = 0; y < mapGridSize.height; y++)
            {
                Transform gridTransform = PoolRepertory.spriteGridsPool.Spawn("TerrainGrid");

                gridPos.x = -halfMaxX + UNIT_LENGTH * y + halfGridLength;
                gridPos.y = halfMaxY - UNIT_LENGTH * x + halfGridLength;

                gridTransform.position = gridPos;
                TerrainGrid grid = gridTransform.GetComponent<TerrainGrid>();
                grid.effect = TerrainEffect.None;
                grid.terrainIndex = 0;
                grid.isShow = false;
                grid.canInteractive = false;
                grid.location = new Location(x, y);
                allTerrainGrids_1[x, y] = grid;
                //数据不为空才有
                if (terrainInfos_1 != null)
                {
                    // Flat row-major index matching the save order: with height 60, cell (2, 5)
                    // reads entry 125.
                    int id = (x * gridSize.height) + y;
                    JsonData info = terrainInfos_1[id];
                    grid.isShow = (bool)info["isShow"];
                    if (grid.isShow)
                    {
                        grid.terrainIndex = (int)info["terrainIndex"];
                    }
                    else
                    {
                        grid.terrainIndex = 0;
                    }

                    // The sprite is taken from TerrainPicker.allTerrains by index, so every stored
                    // index must exist there.
                    grid.terrainSprite = TerrainPicker.allTerrains[grid.terrainIndex].terrainSprite;
                }
            }
        }

        // The main terrain layer is built after terrain_1 so that indices 4 and 9 can be moved
        // into the already created terrain_1 cell at the same location.
        JsonData terrainInfos = mapData["terrainLayerInfo"]["terrainInfos"];
        allTerrainGrids = new TerrainGrid[gridSize.width, gridSize.height];
        gridPos.z = 50f;
        for (int x = 0; x < gridSize.width; x++)
        {
            for (int y = 0; y < gridSize.height; y++)
            {
                Transform gridTransform = PoolRepertory.spriteGridsPool.Spawn("TerrainGrid");

                gridPos.x = -halfMaxX + UNIT_LENGTH * y + halfGridLength;
                gridPos.y = halfMaxY - UNIT_LENGTH * x + halfGridLength;

                gridTransform.position = gridPos;
                TerrainGrid grid = gridTransform.GetComponent<TerrainGrid>();
                grid.terrainIndex = 0;
                grid.isShow = false;
                grid.location = new Location(x, y);
                allTerrainGrids[x, y] = grid;

                int id = (x * gridSize.height) + y;
                JsonData info = terrainInfos[id];
                grid.isShow = (bool)info["isShow"];
                if (grid.isShow)
                {
                    grid.terrainIndex = (int)info["terrainIndex"];
                    // A main-layer index of 4 or 9 is moved to terrain_1: the main cell becomes
                    // hidden with index 0 and the terrain_1 cell takes the index, while its isShow
                    // is left as set above.
                    if (grid.terrainIndex == 4 || grid.terrainIndex == 9)  //解析时将地形扩展层数据与地形层数据分兼容处理
                    {
                        grid.isShow = false;
                        allTerrainGrids_1[x, y].terrainIndex = grid.terrainIndex;
                        grid.terrainIndex = 0;
                    }
                }
                else
                {
                    grid.terrainIndex = 0;
                }

                grid.terrainSprite = TerrainPicker.allTerrains[grid.terrainIndex].terrainSprite;
            }
        }

        // Models are assigned in a second pass, once both layers hold their final indices after
        // the 4 and 9 moves.
        TerrainGrid[,] tempTGs = allTerrainGrids;
        int tempTGLenX = tempTGs.GetLength(0);
        int tempTGLenY = tempTGs.GetLength(1);
        for (int i = 0; i < tempTGLenX; i++)
        {
            for (int j = 0; j < tempTGLenY; j++)
            {
                TerrainGrid grid = tempTGs[i, j];
                grid.model = TerrainPicker.allTerrains[grid.terrainIndex];
            }
        }

        TerrainGrid[,] tempTGs_1 = allTerrainGrids_1;
        int tempTGLenX_1 = tempTGs_1.GetLength(0);
        int tempTGLenY_1 = tempTGs_1.GetLength(1);
        for (int i = 0; i < tempTGLenX_1; i++)
        {
            for (int j = 0; j < tempTGLenY_1; j++)
            {
                TerrainGrid grid = tempTGs_1[i, j];
                grid.model = TerrainPicker.allTerrains[grid.terrainIndex];
            }
        }

        // Each stored (x, y) gets slowTerrain placed above the main grid whatever terrainIndex was
        // saved; cells whose effect is neither None nor Slippery, or that already hold an
        // extension, are skipped by PlaceTerrainExAboveTerrainGrid.
        if (subTerrainLayer_1Infos != null)
        {
            for (int i = 0; i < subTerrainLayer_1Infos.Count; i++)
            {
                JsonData grid = subTerrainLayer_1Infos[i];

                int tarX = (int)grid["x"];
                int tarY = (int)grid["y"];
                PlaceTerrainExAboveTerrainGrid(allTerrainGrids[tarX, tarY], TerrainPicker.slowTerrain);
            }
        }

        bool isNetComponent = false;
        for (int i = 0; i < componentInfos.Count; i++)
        {
            JsonData componentInfo = componentInfos[i];
            #region 去掉组件中的effect项
            // The per-component "effect" entry is stripped and written back into mapData, and the
            // file is marked for rewrite.
            if (componentInfo.Contains("effect"))
            {
                isModified = true;
                componentInfo.Remove("effect");
                mapData["componentLayerInfo"]["componentInfos"][i] = componentInfo;
            }
            #endregion

            string prefabName = componentInfos[i]["name"].ToString();
            // In elite multiplayer packs any prefab whose name starts with LifeProp is loaded as
            // ScoreProp.
            if (GameConfig.gameMode == GameMode.MultiPlaying && MapPackInfo.CurrentMapPackInfo.packType == MapPackType.Elite && prefabName.StartsWith("LifeProp"))
            {
                prefabName = "ScoreProp";//对战模式中生命道具重新映射为积分道具
            }
            string prefabPath = "Prefabs/Components/" + prefabName;
            GameObject componentPrefab = Resources.Load(prefabPath) as GameObject;
            // If no prefab exists under Prefabs/Components, the original name is tried under the
            // Adornments folder.
            if (componentPrefab == null)
            {
                //装饰物道具特殊处理
                componentPrefab = Resources.Load("Prefabs/Components/Adornments/" + componentInfos[i]["name"]) as GameObject;
            }
            ComponentBase cbb = componentPrefab.GetComponent<ComponentBase>();
            isNetComponent = cbb.isNetComponent;
            // A multiplayer client does not instantiate network components: it stores their JSON
            // with a false spawn flag and skips them; a repeated ID throws in Add, the catch
            // ignores it, and the first entry is kept.
            if (GameConfig.gameMode == GameMode.MultiPlaying && !NetworkServer.active && isNetComponent)
            {
                int compnentId = (int)componentInfos[i]["ComponentID"];
                try
                {
                    NetComponoentData.Add(compnentId, componentInfos[i]);
                    SyncNetComponentsStateData.Add(compnentId, false);
                }
                catch
                {
                }
                continue;
            }
            GameObject componentGO = null;
            componentGO = Instantiate(componentPrefab, componentLayer, true);
            componentGO.name = componentPrefab.name;
            // A component tagged StartPoint is remembered for the camera, Run and saving.
            if (componentGO.tag == "StartPoint")
            {
                startPointGameObject = componentGO;
            }
            // On a multiplayer server network components are spawned to clients after
            // instantiation.
            if (GameConfig.gameMode == GameMode.MultiPlaying && isNetComponent && NetworkServer.active)
            {
                NetworkServer.Spawn(componentGO);
            }
            ComponentBase cb = componentGO.GetComponent<ComponentBase>();
            // Configured from its JSON before registration, so the ID used as dictionary key is
            // the one read from the file.
            cb.ConfigWithJsonData(componentInfos[i]);
            AddComponentSafe(cb);

            // Yields on every tenth component, including i = 0; 25 components yield at i = 0, 10
            // and 20.
            if (i % needYieldCount == 0)
            {
                yield return 0;
            }
            currentOperCount++;
            // Scales to 50; deferred network components never reach this line, so on a client
            // progress stays below 50 by their share, e.g. 40 entries with 10 deferred end at 37.
            mapInitProgress = (int)((float)currentOperCount / operCount * 50);
        }
        // Waits until every deferred network component has reported through
        // OnNetComponentSpwanOver; with no entries TrueForAll on the empty list is true and
        // nothing is waited for.
        yield return new WaitUntil(
            () =>
            {
                return new List<bool>(SyncNetComponentsStateData.Values).TrueForAll(flag => flag);
            });
        print("SyncNetComponentsEnd");

        mapInitProgress = 80;
        yield return new WaitForSeconds(0.2f);

        foreach (var component in allPlacedComponents)
        {
            // LaterInit runs only after every component from the file has been instantiated and
            // registered.
            component.LaterInit();
        }

        // Action groups are matched to components by ID with a linear search; ID -1 is skipped,
        // unknown IDs are ignored, and any exception is printed while loading continues.
        try
        {
            // 添加action动作组数据的解析
            var actionLayerInfo = mapData["actionLayerInfo"];

            if (actionLayerInfo.Contains("actionInfos"))
            {
                var actionInfos = actionLayerInfo["actionInfos"];

                for (int i = 0; i < actionInfos.Count; i++)
                {
                    int tarID = (int)actionInfos[i]["ComponentID"];

                    if (tarID != -1)
                    {
                        ComponentBase tarComponent = allPlacedComponents.Find((component) =>
                        {
                            return component.GetComponentID() == tarID;
                        });

                        if (tarComponent)
                        {
                            tarComponent.SelfActionGroup.LoadFromJsonData(actionInfos[i]);

                            print("Load ActionGroup JsonData");
                        }
                    }
                }
            }
        }
        catch (Exception ex)
        {
            print(ex);
        }

        mapInitProgress = 100;

        // The rewritten JSON overwrites the source path only for file-system maps, never for maps
        // loaded from Resources.
        if (isModified && fileType != MapFileType.Resources)        //非新版本地图，数据格式与新版本地图数据格式略有区别，需要重新保存成新格式
        {
            string modifiedMapData = JsonMapper.ToJson(mapData);
            string savePath = filePath;
            File.WriteAllText(savePath, modifiedMapData, System.Text.Encoding.UTF8);
            print("地图版本更新完毕");
        }

        AfterInitMap(callBack);

        print("地图数据解析完毕(Json from " + fileType + ")");
    }

    public void InitMapWithJsonFile_OnlyWithInfo(string filePath, MapFileType fileType = MapFileType.FileSystem, System.Action callBack = null)
    {
        this.isLoadFromFile = true;
        // Flags a file load and starts the info-only loading coroutine.
        StartCoroutine(this.InitMapWithJsonFile_OnlyWithInfo_Asyn(filePath, fileType, callBack));
    }
    #endregion

    #region Dynamic Load
    public void LoadDynamic(Vector2 center, Size range)
    {
        // Does nothing unless dynamic loading is on.
        if (!needDynamicLoad)
        {
            return;
        }

        // On the first call, range.width × range.height pooled grids are spawned for each of three
        // layers and parked far off screen at (100000, 100000), plus one spare terrain grid; later
        // calls reuse them, so the window size is fixed by the first range.
        if (!m_LoadDynamicInit)
        {
            m_SingleTG1 = PoolRepertory.spriteGridsPool.Spawn("TerrainGrid").GetComponent<TerrainGrid>();
            m_SingleTG1.transform.position = new Vector2(100000, 100000);
            m_SingleTG1.isShow = false;

            this.m_GroundGridList = new GroundGrid[range.width, range.height];
            this.m_TerrainGridList = new TerrainGrid[range.width, range.height];
            this.m_TerrainGrid_1List = new TerrainGrid[range.width, range.height];

            for (int i = 0; i < range.width; i++)
            {
                for (int j = 0; j < range.height; j++)
                {
                    GroundGrid newGG = PoolRepertory.spriteGridsPool.Spawn("GroundGrid").GetComponent<GroundGrid>();
                    newGG.transform.position = new Vector2(100000, 100000);
                    newGG.isInteractive = false;
                    m_GroundGridList[i, j] = newGG;

                    TerrainGrid newTG = PoolRepertory.spriteGridsPool.Spawn("TerrainGrid").GetComponent<TerrainGrid>();
                    newTG.transform.position = new Vector2(100000, 100000);
                    newTG.isInteractive = false;
                    m_TerrainGridList[i, j] = newTG;

                    TerrainGrid newTG1 = PoolRepertory.spriteGridsPool.Spawn("TerrainGrid").GetComponent<TerrainGrid>();
                    newTG1.transform.position = new Vector2(100000, 100000);
                    newTG1.isInteractive = false;
                    m_TerrainGrid_1List[i, j] = newTG1;
                }
            }
            m_LoadDynamicInit = true;
        }

        if (PlayerManager.instance.secondaryPlayer != null)
        {
            Location Location1 = PositionToGridLocation(PlayerManager.instance.secondaryPlayer.transform.position);
            // PositionToGridLocation already clamps negatives, so only the upper bounds are
            // checked before reading the info array.
            if (Location1.x < mapGridSize.width && Location1.y < mapGridSize.height)
            {
                m_SingleTGInfo1 = allTerrainGridInfos[Location1.x, Location1.y];
                m_SingleTG1.effect = m_SingleTGInfo1.effect;
                m_SingleTG1.transform.position = m_SingleTGInfo1.position;
            }
        }

        Location newCenterLoc = PositionToGridLocation(center);

        // Window refresh is skipped while the centre stays in the same cell; the secondary
        // player's grid above is still updated on every call.
        if (tempCenterLoc.Equals(newCenterLoc))    //不需要进行加载逻辑，中心未发生变化
        {
            return;
        }

        tempCenterLoc = newCenterLoc;

        if (PlayerAction.self != null)
        {
            Location cpLoc = PositionToGridLocation(PlayerAction.self.transform.position);
            m_TempLocList.Clear();
            // Collects the local player's 3x3 neighbourhood clipped to the map; a player at (0, 5)
            // yields six locations because row -1 is dropped.
            for (int k = -1; k <= 1; k++)
            {
                for (int m = -1; m <= 1; m++)
                {
                    int tarX = cpLoc.x + k;
                    int tarY = cpLoc.y + m;
                    if (tarX >= 0 && tarX < mapGridSize.width && tarY >= 0 && tarY < mapGridSize.height)
                    {
                        Location loc = new Location(tarX, tarY);
                        m_TempLocList.Add(loc);
                    }
                }
            }
        }

        // xRadio spans columns (y) and yRadio spans rows (x). With range 20 by 12 and centre (50,
        // 30), rows 44 to 56 and columns 20 to 39 are walked; row 56 gives _i = 12 and is skipped,
        // leaving 12 rows by 20 columns, one per pooled slot.
        int xRadio = range.width / 2;
        int yRadio = range.height / 2;

        int sx = newCenterLoc.x - yRadio;
        int ex = newCenterLoc.x + yRadio;
        int sy = newCenterLoc.y - xRadio;
        int ey = newCenterLoc.y + xRadio;

        GroundGridInfo ggi = new GroundGridInfo();
        TerrainGridInfo tgi = new TerrainGridInfo();
        TerrainGridInfo tgi1 = new TerrainGridInfo();

        GroundGrid gg = null;
        TerrainGrid tg = null;
        TerrainGrid tg1 = null;

        bool isInTempLocList = false;   //是否在角色周围，主要用于TerrainGrid的拾取时阻挡功能

        for (int i = sx, _i = 0; i <= ex; i++, _i++)
        {
            for (int j = sy, _j = 0; j < ey; j++, _j++)
            {
                // Cells outside the map are skipped while _i and _j still advance, so each map
                // cell keeps a fixed slot offset from the window corner.
                if (i < 0 || i >= mapGridSize.width || j < 0 || j >= mapGridSize.height)
                {
                    continue;
                }

                if (_j >= range.width || _i >= range.height)
                {
                    continue;
                }

                // Pooled arrays are indexed [column offset, row offset], the transpose of the map
                // arrays.
                gg = m_GroundGridList[_j, _i];
                ggi = allGroundGridInfos[i, j];
                gg.isShow = ggi.isShow;
                gg.transform.position = ggi.position;
                gg.spriteRenderer.sprite = ggi.groundSprite;

                tg = m_TerrainGridList[_j, _i];
                tgi = allTerrainGridInfos[i, j];


                // Only terrain next to the local player is made interactive.
                isInTempLocList = m_TempLocList.Contains(tgi.location);
                tg.isInteractive = isInTempLocList;
                tg.isShow = tgi.isShow;
                tg.location = tgi.location;
                tg.terrainIndex = tgi.terrainIndex;
                tg.effect = tgi.effect;
                tg.canInteractive = true;
                tg.transform.position = tgi.position;
                if (tg.isShow)
                {
                    // The 3x3 sub-sprites and the shadow are refreshed only for shown cells.
                    for (int k = 0; k < 3; k++)
                    {
                        for (int m = 0; m < 3; m++)
                        {
                            tg.subGrids[k, m].sprite = tgi.subGridSprites[k, m];
                        }
                    }
                    tg.UpdateShadow();
                }


                tg1 = m_TerrainGrid_1List[_j, _i];
                tgi1 = allTerrainGridInfos_1[i, j];

                tg1.isShow = tgi1.isShow;
                tg1.location = tgi1.location;
                tg1.terrainIndex = tgi1.terrainIndex;
                tg1.effect = tgi1.effect;
                // A terrain_1 slot is interactive only when shown and next to the player, and its
                // position moves only when it is shown.
                tg1.isInteractive = isInTempLocList && tg1.isShow;
                tg1.canInteractive = tg1.isShow;
                if (tg1.isShow)
                {
                    tg1.transform.position = tgi1.position;

                    for (int k = 0; k < 3; k++)
                    {
                        for (int m = 0; m < 3; m++)
                        {
                            tg1.subGrids[k, m].sprite = tgi1.subGridSprites[k, m];
                        }
                    }
                    tg1.UpdateShadow();
                }


            }
        }
    }
    #endregion

    #region in Editing

    /// <summary>
    /// Holds the info of the cell under the secondary player between LoadDynamic calls.
    /// </summary>
    private TerrainGridInfo m_SingleTGInfo1 = new TerrainGridInfo();

    [HideInInspector]
    public StartPoint startPoint
    {
        get
        {
            // Reads startPointGameObject, so it needs a placed or loaded start point.
            return startPointGameObject.GetComponent<StartPoint>();
        }
    }

    private void PaintMap()
    {
        // Painting runs only in editing mode; Update calls it every frame.
        if (GameConfig.gameMode != GameMode.MapEditing)
        {
            return;
        }

        // A pointer over UI or a running map ends any stroke and skips input for this frame.
        if (UnityEngine.EventSystems.EventSystem.current.IsPointerOverGameObject() || isRun)
        {
            startPaint = false;
            return;
        }
        switch (currentLayer)
        {
            case MapLayer.TerrainLayer:
                if (Input.GetMouseButtonDown(0) && TerrainPicker.instance.hasTerrPicked)
                {
                    startPaint = true;
                    TerrainGrid grid = null;
                    // The picked terrain's layer chooses the target: 0 paints the main layer
                    // (single cell or flood fill), 1 paints terrain_1, 2 places an extension above
                    // the main cell.
                    int currentTerrain = TerrainPicker.instance.currentTerrain.layer;
                    Location location = PositionToGridLocation(CursorController.instance.currentWorldPos);
                    // Clicks past the bottom or right edge leave the switch without painting; the
                    // top and left are clamped to 0 by PositionToGridLocation.
                    if (location.x >= mapGridSize.width || location.y >= mapGridSize.height)
                    {
                        break;
                    }

                    switch (currentTerrain)
                    {
                        case 0:
                            grid = allTerrainGrids[location.x, location.y];

                            if (TerrainPicker.instance.fillMode == TerrainFillMode.Single)
                            {
                                grid.model = TerrainPicker.instance.currentTerrain;
                            }
                            else
                            {
                                // The cell's current model is passed as the terrain to replace, so
                                // the fill spreads over the connected region sharing its index.
                                FloodFillScanLineWithStack(grid.location.x, grid.location.y, grid.model, TerrainPicker.instance.currentTerrain);
                            }

                            // Painting an empty terrain (index 0) also clears terrain_1 at the
                            // clicked cell only, even when a flood fill cleared more of the main
                            // layer.
                            if (TerrainPicker.instance.currentTerrain.terrainIndex == 0)
                            {
                                //如果TerrainLayer放置的是空地形则会在TerrainLayer连带着TerrainLayer_1将地形也抹去
                                allTerrainGrids_1[location.x, location.y].model = TerrainPicker.instance.currentTerrain;
                            }
                            break;
                        case 1:
                            grid = allTerrainGrids_1[location.x, location.y];
                            grid.model = TerrainPicker.instance.currentTerrain;
                            break;
                        case 2:
                            grid = allTerrainGrids[location.x, location.y];
                            PlaceTerrainExAboveTerrainGrid(grid, TerrainPicker.instance.currentTerrain);
                            break;
                    }



                }

                if (Input.GetMouseButtonUp(0))
                {
                    startPaint = false;
                }
                break;
            case MapLayer.ComponentLayer:
                // Placement needs canPlaceComponent and a picked component.
                if (Input.GetMouseButtonDown(0) && canPlaceComponent && ComponentPicker.instance.hasCompPicked)
                {
                    // Only one start point exists: the first click places it, and later clicks
                    // move it to the mouse's world position and rerun OnPlaced.
                    if (ComponentPicker.instance.currentComponent.tag == "StartPoint")
                    {
                        //第一次生成时直接朝代码，不然几个组件都会朝代码
                        if (startPointGameObject == null)
                        {
                            startPointGameObject = ComponentPicker.PlaceCurrentComponent();
                        }
                        else//当重新生成时，不需要走程序代码，直接进行位置初始化
                        {
                            startPointGameObject.transform.position = Camera.main.ScreenToWorldPoint(Input.mousePosition);
                            startPointGameObject.GetComponent<ComponentBase>().OnPlaced();
                        }
                    }
                    else
                    {
                        ComponentPicker.PlaceCurrentComponent();
                    }
                }
                break;
        }
    }

    void Update()
    {
        PaintMap();
    }
    #endregion

    #region 地图文件输入输出
    public void SaveMap2JsonFile()
    {
        ComponentPicker.instance.Clean();
        // Without a start point nothing is saved; confirming places one at the origin, and the
        // user must save again.
        if (startPointGameObject == null)
        {
            MessageBox.ShowConfirm("提示", "场景中未检测到<color=#ff0000>开始点</color>组件，无法保存地图，是否自动放置开始点组件？", () =>
            {
                startPointGameObject = ComponentPicker.PlaceComponent(ComponentPicker.instance.startPointPrefab, componentLayer, Vector3.zero, true);
                this.currentLayer = this.currentLayer;
            });
            return;
        }
        ComponentPicker.instance.CancelAllSelect();
        this.currentLayer = this.currentLayer;

        string mapFilePath = string.Empty;
        string fileExt = string.Empty;
        if (IsStoryEditMode)
        {
            mapFilePath = CommonTools.STORY_MAP_FILE_PATH;
            fileExt = ".json";
        }
        else
        {
            mapFilePath = CommonTools.MAP_FILE_PATH;
            fileExt = ".ewmap";
        }

        if (!Directory.Exists(mapFilePath))
        {
            Directory.CreateDirectory(mapFilePath);
        }

        // Layout: mapInfo.mapGridSize, terrainLayerInfo with terrainInfos and terrainInfos_1,
        // optional subTerrainLayer_1Info, componentLayerInfo and optional actionLayerInfo; the
        // JSON loader reads the same keys.
        JsonData mapData = new JsonData();

        JsonData mapInfo = new JsonData();
        mapInfo["mapGridSize"] = new JsonData();
        mapInfo["mapGridSize"]["width"] = mapGridSize.width;
        mapInfo["mapGridSize"]["height"] = mapGridSize.height;
        mapData["mapInfo"] = mapInfo;

        #region 地形层
        JsonData terrainLayerInfo = new JsonData();

        terrainLayerInfo["terrainInfos"] = new JsonData();
        // Written row by row, outer index over rows, giving the x·height + y flat order the loader
        // expects; terrainIndex is stored only for shown cells and the loader reads it only for
        // those.
        for (int i = 0; i < allTerrainGrids.GetLength(0); i++)
        {
            for (int j = 0; j < allTerrainGrids.GetLength(1); j++)
            {
                JsonData gridInfo = new JsonData();
                TerrainGrid grid = allTerrainGrids[i, j];
                gridInfo["isShow"] = grid.isShow;
                if (grid.isShow)
                {
                    gridInfo["terrainIndex"] = grid.terrainIndex;
                }
                terrainLayerInfo["terrainInfos"].Add(gridInfo);
            }
        }
        mapData["terrainLayerInfo"] = terrainLayerInfo;

        terrainLayerInfo["terrainInfos_1"] = new JsonData();
        for (int i = 0; i < allTerrainGrids_1.GetLength(0); i++)
        {
            for (int j = 0; j < allTerrainGrids_1.GetLength(1); j++)
            {
                JsonData gridInfo = new JsonData();
                TerrainGrid grid = allTerrainGrids_1[i, j];
                gridInfo["isShow"] = grid.isShow;
                if (grid.isShow)
                {
                    gridInfo["terrainIndex"] = grid.terrainIndex;
                }
                terrainLayerInfo["terrainInfos_1"].Add(gridInfo);
            }
        }
        mapData["terrainLayerInfo"] = terrainLayerInfo;
        #endregion

        #region 地形扩展层
        // The extension section is written only when extensions exist; each entry keeps its cell
        // and sprite index.
        if (allSubTerrainGrids.Count > 0)
        {
            JsonData subTerrainLayerInfo = new JsonData();

            subTerrainLayerInfo["terrainInfos"] = new JsonData();
            foreach (var grid in allSubTerrainGrids)
            {
                JsonData gridInfo = new JsonData();
                gridInfo["x"] = grid.location.x;
                gridInfo["y"] = grid.location.y;
                gridInfo["terrainIndex"] = grid.terrainIndex;
                subTerrainLayerInfo["terrainInfos"].Add(gridInfo);
            }
            mapData["subTerrainLayer_1Info"] = subTerrainLayerInfo;
        }
        #endregion

        #region 组件层
        List<ActionGroup> actionGroupArr = new List<ActionGroup>();

        JsonData componentLayerInfo = new JsonData();
        componentLayerInfo["componentInfos"] = new JsonData();
        for (int i = 0; i < allPlacedComponents.Count; i++)
        {
            // Components tagged IgnoreComponent are left out of the file.
            if (allPlacedComponents[i].tag != "IgnoreComponent")
            {
                componentLayerInfo["componentInfos"].Add(allPlacedComponents[i].WriteToJsonData());

                ActionGroup ag = allPlacedComponents[i].GetComponent<ActionGroup>();
                if (ag)
                {
                    // Each ActionGroup is stamped with its component's ID so the loader can
                    // reattach it by ID.
                    ag.ComponentID = allPlacedComponents[i].GetComponentID();
                    actionGroupArr.Add(ag);
                }
            }
        }
        mapData["componentLayerInfo"] = componentLayerInfo;
        #endregion

        // 添加action其他动作组信息
        if (actionGroupArr.Count > 0)
        {
            JsonData actionLayerInfo = new JsonData();

            actionLayerInfo["actionInfos"] = new JsonData();

            for (int i = 0; i < actionGroupArr.Count; i++)
            {
                actionLayerInfo["actionInfos"].Add(actionGroupArr[i].SaveToJsonData());
            }

            mapData["actionLayerInfo"] = actionLayerInfo;
        }

        // The file is written from the input box callback, after the name is entered; mapName
        // takes the entered name even if an overwrite is then declined.
        InputBox.ShowSingleWithOutSubTitle("保存地图文件", mapName, "请输入地图文件名称", false, fileName =>
        {
            string filePath = mapFilePath + fileName + fileExt;
            mapName = fileName;

            string jsonString = JsonMapper.ToJson(mapData);

            // An existing file is overwritten only after confirmation; a new file is written at
            // once.
            if (File.Exists(filePath))
            {
                MessageBox.ShowConfirm("覆盖确认", "存在同名地图文件，确认要覆盖吗？", () =>
                {
                    File.WriteAllText(filePath, jsonString, System.Text.Encoding.UTF8);
                    MessageBox.ShowHint("覆盖结果", "覆盖成功！", null);
                });

            }
            else
            {
                File.WriteAllText(filePath, jsonString, System.Text.Encoding.UTF8);
                MessageBox.ShowHint("保存结果", "保存成功！", null);
            }
        });
    }
    #endregion

    #region 地图运行状态控制
    #region Run
    /// <summary>
    /// In editing mode Stop destroys this player and clears the reference.
    /// </summary>
    public PlayerAction testPlayer { get; set; }

    public bool isRun
    {
        get { return m_IsRun; }
    }

    /// <summary>
    /// Reset to false at the start of Run.
    /// </summary>
    public bool isAllComponentsRun { get; private set; }
    /// <summary>
    /// 地图开始运行
    /// </summary>
    public void Run(System.Action runAction = null)
    {
        // Sets up play per game mode, then runs every component and extension grid, hides helpers
        // and editing lines, enables runtime colliders, broadcasts start events and centres the
        // camera on the start point.
        isAllComponentsRun = false;
        if (GameConfig.gameMode == GameMode.MapEditing)
        {
            // Editing mode places a start point at the origin when none exists, because the camera
            // is moved to it below.
            if (startPointGameObject == null)
            {
                Debug.Log("自动放置开始点组件到（0,0）");
                startPointGameObject = ComponentPicker.PlaceComponent(ComponentPicker.instance.startPointPrefab, componentLayer, Vector3.zero, true);
            }

            srg.alpha = 1f;
            if (ComponentPicker.instance.currentComponentInstance)
            {
                ComponentPicker.instance.currentComponentInstance.gameObject.SetActive(false);
            }
            ComponentPicker.instance.CancelAllSelect();

            // Turns on every collider and the border walls, overriding the per-layer state the
            // currentLayer setter applied.
            Set2DCollidersStatus(true);
            SetMapBorderCollidersStatus(true);

            CursorController.instance.isBlockCurorShow = false;

            DebugPanel.instance.isShow = true;

            m_EditingUIAnimator.Play("Run");

            CharacterSelector.instance.Show();
            if (testPlayer)
            {
                testPlayer.skill.coolDownTimer = 0.0f;
            }

            AudioManager.instance.PlayBGM(BGM.EW1_part3, true, 1.0f, 0.25f);
        }
        else if (GameConfig.gameMode == GameMode.MultiPlaying)
        {
            // In multiplayer, character selection opens when no local player exists yet; otherwise
            // the camera is freed to follow.
            if (GameManager.instance.selfPlayer == null)
            {
                CharacterSelector.instance.Show();
            }
            else
            {
                GameCamera.instance.canMove = true;
            }

            if (GameManager.instance.selfPlayer)
            {
                GameManager.instance.selfPlayer.skill.coolDownTimer = 0.0f;
            }


            AudioManager.instance.PlayBGM(BGM.EndlessWinter_2, true, 1.0f, 0.25f);
        }
        else if (GameConfig.gameMode == GameMode.StoryMode)
        {
            GameCamera.instance.canMove = true;


            AudioManager.instance.PlayBGM(BGM.EndlessWinter_1, true, 1.0f, 0.25f);
        }

        // Set before components run, so the currentLayer setter returns early for the rest of the
        // run.
        m_IsRun = true;
        CursorController.instance.cursorLockMode = CursorLockMode.Confined;
        PlayerActionInputManager.instance.allInput = true;
        foreach (ComponentBase component in allPlacedComponents)
        {
            component.Run();
        }
        foreach (TerrainGridEx grid in allSubTerrainGrids)
        {
            grid.Run();
        }

        // Full grid arrays are made interactive only without dynamic loading; LoadDynamic manages
        // the pooled grids instead.
        if (!needDynamicLoad)
        {
            if (allTerrainGrids != null)
            {
                foreach (var grid in allTerrainGrids)
                {
                    if (grid != null)
                    {
                        grid.canInteractive = true;
                    }
                }
            }

            if (allTerrainGrids_1 != null)
            {
                foreach (var grid in allTerrainGrids_1)
                {
                    if (grid != null)
                    {
                        grid.canInteractive = grid.isShow;
                    }
                }
            }
        }

        helperLayer.gameObject.SetActive(false);
        // Includes inactive renderers; the array is kept so Stop can re-enable the same lines.
        this.lines = componentLayer.GetComponentsInChildren<LineRenderer>(true);
        foreach (LineRenderer line in lines)
        {
            line.enabled = false;
        }

        SetAllComponentRuntimeCollidersStatus(true);
        Messenger.Broadcast("AllComponentRun");     //通知所有动态组件地图开始运行

        GameCamera.instance.canRoaming = false;
        GameCamera.instance.canDrag = false;

        // Requires startPointGameObject, which editing mode ensures above.
        GameCamera.instance.cameraPos = startPointGameObject.transform.position;

        //地图运行时的基调 色彩 氛围
        GameCamera.instance.SetSaturation(1.0f);    //default 1.0f  Clear 0.8f //Foggy 0.3f //SandStorm  0.5f

        GameCamera.instance.OpenVignetteEffect(true);
        GameCamera.instance.OpenColdLightEffect(true);

        //注册该地图下Component类型的事件Registered
        StoryEventController.instance.RegistComponentsEvent();

        Messenger.Broadcast(StoryEvent.Event_GameStart.ToString());

        if (runAction != null)
        {
            runAction();
        }
    }
    #endregion

    #region Stop
    /// <summary>
    /// 地图停止运行
    /// </summary>
    public void Stop(System.Action stopAction = null)
    {
        // Reverses Run: restores editing helpers and lines, disables runtime colliders, stops
        // components and extensions, hides character selection, resets camera effects and
        // reapplies the editing layer.
        m_IsRun = false;
        this.mapInitProgress = 0;
        AudioManager.instance.StopBGM();
        if (GameConfig.gameMode == GameMode.MapEditing)
        {
            // Re-enables the line renderers cached by the last Run.
            foreach (LineRenderer line in lines)
            {
                line.enabled = true;
            }

            helperLayer.gameObject.SetActive(true);

            if (testPlayer != null)
            {
                Destroy(testPlayer.gameObject);
                testPlayer = null;
            }

            if (ComponentPicker.instance.currentComponentInstance)
            {
                ComponentPicker.instance.currentComponentInstance.gameObject.SetActive(true);
            }

            DebugPanel.instance.isShow = false;

            GameCamera.instance.canDrag = true;

            m_EditingUIAnimator.Play("Stop");
        }

        // Runtime colliders go off before components are stopped.
        SetAllComponentRuntimeCollidersStatus(false);

        foreach (ComponentBase component in allPlacedComponents)
        {
            // Components destroyed during the run are skipped.
            if (component != null)
            {
                component.Stop();
            }
        }

        foreach (TerrainGridEx grid in allSubTerrainGrids)
        {
            grid.Stop();
        }

        if (CharacterSelector.instance != null && CharacterSelector.instance.isShow)
        {
            CharacterSelector.instance.Hide();
        }

        GameCamera.instance.canMove = false;
        CursorController.instance.cursorLockMode = CursorLockMode.None;

        //恢复默认氛围
        GameCamera.instance.SetSaturation(1.0f);
        GameCamera.instance.OpenVignetteEffect(false);
        GameCamera.instance.OpenColdLightEffect(false);
        // With m_IsRun now false, this reapplies the per-layer editing colliders that Run
        // overrode.
        this.currentLayer = this.currentLayer;
        TempObjPool.instance.Clear();
        Messenger.Broadcast("MapStop");

        if (stopAction != null)
        {
            stopAction();
        }
    }

    void OnDestroy()
    {
        // Clears the static reference so nothing reaches a destroyed map.
        instance = null;
    }
    #endregion
    #endregion

    #region 图层各种算法
    #region Flood Fill
    /// <summary>
    /// Marked obsolete as an error, so any call fails to compile. It recursed over four neighbours
    /// and relied on the empty catch for out-of-range cells.
    /// </summary>
    [Obsolete("Too Slow", true)]
    public void FloodFill(TerrainGrid grid, TerrainInfo oldTerrain, TerrainInfo newTerrain)
    {
        if (grid.terrainIndex != oldTerrain.terrainIndex || grid.terrainIndex == newTerrain.terrainIndex)
        {
            return;
        }
        grid.model = newTerrain;

        try
        {
            FloodFill(allTerrainGrids[grid.location.x + 1, grid.location.y], oldTerrain, newTerrain);
            FloodFill(allTerrainGrids[grid.location.x - 1, grid.location.y], oldTerrain, newTerrain);
            FloodFill(allTerrainGrids[grid.location.x, grid.location.y + 1], oldTerrain, newTerrain);
            FloodFill(allTerrainGrids[grid.location.x, grid.location.y - 1], oldTerrain, newTerrain);
        }
        catch { };
    }

    /// <summary>
    /// Marked obsolete as an error. It fills the run along y in row x, then recurses into rows x-1
    /// and x+1 from each newly filled cell that borders the old terrain.
    /// </summary>
    [Obsolete("Too Slow", true)]
    public void FloodFillScanLine(int x, int y, TerrainInfo oldTerrain, TerrainInfo newTerrain)
    {
        if (oldTerrain.terrainIndex == newTerrain.terrainIndex)
        {
            return;
        }
        if (allTerrainGrids[x, y].terrainIndex != oldTerrain.terrainIndex)
        {
            return;
        }

        int y1 = y;
        while (y1 < mapGridSize.height && allTerrainGrids[x, y1].terrainIndex == oldTerrain.terrainIndex)
        {
            allTerrainGrids[x, y1].model = newTerrain;
            y1++;
        }    // fill to the east

        y1 = y - 1;
        while (y1 >= 0 && allTerrainGrids[x, y1].terrainIndex == oldTerrain.terrainIndex)
        {
            allTerrainGrids[x, y1].model = newTerrain;
            y1--;
        }    // fill to the west

        y1 = y;
        while (y1 < mapGridSize.height && allTerrainGrids[x, y1].terrainIndex == newTerrain.terrainIndex)
        {
            if (x > 0 && allTerrainGrids[x - 1, y1].terrainIndex == oldTerrain.terrainIndex)
            {
                FloodFillScanLine(x - 1, y1, oldTerrain, newTerrain);
            }
            y1++;
        }    // check north

        y1 = y - 1;
        while (y1 >= 0 && allTerrainGrids[x, y1].terrainIndex == newTerrain.terrainIndex)
        {
            if (x > 0 && allTerrainGrids[x - 1, y1].terrainIndex == oldTerrain.terrainIndex)
            {
                FloodFillScanLine(x - 1, y1, oldTerrain, newTerrain);
            }
            y1--;
        }    // check north

        y1 = y;
        while (y1 < mapGridSize.height && allTerrainGrids[x, y1].terrainIndex == newTerrain.terrainIndex)
        {
            if (x < mapGridSize.width - 1 && allTerrainGrids[x + 1, y1].terrainIndex == oldTerrain.terrainIndex)
            {
                FloodFillScanLine(x + 1, y1, oldTerrain, newTerrain);
            }
            y1++;
        }    // check south

        y1 = y - 1;
        while (y1 >= 0 && allTerrainGrids[x, y1].terrainIndex == newTerrain.terrainIndex)
        {
            if (x < mapGridSize.width - 1 && allTerrainGrids[x + 1, y1].terrainIndex == oldTerrain.terrainIndex)
            {
                FloodFillScanLine(x + 1, y1, oldTerrain, newTerrain);
            }
            y1--;
        }    // check south
    }

    /// <summary>
    /// 带有种子栈的扫描线形式的Flood Fill算法
    /// </summary>
    /// <param name="x"></param>
    /// <param name="y"></param>
    /// <param name="oldTerrain"></param>
    /// <param name="newTerrain"></param>
    public void FloodFillScanLineWithStack(int x, int y, TerrainInfo oldTerrain, TerrainInfo newTerrain)
    {
        // Equal indices return at once; otherwise painted cells would still match the old index
        // and be pushed again without end.
        if (oldTerrain.terrainIndex == newTerrain.terrainIndex)
        {
            return;
        }

        // Paired stacks hold seed coordinates; each popped seed fills the whole vertical run
        // (along y) in row x that contains it.
        Stack<int> stackX = new Stack<int>();
        Stack<int> stackY = new Stack<int>();
        stackX.Clear();
        stackY.Clear();
        stackX.Push(x);
        stackY.Push(y);

        while (true)
        {
            if (stackX.Count == 0)
            {
                //运行完毕 退出方法体
                return;
            }

            x = stackX.Pop();
            y = stackY.Pop();

            int upY = y;
            // Walks to the first cell of the run, one past the last non-matching cell above the
            // seed.
            while (upY >= 0 && allTerrainGrids[x, upY].terrainIndex == oldTerrain.terrainIndex)
            {
                //指向最上方的一个可能相连的有效的Grid索引
                upY--;
            }
            upY++;

            bool spanLeft, spanRight;
            spanLeft = spanRight = false;
            // Paints downward until the run ends. For a 3x3 block of the old terrain seeded at (1,
            // 1), this paints (1,0), (1,1) and (1,2) and pushes (0,0) and (2,0) once each, which
            // then fill their rows.
            while (upY < mapGridSize.height && allTerrainGrids[x, upY].terrainIndex == oldTerrain.terrainIndex) //通过upY向下遍历，遍历到不相连的有效Grid索引便退出while循环
            {
                allTerrainGrids[x, upY].model = newTerrain;

                // A seed is pushed for the neighbouring row only where a matching run begins
                // beside this one; the flag clears when the neighbour stops matching, so each
                // separate run there gets exactly one seed.
                if (!spanLeft && x > 0 && allTerrainGrids[x - 1, upY].terrainIndex == oldTerrain.terrainIndex)  //如果是最左边的
                {
                    stackX.Push(x - 1);
                    stackY.Push(upY);
                    spanLeft = true;
                }
                else if (spanLeft && x > 0 && allTerrainGrids[x - 1, upY].terrainIndex != oldTerrain.terrainIndex) //处理Left方向相连的扫描线
                {
                    spanLeft = false;
                }
                if (!spanRight && x < mapGridSize.width - 1 && allTerrainGrids[x + 1, upY].terrainIndex == oldTerrain.terrainIndex) //如果是最右边的
                {
                    stackX.Push(x + 1);
                    stackY.Push(upY);
                    spanRight = true;
                }
                else if (spanRight && x < mapGridSize.width - 1 && allTerrainGrids[x + 1, upY].terrainIndex != oldTerrain.terrainIndex)    //处理Right方向相连的扫描线
                {
                    spanRight = false;
                }
                upY++;
            }
        }
    }
    #endregion

    /// <summary>
    /// Inverse of the cell placement used by the builders. For a 100 by 60 map, (-18.88, 31.68)
    /// gives lx = 49 and ly = -30, then 49 - 49 = 0 and -30 + 30 = 0, so (0, 0); (18.88, -31.68)
    /// gives (99, 59).
    /// </summary>
    public Location PositionToGridLocation(Vector2 pos)
    {
        int lx = Mathf.FloorToInt(pos.y / UNIT_LENGTH);
        int ly = Mathf.FloorToInt(pos.x / UNIT_LENGTH);
        lx -= mapGridSize.width / 2 - 1;
        ly += (mapGridSize.height / 2);

        Location result = new Location(-lx, ly);
        // Only negatives are clamped; PaintMap and LoadDynamic check the upper bounds themselves.
        if (result.x < 0)
            result.x = 0;
        if (result.y < 0)
            result.y = 0;

        return result;
    }

    private static GameObject m_TerrainGridExPrefab;
    public static GameObject terrainGridExPrefab
    {
        get
        {
            // Loaded once from Resources and cached in a static field shared by all instances.
            return m_TerrainGridExPrefab ?? (m_TerrainGridExPrefab = Resources.Load("Prefabs/Components/TerrainGridEx") as GameObject);
        }
    }

    /// <summary>
    /// Places one extension above a main terrain cell, only when its effect is None or Slippery and
    /// sub-layer slot 0 is free. The sprite variant is 0 for None and 1 for Slippery, the random
    /// pick also writes subGrid.terrainIndex, and the object is registered in allSubTerrainGrids so
    /// Run, Stop and saving see it.
    /// </summary>
    public static void PlaceTerrainExAboveTerrainGrid(TerrainGrid grid, TerrainInfo info)
    {
        if ((grid.effect == TerrainEffect.Slippery || grid.effect == TerrainEffect.None))  //坚冰或者无地形
        {
            if (grid.GetSubLayerOccupiedFlag(0))    //如果已经存在SubTerrainGrid 则取消本次放置
            {
                return;
            }

            Transform gObj = PoolRepertory.spriteGridsPool.Spawn("TerrainGridEx");
            TerrainGridEx subGrid = gObj.GetComponent<TerrainGridEx>();
            gObj.transform.position = new Vector3(grid.transform.position.x, grid.transform.position.y, 40);//扩展层的Z坐标为40

            switch (grid.effect)
            {
                case TerrainEffect.None:
                    {
                        subGrid.spriteRenderer.sprite = info.terrainSpriteEx.GetRandomSprite(0, out subGrid.terrainIndex);
                    }
                    break;
                case TerrainEffect.Slippery:
                    {
                        subGrid.spriteRenderer.sprite = info.terrainSpriteEx.GetRandomSprite(1, out subGrid.terrainIndex);
                    }
                    break;
                default:
                    break;
            }

            // Occupying slot 0 makes later placements on this cell return early.
            grid.SetSubLayerOccupiedFlag(0, true);
            grid.subLayerObjects[0] = gObj;
            subGrid.location = grid.location;
            subGrid.model = info;
            MapCreater.instance.allSubTerrainGrids.Add(subGrid);
        }
    }

    /// <summary>
    /// Places an extension from a cell info record at its position, with the same None and Slippery
    /// sprite variants but without the effect filter or occupancy flag used by
    /// PlaceTerrainExAboveTerrainGrid.
    /// </summary>
    public void PlaceTerrainExWithTerrainGridInfo(TerrainGridInfo tgInfo, TerrainInfo info)
    {
        Transform gObj = PoolRepertory.spriteGridsPool.Spawn("TerrainGridEx");
        TerrainGridEx subGrid = gObj.GetComponent<TerrainGridEx>();
        gObj.transform.position = new Vector3(tgInfo.position.x, tgInfo.position.y, 40);//扩展层的Z坐标为40

        switch (tgInfo.effect)
        {
            case TerrainEffect.None:
                {
                    subGrid.spriteRenderer.sprite = info.terrainSpriteEx.GetRandomSprite(0, out subGrid.terrainIndex);
                }
                break;
            case TerrainEffect.Slippery:
                {
                    subGrid.spriteRenderer.sprite = info.terrainSpriteEx.GetRandomSprite(1, out subGrid.terrainIndex);
                }
                break;
            default:
                break;
        }

        subGrid.location = tgInfo.location;
        subGrid.model = info;
        MapCreater.instance.allSubTerrainGrids.Add(subGrid);
    }
    #endregion

    #region 动态加载TerrainGridEx、TerrainGrid、GroundGrid的相关信息
    /// <summary>
    /// Both init coroutines set it false. When true, PreInitMap keeps pooled grids, AfterInitMap
    /// skips border marking, Run skips grid interactivity and LoadDynamic becomes active.
    /// </summary>
    private bool needDynamicLoad = false;

    /// <summary>
    /// Pooled window grids allocated by the first LoadDynamic call and indexed [column offset, row
    /// offset].
    /// </summary>
    GroundGrid[,] m_GroundGridList;
    TerrainGrid[,] m_TerrainGridList;
    public TerrainGrid[,] m_TerrainGrid_1List;
    /// <summary>
    /// Spare terrain grid moved to the secondary player's cell.
    /// </summary>
    TerrainGrid m_SingleTG1;
    /// <summary>
    /// The JSON loader yields after every tenth component.
    /// </summary>
    const int needYieldCount = 10;
    /// <summary>
    /// Centre cell of the last window refresh; LoadDynamic skips refreshing while it is unchanged.
    /// </summary>
    private Location tempCenterLoc;

    private bool m_LoadDynamicInit = false;
    #endregion

    #region 地图网格画笔选择控制 点击拷贝 右键删除 滚轮刷笔大小调整
    /// <summary>
    /// Must be true for a click in the component layer to place anything.
    /// </summary>
    public bool canPlaceComponent = true;
    /// <summary>
    /// Set by a terrain click and cleared on mouse up, over UI, or while running.
    /// </summary>
    public bool startPaint = false;
    [HideInInspector]
    public GameObject startPointGameObject;

    /// <summary>
    /// Set by the blank builder and offered as the default name in the save dialog.
    /// </summary>
    public string mapName = string.Empty;
    #endregion

    #region 地图运行 启停控制
    /// <summary>
    /// Read through isRun; Run sets it true and Stop false.
    /// </summary>
    private bool m_IsRun;
    #endregion

    /// <summary>
    /// Line renderers cached by Run and re-enabled by Stop.
    /// </summary>
    private LineRenderer[] lines;

    /// <summary>
    /// Cells around the local player, rebuilt by LoadDynamic whenever the centre cell changes.
    /// </summary>
    private List<Location> m_TempLocList = new List<Location>();


    public void ReSetAllComponmentID()
    {
        // Asks every placed component to fix its own ID, then shows a hint.
        foreach (var cb in allPlacedComponents)
        {
            cb.FixComponmentID();
        }

        HintTextUI.instance.ShowMessage("所有组件ID重新设置完毕", 1f, 0.5f, null);
    }
}
