/*
 * Waits for the user to pick either a component or a point on the map, then passes the pick to the
 * requester that asked for it. Only one request is pending at a time, so asking for one kind drops
 * the other. Component picks arrive through SelectComponent. Position picks are read in Update
 * from a left click that is not over UI. In both cases the request is cleared and the hint window
 * hidden before the requester's callback runs, so the callback can start a new request.
 */
using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// 参数选择窗口：等待在地图上点选一个组件或一个位置，再把结果回调给请求者
/// </summary>
public class ParameterSelecterWindow : MonoBehaviour
{
    public static ParameterSelecterWindow instance { get; private set; }

    /// <summary>
    /// 等待选择时显示的提示窗口
    /// </summary>
    public GameObject window;

    private IParametersSelectRequester m_ComponentRequester;
    private IParametersSelectRequester m_PositionRequester;

    void Awake()
    {
        instance = this;
        UpdateWindow();
    }

    /// <summary>
    /// 是否正在等待选择
    /// </summary>
    public bool isWaiting
    {
        get { return m_ComponentRequester != null || m_PositionRequester != null; }
    }

    /// <summary>
    /// 等待点选一个组件，传入null则取消
    /// </summary>
    public void WaitForSelectComponent(IParametersSelectRequester requester)
    {
        m_PositionRequester = null;
        m_ComponentRequester = requester;
        UpdateWindow();
    }

    /// <summary>
    /// 等待点选一个位置，传入null则取消
    /// </summary>
    public void WaitForSelectPosition(IParametersSelectRequester requester)
    {
        m_ComponentRequester = null;
        m_PositionRequester = requester;
        UpdateWindow();
    }

    /// <summary>
    /// 组件被点选（由组件的鼠标事件调用）
    /// </summary>
    public void SelectComponent(ComponentBase component)
    {
        IParametersSelectRequester requester = m_ComponentRequester;
        if (requester == null)
        {
            return;
        }
        m_ComponentRequester = null;
        UpdateWindow();
        requester.GetSelectComponent(component);
    }

    void Update()
    {
        if (m_PositionRequester == null)
        {
            return;
        }
        if (Input.GetMouseButtonDown(MouseKeyCode.leftBtn) && !EventSystem.current.IsPointerOverGameObject())
        {
            IParametersSelectRequester requester = m_PositionRequester;
            m_PositionRequester = null;
            UpdateWindow();
            // The requester always receives a point with z set to 0, whatever depth
            // ScreenToWorldPoint returns.
            Vector3 position = Camera.main.ScreenToWorldPoint(Input.mousePosition);
            requester.GetSelectPosition(new Vector3(position.x, position.y, 0));
        }
    }

    void UpdateWindow()
    {
        if (window != null)
        {
            window.SetActive(isWaiting);
        }
    }
}
