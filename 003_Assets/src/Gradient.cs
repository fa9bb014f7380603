/*
 * Recolours every vertex of the UI Graphic by height, from bottomColor at the lowest vertex to
 * topColor at the highest. ModifyMesh copies the vertices out, finds the vertical range, then
 * writes each vertex back with a colour lerped by its relative height.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

[AddComponentMenu("UI/Effects/Gradient")]
public class Gradient : BaseMeshEffect
{
    public int offset = 0;

    public Color topColor = Color.white;
    public Color bottomColor = Color.black;

    public override void ModifyMesh(VertexHelper vh)
    {
        if (!IsActive())
        {
            return;
        }

        int count = vh.currentVertCount;
        if (count == 0)
        {
            return;
        }

        List<UIVertex> vertexList = new List<UIVertex>();
        for (int i = 0; i < count; i++)
        {
            UIVertex uiVertex = new UIVertex();
            vh.PopulateUIVertex(ref uiVertex, i);
            vertexList.Add(uiVertex);
        }

        float topY = vertexList[0].position.y;
        float bottomY = vertexList[0].position.y;

        for (int i = 1; i < count; i++)
        {
            float y = vertexList[i].position.y;
            if (y > topY)
            {
                topY = y;
            }
            else if (y < bottomY)
            {
                bottomY = y;
            }
        }

        float height = topY - bottomY;

        for (int i = 0; i < count; i++)
        {
            UIVertex uiVertex = vertexList[i];
            // offset shifts t in local units. Example: bottomY 0, height 40, offset 10 gives a
            // vertex at y 10 a t of 0.5; Color32.Lerp clamps t to 0–1.
            Color32 color32 = Color32.Lerp(bottomColor, topColor, (uiVertex.position.y - bottomY + offset) / height);
            uiVertex.color = color32;
            vh.SetUIVertex(uiVertex, i);
        }
    }
}
