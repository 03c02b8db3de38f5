/*
 * Drives one seat's player panel on a game table. SetData fills the name, level, VIP icon, picture
 * and flag from a JSON record, SetEmpty swaps to the empty-seat view, and SetGift shows a gift
 * icon with a timed effect. SetData and SetEmpty share the stored user ID: SetData reloads the
 * third-party picture only when the ID changes, and SetEmpty(true) clears it. A gift whose data is
 * missing is retried once after two seconds, and the gift effect hides itself after 1.5 seconds.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace InGameCommunity
{
    public class PlayerInfo : MonoBehaviour
    {
        //底層
        [SerializeField]
        private GameObject m_Background;

        //玩家資訊
        [SerializeField]
        private GameObject m_PlayerInfoGO;
        [SerializeField]
        private GameObject m_PlayerEmptyGO;
        [SerializeField]
        private UILabel m_NameLabel;
        [SerializeField]
        private UILabel m_LvLabel;
        [SerializeField]
        private NGUISpriteChange m_VipIcon;

        [SerializeField]
        private UserFBPic m_ThirdPartyPic;
        [SerializeField]
        private UISprite m_Flag;

        //禮物
        [SerializeField]
        private GameObject m_GiftEffectGO;
        [SerializeField]
        private UISprite m_GiftSprite;
        [SerializeField]
        private UISprite[] m_GiftsLightEffectList;
        [SerializeField]
        private UISprite[] m_AwardsList;


        /// <summary>
        /// Handle to the pending close timer, kept so a new gift can restart it and an older timer
        /// cannot hide the newer effect early.
        /// </summary>
        private Coroutine m_CloseGiftEffectCoroutine;


        #region 玩家資料

        /// <summary>
        /// Last user ID shown in this seat, compared in SetData to skip reloading the picture for
        /// the same user.
        /// </summary>
        private string m_sUserID = string.Empty;

        #endregion


        public void SetData_Test(JSON _data)
        {
            SetData(_data);
        }

        private void Awake()
        {
            // The gift icon starts hidden, and SetGiftDisable hides it again.
            m_GiftSprite.gameObject.SetActive(false);
        }

        /// <summary>
        /// 設定外框資訊
        /// </summary>
        public void SetData(JSON _data, bool _isSelf = false)
        {
            // Every SetData call switches the seat to the filled view before filling it.
            SetEmpty(false);

            if (_isSelf)
            {
                //自己就不顯示名字、VIP等
                m_NameLabel.gameObject.SetActive(false);
                m_VipIcon.gameObject.SetActive(false);
            }
            else
            {
                m_NameLabel.gameObject.SetActive(true);
                m_VipIcon.gameObject.SetActive(true);
                m_NameLabel.text = _data.ToString("nickname");
                int iVip = _data.ToInt("vip_level");
                // VIP 圖預設是 1號圖，陣列從 0開始
                m_VipIcon.ChangeSprite(iVip - 1);
            }

            m_LvLabel.text = _data.ToString("game_level");

            string sUserID = _data.ToString("user_id");

            // The background is hidden only for the player's own seat.
            m_Background.SetActive(!_isSelf);


            //不同人才做處理
            if(m_sUserID != sUserID)
            {
                m_sUserID = sUserID;

                // Shows the default picture and hides the user picture before the new one is
                // requested, so the previous occupant's picture is not left on screen.
                m_ThirdPartyPic.SetDefaultPictureVisible(true);
                m_ThirdPartyPic.SetUserPictureVisible(false);
                JSON jThird = _data.ToJSON("third_party_info");
                // These starting values are passed by ref to ThirdPartyDataParse, which receives
                // GUEST and empty strings.
                ThirdPartyType tmpType = ThirdPartyType.GUEST;
                string tmpPlatformUID = string.Empty;
                string tmpPicUrl = string.Empty;

                BaseFunc.ThirdPartyDataParse(jThird, ref tmpType, ref tmpPlatformUID, ref tmpPicUrl);

                m_ThirdPartyPic.SetUserPic(tmpPlatformUID, tmpType, tmpPicUrl, true, true);
            }


            //國旗
            string sCustom = _data.ToString("custom_country");

            SetCountryFlag(m_Flag, sCustom);
        }


        public void SetGift(int _iGiftID, bool _isChangeEffect = false)
        {
            TableController tableCtrl = InGameRoomSystem.Instance.GetTableController();

            GiftData giftData = tableCtrl.GetGiftData(_iGiftID);

            // When the table has no data for this gift yet, one retry runs after two seconds. If
            // the data is still missing then, the icon is left as it was.
            if (giftData == null)
            {
                StartCoroutine(SetGiftLater(_iGiftID));
            }
            else
            {
                giftData.SetGiftIcon(m_GiftSprite, true);
            }


            //特效打開
            if (_isChangeEffect)
            {
                m_GiftEffectGO.SetActive(true);

                // Stops the earlier close timer so the effect stays up for a full 1.5 seconds
                // after this gift.
                if (m_CloseGiftEffectCoroutine != null)
                {
                    StopCoroutine(m_CloseGiftEffectCoroutine);
                }

                InGameRoomSystem.Instance.PlaySound("AnimationGiftGet");

                m_CloseGiftEffectCoroutine = StartCoroutine(CloseEffectRoutine());
            }
        }

        /// <summary>
        /// 單純就是把圖片關掉、不能用空_data來判斷
        /// 取得上一輪禮物可能會死[桌子空了就不知道他是誰]
        /// </summary>
        public void SetGiftDisable()
        {
            m_GiftSprite.gameObject.SetActive(false);
        }

        public void SetEmpty(bool _isEmpty)
        {
            m_PlayerInfoGO.SetActive(!_isEmpty);
            m_PlayerEmptyGO.SetActive(_isEmpty);

            if (_isEmpty)
            {
                // Clearing the ID makes the next SetData reload the picture, even for the same
                // user.
                m_sUserID = string.Empty;
            }
        }



        public Vector3 GetGiftWorldPosition()
        {
            return m_GiftEffectGO.transform.position;
        }




        /// <summary>
        /// 顯示國旗
        /// </summary>
        /// <param name="_playerCountryFlag"></param>
        /// <param name="_flagCode">字串格式</param>
        private void SetCountryFlag(UISprite _playerCountryFlag, string _flagCode)
        {
            if (_playerCountryFlag != null)
            {
                string flagFileName = FlagCtrl.Instance.GetFlagFileNameBykey(_flagCode);

                // Falls back to the "Flag_of_Unknown" sprite when the code has no file name or the
                // atlas lacks that sprite. Either way the flag is shown. A null sprite leaves
                // everything untouched.
                if (!string.IsNullOrEmpty(flagFileName) && BaseFunc.GetSpriteNameExist(_playerCountryFlag.atlas, flagFileName))
                {
                    _playerCountryFlag.spriteName = flagFileName;
                    _playerCountryFlag.gameObject.SetActive(true);
                }
                else
                {
                    _playerCountryFlag.spriteName = "Flag_of_Unknown"; //預設圖
                    _playerCountryFlag.gameObject.SetActive(true);
                }
            }
        }

        private IEnumerator SetGiftLater(int _giftID)
        {
            yield return new WaitForSeconds(2f);

            TableController m_TableCtrl = InGameRoomSystem.Instance.GetTableController();

            GiftData giftData = m_TableCtrl.GetGiftData(_giftID);

            if (giftData != null)
            {
                giftData.SetGiftIcon(m_GiftSprite, true);
            }
        }

        private IEnumerator CloseEffectRoutine()
        {
            yield return new WaitForSeconds(1.5f);

            m_GiftEffectGO.SetActive(false);
            // Clearing the handle keeps SetGift from stopping a coroutine that has already
            // finished.
            m_CloseGiftEffectCoroutine = null;
        }
    }

}
