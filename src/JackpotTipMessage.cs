/*
 * Sets up a jackpot minimum-bet tip. Init places the background bubble on the left or right side,
 * mirrors it to match, and writes the bet with thousands separators.
 */
using UnityEngine;

public class JackpotTipMessage : MonoBehaviour {

    //--------------------------------
    // Init
    public UISprite m_Bg;

    //--------------------------------
    // Update UI
    public UILabel m_JPMinBetUILabel;

    public void Init(double _dJackpotMinBet, bool _bIsLeft)
    {
        if (_bIsLeft)
        {
            // Left side: x becomes 45 and the sprite is turned 180° about Y to mirror it. The y
            // and z positions are kept.
            m_Bg.transform.localPosition = new Vector3(45, m_Bg.transform.localPosition.y, m_Bg.transform.localPosition.z);
            m_Bg.transform.localRotation = Quaternion.Euler(new Vector3(0,180,0));
        }
        else
        {
            m_Bg.transform.localPosition = new Vector3(15, m_Bg.transform.localPosition.y, m_Bg.transform.localPosition.z);
            m_Bg.transform.localRotation = Quaternion.Euler(new Vector3(0, 0, 0));
        }

        m_JPMinBetUILabel.text = BaseFunc.ToThousandth(_dJackpotMinBet.ToString(), "0");
    }
}
