/*
 * Builds a registry of story events. Awake sets the static instance and reads the table file,
 * skipping its header row, then adds a built-in event with ID -100 before setting HasLoaded. The
 * list and the dictionary hold the same PlotModel objects, one for iteration and one for lookup by
 * ID. Only ID and IsFinished go to or come from JSON.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Text;
using LitJson;

//剧情管理器
public class PlotManager : MonoBehaviour
{
    //静态实例
    public static PlotManager instance;

    //是否加载完成
    public bool HasLoaded = false;

    //剧情配置
    public List<PlotModel> AllPlotModels = new List<PlotModel>();

    public Dictionary<int, PlotModel> PlotModelDict = new Dictionary<int, PlotModel>();

    void Awake () {
		instance = this;
        LoadAllPlotModels();
	}

    /// <summary>
    /// 加载所有剧情数据
    /// </summary>
    public void LoadAllPlotModels()
    {
        CsvStreamReader cer = new CsvStreamReader(GameConfig.PLOTS_FILE_PATH, Encoding.UTF8);
        for (int i = 0; i < cer.RowCount; ++i)
        {
            // The reader is indexed from 1, and row 1 is the header, so i=0 gives currRow=1 and is
            // skipped.
            int currRow = i + 1;
            if (currRow == 1)
            {
                continue;
            }
            PlotModel plotModel = new PlotModel
            {
                ID = int.Parse(cer[currRow, 1]),
                PlotName = cer[currRow, 2]
            };
            AllPlotModels.Add(plotModel);
            // Add throws on a repeated ID, including a file row with ID -100.
            PlotModelDict.Add(plotModel.ID, plotModel);
        }
        LoadDefaultStaticPlotModels();
        HasLoaded = true;
    }

    //创建一些由于一些特殊情况而必须存在的剧情
    public void LoadDefaultStaticPlotModels()
    {
        //角色死亡，召回队友
        PlotModel recallTeamer = new PlotModel { ID = -100, PlotName = "召回队友提示"};
        AllPlotModels.Add(recallTeamer);
        PlotModelDict.Add(recallTeamer.ID, recallTeamer);
    }

    //重置所有剧情
    public void ResetAllPlotModel()
    {
        foreach(PlotModel model in AllPlotModels)
        {
            // These objects are also the dictionary values, so lookups see the reset.
            model.IsFinished = false;
        }
    }

    public PlotModel FindPlotModelById(int id)
    {
        PlotModel model = null;
        // Gives null when the ID is absent.
        PlotModelDict.TryGetValue(id, out model);
        return model;
    }
}

[System.Serializable]
public class PlotModel
{
    public int ID;//剧情id
    public string PlotName;//剧情名称
    public bool IsFinished = false;//是否完成

    public virtual JsonData SaveToJsonData()
    {
        JsonData jd = new JsonData();
        jd["ID"] = ID;
        jd["IsFinished"] = IsFinished;
        return jd;
    }

    public virtual void LoadFromJsonData (JsonData jsonData)
    {
        this.ID = (int)jsonData["ID"];
        this.IsFinished = (bool)jsonData["IsFinished"];
    }
}
