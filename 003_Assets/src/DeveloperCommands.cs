/*
 * Each static method tagged with the command attributes is one console command: it changes a
 * scene, an engine setting or a game singleton and returns a status string for the console to
 * show. Toggle commands flip the current state and report the value read back after the change.
 * Most commands call a singleton's instance without a null check, so they only work once that
 * object exists in the scene.
 */
using UnityEngine;
using Assets.Scripts.Console;
using UnityEngine.SceneManagement;
using System;

[CheatCommandEntry( "开发者" )]
public class DeveloperCommands
{
    /// <summary>
    /// Holds only what this command last asked for, not what the panel shows. It starts false, so
    /// the first call unlocks everything by passing false to SetAllLockState.
    /// </summary>
    private static bool m_UnLockedAllCars = false;

    [CheatCommandEntryMethod("直接跳转场景", false, false)]
    public static string LoadLevel(string levelName)
    {
        // Loads the scene directly through SceneManager, unlike SwitchScene, which goes through
        // SceneSwitcher.
        SceneManager.LoadScene(levelName);
        return "场景直接跳转至：" + levelName;
    }

    [CheatCommandEntryMethod("使用SceneSwitcher切换场景", false, false)]
    public static string SwitchScene(string sceneName)
    {
        SceneSwitcher.instance.SwitchToSceneName(sceneName, LoadSceneMode.Single, 0f);
        return "使用SceneSwitcher切换场景至：" + sceneName;
    }

    [CheatCommandEntryMethod("改变当前玩家状态", true, false)]
    public static string SetPlayerStatus(PlayerState state)
    {
        // The null check makes the console report a failure string instead of throwing when no
        // player exists.
        if(PlayerAction.self != null)
        {
            PlayerAction.self.playerState = state;
            return "当前玩家状态--->" + state;
        }
        else
        {
            return "玩家不存在，状态设置失败";
        }
    }

    [CheatCommandEntryMethod("显示|隐藏FPS", true, false)]
    public static string ToggleFPSDisplay()
    {
        FPSDisplay.instance.isShow = !FPSDisplay.instance.isShow;
        return "FPS show------>" + FPSDisplay.instance.isShow;
    }

    [CheatCommandEntryMethod("设置最大帧率", true, false)]
    public static string SetTargetFrame(int targetFrame)
    {
        // The request is clamped to 1..120, so 0 becomes 1 and 240 becomes 120; the value returned
        // is the clamped one.
        targetFrame = Mathf.Clamp(targetFrame, 1, 120);
        Application.targetFrameRate = targetFrame;
        return "targetFrame------>" + targetFrame;
    }

    [CheatCommandEntryMethod("设置垂直同步", true, false)]
    public static string SetVSyncCount(int vSyncCount)
    {
        // The value is passed through unchanged, with no range check.
        QualitySettings.vSyncCount = vSyncCount;
        return "QualitySettings.vSyncCount------>" + vSyncCount;
    }

    [CheatCommandEntryMethod("无限|有限修车券", true, false)]
    public static string ToggleInfiniteRepairTickets()
    {
        if (GameDataManager.instance == null)
            return "获取单例GameDataManager失败";

        GameData currentGameData = GameDataManager.currentGameData;
        if (currentGameData != null)
        {
            // The clone is taken before the flag is flipped, so UpdateDataToServer receives the
            // old state while currentGameData already holds the new one.
            GameData beforeData = (GameData)currentGameData.Clone();
            currentGameData.infinite_repair_ticket = !currentGameData.infinite_repair_ticket;
            GameDataManager.UpdateDataToServer(beforeData);
            return "无限修车券------>" + currentGameData.infinite_repair_ticket;
        }
        else
        {
            return "获取游戏数据失败";
        }
    }

    [CheatCommandEntryMethod("解锁|还原全部车辆", true, false)]
    public static string ToggleUnlockAllCars()
    {
        if (CarUnlockPanel.instance == null)
        {
            return "获取单例CarSelector失败";
        }

        m_UnLockedAllCars = !m_UnLockedAllCars;
        CarUnlockPanel.instance.SetAllLockState(!m_UnLockedAllCars);

        return "解锁全部车辆------->" + m_UnLockedAllCars;
    }

    [CheatCommandEntryMethod("开启|关闭组件渲染", true, false)]
    public static string ToggleComponentsRender()
    {
        // Toggles the component layer's active flag; the return value reads activeSelf again, so
        // it reports the state after the change.
        MapCreater.instance.componentLayer.gameObject.SetActive(!MapCreater.instance.componentLayer.gameObject.activeSelf);

        return "组件渲染---->" + MapCreater.instance.componentLayer.gameObject.activeSelf;
    }

    [CheatCommandEntryMethod("开启|关闭地形渲染", true, false)]
    public static string ToggleTerrainRender()
    {
        PoolRepertory.spriteGridsPool.gameObject.SetActive(!PoolRepertory.spriteGridsPool.gameObject.activeSelf);

        return "地形渲染---->" + PoolRepertory.spriteGridsPool.gameObject.activeSelf;
    }

    [CheatCommandEntryMethod("AdjustResolution", false, false)]
    public static string AdjustResolution()
    {
        // The width is fixed at 1280, and the returned string comes from CommonTools.
        return CommonTools.AdjustResolutionWithWidth(1280);
    }

    [CheatCommandEntryMethod("ShowClear", false, false)]
    public static string ShowClear()
    {
        ClearPanel.instance.Show();
        return CheatCommandBase.Done;
    }

    [CheatCommandEntryMethod("退出游戏", false, false)]
    public static string QuitGame()
    {
        Application.Quit();

        return "应用成功退出";
    }
}
