/*
 * Collects temporary objects registered through the static instance, so that Clear can destroy
 * them all at once.
 */
using System.Collections.Generic;
using UnityEngine;
using System;
public class TempObjPool : MonoBehaviour
{

    public static TempObjPool instance;

    List<GameObject> tempObjs = new List<GameObject>();

    private void Awake()
    {
        instance = this;
        tempObjs.Clear();
    }

    public void AddTempObj(GameObject obj)
    {
        tempObjs.Add(obj);
    }

    public void Clear()
    {
        foreach (var item in tempObjs)
        {
            // Entries already destroyed compare equal to null in Unity and are skipped.
            if (item != null)
                Destroy(item);
        }
        tempObjs.Clear();
    }

    public void ForEach(Action<GameObject> action)
    {
        tempObjs.ForEach(action);
    }

}
