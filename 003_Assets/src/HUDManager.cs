/*
 * Shows rising floating text over a transform or at screen centre, through a single global
 * instance.
 */
using UnityEngine;

/// <summary>
/// 飘字管理：在目标或屏幕中心显示一段上浮的文字
/// </summary>
public class HUDManager : MonoBehaviour
{
    public static HUDManager instance { get; private set; }

    public bl_HUDText HudText;

    void Awake()
    {
        instance = this;
    }

    public void ShowTextOnTarget(Transform target, string text)
    {
        // White text at size 40. The remaining numbers and the upward guidance are passed to
        // bl_HUDText as they stand.
        HudText.NewText(text, target, Color.white, 40, 25, 30, 2.2f, bl_Guidance.Up);
    }

    /// <summary>
    /// 摄像机位于画面中心，因此以摄像机为目标即显示在屏幕中心
    /// </summary>
    public void ShowTextInScreenCenter(string text, int size = 50)
    {
        HudText.NewText(text, Camera.main.transform, Color.yellow, size, 25, 30, 2.2f, bl_Guidance.Up);
    }
}
