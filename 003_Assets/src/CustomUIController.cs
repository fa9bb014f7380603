/*
 * Returns the container's transform cast to RectTransform, or null when it is a plain Transform.
 */
using UnityEngine;

/// <summary>
/// 组件参数控件（滑动条、开关等）的容器，挂在组件编辑面板下
/// </summary>
public class CustomUIController : MonoBehaviour
{
    public RectTransform GetRectTransform()
    {
        return transform as RectTransform;
    }
}
