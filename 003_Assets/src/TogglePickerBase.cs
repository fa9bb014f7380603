/*
 * Base for picker panels. Start calls LoadData and then InitScrollView, so data is loaded before
 * options are built. Overrides of InitScrollView call the base first to clear old children. Clean
 * turns every toggle off and skips a missing group.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 选择面板基类：开始时加载数据，再在滚动视图中生成一组互斥的选项
/// </summary>
public class TogglePickerBase : MonoBehaviour
{
    public GameObject toggleItemPrefab;
    [SerializeField]
    protected Transform m_ContentTran;
    [SerializeField]
    protected ToggleGroup m_ToggleGroup;

    protected virtual void Start()
    {
        LoadData();
        InitScrollView();
    }

    /// <summary>
    /// 加载选项数据
    /// </summary>
    public virtual void LoadData()
    {
    }

    /// <summary>
    /// 清空滚动视图，子类在其中生成选项
    /// </summary>
    protected virtual void InitScrollView()
    {
        UnityExtendAPI.RemoveChildren(m_ContentTran);
    }

    /// <summary>
    /// 取消当前的选择
    /// </summary>
    public virtual void Clean()
    {
        if (m_ToggleGroup != null)
        {
            m_ToggleGroup.SetAllTogglesOff();
        }
    }
}
