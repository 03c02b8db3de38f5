/*
 * Shows one goods entry by finding a goods ID in a name list; the match's position picks the
 * sprite through NGUISpriteChange, and the amount fills the label.
 */
using UnityEngine;

[RequireComponent(typeof(NGUISpriteChange))]
public class GoodsItemLayout : MonoBehaviour
{
    public string[] m_strItemNameList;
    public string m_strDefaultPic;
    public UILabel m_AmountLabel;
    public NGUISpriteChange m_SpriteChange;

    /// <summary>
    /// Returns true only on a match. An empty list, an empty ID or a missing sprite changer returns
    /// false without changing the display; an unknown ID hides the amount and either hides the
    /// sprite or shows m_strDefaultPic.
    /// </summary>
    public bool SetDisplayData(string strGoodsID, int iAmount)
    {
        if (m_strItemNameList.Length == 0 || string.IsNullOrEmpty(strGoodsID) || m_SpriteChange == null)
        {
            return false;
        }
        int iIndex = -1;
        for (int i = 0; i < m_strItemNameList.Length; i++)
        {
            if (!string.IsNullOrEmpty(m_strItemNameList[i]) && m_strItemNameList[i] == strGoodsID)
            {
                iIndex = i;
                break;
            }
        }
        if (iIndex != -1)
        {
            m_SpriteChange.ChangeSprite(iIndex);
            m_AmountLabel.text = string.Format("{0}", iAmount.ToString());
        }
        else
        {
            m_AmountLabel.enabled = false;
            if (string.IsNullOrEmpty(m_strDefaultPic))
            {
                m_SpriteChange.mSprite.enabled = false;
            }		
            else 
            {
                m_SpriteChange.mSprite.spriteName = m_strDefaultPic;
            }
        }
        return (iIndex == -1) ? false : true;
	}
}
