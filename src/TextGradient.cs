/*
 * Colours a UI mesh with a vertical gradient and then spreads its quads apart. ModifyMesh scans
 * every vertex for the lowest and highest y, lerps each vertex colour from bottomColor to topColor
 * by its height, then rewrites positions from the triangle stream with an x offset that grows per
 * quad.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

[AddComponentMenu("UI/Effects/Gradient")]
public class TextGradient : BaseMeshEffect
{
    public Color32 topColor = (Color32)Color.white;
    public Color32 bottomColor = (Color32)Color.black;

    public float _textSpacing = 1f;

    public override void ModifyMesh(VertexHelper vh)
    {
        // The value -1 means "not set yet", so the first vertex seeds both bounds.
        float bottomY = -1;
        float topY = -1;
        for (int i = 0; i < vh.currentVertCount; i++)
        {
            UIVertex v = new UIVertex();
            vh.PopulateUIVertex(ref v, i);

            if (bottomY == -1)
            {
                bottomY = v.position.y;
            }
            if (topY == -1)
            {
                topY = v.position.y;
            }

            if (v.position.y > topY)
            {
                topY = v.position.y;
            }
            else if (v.position.y < bottomY)
            {
                bottomY = v.position.y;
            }
        }

        float BottomToTop = topY - bottomY;

        for (int i = 0; i < vh.currentVertCount; i++)
        {
            UIVertex v = new UIVertex();
            vh.PopulateUIVertex(ref v, i);

            // A vertex at y 5 in a mesh spanning 0 to 10 gets t 0.5, halfway between the two
            // colours.
            v.color = Color32.Lerp(bottomColor, topColor, (v.position.y - bottomY) / BottomToTop);
            
            vh.SetUIVertex(v, i);
        }


        if (!IsActive() || vh.currentVertCount == 0)
        {
            return;
        }


        List<UIVertex> m_Verts = new List<UIVertex>();

        vh.GetUIVertexStream(m_Verts);

        int l_Count = vh.currentIndexCount;

        // Each quad takes six stream entries, so i / 6 is the quad index, and starting at 6 leaves
        // the first quad in place.
        for (int i = 6; i < l_Count; i++)
        {
            UIVertex v = m_Verts[i];
            v.position += new Vector3(_textSpacing * (i / 6), 0, 0);
            m_Verts[i] = v;
            if (i % 6 <= 2)
            {
                vh.SetUIVertex(v, i / 6 * 4 + i % 6);
            }
            if (i % 6 == 4)
            {
                vh.SetUIVertex(v, i / 6 * 4 + i % 6 - 1);
            }
        }
    }
}
