/*
 * Keyboard test for a SavePoint. R calls ChangeFacingDirection(true), and T flips a local flag and
 * copies it to the animator bool "IsActive".
 */
using UnityEngine;

public class SavePointTest : MonoBehaviour
{
    public SavePoint savePoint;

    private bool m_IsActive;

    void Start()
    {

    }

    void Update()
    {
        if (Input.GetKeyDown(KeyCode.R))
        {
            savePoint.ChangeFacingDirection(true);
        }
        if (Input.GetKeyDown(KeyCode.T))
        {
            m_IsActive = !m_IsActive;
            savePoint.animator.SetBool("IsActive", m_IsActive);
        }
    }
}
