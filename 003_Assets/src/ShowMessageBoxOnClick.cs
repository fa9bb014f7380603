/*
 * On click, shows a message box chosen by the inspector's type. Quit asks for confirmation and
 * quits the application when confirmed. Waiting shows a fixed hint that the feature is still being
 * developed.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 点击打开提示框
/// </summary>
public class ShowMessageBoxOnClick : OnClickBehaviour
{
    public ShowMBType type;

    protected override void OnClick()
    {
        switch (type)
        {
            case ShowMBType.Quit:
                {
                    MessageBox.ShowConfirm(L10NManager.instance["ui_button_quit"], L10NManager.instance["ui_hint_exit"], () =>
                    {
                        // Application.Quit has no effect when running in the Unity editor.
                        Application.Quit();
                    });
                    break;
                }
            case ShowMBType.Waiting:
                {
                    MessageBox.ShowHint("提示", "功能开发中，敬请期待~");
                    break;
                }
        }
    }

    public enum ShowMBType
    {
        Quit,
        Waiting
    }
}
