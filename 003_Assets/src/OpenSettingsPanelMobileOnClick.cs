/*
 * On click, shows the mobile settings panel if its instance exists.
 */
using UnityEngine;

/// <summary>
/// 打开移动端设置页面
/// </summary>
public class OpenSettingsPanelMobileOnClick : OnClickBehaviour {

    protected override void OnClick()
    {
        if (SettingsPanelMobile.instance)
        {
            SettingsPanelMobile.instance.Show();
        }
    }
}
