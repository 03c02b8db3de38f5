/*
 * Builds and skins segmented lines under one parent. CreateLineGameObject makes TotalLineNum
 * children named "line (n)", each holding LineSegment children named "segment (m)" with a
 * SpriteRenderer. SetLineImage then gives the renderers under the parent sprites from one flat
 * array, one by one in the order GetComponentsInChildren returns them.
 */
using UnityEngine;

public class SS_LineSettingTool : MonoBehaviour
{
    [SerializeField] private GameObject m_GOLineParent;
    [SerializeField] private Sprite[] m_vecSpirte;
    [SerializeField] private int TotalLineNum;
    [SerializeField] private int LineSegment;
    
    public void SetLineImage()
    {
        SpriteRenderer[] SRAry = m_GOLineParent.GetComponentsInChildren<SpriteRenderer>();
        // index counts across all lines, so the sprite for line i, segment s is i * LineSegment +
        // s. For example, with 3 segments the first segment of the second line uses sprite 3.
        // m_vecSpirte and the renderers must number at least TotalLineNum * LineSegment.
        int index = 0;
        for (int i = 0; i < TotalLineNum; i++)
        {
            for (int SegmentNum = 0; SegmentNum < LineSegment; SegmentNum++)
            {
                SRAry[index].sprite = m_vecSpirte[index];
                index++;
            }
        }
    }

    public void CreateLineGameObject()
    {
        for (int i = 0; i < TotalLineNum; i++)
        {
            GameObject Line = new GameObject();
            // Setting transform.parent keeps the new object's world position rather than its local
            // one.
            Line.transform.parent = m_GOLineParent.transform;
            Line.name = "line (" + (i + 1) + ")";
            for (int SegmentNum = 0; SegmentNum < LineSegment; SegmentNum++)
            {
                // This local hides the int field LineSegment inside the loop body, while the loop
                // condition outside the body still reads the field.
                GameObject LineSegment = new GameObject();
                // The added SpriteRenderer is the component SetLineImage later finds and fills.
                var SR = LineSegment.AddComponent(typeof(SpriteRenderer));
                LineSegment.transform.parent = Line.transform;
                LineSegment.name = "segment (" + (SegmentNum + 1) + ")";
            }            
        }
    }    
}
