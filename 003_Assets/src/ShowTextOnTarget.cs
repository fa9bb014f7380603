/*
 * While move is on, moves this object along its local x axis at one unit per second. Pressing S
 * asks HUDManager to show a test string on it.
 */
using UnityEngine;

public class ShowTextOnTarget : MonoBehaviour
{
    public bool move = true;

    void Start()
    {

    }

    void Update()
    {
        if (move)
        {
            transform.Translate(Time.deltaTime, 0, 0);
        }

        if (Input.GetKeyDown(KeyCode.S))
        {
            HUDManager.instance.ShowTextOnTarget(transform, "Test string");
        }
    }
}
