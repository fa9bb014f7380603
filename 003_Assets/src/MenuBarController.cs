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

    // Entry points for the menu's buttons (a button passes no parameter or an int); each hands on to the editor.
    public void SetCurrentLayer(int layer)
    {
        MapCreater.instance.currentLayer = (MapLayer)layer;
    }

    public void SetComponentEditMode(int mode)
    {
        ComponentPicker.instance.editMode = (ComponentEditMode)mode;
    }

    public void SetTerrainFillMode(int mode)
    {
        TerrainPicker.instance.fillMode = (TerrainFillMode)mode;
    }

    public void RunMap()
    {
        MapCreater.instance.Run();
    }

    public void StopMap()
    {
        MapCreater.instance.Stop();
    }
}
