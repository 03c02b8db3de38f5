/*
 * Fills one leaderboard row from a RankItemData and keeps that data for later clicks. SetData is
 * the entry point: it stores the data, shows or hides the rank and score widgets by row type,
 * picks a background variant, formats the rank text, requests the profile picture, and sets the
 * flag, nickname and score, optionally flashing the row. SetType applies one sprite index to all
 * four background pieces. ClickItem reads the stored data, so SetData must have run first.
 */
using System;
using UnityEngine;

/// <summary>
/// 排行榜的單一玩家表現
/// </summary>
namespace Arena
{
    public class RankItem : MonoBehaviour
    {
        [Header("【Object Reference】")]
        public UILabel m_RankNumLabel;          // 用於設定 名次排行 的UILabel
        public UserFBPic m_UserFBPic;           // 用於呈現 玩家fb照片 的UserFBPic
        public UISprite m_CountryFlagSprite;    // 用於呈現 玩家國籍 的UISprite
        public UILabel m_NickNameLabel;         // 用於設定 玩家暱稱 的UILabel
        public UILabel m_ScoreNumLabel;         // 用於設定 玩家總分 的UILabel
        public NGUISpriteChange m_BackgroundSprite;             // 用於呈現 背景圖樣式 的NGUISpriteChange
        public NGUISpriteChange m_RankBackgroundSprite;         // 用於呈現 排行區塊背景 的NGUISpriteChange
        public NGUISpriteChange m_ScoreBackgroundSprite;        // 用於呈現 總分區塊背景 的NGUISpriteChange
        public NGUISpriteChange m_NickNameBackgroundSprite;     // 用於呈現 暱稱區塊背景 的NGUISpriteChange
        /// <summary>
        /// SetData uses indices 0 to 2 here, which map to ranks 1 to 3.
        /// </summary>
        public NGUISpriteChange m_RankTopCupSprite;             // 用於呈現 前三名 的排行圖示 的NGUISpriteChange
        public TweenAlpha m_FlashLight;         // 用於閃光燈效果 的TweenAlpha

        [Space(5), Header("欄位背板樣式")]
        public string m_strOthersFieldBGSpriteName; // 用來表示非自己狀態時 欄位所用的背板圖
        public string m_strSelfFieldBGSpriteName;   // 用來表示自己狀態時 欄位所用的背板圖
        /// <summary>使用者資訊 往上蓋的界線(沒有用來算是自己的的資訊來源)</summary>
        private float m_fUserInfoUpperYPos = 10.9f;

        /// <summary>第三方大頭貼更新是已經完成</summary>
        bool m_isThirdPartyPicUpdateAlready = false;

        private RankItemData m_RankItemData;

