/*
 * Opens and closes the story mode menu with Esc, but only while the map is running. This override
 * does not call the base Update.
 */
using UnityEngine;

/// <summary>
/// 故事模式的游戏菜单，地图运行时按 Esc 打开或关闭
/// </summary>
public class StoryModeGameMenu : FullScreenDialogBase
{
    public static StoryModeGameMenu instance { get; private set; }

    private void Awake()
    {
        instance = this;
    }

    protected override void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape) && MapCreater.instance.isRun)
        {
            if (isShow)
            {
                Hide();
            }
            else
            {
                Show();
            }
        }
    }
}
