/*
 * Draws a 3D lattice of lines after the camera renders. Each frame, the switch maps gridType to
 * two flags. One GL.LINES batch then emits the small-step lines in subColor, followed by the
 * large-step lines in mainColor. The grid spans from (startX, startY, startZ) out by the three
 * grid sizes.
 */
using UnityEngine;

public class GLGridCreator : MonoBehaviour
{
    // 网格类型，无，小网格，混合网格，大网格
    public enum GridType
    {
        None,
        Small,
        Mixed,
        Large
    }

    /// <summary>
    /// These flags are rewritten from gridType at the start of every render, so values set here or
    /// in Reset last only until the next frame.
    /// </summary>
    bool showMain = true;
    bool showSub;

    public Material lineMaterial;

    public GridType gridType = GridType.Mixed;

    public float gridSizeX;
    public float gridSizeY;
    public float gridSizeZ;

    // 小步大小，要求在0.64到64之间
    [Range(0.64f, 64)]
    public float smallStep;
    // 大步大小，要求在0.64到64之间
    [Range(0.64f, 64)]
    public float largeStep;

    public float startX;
    public float startY;
    public float startZ;
    public Color mainColor = Color.yellow;
    public Color subColor = Color.white;

    private float offsetY;

    /// <summary>
    /// Unity calls this after a camera finishes rendering, so the grid only appears when this
    /// component sits on a camera object.
    /// </summary>
    void OnPostRender()
    {
        // .设置当前使用的材质
        lineMaterial.SetPass(0);

        switch (gridType)
        {
            case GridType.None:
                showMain = false;
                showSub = false;
                break;
            case GridType.Small:
                showMain = false;
                showSub = true;
                break;
            case GridType.Mixed:
                showMain = true;
                showSub = true;
                break;
            case GridType.Large:
                showMain = true;
                showSub = false;
                break;
        }

        // With GL.LINES, every two Vertex3 calls form one separate segment, so each inner loop
        // pass emits exactly one line.
        GL.Begin(GL.LINES);
        if (showSub)
        {
            // .开始绘制线段(GL.LINE_STRIP:使用顶点链接线段，但不会封闭图形。GL.LINES:每个线段由两个顶点绘制而成)
            // .设置颜色
            GL.Color(subColor);

            // .绘制网格
            for (float j = 0; j <= gridSizeY; j += smallStep)
            {
                // At each height j, this loop lays lines along X at every Z step, and the next
                // loop lays lines along Z at every X step. Because the test is <=, the far edge is
                // included when the size is a multiple of the step: gridSizeZ 4 with smallStep 1
                // gives i = 0..4, which is five lines. The steps must stay positive for the loops
                // to end.
                for (float i = 0; i <= gridSizeZ; i += smallStep)
                {
                    GL.Vertex3(/*x*/startX, j + offsetY + startY, /*z*/startZ + i);
                    GL.Vertex3(/*x*/gridSizeX + startX, j + offsetY + startY, /*z*/startZ + i);
                }
                for (float i = 0; i <= gridSizeX; i += smallStep)
                {
                    GL.Vertex3(/*x*/startX + i, j + offsetY + startY, /*z*/startZ);
                    GL.Vertex3(/*x*/startX + i, j + offsetY + startY, /*z*/gridSizeZ + startZ);
                }
            }

            // These are vertical lines, one at each point of the X–Z lattice, joining the bottom
            // layer to the top.
            for (float j = 0; j <= gridSizeZ; j += smallStep)
            {
                for (float i = 0; i <= gridSizeX; i += smallStep)
                {
                    GL.Vertex3(/*x*/startX + i, /*y*/startY + offsetY, /*z*/startZ + j);
                    GL.Vertex3(/*x*/startX + i, /*y*/startY + gridSizeY + offsetY, /*z*/startZ + j);
                }
            }
        }

        if (showMain)
        {
            GL.Color(mainColor);
            // .绘制网格
            for (float j = 0; j <= gridSizeY; j += largeStep)
            {
                for (float i = 0; i <= gridSizeZ; i += largeStep)
                {
                    GL.Vertex3(/*x*/startX, j + offsetY + startY, /*z*/startZ + i);
                    GL.Vertex3(/*x*/gridSizeX + startX, j + offsetY + startY, /*z*/startZ + i);
                }
                for (float i = 0; i <= gridSizeX; i += largeStep)
                {
                    GL.Vertex3(/*x*/startX + i, j + offsetY + startY, /*z*/startZ);
                    GL.Vertex3(/*x*/startX + i, j + offsetY + startY, /*z*/gridSizeZ + startZ);
                }
            }

            for (float j = 0; j <= gridSizeZ; j += largeStep)
            {
                for (float i = 0; i <= gridSizeX; i += largeStep)
                {
                    GL.Vertex3(/*x*/startX + i, /*y*/startY + offsetY, /*z*/startZ + j);
                    GL.Vertex3(/*x*/startX + i, /*y*/startY + gridSizeY + offsetY, /*z*/startZ + j);
                }
            }
        }
        // .结束
        GL.End();
    }

    /// <summary>
    /// Unity calls this when the component is added or reset in the editor. It restores a 3-to-1
    /// ratio of large to small spacing.
    /// </summary>
    void Reset()
    {
        largeStep = 3;
        smallStep = 1;
        showMain = true;
        showSub = true;
        mainColor = Color.yellow;
        subColor = Color.white;
    }
}
