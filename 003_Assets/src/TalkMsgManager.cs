/*
 * Loads dialogue lines from the CSV at GameConfig.TALKMSG_FILE_PATH in Start. It keeps them in
 * file order and by ID, so a conversation can be followed through each line's NextTalkId using
 * FindTalkModelById.
 */
using System.Collections.Generic;
using System.Text;
using UnityEngine;

public class TalkMsgManager : MonoBehaviour
{
    public static TalkMsgManager instance;
    public bool HasLoaded;

    public List<TalkModel> AllTalkModels = new List<TalkModel>();
    public Dictionary<int, TalkModel> TalkModelDict = new Dictionary<int, TalkModel>();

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
        CsvStreamReader mcsv = new CsvStreamReader(GameConfig.TALKMSG_FILE_PATH, Encoding.UTF8);

        // Row 1 is the header and is skipped. Columns 1, 2, 3, 6, 7 and 8 are read, and columns 4
        // and 5 are ignored.
        for (int i = 0; i < mcsv.RowCount; i++)
        {
            int row = i + 1;
            if (row == 1)//标题行跳过
                continue;

            TalkModel model = new TalkModel()
            {
                ID = int.Parse(mcsv[row, 1]),
                NextTalkId = int.Parse(mcsv[row, 2]),
                TalkLastTime = float.Parse(mcsv[row, 3]),
                TalkerID = int.Parse(mcsv[row, 6]),
                HeadPortraitPosition = (TalkerHeadPortraitPosition)int.Parse(mcsv[row, 7]),
                TalkKey = mcsv[row, 8]
            };
            AllTalkModels.Add(model);
            // A repeated ID makes Dictionary.Add throw, ending the load before HasLoaded is set.
            TalkModelDict.Add(model.ID, model);
        }

        HasLoaded = true;
    }

    public TalkModel FindTalkModelById(int id)
    {
        TalkModel ret = null;
        // Returns null when no line has that ID.
        TalkModelDict.TryGetValue(id, out ret);
        return ret;
    }
}
