/*
 * Loads character definitions from StreamingAssets/Text/characterData.csv in Start. It stores them
 * in file order and by ID, and offers lookup by ID, by localized name, and loading of a head icon
 * sprite from Resources.
 */
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class CharacterManager : MonoBehaviour
{
    public static CharacterManager instance;
    public bool HasLoaded;

    public List<CharacterModel> AllCharacterModels = new List<CharacterModel>();
    public Dictionary<int, CharacterModel> CharacterModelDict = new Dictionary<int, CharacterModel>();

    private void Awake()
    {
        instance = this;
    }

    private void Start()
    {
        LoadAllCharacterModels();

    }


    public void LoadAllCharacterModels()
    {
        CsvStreamReader mcsv = new CsvStreamReader(Application.streamingAssetsPath + "/Text/characterData.csv", Encoding.UTF8);

        // Row 1 is the header. Columns 1 to 4 are the ID, the name key and the two image paths,
        // and a repeated ID makes Dictionary.Add throw.
        for (int i = 0; i < mcsv.RowCount; i++)
        {
            int row = i + 1;
            if (row == 1)//标题行跳过
                continue;

            CharacterModel model = new CharacterModel()
            {
                ID = int.Parse(mcsv[row, 1]),
                NameKey = mcsv[row, 2],
                HeadPortraitPath = mcsv[row, 3],
                HeadIconPath = mcsv[row, 4],
            };
            AllCharacterModels.Add(model);
            CharacterModelDict.Add(model.ID, model);
        }

        HasLoaded = true;
    }

    public CharacterModel FindCharacterModelById(int id)
    {
        CharacterModel ret = null;
        CharacterModelDict.TryGetValue(id, out ret);
        return ret;
    }

    public CharacterModel FindCharacterModelByName(string name)
    {
        // Compares against the localized Name, so the same string can match under one language and
        // not another. Returns null if no model matches.
        return AllCharacterModels.Find(model => model.Name == name);
    }

    public Sprite LoadModelHeadIconSprite(CharacterModel model)
    {
        // The Resources path is the configured head icon folder followed by the model's own file
        // name.
        string fileName = GameConfig.CHARACTERS_HEADICON_RESOURCEPATH + model.HeadIconPath;
        return Resources.Load<Sprite>(fileName);
    }
}

[System.Serializable]
public class CharacterModel
{
    public int ID;
    public string NameKey;
    public string HeadPortraitPath;
    public string HeadIconPath;

    public CharacterModel()
    {

    }

    /// <summary>
    /// Resolved through L10NManager on every read, so the value follows the current language.
    /// </summary>
    public string Name
    {
        get
        {
            return L10NManager.instance[NameKey];
        }
    }
}
