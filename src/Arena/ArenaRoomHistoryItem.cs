/*
 * Renders one row of an arena room's ranking history from a JSON record: a rank badge or number,
 * avatar, country flag, nickname, score, prize amounts, and a background that marks the local
 * player's own row. ResetPartialData puts every widget back to a placeholder state, and SetData
 * overwrites them from a record, so a row can be blanked and then refilled. SetData also keeps the
 * row's user ID, which ClickPlayerIcon later hands to the arena controller to open that player's
 * info.
 */
using UnityEngine;
using System;
using DG.Tweening;
using Arena;

namespace Arena
{
    public class ArenaRoomHistoryItem : MonoBehaviour
    {
        #region 需要外來指定物件的參數

        // -------------------------------------
        [Header("【Object Reference】")]
        [Tooltip("背景")]
        public NGUISpriteChange m_backgroundSpriteChange;

        [Tooltip("玩家前三名名次數字顯示")]
        public NGUISpriteChange m_TopRankNumSprite;

        [Tooltip("玩家前三名獎盃顯示")]
        public NGUISpriteChange m_TopRankCupSprite;

        [Tooltip("玩家非前三名名次顯示")]
        public UILabel m_TopRankNumLable;

        [Tooltip("玩家頭像")]
        public UserFBPic m_UserFB;

        [Tooltip("玩家暱稱")]
        public UILabel m_UserNameLabel;

        [Tooltip("玩家分數")]
        public UILabel m_ScoreLabel;

        [Tooltip("獎勵")]
        public CurrencyDisplay m_Prize;

        [Tooltip("玩家國家")]
        public UISprite m_CountryFlag;

        #endregion

        #region 需要參考其他腳本或程式徵召的變數

        // 玩家第三方平台ID
        private string m_strMyThirdPartyID;
        // 玩家第三方平台類型
        private ThirdPartyType m_MyThirdPartyType;
        // 玩家頭像圖片連結
        private string m_strMyThirdPartyPicUrl;

        /// <summary>
        /// Filled by SetData from "user_id". While it is still empty, ClickPlayerIcon does nothing.
        /// </summary>
        private string m_sPlayerID = string.Empty;

        private string m_sCountryCode = string.Empty;
        #endregion

        #region 我的操作方法

        // 先全部物件回到預設再填資料
        public void ResetPartialData()
        {
            m_TopRankNumSprite.gameObject.SetActive(false);
            m_TopRankCupSprite.gameObject.SetActive(false);
            m_TopRankNumLable.gameObject.SetActive(false);
            // A picture download started by an earlier SetData is stopped before the default
            // picture is shown.
            m_UserFB.StopDownloadPic();
            m_UserFB.SetUserPictureVisible(false);
            m_UserFB.SetDefaultPictureVisible(true);
            SetCountryFlag(m_CountryFlag, "FA");
            m_UserNameLabel.text = "-";
            m_ScoreLabel.text = string.Format("{0:N0}", 0);
            m_Prize.SetDataAndUpdate(0, 0, 0);
            m_backgroundSpriteChange.ChangeSprite(0);
        }

        // 設定Item要顯示的資料
        public void SetData(JSON _jsonData)
        {
            // All three rank widgets are hidden first, so only the one that fits the new rank ends
            // up visible, whatever this row showed before.
            m_TopRankNumSprite.gameObject.SetActive(false);
            m_TopRankCupSprite.gameObject.SetActive(false);
            m_TopRankNumLable.gameObject.SetActive(false);
            m_UserFB.SetUserPictureVisible(false);
            m_UserFB.SetDefaultPictureVisible(true);

            int iRank = _jsonData.ToInt("rank");
            // Ranks 1 to 3 use sprite indices 0 to 2 on both the number sprite and the cup sprite.
            // For example, rank 2 selects index 1. Higher ranks fall back to the plain text label.
            if (iRank <= 3)
            {
                m_TopRankNumSprite.gameObject.SetActive(true);
                m_TopRankCupSprite.gameObject.SetActive(true);
                m_TopRankNumSprite.ChangeSprite(iRank - 1);
                m_TopRankCupSprite.ChangeSprite(iRank - 1);
            }
            else
            {
                m_TopRankNumLable.gameObject.SetActive(true);
                m_TopRankNumLable.text = iRank.ToString();
            }

            m_sPlayerID = _jsonData.ToString("user_id");

            JSON third_party_info = _jsonData.ToJSON("third_party_info");

            // Fills the three third-party fields by reference from the "third_party_info" object.
            // The avatar call below reads those fields.
            BaseFunc.ThirdPartyDataParse(third_party_info, ref m_MyThirdPartyType, ref m_strMyThirdPartyID,
                ref m_strMyThirdPartyPicUrl);

            m_UserFB.SetUserPic(m_strMyThirdPartyID, m_MyThirdPartyType, m_strMyThirdPartyPicUrl, true, true);

            m_sCountryCode = _jsonData.ToString("country");
            SetCountryFlag(m_CountryFlag, m_sCountryCode);
            m_UserNameLabel.text = _jsonData.ToString("nickname");

            double dScore = _jsonData.ToDouble("score");
            // N0 rounds to a whole number with group separators from the current culture. For
            // example, 1234567.4 shows as "1,234,567" under a comma-grouping culture.
            m_ScoreLabel.text = string.Format("{0:N0}", dScore);

            // "prize":{"coin":0,"ticket":0,"gem":0}
            JSON prizeJson = _jsonData.ToJSON("prize");
            double dCoin = prizeJson.ToDouble("coin");
            double dTicket = prizeJson.ToDouble("ticket");
            double dGem = prizeJson.ToDouble("gem");

            // CurrencyDisplay shows only the non-zero amounts, so a prize of all zeros leaves the
            // prize area empty.
            m_Prize.SetDataAndUpdate(dCoin, dTicket, dGem);

            // Sprite index 1 marks the row whose user_id equals the logged-in player's m_sArkID.
            // Every other row uses index 0.
            if (_jsonData.ToString("user_id") == UserData.Instance.m_sArkID)
                m_backgroundSpriteChange.ChangeSprite(1);
            else
                m_backgroundSpriteChange.ChangeSprite(0);

        }

        // 點選玩家頭像的時候
        public void ClickPlayerIcon()
        {
            if (m_sPlayerID != string.Empty)
            {
                ArenaCtrl.s_monoRef.ShowPlayerInfo(m_sPlayerID);
            }
        }

        // 設定國旗
        void SetCountryFlag(UISprite _countryFlag, string _flagCode)
        {
            // A missing flag sprite is skipped silently.
            if (_countryFlag == null) return;

            // A failing flag lookup is logged instead of thrown. The sprite name and active state
            // then stay as they were.
            try
            {
                _countryFlag.spriteName = FlagCtrl.Instance.GetFlagFileNameBykey(_flagCode);
                _countryFlag.gameObject.SetActive(true);
            }
            catch (Exception e)
            {
                Debug.LogError(string.Format("SetCountryFlag Error : {0}", e));
            }
        }
        #endregion
    }
}
