/*
 * Creates the shared global object once per process, and runs first-run and quit hooks through
 * static events whose add accessors ignore duplicate handlers. Start fires the first-run event
 * while a PlayerPrefs flag is still set, and it picks the log filter from the publish mode. The
 * first quit request is cancelled so that the quit handlers can run and both SQLite connections
 * can be closed; then a coroutine sets m_CanQuit and calls Quit again at the end of the frame.
 */
using UnityEngine;
using System.Collections;
using DG.Tweening;
using System;
using System.Collections.Generic;

public class GlobalObjectsController : MonoBehaviour {
  public GameObject globalObjects;
  private static Action s_OnApplicationQuitEvent;
  public static event Action OnApplicationQuitEvent {
    add {
      // Adds the handler only if it is not already in the invocation list, so subscribing the same
      // handler twice still calls it once.
      if (s_OnApplicationQuitEvent == null) {
        s_OnApplicationQuitEvent += value;
      }
      else {
        List<Delegate> res = new List<Delegate>(s_OnApplicationQuitEvent.GetInvocationList());
        if (!res.Contains(value)) {
          s_OnApplicationQuitEvent += value;
        }
      }
    }
    remove {
      s_OnApplicationQuitEvent -= value;
    }
  }

  private static Action s_OnApplicationFirstRunEvent;
  public static event Action OnApplicationFirstRunEvent {
    add {
      if (s_OnApplicationFirstRunEvent == null) {
        s_OnApplicationFirstRunEvent += value;
      }
      else {
        List<Delegate> res = new List<Delegate>(s_OnApplicationFirstRunEvent.GetInvocationList());
        if (!res.Contains(value)) {
          s_OnApplicationFirstRunEvent += value;
        }
      }
    }
    remove {
      s_OnApplicationFirstRunEvent -= value;
    }
  }

  /// <summary>
  /// Static, so reloading a scene that holds this component does not spawn a second copy.
  /// </summary>
  public static bool isExist = false;
  void Awake() {
    CommonTools.AdjustResolutionWithWidth(1280);
    if (isExist == false) {
      // Replaces the prefab reference in the field with the spawned instance, which is then kept
      // across scene loads.
      globalObjects = Instantiate(globalObjects);
      globalObjects.name = "[GlobalObjects]";
      DontDestroyOnLoad(globalObjects);
      isExist = true;
    }
  }
  void Start() {
    StartCoroutine(TelvaTix.DelayDoAction_Coroutine(2, () => {
      SteamConnector.UnlockAchievement(Achievement.ACH_THANKS);
    }));
    // A missing key counts as a first run. The flag is cleared only if the event had subscribers,
    // so with none it stays 1 and the next launch checks again.
    if (PlayerPrefs.GetInt("FirstRun", 1) == 1 && s_OnApplicationFirstRunEvent != null) {
      Debug.Log("执行程序首次启动事件");
      s_OnApplicationFirstRunEvent();
      PlayerPrefs.SetInt("FirstRun", 0);
    }
    if (GameConfig.publishMode == PublishMode.Release) {
      Debug.unityLogger.filterLogType = LogType.Error;
    }
    else {
      Debug.unityLogger.filterLogType = LogType.Log;
    }
  }

  private bool m_CanQuit;
  void OnApplicationQuit() {
    if (!m_CanQuit) {
      // The first quit is cancelled so that handlers run and the databases close before QuitAction
      // calls Quit again. That second call skips this block but still starts QuitAction once more.
      Application.CancelQuit();
      if (s_OnApplicationQuitEvent != null) {
        s_OnApplicationQuitEvent();
      }
      SqliteConnector.DBGameConfig.CloseConnection();
      SqliteConnector.DBGameConfig = null;
      SqliteConnector.DBPlayerInfo.CloseConnection();
      SqliteConnector.DBPlayerInfo = null;
    }
    StartCoroutine(QuitAction());
  }

  IEnumerator QuitAction() {
    // Defers setting the flag and quitting until the end of the current frame.
    yield return new WaitForEndOfFrame();
    m_CanQuit = true;
    Application.Quit();
  }
}
