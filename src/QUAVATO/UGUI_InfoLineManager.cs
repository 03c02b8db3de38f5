/*
 * Numbers and decorates the payline boxes: each box gets a two-digit label ending in a dot and the
 * sprite at its own index, sized natively.
 */
using UnityEngine;
using UnityEngine.UI;

namespace QUAVATO
{
    public class UGUI_InfoLineManager : MonoBehaviour
    {
        [SerializeField]
        private GameObject[] m_LineBoxAry;
        
        [SerializeField]
        private Sprite[] m_LineSprite;

        public void SetAllLineBox()
        {
            for (int i = 0; i < m_LineBoxAry.Length; i++)
            {
                Text last_index_text = m_LineBoxAry[i].GetComponentInChildren<Text>();

                if (last_index_text != null)
                {
                    // Numbers below 10 get a leading zero, so box 0 shows "01." and box 11 shows
                    // "12.".
                    if ((i + 1) < 10)
                    {
                        last_index_text.text = "0" + (i + 1).ToString() + ".";
                    }
                    else
                    {
                        last_index_text.text = (i + 1).ToString() + ".";
                    }
                }

                // GetComponentInChildren also checks the box itself first. m_LineSprite needs at
                // least as many entries as m_LineBoxAry.
                Image line_image = m_LineBoxAry[i].GetComponentInChildren<Image>();
                if (line_image != null)
                {
                    line_image.sprite = m_LineSprite[i];
                    line_image.SetNativeSize();
                }
            }


        }

        
    }
}
