/*
 * Lights this object's children one by one every interval seconds, then switches them all off and
 * starts again. Start caches the children, resets them and starts InvokeRepeating. The tick after
 * the last child is lit only clears, so with three children one cycle takes four ticks.
 */
using UnityEngine;

public class ChargeAnimation : MonoBehaviour 
{
    public float interval = 1;
    private GameObject[] m_ChargeItems;

    private int m_StepCount;

    void Start()
    {
        int childCount = transform.childCount;
        m_ChargeItems = new GameObject[childCount];
        for (int i = 0; i < childCount; i++)
        {
            m_ChargeItems[i] = transform.GetChild(i).gameObject;
        }

        Reset();

        InvokeRepeating("DoAnimation", interval, interval); 
    }

    private void DoAnimation()
    {
        if (m_StepCount >= m_ChargeItems.Length)
        {
            Reset();
            return;
        }
        m_ChargeItems[m_StepCount].SetActive(true);
        ++m_StepCount;
    }

    private void Reset()
    {
        m_StepCount = 0;
        for (int i = 0; i < m_ChargeItems.Length; ++i)
        {
            m_ChargeItems[i].SetActive(false);
        }
    }

    void Update()
    {
    }
}
