/*
 * Spreads UI text glyphs apart horizontally: every quad after the first moves right by
 * _textSpacing times its index, so with spacing 1 the third glyph shifts by 2.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

[AddComponentMenu("UI/Effects/TextSpacing")]
public class TextSpacing : BaseMeshEffect
{
    public float _textSpacing = 1f;

    public override void ModifyMesh(VertexHelper vh)
    {
        if (!IsActive() || vh.currentVertCount == 0)
        {
            return;
        }


        List<UIVertex> m_Verts = new List<UIVertex>();

        vh.GetUIVertexStream(m_Verts);

        int l_Count = vh.currentIndexCount;

        for (int i = 6; i < l_Count; i++)
        {
            UIVertex v = m_Verts[i];
            v.position += new Vector3(_textSpacing * (i / 6), 0, 0);
            m_Verts[i] = v;
            // Stream slots 0 to 2 are quad vertices 0 to 2 and slot 4 is vertex 3; slots 3 and 5
            // repeat vertices already written.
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
