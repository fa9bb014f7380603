/*
 * Accumulates total play time in seconds. It loads the total from PlayerPrefs at start, adds frame
 * time each Update, and writes it back on the application quit event. It unlocks ACH_TIMEGOESBY
 * once the total reaches 7200 seconds, and can optionally show the time on screen.
 */
using UnityEngine;

/// <summary>
/// 游戏时间记录
/// </summary>
public class PlayTimeRecorder : MonoBehaviour
{
    const string PLAY_TIME_KEY = "PlayTime";

    public static float playTime { get; private set; }
    public bool showGUI = false;

    bool m_HasUnlocked = false;

    void Start()
    {
        playTime = PlayerPrefs.GetFloat(PLAY_TIME_KEY, 0);
        GlobalObjectsController.OnApplicationQuitEvent += GlobalObjectsController_OnApplicationQuitEvent;
    }

    void Update()
    {
        playTime += Time.deltaTime;
        // The flag limits the unlock call to once per component instance; a saved total already at
        // 7200 or more triggers it on the first frame.
        if (!m_HasUnlocked && playTime >= 7200)
        {
            SteamConnector.UnlockAchievement(Achievement.ACH_TIMEGOESBY);
            m_HasUnlocked = true;
        }
    }

    void GlobalObjectsController_OnApplicationQuitEvent()
    {
        PlayerPrefs.SetFloat(PLAY_TIME_KEY, playTime);
    }
    void OnGUI()
    {
        if (showGUI)
        {
            GUILayout.Label("游戏时长：" + TelvaTix.GetTimeBySecond((int)playTime));
        }
    }
}
