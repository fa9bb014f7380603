/*
 * Swaps the two player status icons when the controlled player changes. ChangeFrontBack exchanges
 * their anchored positions and sibling order, then swaps the field references. After that,
 * frontItem names the icon now in front, and SetScecondItemActive toggles the other one.
 */
using UnityEngine;

/// <summary>
/// 左上角的两个玩家状态图标：前面的是当前控制的玩家，后面的是第二个玩家
/// </summary>
public class PlayerStatusIconHelper : MonoBehaviour
{
    public RectTransform frontItem;
    public RectTransform backItem;

    public void SetScecondItemActive(bool isActive)
    {
        backItem.gameObject.SetActive(isActive);
    }

    /// <summary>
    /// 切换玩家时交换前后两个图标的位置和层级
    /// </summary>
    public void ChangeFrontBack()
    {
        Vector2 frontPos = frontItem.anchoredPosition;
        frontItem.anchoredPosition = backItem.anchoredPosition;
        backItem.anchoredPosition = frontPos;
        int frontIndex = frontItem.GetSiblingIndex();
        frontItem.SetSiblingIndex(backItem.GetSiblingIndex());
        backItem.SetSiblingIndex(frontIndex);

        RectTransform temp = frontItem;
        frontItem = backItem;
        backItem = temp;
    }
}
