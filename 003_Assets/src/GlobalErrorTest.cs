/*
 * Debug panel that hides every direct child of globalObjectRoot at start. It then draws one IMGUI
 * button per child, labelled with the child's name and active state; clicking a button toggles
 * that child on or off.
 */
using System.Collections.Generic;
using UnityEngine;

public class GlobalErrorTest : MonoBehaviour
{
    public Transform globalObjectRoot;

    private List<Transform> trans;

    private void Start()
    {
        // The child list is taken once in Start, so children added later get no button.
        trans = globalObjectRoot.GetChildren();

        trans.ForEach((Transform tran) =>
        {
            tran.gameObject.SetActive(false);
        });
    }

    private void OnGUI()
    {
        for (int i = 0; i < trans.Count; i++)
        {
            if (GUILayout.Button(trans[i].name + ":" + trans[i].gameObject.activeSelf))
            {
                trans[i].gameObject.SetActive(!trans[i].gameObject.activeSelf);
            }
        }
    }
}
