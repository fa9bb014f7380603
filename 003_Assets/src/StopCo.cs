/*
 * Starts the "Stop" coroutine by name; it logs "Stop Run" after two seconds. Pressing S only
 * prints "Stop" and does not end the coroutine.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class StopCo : MonoBehaviour
{



    void Start()
    {
        StartCoroutine("Stop");
    }

    void Update()
    {
        if (Input.GetKeyDown(KeyCode.S))
        {
            print("Stop");
        }
    }

    IEnumerator Stop()
    {
        yield return new WaitForSeconds(2);

        print("Stop Run");
    }
}
