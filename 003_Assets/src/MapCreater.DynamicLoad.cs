/*
 * Reads a story map file and builds only grid info for it. Ground cells and two terrain layers are
 * filled for every cell, without creating grid objects, and needDynamicLoad is flagged. Components
 * are then spawned, with yields so loading is spread over frames, and mapInitProgress advances
 * toward 80. LaterInit runs on each placed component once all of them exist, and action groups are
 * attached by component ID. AfterInitMap hands off to the callback. ReadMapFile and
 * CreateTerrainGridInfo are shared helpers that set the map name and size and build single cells.
 */
using System.Collections;
using System.IO;
using LitJson;
using UnityEngine;

/// <summary>
/// 地图创建类：故事模式的动态加载部分
/// </summary>
public partial class MapCreater
{
    /// <summary>
    /// 读取地图文件（资源或文件系统），设置地图名和网格尺寸；InitMapWithJsonFile_Async 与动态加载共用
    /// </summary>
    JsonData ReadMapFile(string filePath, MapFileType fileType)
    {
        string jsonString = string.Empty;
        if (fileType == MapFileType.Resources)
        {
            // Resources paths have no extension; other paths are read through CommonTools.
            TextAsset obj = Resources.Load(filePath) as TextAsset;
            jsonString = obj.text;
        }
        else
        {
            string fileName;
            jsonString = CommonTools.ReadJsonAndroid(filePath, out fileName);
        }

        JsonData mapData = JsonMapper.ToObject(jsonString);

        // "Maps/Level1.json" gives the map name "Level1".
        mapName = Path.GetFileNameWithoutExtension(filePath);

        // The width is the number of x rows and the height the number of y columns in every grid
        // array built below.
        mapGridSize = new Size((int)mapData["mapInfo"]["mapGridSize"]["width"], (int)mapData["mapInfo"]["mapGridSize"]["height"]);
        return mapData;
    }

