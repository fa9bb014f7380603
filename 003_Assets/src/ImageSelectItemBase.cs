/*
 * A selectable image item that records its image's Resources path and reports clicks to its owning
 * ImageSelectBase.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 图片选择中的一项：显示一张图，点击时通知所属的选择面板
/// </summary>
public class ImageSelectItemBase : MonoBehaviour
{
    public Image image;
    /// <summary>
    /// 图片在Resources中的路径
    /// </summary>
    [HideInInspector]
    public string imagePath;

    protected ImageSelectBase m_MessageTarget;

    public void SetMessageTarget(ImageSelectBase target)
    {
        m_MessageTarget = target;
    }

    public void SetImage(Sprite sprite)
    {
        image.sprite = sprite;
        // Needs SetMessageTarget first. With scanDirectory "Icons" and sprite "cat", imagePath
        // becomes "Icons/cat".
        imagePath = m_MessageTarget.scanDirectory + "/" + sprite.name;
    }

    public virtual void SpecialInit(int index)
    {
    }

    /// <summary>
    /// 注册点击事件
    /// </summary>
    public void Regist()
    {
        // Each call adds another listener, so calling it twice reports every click twice.
        GetComponent<Button>().onClick.AddListener(() =>
        {
            m_MessageTarget.OnItemClick(this);
        });
    }
}
