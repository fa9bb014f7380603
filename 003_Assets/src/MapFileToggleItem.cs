/// <summary>
/// 地图文件列表中的一项，显示地图名称
/// </summary>
public class MapFileToggleItem : ToggleItemBase
{
    private MapFileInfo m_Model;
    public MapFileInfo model
    {
        get { return m_Model; }
        set
        {
            m_Model = value;
            // Map file items never show the hint flag, and the label is the map's name.
            showHintFlag = false;
            itemName = m_Model.mapName;
        }
    }
}
