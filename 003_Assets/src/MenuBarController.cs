using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 编辑器菜单栏，显示当前地图的网格尺寸
/// </summary>
public class MenuBarController : MonoBehaviour
{
    public static MenuBarController instance { get; private set; }

    public Text mapGridSizeLabel;

    void Awake()
    {
        instance = this;
    }

    public void SetMapGridSize(Size size)
    {
        mapGridSizeLabel.text = size.width + " x " + size.height;
    }
}
