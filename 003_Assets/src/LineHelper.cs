/*
 * Shows the PathFindAgent's path on the same object as a yellow world-space line when A is
 * pressed. Start reuses an existing LineRenderer, or adds one of width 0.05.
 */
using UnityEngine;

public class LineHelper : MonoBehaviour
{
    private LineRenderer line;
    public Material LineMaterial;

    void Start()
    {
        line = GetComponent<LineRenderer>();
        if (line)
        {
            return;
        }

        line = gameObject.AddComponent<LineRenderer>();
        line.startWidth = 0.05f;
        line.endWidth = 0.05f;
        line.startColor = Color.yellow;
        line.endColor = Color.yellow;
        line.useWorldSpace = true;
    }

    void Update()
    {
        if (Input.GetKeyDown(KeyCode.A))
        {
            DrawPath();
        }
    }

    private void DrawPath()
    {
        if (!line)
        {
            return;
        }

        // Both calls need a PathFindAgent on this object. Its path is stored destination first, so
        // the line runs from the goal back toward the start.
        line.positionCount = GetComponent<PathFindAgent>().Path.Count;
        line.SetPositions(GetComponent<PathFindAgent>().Path.ToArray());
    }



}
