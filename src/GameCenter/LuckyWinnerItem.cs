/*
 * Fills one winner row from a LuckyWinnerData: picture, name, and an abbreviated win amount with a
 * coin or gem symbol. Clicking the row opens that user's profile. Init clears the row first, so
 * data with neither amount leaves the amount blank and both symbols hidden.
 */
using UnityEngine;

namespace GameCenter
{
    /// <summary>
    /// LuckyWinnerItem
    /// </summary>
    public class LuckyWinnerItem : MonoBehaviour
    {
        #region - Public Data-
        public UserFBPic m_UserFBPic = null;
        public UILabel m_UserName = null;
        public UILabel m_WinAmount = null;
        public GameObject m_CoinSymbolGO = null;
        public GameObject m_GemSymbolGO = null;
        #endregion

        #region - Private Data -
        private string m_sUserID;
        #endregion

        #region - Public Function -
        public void Init(LuckyWinnerData data)
        {
            Clear();
            m_UserFBPic.SetUserPic(data.m_strThirdPartyID, data.m_ThirdPartyType, data.m_strThirdPartyPicUrl);
            m_UserName.text = data.m_strUserName;
            m_sUserID = data.m_strUserID;
            // When both amounts are positive, only the coin amount is shown.
            if (data.m_dWinCoin > 0)                              // 優先顯示Coin
            {
                m_WinAmount.text = ScoreAbbr(data.m_dWinCoin);
                m_CoinSymbolGO.SetActive(true);
                m_GemSymbolGO.SetActive(false);
            }
            else if (data.m_iWinGem > 0)
            {
                // The int gem count is widened to double to use the same abbreviation as coins.
                m_WinAmount.text = ScoreAbbr(data.m_iWinGem);
                m_CoinSymbolGO.SetActive(false);
                m_GemSymbolGO.SetActive(true);
            }
        }

        private string ScoreAbbr(double dScore)
        {
            string strScore = string.Empty;
            // "K" is used only for exact thousands below ten million; "M" truncates without that
            // check. For example, 25000 gives "25K", 25500 stays "25,500", 12345678 gives "12M"
            // and 9000 gives "9,000".
            if (dScore >= 10000 && dScore < 10000000 && (dScore % 1000) == 0)
            {
                int iScore = (int)(dScore / 1000);
                strScore = string.Format("{0:N0}", iScore) + "K";
            }
            else if (dScore >= 10000000)
            {
                int iScore = (int)(dScore / 1000000);
                strScore = string.Format("{0:N0}", iScore) + "M";
            }
            else
            {
                strScore = string.Format("{0:N0}", dScore);
            }

            return strScore;
        }

        public void Clear()
        {
            // Resets every visual part so that data reused from a previous winner does not remain.
            m_UserFBPic.m_DefaultUserPicture.SetActive(true);
            m_UserName.text = string.Empty;
            m_WinAmount.text = string.Empty;
            m_CoinSymbolGO.SetActive(false);
            m_GemSymbolGO.SetActive(false);
        }


        /// <summary>
        /// OnClick
        /// </summary>
        public void ShowPlayerDetailWindow()
        {
            FriendData csFriendData = new FriendData();
            // The profile popup receives only the user ID stored by Init, which is null if Init
            // was never called.
            csFriendData.m_sFriendCode = m_sUserID;
            PopUpMessageCtrl.ShowSocialPanelMessage(PopUpMessageCtrl.SocialPanelMessageType.PROFILE_MESSAGE, csFriendData);
        }
        #endregion
    }
}
