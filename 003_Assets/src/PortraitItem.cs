/*
 * One selectable portrait in the portrait picker: it shows a sprite, records that sprite's path,
 * and reports clicks to its owning panel.
 */
using LitJson;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 头像选择界面的头像组件
/// </summary>
public class PortraitItem : MonoBehaviour
{
    public Image portraitImage;
    public Button portraitButton;
    public string potraitImagePath;

    public HeadPortraitSelectPanel parentPanel;

    public void SetImage(Sprite sprite)
    {
        portraitImage.sprite = sprite;
        // A sprite named "Face01" gives PATH_PORTRAITS + "/Face01".
        potraitImagePath = HeadPortraitSelectPanel.PATH_PORTRAITS + "/" + sprite.name;
    }

    public void OnButtonClickAction()
    {
        if (parentPanel != null)
        {
            parentPanel.OnPortraitItemClick(this);
        }
    }
}