        public void SetData(RankItemData _rankItemData, bool _isUsingFlashLightAnima = false)
        {
            m_RankItemData = _rankItemData;
            int iRank = _rankItemData.m_iRank;

            #region 先設定畫面物件的狀態
            // Each branch sets every widget it controls, so a reused row does not keep visibility
            // from its previous data. A type other than these two leaves the previous visibility
            // as it was.
            if (_rankItemData.m_RankType == RankItemType.BESTRANK)
            {
                // 最佳排名的玩家資訊，不顯示主界面的名次 跟 分數 (因為沒意義), 也不顯示排名(#)
                m_RankNumLabel.gameObject.SetActive(false);
                m_RankBackgroundSprite.gameObject.SetActive(false);
                m_ScoreNumLabel.gameObject.SetActive(false);
                m_ScoreBackgroundSprite.gameObject.SetActive(false);
                m_RankTopCupSprite.gameObject.SetActive(false);
                // The cup was hidden just above and is re-shown only for the top three; for
                // example, rank 2 selects cup sprite 1.
                if (iRank > 0 && iRank <= 3)
                {
                    m_RankTopCupSprite.ChangeSprite(iRank - 1);
                    m_RankTopCupSprite.gameObject.SetActive(true);
                }
            }
            else if ( _rankItemData.m_RankType == RankItemType.CURRENT)
            {
                // 目前進度的玩家資訊
                m_RankNumLabel.gameObject.SetActive(true);
                m_RankBackgroundSprite.gameObject.SetActive(true);
                m_ScoreNumLabel.gameObject.SetActive(true);
                m_ScoreBackgroundSprite.gameObject.SetActive(true);
                m_RankTopCupSprite.gameObject.SetActive(false);
            }
            #endregion

            // 依照資料的類型 設定不同狀態的背景圖
            if (_rankItemData.m_RankType == RankItemType.BESTRANK)
            {
                if (iRank > 0 && iRank <= 3)
                {
                    // Top-three best-rank rows pass the rank minus one straight to the int
                    // overload, so rank 1 uses background index 0.
                    SetType(iRank - 1);
                }
                else
                {
                    SetType(RankBGType.OTHERS);
                }
            }
            else if (_rankItemData.m_RankType == RankItemType.CURRENT)
            {
                // An owned type other than SELF or OTHERS sets no background, so the row keeps
                // whatever the last call set.
                if (_rankItemData.m_RankOwnedType == RankOwnedType.SELF)
                    SetType(RankBGType.SELF);
                else if (_rankItemData.m_RankOwnedType == RankOwnedType.OTHERS)
                    SetType(RankBGType.OTHERS);
            }

            // 依照是否進入指定排名 來顯示 數字 or 橫線
            if ( _rankItemData.m_iRank > 0)
            {
                m_RankNumLabel.text = string.Format("# {0}", _rankItemData.m_iRank.ToString());
            }
            else
            {
                m_RankNumLabel.text = "-";
            }

            // 自己的 fb 照片 設定
            if ( _rankItemData.m_RankType == RankItemType.BESTRANK || _rankItemData.m_RankOwnedType != RankOwnedType.SELF ||  m_isThirdPartyPicUpdateAlready == false )
            {
                m_UserFBPic.SetDefaultPictureVisible(true);
                m_UserFBPic.SetUserPictureVisible(false);
                m_UserFBPic.SetUserPic(_rankItemData.m_strThirdPartyID, _rankItemData.m_strThirdPartyType, _rankItemData.m_strThirdPartyURL, true, false);
                // Setting this here is what limits the player's own row to a single request across
                // calls.
                m_isThirdPartyPicUpdateAlready = true;
            }

            SetCountryFlag(m_CountryFlagSprite, _rankItemData.m_strCountry);

            // 玩家暱稱
            m_NickNameLabel.text = _rankItemData.m_strNickName;

            // 玩家的分數
            m_ScoreNumLabel.text = _rankItemData.m_sScore;

            #region _isUsingFlashLightAnima
            // Resetting before playing restarts the flash from its start, even if a previous flash
            // is still running.
            if ( _isUsingFlashLightAnima )
            {
                // 閃光燈
                m_FlashLight.ResetToBeginning(true);
                m_FlashLight.PlayForward();
            }
            #endregion

        }

        public RankItemData getData()
        {
            return m_RankItemData;
        }

        public void SetVisible( bool _isVisible )
        {
            this.gameObject.SetActive(_isVisible);
        }

        #region 按鈕功能 -------------
        /// <summary>點擊 排行項目欄位 時執行的效果</summary>
        public void ClickItem()
        {
            // 查看其他玩家的資料
            ArenaCtrl.s_monoRef.ShowPlayerInfo(m_RankItemData.m_strUserID);
        }
        #endregion ------------

        #region 呈現使用者資料用的function -------------
        /// <summary>設定 排行項目的背景 int</summary>
        private void SetType(int _iType )
        {
            // The same index goes to all four background pieces so that they always show matching
            // variants.
            m_BackgroundSprite.ChangeSprite(_iType);

            m_RankBackgroundSprite.ChangeSprite(_iType);

            m_ScoreBackgroundSprite.ChangeSprite(_iType);

            m_NickNameBackgroundSprite.ChangeSprite(_iType);
        }

        /// <summary>設定 排行項目的背景 enum</summary>
        private void SetType( RankBGType _type )
        {
            // The enum value is cast to its integer and used as the sprite index.
            SetType( (int)_type );
        }

        private void SetCountryFlag(UISprite _playerCountryFlag, string _flagCode)
        {
            // When no sprite is assigned, the flag step is skipped silently.
            if (_playerCountryFlag != null)
            {
                string filename = FlagCtrl.Instance.GetFlagFileNameBykey(_flagCode);
                // An empty lookup result, or a name missing from the sprite's atlas, falls back to
                // the unknown-flag sprite. The flag is made visible in either case.
                if (!string.IsNullOrEmpty(filename) && BaseFunc.GetSpriteNameExist(_playerCountryFlag.atlas, filename))
                {
                    _playerCountryFlag.spriteName = filename;
                    _playerCountryFlag.gameObject.SetActive(true);
                }
                else
                {
                    _playerCountryFlag.spriteName = "Flag_of_Unknown";
                    _playerCountryFlag.gameObject.SetActive(true);
                }
            }
        }
        #endregion ------------
    }
}
