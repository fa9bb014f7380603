/*
 * A list row for one MapPackInfo that shows its display name followed by the level string in
 * parentheses. When the model reports new data, it redraws, notifies the data panel in case that
 * model is on display, and shows normal (index 0) and elite (index 1) completion marks for counts
 * above zero.
 */
using UnityEngine;
using UnityEngine.UI;

public class MapPackToggleItem : ToggleItemBase
{
    public MapPackInfo model;

    public Text mutiPlayerFlag;

    public Text packNameText;

    public GameObject NormCompleteImage;

    public GameObject EliteCompleteImage;

    void Start()
    {
        UpdateShow();
    }


    public void UpdateShow()
    {
        showHintFlag = false;
        string levelStr = string.Empty;
        levelStr = MapPackInfo.GetLevelString(model.level);
        packNameText.text = model.displayPackName +"(" + levelStr+")";
    }

    public void OnModelUpdateDataOk()
    {
        UpdateShow();

        if (MapPackDataPanel.instance != null)
        {
            MapPackDataPanel.instance.OnMapPackInfoModelUpdate(model);
        }
        NormCompleteImage.gameObject.SetActive(model.completeTimesArr[0]>0);
        EliteCompleteImage.gameObject.SetActive(model.completeTimesArr[1]>0);
    }
}
