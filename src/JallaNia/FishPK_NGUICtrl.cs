/*
 * Fills a PK versus screen from one server JSON message and plays its sound cues. SetPlayerData
 * writes the round number. It then places the user, and the opponent when one is present, on the
 * left for seat 0 or on the right for any other seat, each with a name, avatar and country flag.
 * Start raises the shared UI mask and CloseMask lowers it, so the mask stays up from Start until
 * CloseMask is called. ShowOver and PlayRoundSound read the stored seat and round, so they should
 * run after SetPlayerData.
 */
using DG.Tweening;
using UnityEngine;

namespace JallaNia
{
    public class FishPK_NGUICtrl : MonoBehaviour
    {
        #region -- Object --
        /// 當前局數;
        public UILabel m_Round;
        /// 左邊名字 紅;
        public UILabel m_LPlayerR;
        /// 左邊名字 藍;
        public UILabel m_LPlayerB;
        /// 右邊名字 紅;
        public UILabel m_RPlayerR;
        /// 右邊名字 藍;
        public UILabel m_RPlayerB;

        /// 左邊圖片;
        public UserFBPic m_LeftFBPic;
        public UISprite m_LeftNoBodyPic;
        public UISprite m_LeftCountry;
        /// 右邊圖片;
        public UserFBPic m_RightFBPic;
        public UISprite m_RightNoBodyPic;
        public UISprite m_RightCountry;

        /// 技能描述;
        public FishPK_TutorialPK m_Tutorial;

        /// <summary>
        /// Seat of the local user, -1 until SetPlayerData runs; ShowOver hands this value to the
        /// tutorial, so calling it earlier passes -1.
        /// </summary>
        int UserSeat = -1;

        /// <summary>
        /// Round number from the last SetPlayerData call, -1 before it; PlayRoundSound builds its
        /// clip name from it.
        /// </summary>
        int Round = -1;
        #endregion
        private void Start()
        {
            PlayerUIManager.Instance.OpenUIMask(true);
        }

        #region 資料設定;
        /// <summary>
        /// <para> playerData 玩家資訊 </para>
        /// </summary>
        public void SetPlayerData(JSON data)
        {
            #region Round
            Round = data.ToInt("round");
            m_Round.text = Round.ToString();
            #endregion

            #region player
            var player_data = data.ToJSON("player_data");
            // Seat 0 is drawn on the left and every other value on the right; the red and blue
            // labels on that side both get the same name.
            UserSeat = player_data.ToInt("seat");
            string UserName = player_data.ToString("name");
            if (UserSeat == 0)
            {
                m_LPlayerR.text = UserName;
                m_LPlayerB.text = UserName;
                SetLeftPic(player_data);
            }
            else
            {
                m_RPlayerR.text = UserName;
                m_RPlayerB.text = UserName;
                SetRightPic(player_data);
            }
            #endregion

            #region Opp
            string OppName = string.Empty;
            var Opp_data = data.ToJSON("opp_data");
            // An opponent counts as present only when opp_data has a name key; it is then placed
            // by its own seat, independently of the user's.
            if (Opp_data.fields.ContainsKey("name"))
            {
                int OppSeat = Opp_data.ToInt("seat");
                OppName = Opp_data.ToString("name");
                if (OppSeat == 0)
                {
                    m_LPlayerR.text = OppName;
                    m_LPlayerB.text = OppName;
                    SetLeftPic(Opp_data);
                }
                else
                {
                    m_RPlayerR.text = OppName;
                    m_RPlayerB.text = OppName;
                    SetRightPic(Opp_data);
                }
            }
            else
            {
                // With no opponent, the side opposite the user shows the placeholder picture and
                // hides its flag; for example, user seat 0 leaves the right side empty.
                if (UserSeat == 0)
                {
                    m_RightNoBodyPic.gameObject.SetActive(true);
                    m_RightCountry.gameObject.SetActive(false);
                }
                else
                {
                    m_LeftNoBodyPic.gameObject.SetActive(true);
                    m_LeftCountry.gameObject.SetActive(false);
                }
            }
            #endregion
        }

        /// <summary>
        /// <para> 左邊頭像 </para>
        /// </summary>
        private void SetLeftPic(JSON data)
        {
            string _thirdPartyType = data.ToString("third_party_type");
            string _thirdPartyID = data.ToString("third_party_id");
            string _country = data.ToString("country");
            // The third-party id fills both of the first two arguments, and the type is passed
            // last.
            UserFBPic.ThirdPartyPicInfo LeftPlayerData = new UserFBPic.ThirdPartyPicInfo(
                _thirdPartyID,
                _thirdPartyID,
                _thirdPartyType);
            m_LeftFBPic.SetUserPic(LeftPlayerData, true, true, null);
            // The flag comes back as a Unity Sprite and only its name is copied, because the NGUI
            // sprite selects its image by name.
            Sprite _CountryFlag = LanguageManager.Instance.GetFlagStrite(_country);
            m_LeftCountry.spriteName = _CountryFlag.name;
        }

        /// <summary>
        /// <para> 右邊頭像 </para>
        /// </summary>
        private void SetRightPic(JSON data)
        {
            // Same steps as SetLeftPic, applied to the right-side avatar and flag.
            string _thirdPartyType = data.ToString("third_party_type");
            string _thirdPartyID = data.ToString("third_party_id");
            string _country = data.ToString("country");
            UserFBPic.ThirdPartyPicInfo RightPlayerData = new UserFBPic.ThirdPartyPicInfo(
                _thirdPartyID,
                _thirdPartyID,
                _thirdPartyType);
            m_RightFBPic.SetUserPic(RightPlayerData, true, true, null);
            Sprite _CountryFlag = LanguageManager.Instance.GetFlagStrite(_country);
            m_RightCountry.spriteName = _CountryFlag.name;
        }
        #endregion

        #region NGUI CtrErs;
        public void ShowOver()
        {
            // Passes the stored user seat, not the opponent's, to the skill tutorial.
            m_Tutorial.Info(UserSeat);
        }

        public void PlayPKStartSound()
        {
            AudioManager.Instance.PlaySound("VS_newenter_m1", false, 1f);
        }

        public void PlayIconGoToTopSound()
        {
            AudioManager.Instance.PlaySound("VS_entergame_movie03", false, 1f);
        }

        public void PlayFightSound()
        {
            AudioManager.Instance.PlaySound("VS_entergame_fight", false, 1f);
        }

        public void PlayRoundSound()
        {
            // Clip names are built by appending the round, so round 3 plays VS_entergame_ronud3;
            // round 10 is named explicitly, and a call before SetPlayerData asks for
            // VS_entergame_ronud-1.
            if(Round != 10)
            {
                string RoundSound = "VS_entergame_ronud" + Round.ToString();
                AudioManager.Instance.PlaySound(RoundSound, false, 1f);
            }
            else
            {
                AudioManager.Instance.PlaySound("VS_entergame_ronud10", false, 1f);
            }
        }

        public void CloseMask()
        {
            // Lowers the mask raised in Start.
            PlayerUIManager.Instance.OpenUIMask(false);
        }
        #endregion
    }
}
