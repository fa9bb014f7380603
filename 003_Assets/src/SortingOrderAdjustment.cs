/*
 * Exposes a Renderer's sorting order as a serialized value and pushes it to the renderer whenever
 * the property is set; also runs in edit mode.
 */
using UnityEngine;

/// <summary>
/// 排序调整
/// </summary>
[ExecuteInEditMode]
[RequireComponent(typeof(Renderer))]
public class SortingOrderAdjustment : MonoBehaviour
{
    Renderer m_Renderer;
    [SerializeField, SetProperty("sortingOrder")]
    int m_SortingOrder;

    void Start()
    {
        // Start only caches the renderer; setting sortingOrder before Start runs would use a null
        // renderer.
        m_Renderer = GetComponent<Renderer>();
    }

    public int sortingOrder
    {
        get { return m_SortingOrder; }
        set
        {
            m_SortingOrder = value;
            m_Renderer.sortingOrder = m_SortingOrder;
        }
    }
}
