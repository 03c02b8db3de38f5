/*
 * One winner row in a jackpot list. Init copies a JackpotWinnerData into the labels, VIP sprite,
 * game name and background, and records the user and Facebook IDs. ReloadUserPic loads the picture
 * by Facebook ID, and it runs again each time an initialized row is re-enabled. OpenInfo passes
 * the stored user ID to the handlers the owning list subscribed.
 */
using UnityEngine;
using System;
using UI_ROOT_OBJECT;

namespace ALLAVEX
{
    public class JackpotWinnerItem : UICommonUserListItem
    {
        private string UserID;
        private string FBID;
        private bool _IsInited;

        // 姓名
        public UILabel NameLabel;
        // 獎金
        public UILabel RewardLabel;
        public UILabelPlus RewardShadowLabel;

        // 顯示遊戲圖示
        public UISprite m_GameIconSprite;
        // 顯示遊戲名稱
        public UILabel m_GameIconNameLabel;

        public NGUISpriteChange m_WinnerBG;

        public bool IsInited
        {
            get
            {
                return _IsInited;
            }
        }

        public delegate void HeadBtnClick(string strUserID);
        public HeadBtnClick HeadBtnClickEvent;

        /// <summary>
        /// Awake runs as an active box is made, before Init can fill it, so a box starts not inited
        /// and a filled box stays inited.
        /// </summary>
        void Awake()
        {
            _IsInited = false;
        }

        void OnEnable()
        {
            if (_IsInited)
            {
                ReloadUserPic();
            }

        }

        public void Init(JackpotWinnerData data)
        {
            if (data == null) return;

            // The previous texture is dropped first, so a reused row stops showing the last
            // winner's picture.
            m_UserPicture.mainTexture = null;

            UserID = data.UserID;
            FBID = data.FBID;
            NameLabel.text = data.UserName;
            RewardLabel.text = BaseFunc.RoundDownToPositiveIntStrWithComma(data.RewardAmount);

            if (RewardShadowLabel != null)
            {
                // The shadow label copies the already formatted text, so both labels show the same
                // string.
                RewardShadowLabel.text = RewardLabel.text;
            }

            if (m_UserVipSprite != null)
                m_UserVipSprite.ChangeSprite(data.Vip);

            if (m_GameIconSprite != null)
            {
            }

            if (m_GameIconNameLabel != null)
            {
                m_GameIconNameLabel.text = data.GameName;
            }

            if (m_WinnerBG != null)
            {
                // Background sprite 0 marks the latest winner, and every other row gets sprite 1.
                if (data.isLastWinner)
                {
                    m_WinnerBG.ChangeSprite(0);
                }
                else
                {
                    m_WinnerBG.ChangeSprite(1);
                }
            }

            _IsInited = true;
        }

        public void UnInit()
        {
            UserID = String.Empty;
            FBID = String.Empty;
            NameLabel.text = string.Empty;
            RewardLabel.text = string.Empty;

            if (RewardShadowLabel != null)
            {
                RewardShadowLabel.text = string.Empty;
            }

            // After UnInit the user ID is empty, so OpenInfo does nothing, and OnEnable no longer
            // reloads the picture.
            _IsInited = false;
        }

        /// <summary>
        /// 重新載入FB大頭照
        /// </summary>
        public void ReloadUserPic()
        {
            Debug.Log("Set Winner Picture = " + UserID + " | FB ID = " + FBID, Debug.PrintLevel.all);
            SetUserPic(FBID);
        }

        public void OpenInfo()
        {
            // A click is ignored unless there is a subscriber and a non-empty user ID.
            if (HeadBtnClickEvent != null && !String.IsNullOrEmpty(UserID))
            {
                HeadBtnClickEvent(UserID);
            }
        }

        void OnDestroy()
        {
            // The picture texture is destroyed together with the row, and the reference is
            // cleared.
            if (m_UserPicture != null && m_UserPicture.mainTexture != null)
            {
                DestroyImmediate(m_UserPicture.mainTexture);
                m_UserPicture.mainTexture = null;
            }
        }
    }
}