    /// <summary>
    /// 只把地图文件的网格解析为网格信息（不生成网格对象），由 LoadDynamic 按镜头位置显示附近的网格；
    /// 组件和动作组与 InitMapWithJsonFile_Async 一样生成
    /// </summary>
    IEnumerator InitMapWithJsonFile_OnlyWithInfo_Asyn(string filePath, MapFileType fileType = MapFileType.FileSystem, System.Action callBack = null)
    {
        // Set before anything else so code that checks it during loading sees a dynamic map.
        this.needDynamicLoad = true;

        JsonData mapData = ReadMapFile(filePath, fileType);
        Size gridSize = mapGridSize;

        PreInitMap(gridSize);

        //清除上一张地图的地形扩展层，并让 LoadDynamic 重新加载网格
        foreach (var subGrid in allSubTerrainGrids)
        {
            PoolRepertory.spriteGridsPool.Despawn(subGrid.transform);
        }
        allSubTerrainGrids.Clear();
        // (-1,-1) is outside the grid, so it matches no real cell's location.
        tempCenterLoc = new Location(-1, -1);

        #region 网格信息
        // The map's y size gives the horizontal half extent and its x size the vertical one,
        // because x counts rows downward and y counts columns rightward.
        float halfMaxX = mapSize.y / 2;
        float halfMaxY = mapSize.x / 2 - UNIT_LENGTH;
        float halfGridLength = 0.32f;

        JsonData terrainInfos = mapData["terrainLayerInfo"]["terrainInfos"];
        JsonData terrainInfos_1 = null;
        if (mapData["terrainLayerInfo"].Contains("terrainInfos_1"))
        {
            terrainInfos_1 = mapData["terrainLayerInfo"]["terrainInfos_1"];
        }

        allGroundGridInfos = new GroundGridInfo[gridSize.width, gridSize.height];
        allTerrainGridInfos = new TerrainGridInfo[gridSize.width, gridSize.height];
        allTerrainGridInfos_1 = new TerrainGridInfo[gridSize.width, gridSize.height];
        for (int x = 0; x < gridSize.width; x++)
        {
            for (int y = 0; y < gridSize.height; y++)
            {
                //地图边缘的网格不显示
                bool isEdge = x == 0 || y == 0 || x == gridSize.width - 1 || y == gridSize.height - 1;
                // Cell (0,0) sits at (-halfMaxX + 0.32, halfMaxY + 0.32); each step in y moves it
                // right by UNIT_LENGTH and each step in x moves it down. The z values 60, 50 and
                // 40 stack ground, terrain and layer 1.
                Vector3 gridPos = new Vector3(-halfMaxX + UNIT_LENGTH * y + halfGridLength, halfMaxY - UNIT_LENGTH * x + halfGridLength, 60f);

                GroundGridInfo ggi = new GroundGridInfo();
                ggi.location = new Location(x, y);
                ggi.position = gridPos;
                ggi.isShow = !isEdge;
                ggi.groundSprite = TerrainPicker.groundTerrain.terrainSprite.GetVerRandomSprite();
                allGroundGridInfos[x, y] = ggi;

                // Terrain entries are stored row by row. With a height of 8, cell (2,3) reads
                // entry 2*8+3 = 19.
                int id = (x * gridSize.height) + y;
                gridPos.z = 50f;
                TerrainGridInfo tgi = CreateTerrainGridInfo(x, y, gridPos, terrainInfos[id], isEdge);
                gridPos.z = 40f;
                // A map without terrainInfos_1 gets empty, hidden layer-1 cells.
                TerrainGridInfo tgi1 = CreateTerrainGridInfo(x, y, gridPos, terrainInfos_1 == null ? null : terrainInfos_1[id], isEdge);
                // Indices 4 and 9 move from the terrain layer to layer 1. Layer 1 takes the index
                // and shows unless the cell is an edge, and the terrain cell is cleared and
                // hidden.
                if (tgi.terrainIndex == 4 || tgi.terrainIndex == 9)  //解析时将地形扩展层数据与地形层数据分兼容处理
                {
                    tgi1.terrainIndex = tgi.terrainIndex;
                    tgi1.isShow = !isEdge;
                    tgi.terrainIndex = 0;
                    tgi.isShow = false;
                }
                allTerrainGridInfos[x, y] = tgi;
                allTerrainGridInfos_1[x, y] = tgi1;
            }
        }

        //按四周的地形计算每个显示网格的子图和地形效果
        for (int x = 0; x < gridSize.width; x++)
        {
            for (int y = 0; y < gridSize.height; y++)
            {
                // This runs only after every cell exists, because each update reads the whole
                // layer array passed with it.
                if (allTerrainGridInfos[x, y].isShow)
                {
                    TerrainGrid.UpdateSubGridByGridInfo(ref allTerrainGridInfos[x, y], allTerrainGridInfos);
                }
                if (allTerrainGridInfos_1[x, y].isShow)
                {
                    TerrainGrid.UpdateSubGridByGridInfo(ref allTerrainGridInfos_1[x, y], allTerrainGridInfos_1);
                }
            }
        }

        // Runs after the passes above, so it reads the effect they left on each terrain cell.
        if (mapData.Contains("subTerrainLayer_1Info"))
        {
            JsonData subTerrainLayer_1Infos = mapData["subTerrainLayer_1Info"]["terrainInfos"];
            for (int i = 0; i < subTerrainLayer_1Infos.Count; i++)
            {
                TerrainGridInfo tgi = allTerrainGridInfos[(int)subTerrainLayer_1Infos[i]["x"], (int)subTerrainLayer_1Infos[i]["y"]];
                //与 PlaceTerrainExAboveTerrainGrid 相同，只放在坚冰或者无地形上
                if (tgi.effect == TerrainEffect.Slippery || tgi.effect == TerrainEffect.None)
                {
                    PlaceTerrainExWithTerrainGridInfo(tgi, TerrainPicker.slowTerrain);
                }
            }
        }
        #endregion

        JsonData componentInfos = mapData["componentLayerInfo"]["componentInfos"];
        for (int i = 0; i < componentInfos.Count; i++)
        {
            string prefabName = componentInfos[i]["name"].ToString();
            // A name found in neither folder leaves componentPrefab null, and Instantiate then
            // fails.
            GameObject componentPrefab = Resources.Load("Prefabs/Components/" + prefabName) as GameObject;
            if (componentPrefab == null)
            {
                //装饰物道具特殊处理
                componentPrefab = Resources.Load("Prefabs/Components/Adornments/" + prefabName) as GameObject;
            }
            GameObject componentGO = Instantiate(componentPrefab, componentLayer, true);
            componentGO.name = componentPrefab.name;
            if (componentGO.tag == "StartPoint")
            {
                startPointGameObject = componentGO;
            }
            ComponentBase cb = componentGO.GetComponent<ComponentBase>();
            cb.ConfigWithJsonData(componentInfos[i]);
            AddComponentSafe(cb);

            // Yields on index 0 and then every needYieldCount components, spreading the work over
            // frames.
            if (i % needYieldCount == 0)
            {
                yield return 0;
            }
            // The components cover 0 to 50 percent. With 40 components, the tenth sets (10/40)*50
            // = 12.
            mapInitProgress = (int)((float)(i + 1) / componentInfos.Count * 50);
        }

        mapInitProgress = 80;
        yield return new WaitForSeconds(0.2f);

        foreach (var component in allPlacedComponents)
        {
            // Runs only after every component is placed, so each one can find the others.
            component.LaterInit();
        }

        if (mapData.Contains("actionLayerInfo") && mapData["actionLayerInfo"].Contains("actionInfos"))
        {
            var actionInfos = mapData["actionLayerInfo"]["actionInfos"];
            for (int i = 0; i < actionInfos.Count; i++)
            {
                int tarID = (int)actionInfos[i]["ComponentID"];
                ComponentBase tarComponent = allPlacedComponents.Find(component => component.GetComponentID() == tarID);
                // Entries with ID -1 or with no matching placed component are skipped.
                if (tarID != -1 && tarComponent)
                {
                    tarComponent.SelfActionGroup.LoadFromJsonData(actionInfos[i]);
                }
            }
        }

        // Runs last, after components and actions are loaded, and receives the caller's callback.
        AfterInitMap(callBack);

        print("地图信息解析完毕(Json from " + fileType + ")");
    }

    TerrainGridInfo CreateTerrainGridInfo(int x, int y, Vector3 position, JsonData info, bool isEdge)
    {
        TerrainGridInfo tgi = new TerrainGridInfo();
        tgi.location = new Location(x, y);
        tgi.position = position;
        // A missing info entry, or one with isShow false, gives terrainIndex 0.
        bool isShow = info != null && (bool)info["isShow"];
        tgi.terrainIndex = isShow ? (int)info["terrainIndex"] : 0;
        // An edge cell keeps its index from the file but is never shown.
        tgi.isShow = isShow && !isEdge;
        return tgi;
    }
}
