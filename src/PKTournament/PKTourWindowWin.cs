/*
 * Fills and drives the tournament round-win result window. SetData resets avatars, reads both
 * players, the scores, the round and the prizes from the result JSON, and writes them to the main
 * and intro widgets, flags and round tower. Round 10 switches to the final-round layout. The
 * buttons shown depend on can_next_round and on DragonCtrl's state. The button handlers go back to
 * the lobby, open the CollectPrize window with battle id, round and total prize, or request the
 * next round. Animation-end hooks advance the round tower, and OnEnable restarts the laurel
 * effects on each activation.
 */
using System.Collections;
using UnityEngine;

namespace PKTournament
{
    public class PKTourWindowWin : PKTourResultWindow
    {
        /// <summary>
        /// Selects which action buttons are visible; the lobby button is never hidden by
        /// showButton.
        /// </summary>
        private enum BtnDisplayType
        {
            GET_PRIZE = 0,
            NEXT_ROUND,
            ONLY_LOBBY
        }

        public UILabel m_MyScoreUI;
        public UILabel m_MyNameUI;
        public UserFBPic m_MyFBPic;

        public UILabel m_OppoScoreUI;
        public UILabel m_OppoNameUI;
        public UserFBPic m_OppoFBPic;

        public UILabel m_RoundUI;
        public GameObject m_RoundLightUI;
        public UILabel m_TotalPrizeUI;

        public UIButton m_LobbyBtn;
        public UIButton m_NextRoundBtn;
        public UIButton m_GetPrizeBtn;

        public UISpriteAnimation[] m_LaurelSA;
        public TweenAlphaPlus[] m_LaurelTA;

        public GameObject m_ResultWinnerRound1to9GO;
        public GameObject m_ResultWinnerRoundFinalGO;

        public PKTourRoundTower m_RoundTower;

        [Header("進場動畫相關")]
        public UILabel[] m_IntroPlayerNameLabelAry;
        public UserFBPic[] m_IntroPlayerFBPicAry;
        public UISprite[] m_IntroPlayerCountryAry;
        public UILabel[] m_IntroOppoNameLabelAry;
        public UserFBPic[] m_IntroOppoFBPicAry;
        public UISprite[] m_IntroOppoCountryAry;

        /// <summary>
        /// Kept from SetData so the next-round and prize buttons can refer to the same battle.
        /// </summary>
        private string m_strBattleID;
        private double m_MyScore = 0;
        private string m_MyName;
        private string m_strMyThirdPartyID;
        private ThirdPartyType m_MyThirdPartyType;
        private string m_strMyThirdPartyPicUrl;
        private double m_OppoScore = 0;
        private string m_OppoName;
        private string m_strOppoThirdPartyID;
        private ThirdPartyType m_OppoThirdPartyType;
        private string m_strOppoThirdPartyPicUrl;
        /// <summary>
        /// Round 10 counts as the final round here, in the layout choice, the light scale and the
        /// lobby sound handling.
        /// </summary>
        private int m_round = 0;
        private double m_PrePrize = 0;
        private double m_CurPrize = 0;
        private double m_TotalPrize = 0;

        private JSON m_data = null;




        public PKTourWindowWin()
        {
        }

        public void OnEnable()
        {
            // The coroutine runs each time the window is enabled, so the laurels replay whenever
            // it is reused.
            StartCoroutine(ResetLaurelAnimation());
        }

        public override void InitData()
        {
            // The type key identifies this window as the win result.
            m_type  = "WinResult";
        }

