/*
 * Opens the inspector-set URL with Application.OpenURL when clicked.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 浏览器打开指定网站
/// </summary>
public class OpenURLOnClick : OnClickBehaviour
{
    public string url;

    protected override void OnClick()
    {
        Application.OpenURL(url);
    }
}
