/*
 * Global loading overlay that shows a percentage and a random localized tip, reachable through the
 * static instance. Awake collects tip keys from a CSV file. Show stops the music and picks a tip.
 * Hide runs at once or after a delay.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class GlobalLoadingPage : MonoBehaviour {
    /// <summary>
    /// Localization keys, filled in Awake and looked up through L10NManager in Show.
    /// </summary>
    private List<string> m_Tips = new List<string>();

    #region Instance
    public static GlobalLoadingPage instance { get; set; }
    #endregion

    public GameObject window;
    public Text loadingLabel;
    public Text tipsLabel;

    public bool isShow { get; set; }

    private int m_Progress;
    public int progress
    {
        get
        {
            return m_Progress;
        }
        set
        {
            // Writes the label straight away with no range check, so 42 becomes "42%".
            m_Progress = value;
            loadingLabel.text = m_Progress + "%";
        }
    }

    private void Awake()
    {
        instance = this;

        // Takes column 2 of each row from row 2 through RowCount inclusive.
        CsvStreamReader reader = new CsvStreamReader(Application.streamingAssetsPath + "/Text/Tips.csv");

        for (int i = 2; i <= reader.RowCount; i++)
        {
            string value = reader[i, 2];
            m_Tips.Add(value);
        }
    }

    // Use this for initialization
    void Start () {
        Hide(0);
	}
	


    public void Show()
    {
        AudioManager.instance.StopBGM(true, 0.5f);
        window.SetActive(true);
        isShow = true;

        // The int overload of Random.Range excludes its maximum, so the index stays within the
        // list, which needs at least one tip.
        int random = Random.Range(0, m_Tips.Count);

        tipsLabel.text = L10NManager.instance[m_Tips[random]];
    }

    public void Hide(float delay = 0 ,System.Action callback = null)
    {
        // The callback runs before the window is deactivated. A delay of exactly 0 runs
        // synchronously; any other delay defers the same steps through a coroutine on this
        // component.
        if(delay == 0){
            if (null != callback)
                callback();
            window.SetActive(false);
            isShow = false;
        }else{
            StartCoroutine(TelvaTix.DelayDoAction_Coroutine(delay, () =>
            {
                if (null != callback)
                    callback();
                window.SetActive(false);
                isShow = false;
            }));
        }
        
    }

}
