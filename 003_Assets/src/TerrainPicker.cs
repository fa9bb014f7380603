/*
 * Turns the serialized terrain list into shared static data and a picker panel. Awake copies the
 * inspector fields into the static properties, and the base Start later calls InitScrollView,
 * which reads allTerrains, so Awake must run first. InitScrollView makes one toggle per terrain in
 * list order. Turning a toggle on stores the matching terrain in currentTerrain and sets
 * hasTerrPicked.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 地形选择面板，同时保存所有地形的数据
/// </summary>
public class TerrainPicker : TogglePickerBase
{
    public static TerrainPicker instance { get; private set; }

    /// <summary>
    /// 所有地形，下标即地形编号
    /// </summary>
    public static TerrainInfo[] allTerrains { get; private set; }
    /// <summary>
    /// 地面层的图素
    /// </summary>
    public static TerrainInfo groundTerrain { get; private set; }
    /// <summary>
    /// 扩展层的减速地形
    /// </summary>
    public static TerrainInfo slowTerrain { get; private set; }

    [SerializeField]
    private TerrainInfo[] m_AllTerrains = new TerrainInfo[0];
    [SerializeField]
    private TerrainInfo m_GroundTerrain = new TerrainInfo();
    [SerializeField]
    private TerrainInfo m_SlowTerrain = new TerrainInfo();

    [HideInInspector]
    public TerrainInfo currentTerrain;
    public TerrainFillMode fillMode = TerrainFillMode.Single;
    [HideInInspector]
    public bool hasTerrPicked;

    void Awake()
    {
        instance = this;
        allTerrains = m_AllTerrains;
        groundTerrain = m_GroundTerrain;
        slowTerrain = m_SlowTerrain;
    }

    protected override void InitScrollView()
    {
        base.InitScrollView();
        List<Toggle> toggles = new List<Toggle>();
        if (toggleItemPrefab)
        {
            for (int i = 0; i < allTerrains.Length; i++)
            {
                GameObject item = Instantiate(toggleItemPrefab, m_ContentTran);
                item.transform.localScale = Vector3.one;
                ToggleItemBase tog = item.GetComponent<ToggleItemBase>();
                // The icon is the centre piece [1,1] of the isolated-grid picture, so each terrain
                // must have that piece set.
                tog.icon = allTerrains[i].terrainSprite.mainSprites[1, 1];
                tog.showHintFlag = false;
                Toggle toggle = tog.toggle;
                toggle.onValueChanged.AddListener(isOn =>
                {
                    if (isOn)
                    {
                        // Toggles are added in terrain order, so a toggle's list position is its
                        // terrain index: the third toggle gives IndexOf 2 and so allTerrains[2].
                        currentTerrain = allTerrains[toggles.IndexOf(toggle)];
                        hasTerrPicked = true;
                    }
                });
                toggle.group = m_ToggleGroup;
                toggles.Add(toggle);
            }
            // Nothing starts selected. Because only isOn is handled, a toggle turning off leaves
            // currentTerrain and hasTerrPicked as they were.
            m_ToggleGroup.SetAllTogglesOff();
        }
    }
}
