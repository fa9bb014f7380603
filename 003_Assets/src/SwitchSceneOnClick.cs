/*
 * On click, switches to the named scene, either directly or after the home panel's Forward
 * transition when playAnimation is set. An empty name does nothing.
 */
using UnityEngine;

/// <summary>
/// 点击切换场景
/// </summary>
public class SwitchSceneOnClick : OnClickBehaviour {

    public string toSceneName;

    public bool playAnimation;

    protected override void OnClick()
    {
        if (string.IsNullOrEmpty(toSceneName))
        {
            return;
        }

        if (playAnimation)
        {
            // Forward receives the switch as a callback, so the scene changes only once the
            // transition calls it.
            HomeUIPanel.instance.Forward(() =>
            {
                SceneSwitcher.SwitchDirect(toSceneName);
            });
        }
        else
        {
            SceneSwitcher.SwitchDirect(toSceneName);
        }
    }
}
