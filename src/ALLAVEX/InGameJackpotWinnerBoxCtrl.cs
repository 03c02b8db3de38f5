/*
 * Fills an in-game jackpot winner box from a JPWinnerInfo record and opens that winner's profile
 * when the box is clicked. AnalyzeWinnerDataJson turns one server JSON entry into a JPWinnerInfo.
 * SetWinnerData then pushes that record into the amount counter, VIP label, name, flag sprite,
 * picture and optional special frame. The stored user ID is shared state: it stops the same winner
 * from being applied twice, and ShowPlayerInfo sends it to the profile popup.
 */
using UnityEngine;
using UI_ROOT_OBJECT;

namespace ALLAVEX
{
    [RequireComponent(typeof(BoxCollider))]
    [RequireComponent(typeof(UIEventTrigger))]
    public class InGameJackpotWinnerBoxCtrl : UICommonUserListItem
    {

        /// <summary>
        /// Plain carrier for one winner; the constructor prefixes the VIP level with "VIP", so a
        /// level string "3" is stored as "VIP3".
        /// </summary>
        public class JPWinnerInfo
        {
            public string m_sUserID;
            public string m_sUserName;
            public string m_sCountryName;
            public string m_sFBID;
            public double m_dWinNumber;
            public string m_sVipNumber;
            public string m_sUrl;
            public string m_sPaneltype;

            public JPWinnerInfo(string _playerName, double _winNum, string _countryName, string _vipLv, string _fbID, string _userID, string _url = "",string _sPanelType = "")
            {
                m_sUserName = _playerName;
                m_sCountryName = _countryName;
                m_sFBID = _fbID;
                m_sUserID = _userID;
                m_dWinNumber = _winNum;
                m_sVipNumber = "VIP" + _vipLv;
                m_sUrl = _url;
                m_sPaneltype = _sPanelType;
            }
        }

        [SerializeField]
        private UILabel m_PlayerName;
        [SerializeField]
        private NumberCount m_WinNum;
        [SerializeField]
        private UISprite m_FlagSprite;
        [SerializeField]
        private UILabel m_VipLabel;
        private string m_sUsetID;
        private string m_sFBID;

        public void SetWinnerData(JPWinnerInfo WinnerDate)
        {
            if (WinnerDate == null) return;

            // If the user ID matches the winner already shown, nothing is redrawn, even when other
            // fields such as the amount differ.
            if (m_sUsetID == WinnerDate.m_sUserID) return;

            m_sUsetID = WinnerDate.m_sUserID;
            m_sFBID = WinnerDate.m_sFBID;

            m_WinNum.SetNumberNow(WinnerDate.m_dWinNumber);
            m_VipLabel.text = WinnerDate.m_sVipNumber;
            m_PlayerName.text = WinnerDate.m_sUserName;

            if (FlagCtrl.Instance != null)
                m_FlagSprite.spriteName = FlagCtrl.Instance.GetFlagFileNameBykey(WinnerDate.m_sCountryName);

            // A picture URL from a third-party account takes priority; otherwise the picture is
            // looked up by the Facebook ID.
            if (WinnerDate.m_sUrl != string.Empty)
                ChangeUserPicture(WinnerDate.m_sUrl);
            else
                SetUserPic(m_sFBID);

            // The click handler reads m_sUsetID when the click happens, so it opens whichever
            // winner was applied last.
            EventDelegate.Add(gameObject.GetComponent<UIEventTrigger>().onClick, ShowPlayerInfo);

            if (!string.IsNullOrEmpty(WinnerDate.m_sPaneltype))
            {
                // The search includes inactive children, so a frame object that starts hidden is
                // still found.
                var frameCtrl = gameObject.GetComponentInChildren<JPWinnerSpecialFrame>(true);
                if (frameCtrl != null)
                    frameCtrl.SetFrameActive(WinnerDate.m_sPaneltype);
            }
        }

        public void ShowPlayerInfo()
        {
            // An empty ID means no winner has been applied yet, so no popup opens.
            if (string.IsNullOrEmpty(m_sUsetID))
                return;

            var pFriendData = new FriendData();
            pFriendData.m_sFriendCode = m_sUsetID;

            PopUpMessageCtrl.ShowSocialPanelMessage(PopUpMessageCtrl.SocialPanelMessageType.PROFILE_MESSAGE, pFriendData);
        }

        public static JPWinnerInfo AnalyzeWinnerDataJson(JSON _jsonData)
        {
            string _playerName, _countryName, _vipLv;
            string _fbID = string.Empty;
            string _userID;
            double _winNum;
            string _headIcon = string.Empty;

            _userID = _jsonData.ToString("user_id");
            _countryName = _jsonData.ToString("country");
            _playerName = _jsonData.ToString("nickname");
            // The server level is shifted by one for display: vip_level 0 becomes "1", which the
            // constructor turns into "VIP1".
            _vipLv = (_jsonData.ToInt("vip_level") + 1).ToString();
            _winNum = _jsonData.ToDouble("jp_coin");

            var tmpJson = _jsonData.ToJSON("third_party_info");
            // Facebook entries supply an ID for the picture lookup, and WeChat or Twitter entries
            // supply a direct picture URL. Other types leave both fields at their empty defaults.
            if (tmpJson.ToString("type") == "facebook")
            {
                _fbID = tmpJson.ToString("id");
            }
            else if (tmpJson.ToString("type") == "wechat" || tmpJson.ToString("type") == "twitter")
            {
                _headIcon = tmpJson.ToString("pic_url");
            }

            string _sPanelType = _jsonData.ToString("panel_type");
            var _winnerInfo = new JPWinnerInfo(_playerName , _winNum ,
                _countryName , _vipLv , _fbID , _userID, _headIcon, _sPanelType);
                return _winnerInfo;
        }

        void OnDisable()
        {
            StopAllCoroutines();
        }

        void OnDestroy()
        {
            // The picture texture is destroyed together with the box, and the reference is
            // cleared.
            if (m_UserPicture != null && m_UserPicture.mainTexture != null)
            {
                DestroyImmediate(m_UserPicture.mainTexture);
                m_UserPicture.mainTexture = null;
            }
        }
    }

}
