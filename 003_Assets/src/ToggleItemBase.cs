/*
 * One option in a picker panel. It exposes its icon, colour and name label as properties, and it
 * shows or hides the shared HintWindow as the pointer enters and leaves.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// 选择面板中的一个选项：图标、名称，鼠标悬停时在提示窗口显示说明
/// </summary>
public class ToggleItemBase : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
{
    public Image iconImage;
    public Text nameLabel;
    [HideInInspector]
    public string hintTitle;
    [HideInInspector]
    public string hintContent;
    /// <summary>
    /// 悬停时是否显示提示
    /// </summary>
    public bool showHintFlag = true;

    private Toggle m_Toggle;
    public Toggle toggle
    {
        get
        {
            // The Toggle is fetched on first use and then cached, so callers such as TerrainPicker
            // can read it right after Instantiate.
            if (m_Toggle == null)
            {
                m_Toggle = GetComponent<Toggle>();
            }
            return m_Toggle;
        }
    }

    public Sprite icon
    {
        get { return iconImage.sprite; }
        set { iconImage.sprite = value; }
    }

    public Color iconColor
    {
        get { return iconImage.color; }
        set { iconImage.color = value; }
    }

    public string itemName
    {
        get { return nameLabel.text; }
        set { nameLabel.text = value; }
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        if (showHintFlag && HintWindow.Instance != null)
        {
            HintWindow.Instance.transform.position = transform.position;
            // isLeft is true when the item sits in the left half of the screen: x 300 on a
            // 1920-pixel-wide screen gives 300 < 960.
            HintWindow.Instance.isLeft = transform.position.x < Screen.width / 2f;
            HintWindow.Instance.Show(hintTitle, hintContent);
        }
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        // Hiding does not check showHintFlag, so leaving any item closes the window.
        if (HintWindow.Instance != null)
        {
            HintWindow.Instance.Hide();
        }
    }
}
