
/*
 * Fills one winner row from a WinnerData: name, country flag sprite, formatted win value and the
 * user picture.
 */
using UnityEngine;

public class PurchaseJackpotWinnerItem : MonoBehaviour {

    [SerializeField]
    private UISprite m_CountrySprite;

    [SerializeField]
    private UserFBPic m_UserPic;

    [SerializeField]
    private UILabel m_NameLabel;

    [SerializeField]
    private UILabel m_WinValueLabel;

    public void SetUI(PurchaseJackpotWinnerListWindow.WinnerData _Data) {
        // The sName getter can return a word-filtered name when the player's IP country is CN.
        m_NameLabel.text = _Data.sName;
        m_CountrySprite.spriteName = FlagCtrl.Instance.GetFlagFileNameBykey(_Data.sCountryKey);
        // Win value with group separators and no decimals.
        m_WinValueLabel.text = _Data.dWinValue.ToString("N0");
        m_UserPic.SetUserPic(_Data.ThirdPartyPicInfo, true, false, _Data.sUserID);
    }
}
