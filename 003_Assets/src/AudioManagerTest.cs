/*
 * Test behaviour: PlayTest logs "Button Click", and the PlaySE coroutine only waits one second.
 */
using UnityEngine;
using System.Collections;

public class AudioManagerTest : MonoBehaviour
{
    void Start()
    {
    }

    IEnumerator PlaySE()
    {
        yield return new WaitForSeconds(1);
    }
    public void PlayTest()
    {
        print("Button Click");
    }

}
