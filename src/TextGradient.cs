/*
 * UI mesh effect that gives a graphic a vertical color gradient: one pass finds the lowest and
 * highest vertex y, a second lerps each vertex color from bottomColor at the bottom to topColor at
 * the top by its relative height.
 */
using UnityEngine;
using UnityEngine.UI;

[AddComponentMenu("UI/Effects/Gradient")]
public class TextGradient : BaseMeshEffect {

    public Color32 topColor = Color.white;
    public Color32 bottomColor = Color.black;


    public override void ModifyMesh(VertexHelper vh)
    {
        float bottomY = -1;
        float topY = -1;

        //相当于算出最高的顶点和最低的顶点
        for (int i = 0; i < vh.currentVertCount; i++)
        {
            UIVertex uiVertex = new UIVertex();
            vh.PopulateUIVertex(ref uiVertex, i);
            // -1 marks a bound as unset, so the first vertex seeds both bottomY and topY.
            if (bottomY == -1)
            {
                bottomY = uiVertex.position.y;
            }
            if (topY == -1)
            {
                topY = uiVertex.position.y;
            }
            if (uiVertex.position.y > topY)
            {
                topY = uiVertex.position.y;
            }
            else if (uiVertex.position.y < bottomY)
            {
                bottomY = uiVertex.position.y;
            }
        }

        //处理每一个顶点的颜色
        float uiElementHeight = topY - bottomY;
        for (int i = 0; i < vh.currentVertCount; i++)
        {
            UIVertex uiVertex = new UIVertex();
            vh.PopulateUIVertex(ref uiVertex, i);
            // Example: bottomY 0, topY 20, vertex y 5 gives t = 0.25, a quarter of the way from
            // bottomColor toward topColor.
            uiVertex.color = Color32.Lerp(bottomColor, topColor, (uiVertex.position.y - bottomY) / uiElementHeight);
            vh.SetUIVertex(uiVertex, i);
        }


    }
}