        public override void SetData(JSON _data)
        {
            // Avatars are reset to their defaults before the new users' pictures are set, so a
            // reused window does not keep the previous players' pictures visible.
            SetAllPlayerDefalutAvatarPic();

            m_MyFBPic.SetDefaultPictureVisible(true);
            m_MyFBPic.SetUserPictureVisible(false);
            m_OppoFBPic.SetDefaultPictureVisible(true);
            m_OppoFBPic.SetUserPictureVisible(false);

            for (int i = 0; i < m_IntroPlayerFBPicAry.Length; ++i)
            {
                m_IntroPlayerFBPicAry[i].SetDefaultPictureVisible(true);
                m_IntroPlayerFBPicAry[i].SetUserPictureVisible(false);
            }


            m_data = _data;
            m_strBattleID = m_data.ToString("battle_id");
            m_MyScore = m_data.ToDouble("player_score");
            m_round = m_data.ToInt("round_no");
            // Rounds 1 to 9 share one winner banner; round 10 shows the final banner.
            if (m_round == 10)
            {
                m_ResultWinnerRound1to9GO.SetActive(false);
                m_ResultWinnerRoundFinalGO.SetActive(true);
            }
            else
            {
                m_ResultWinnerRound1to9GO.SetActive(true);
                m_ResultWinnerRoundFinalGO.SetActive(false);
            }

            JSON playerInfo = m_data.ToJSON("user_info");
            JSON myThirdPartyData = playerInfo.ToJSON("third_party_info");
            // The call fills the three fields through ref, and those values then feed the main
            // avatar and every intro avatar.
            BaseFunc.ThirdPartyDataParse(myThirdPartyData, ref m_MyThirdPartyType, ref m_strMyThirdPartyID, ref m_strMyThirdPartyPicUrl);
            m_MyFBPic.SetUserPic(m_strMyThirdPartyID, m_MyThirdPartyType, m_strMyThirdPartyPicUrl);

            for (int i = 0; i < m_IntroPlayerFBPicAry.Length; ++i)
            {
                m_IntroPlayerFBPicAry[i].SetUserPic(m_strMyThirdPartyID, m_MyThirdPartyType, m_strMyThirdPartyPicUrl);
            }

            m_MyName = playerInfo.ToString("nickname");
            for (int i = 0; i < m_IntroPlayerNameLabelAry.Length; ++i)
            {
                m_IntroPlayerNameLabelAry[i].text = m_MyName;
            }

            string playerCountry = playerInfo.ToString("country");
            for (int i = 0; i < m_IntroPlayerCountryAry.Length; ++i)
            {
                SetCountryFlag(m_IntroPlayerCountryAry[i], playerCountry);
            }

            m_OppoScore = m_data.ToDouble("opponent_score");
            JSON opponentInfo = m_data.ToJSON("opponent_user_info");
            JSON OppoThirdPartyData = opponentInfo.ToJSON("third_party_info");
            BaseFunc.ThirdPartyDataParse(OppoThirdPartyData, ref m_OppoThirdPartyType, ref m_strOppoThirdPartyID, ref m_strOppoThirdPartyPicUrl);
            m_OppoFBPic.SetUserPic(m_strOppoThirdPartyID, m_OppoThirdPartyType, m_strOppoThirdPartyPicUrl);

            for (int i = 0; i < m_IntroOppoFBPicAry.Length; ++i)
            {
                m_IntroOppoFBPicAry[i].SetUserPic(m_strOppoThirdPartyID, m_OppoThirdPartyType, m_strOppoThirdPartyPicUrl);
            }

            m_OppoName = opponentInfo.ToString("nickname");
            for (int i = 0; i < m_IntroOppoNameLabelAry.Length; ++i)
            {
                m_IntroOppoNameLabelAry[i].text = m_OppoName;
            }

            string oppoCountry = opponentInfo.ToString("country");
            for (int i = 0; i < m_IntroOppoCountryAry.Length; ++i)
            {
                SetCountryFlag(m_IntroOppoCountryAry[i], oppoCountry);
            }

            m_PrePrize = m_data.ToDouble("pre_prize");
            m_CurPrize = m_data.ToDouble("cur_prize");
            m_TotalPrize = m_data.ToDouble("total_prize");
            // The tower layer is set from the same round number used for the label and the light.
            m_RoundTower.SetRoundLayer(m_round);

            // N0 drops decimals and groups thousands, so in an en-US culture 1234567.8 shows as
            // "1,234,568".
            m_MyScoreUI.text = string.Format("{0:N0}", m_MyScore);
            m_MyNameUI.text = m_MyName;
            m_OppoScoreUI.text = string.Format("{0:N0}", m_OppoScore);
            m_OppoNameUI.text = m_OppoName;
            m_RoundUI.text = m_round.ToString();
            SetRoundNLight(m_round);
            m_TotalPrizeUI.text = string.Format("{0:N0}", m_TotalPrize);

            // In the PK tournament lobby the choice is next round or collect prize. In any other
            // state it is next round or lobby only.
            bool canNextRound = m_data.ToBoolean("can_next_round");
            if (DragonCtrl.State == DragonCtrl.DragonState.PK_TOURNAMENT_LOBBY) 
            {
                if (canNextRound)
                    showButton(BtnDisplayType.NEXT_ROUND);
                else
                    showButton(BtnDisplayType.GET_PRIZE);
            }
            else
            {
                if (canNextRound)
                    showButton(BtnDisplayType.NEXT_ROUND);
                else
                    showButton(BtnDisplayType.ONLY_LOBBY);
            }
        }

        private void SetAllPlayerDefalutAvatarPic()
        {
            m_MyFBPic.SetUserPictureVisible(false);
            for (int i = 0; i < m_IntroPlayerFBPicAry.Length; ++i)
            {
                m_IntroPlayerFBPicAry[i].SetUserPictureVisible(false);
            }

            m_MyFBPic.SetDefaultPictureVisible(true);
            for (int i = 0; i < m_IntroPlayerFBPicAry.Length; ++i)
            {
                m_IntroPlayerFBPicAry[i].SetDefaultPictureVisible(true);
            }

            m_OppoFBPic.SetUserPictureVisible(false);
            for (int i = 0; i < m_IntroOppoFBPicAry.Length; ++i)
            {
                m_IntroOppoFBPicAry[i].SetUserPictureVisible(false);
            }

            m_OppoFBPic.SetDefaultPictureVisible(true);
            for (int i = 0; i < m_IntroOppoFBPicAry.Length; ++i)
            {
                m_IntroOppoFBPicAry[i].SetDefaultPictureVisible(true);
            }
        }

