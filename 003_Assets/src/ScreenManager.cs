/*
 * Polls the screen size every frame and raises the static ResolutionChange event when width or
 * height differs from the last values seen. Both start at 0, so the first Update with a nonzero
 * screen size raises it once. currentResolution is not set here.
 */
using UnityEngine;
using System;

/// <summary>
/// 屏幕管理器
/// </summary>
public class ScreenManager : MonoBehaviour {

    #region
    public static event System.Action ResolutionChange;
    public static Resolution currentResolution { get; set; }
    #endregion

    private int width;
    private int height;

    // Update is called once per frame
    private void Update() {
        if (width != Screen.width || height != Screen.height) {
            width = Screen.width;
            height = Screen.height;
            if (ResolutionChange != null)
                ResolutionChange();
        }
    }
}
