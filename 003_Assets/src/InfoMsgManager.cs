/*
 * Loads every info message from the CSV at GameConfig.INFOMSG_FILE_PATH in Start. It keeps them
 * both in file order and keyed by ID, and sets HasLoaded only after the last row is parsed.
 */
using System.Collections.Generic;
using System.Text;
using UnityEngine;

public class InfoMsgManager : MonoBehaviour
{
    public static InfoMsgManager instance;
    public bool HasLoaded;

    public List<InfoModel> AllTalkModels = new List<InfoModel>();
    public Dictionary<int, InfoModel> TalkModelDict = new Dictionary<int, InfoModel>();

    private void Awake()
    {
        instance = this;
    }

    private void Start()
    {
        LoadAllTalkModels();

    }


    public void LoadAllTalkModels()
    {
        CsvStreamReader mcsv = new CsvStreamReader(GameConfig.INFOMSG_FILE_PATH, Encoding.UTF8);

        // Rows and columns are read 1-based, and row 1 is the header, so data starts at row 2.
        // Columns 1 to 3 hold the ID, the duration and the text key.
        for (int i = 0; i < mcsv.RowCount; i++)
        {
            int row = i + 1;
            if (row == 1)//标题行跳过
                continue;

            InfoModel model = new InfoModel()
            {
                ID = int.Parse(mcsv[row, 1]),
                TalkLastTime = float.Parse(mcsv[row, 2]),
                TalkTextKey = mcsv[row, 3]
            };
            AllTalkModels.Add(model);
            // Dictionary.Add throws on a repeated ID, which ends the load before HasLoaded is set.
            TalkModelDict.Add(model.ID, model);
        }

        HasLoaded = true;
    }

    public InfoModel FindTalkModelById(int id)
    {
        InfoModel ret = null;
        // An unknown ID leaves ret null, so callers get null instead of an exception.
        TalkModelDict.TryGetValue(id, out ret);
        return ret;
    }
}