        /// <summary>
        /// Waits 0.27 seconds, then rewinds and replays every laurel alpha tween and sprite
        /// animation from the start.
        /// </summary>
        private IEnumerator ResetLaurelAnimation()
        {
            yield return new WaitForSeconds(0.27f);
            UISpriteAnimation spriteAnimation;
            TweenAlphaPlus tweenAlphaPlus;
            foreach (var ta in m_LaurelTA)
            {
                tweenAlphaPlus = ta as TweenAlphaPlus;
                tweenAlphaPlus.ResetToBeginning(true);
                tweenAlphaPlus.PlayForward();
            }
            foreach (var sa in m_LaurelSA)
            {
                spriteAnimation = sa as UISpriteAnimation;
                spriteAnimation.ResetToBeginning();
                spriteAnimation.Play();
            }
        }

        private void SetRoundNLight(int _roundNum)
        {
            // The sprite is chosen by round number. Rounds below 10 use a 1.4 uniform scale and
            // round 10 or above uses 1.6 by 1.11.
            m_RoundLightUI.GetComponent<NGUISpriteChange>().ChangeSprite(_roundNum);
            if (_roundNum < 10)
            {
                m_RoundLightUI.transform.localScale = new Vector3(1.4f, 1.4f, 1f);
            }
            else
            {
                m_RoundLightUI.transform.localScale = new Vector3(1.6f, 1.11f, 1f);
            }
        }
        private void showButton(BtnDisplayType _type)
        {
            if (_type == BtnDisplayType.GET_PRIZE)
            {
                m_GetPrizeBtn.gameObject.SetActive(true);
                m_NextRoundBtn.gameObject.SetActive(false);
            }
            else if (_type == BtnDisplayType.NEXT_ROUND)
            {
                m_GetPrizeBtn.gameObject.SetActive(false);
                m_NextRoundBtn.gameObject.SetActive(true);
            }
            else if (_type == BtnDisplayType.ONLY_LOBBY)
            {
                m_GetPrizeBtn.gameObject.SetActive(false);
                m_NextRoundBtn.gameObject.SetActive(false);
                // Only the lobby-only case moves the lobby button, setting its local x to 110; the
                // other cases leave its position as it is.
                var pos = m_LobbyBtn.gameObject.transform.localPosition;
                pos.x = 110;
                m_LobbyBtn.gameObject.transform.localPosition = pos;
            }
        }

        public void ClickBackToLobbyBtn()
        {
            PlayButtonClickSound();
            // From the MACHINE state the window leaves through PKTourCtrl's PK lobby transition.
            // Otherwise it closes, resets the tower and, after round 10, stops the final-win sound
            // and starts the lobby music.
            if (DragonCtrl.State == DragonCtrl.DragonState.MACHINE)
            {
                if (PKTourCtrl.Instance != null)
                    PKTourCtrl.Instance.ToPKLobby();
            }
            else {
                this.OnClickCloseWindow();
                m_RoundTower.ResetTower();
                if (m_round == 10)
                {
                    PKTourCtrl.Instance.StopSound(PKTourDefine.SOUND.RESULT_WIN_R10);
                    PKTourCtrl.Instance.PlayMusic(PKTourDefine.BGM.PK_LOBBY);
                }
            }
        }
        /// <summary>
        /// The tower is reset and the window closed before CollectPrize opens, with the battle id,
        /// round and total prize as its payload.
        /// </summary>
        public void ClickGetPrize()
        {
            //開啟獎金視窗
            m_RoundTower.ResetTower();
            this.OnClickCloseWindow();
            JSON json = new JSON();
            json["battle_id"] = m_strBattleID;
            json["round"] = m_round;
            json["prize"] = m_TotalPrize;
            PKTourWindowHandler.Instance.OpenMsg("CollectPrize", json);
        }
        public void ClickNextRoundBtn()
        {
            PlayButtonClickSound();
            // The battle id stored by SetData identifies the battle to continue.
            PKTourCtrl.Instance.NextRound(m_strBattleID);
        }

        private void PlayButtonClickSound()
        {
            PKTourCtrl.Instance.PlaySound(PKTourDefine.SOUND.BUTTON_CLICK, false);
        }

        /// <summary>
        /// Animation hook: after the final winner animation a sound plays and the tower shows the
        /// final round.
        /// </summary>
        public void OnFinalWinnerAnimationFinished()
        {
            PKTourCtrl.Instance.PlaySound(PKTourDefine.SOUND.TEXT_BACK, false);
            m_RoundTower.ShowFinalRound();
        }

        public void OnWinnerAnimationFinished()
        {
            // Animation hook for rounds 1 to 9: the tower highlights the round number stored by
            // SetData.
            m_RoundTower.ShowNowRound(m_round);
        }

        private void SetCountryFlag(UISprite _countryFlag, string _flagCode)
        {
            // A missing sprite reference is skipped; the flag name is looked up by the country
            // code from the result JSON.
            if (_countryFlag != null)
            {
                _countryFlag.spriteName = FlagCtrl.Instance.GetFlagFileNameBykey(_flagCode);
            }
        }
    }
}
