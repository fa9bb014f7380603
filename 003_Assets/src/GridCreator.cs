/*
 * Builds grid lines as a single LineRenderer strip, in edit mode as well as play mode. OnEnable
 * caches the renderer and loads its material. Start shows one placeholder segment. DrawGrid
 * replaces the strip with the points it generates.
 */
using UnityEngine;
using System.Collections.Generic;

[ExecuteInEditMode]
[RequireComponent(typeof(LineRenderer))]
[System.Obsolete("LineRenderer绘制网格效果略差，改用GLGridCreator")]
public class GridCreator : MonoBehaviour
{
    private LineRenderer lineRenderer;

    private const float DEFAULT_LINE_WIDTH = 0.05f;

    public int gridSize = 64;//暂时不用
    public float gridSideWidth = (float)1;

    Material lineMtrl;


    void OnEnable()
    {
        lineRenderer = GetComponent<LineRenderer>();

        // The as cast yields null when the resource is missing or is not a Material. Unity's
        // object-to-bool test then skips the assignment, and the renderer keeps its current
        // material.
        if (lineMtrl = Resources.Load("GridLineMtrl") as Material) {
            lineRenderer.material = lineMtrl;
        }
    }

    void Start()
    {
        lineRenderer.SetVertexCount(2);
        lineRenderer.SetPosition(0, new Vector3((float)0, (float)0, (float)0));
        lineRenderer.SetPosition(1, new Vector3((float)0, (float)0, (float)64));
    }

    public void DrawGrid(int horCount, int verCount, float gridSideWidth, float lineWidth, Color lineColor)
    {
        SetLineColor(lineColor);
        SetLineWidth(lineWidth);

        List<Vector3> verPosList = new List<Vector3>();

        float calcZ = (float)verCount * gridSideWidth;

        for (int i = 0; i < horCount; i++)
        {
            float calcX = (float)i * gridSideWidth;
            Vector3 ver_point1;
            Vector3 ver_point2;//垂直线的另一个点
            // Only lines parallel to Z are made, each verCount cells long. A LineRenderer joins
            // consecutive points, so alternating the starting end makes the joins run along the z
            // = 0 and far edges. For example, horCount 3, width 1 and verCount 2 give
            // (0,0,0),(0,0,2),(1,0,2),(1,0,0),(2,0,0),(2,0,2).
            if (i % 2 == 0)
            {
                //第一个点在下面
                ver_point1 = new Vector3(calcX, (float)0, (float)0);
                ver_point2 = new Vector3(calcX, (float)0, calcZ);
            }
            else
            {
                //第一个点在上面
                ver_point1 = new Vector3(calcX, (float)0, calcZ);
                ver_point2 = new Vector3(calcX, (float)0, (float)0);
            }
            verPosList.Add(ver_point1);
            verPosList.Add(ver_point2);
        }
        lineRenderer.SetVertexCount(verPosList.Count);
        lineRenderer.SetPositions(verPosList.ToArray());
    }

    /// <summary>
    /// Draws a square grid with the default 0.05 line width in cyan.
    /// </summary>
    public void DrawGrid(int gridSize, float gridSideWidth)
    {
        DrawGrid(gridSize, gridSize, gridSideWidth, DEFAULT_LINE_WIDTH, Color.cyan);
    }

    public void DrawGrid(int gridSize, float gridSideWidth, Color lineColor)
    {
        DrawGrid(gridSize, gridSize, gridSideWidth, DEFAULT_LINE_WIDTH, lineColor);
    }

    void Reset()
    {
        lineRenderer.SetVertexCount(0);
    }

    public void SetLineWidth(float lineWidth)
    {
        lineRenderer.SetWidth(lineWidth, lineWidth);
    }

    public void SetLineColor(Color color)
    {
        lineRenderer.SetColors(color, color);
    }
}
