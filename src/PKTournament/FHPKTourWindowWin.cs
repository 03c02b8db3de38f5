/*
 * Fills and runs the win result window of a PK round. SetData resets all avatar pictures to
 * defaults and reads the JSON result. It picks the round 1 to 9 or the final round layout, places
 * the user on the left or right by main_player_position, and copies names, pictures and country
 * flags into both the result fields and the intro animation arrays. It then chooses which action
 * buttons show. The button handlers close the window and return to the lobby, open the prize
 * collection message, or ask the controller for the next round with the stored battle ID. Each
 * time the object is enabled, the laurel animations restart after a short delay.
 */
using UnityEngine;

using System.Collections;
using DG.Tweening;

namespace PKTournament
{
    public class FHPKTourWindowWin : PKTourResultWindow
    {
        /// <summary>
        /// Chosen in SetData and applied by showButton: one value shows the get-prize button, one
        /// the next-round button, and ONLY_LOBBY hides both.
        /// </summary>
        private enum BtnDisplayType : int
        {
            GET_PRIZE = 0,      //Normal Mode
            NEXT_ROUND,         //PK Mode
            ONLY_LOBBY         //unable next PK or Normal
        }

        public UILabel m_MyScoreUI;             //我的分數
        public UILabel m_MyNameUI;              //我的名稱顯示
        public UserFBPic m_MyFBPic;         //玩家大頭貼
        public GameObject m_LeftWinnerObj;      //左邊我是勝利者
        public GameObject m_LeftWinnerObj_Final;      //左邊我是總冠軍勝利者

        public UILabel m_OppoScoreUI;       //對手分數
        public UILabel m_OppoNameUI;        //對手名稱顯示
        public UserFBPic m_OppoFBPic;       //對手大頭貼
        public GameObject m_RightWinnerObj;     //右邊對手是勝利者
        public GameObject m_RightWinnerObj_Final;     //右邊對手是總冠軍勝利者

        public UILabel m_RoundUI;               //第幾回合
        public GameObject m_RoundLightUI;       //第幾回合的亮光number物件
        public UILabel m_TotalPrizeUI;              //總獎金
        public UIButton m_LobbyBtn;
        public UIButton m_NextRoundBtn;             //連鎖賽獎金按鈕
        public UIButton m_GetPrizeBtn;          //領取獎金按鈕

        public UISpriteAnimation[] m_LaurelSA;      //月桂樹葉的轉圈圈動畫
        public TweenAlphaPlus[] m_LaurelTA;         //月桂樹葉的淡入淡出動畫

        public GameObject m_ResultWinnerRound1to9GO;    //Round 1 ~ 9 結算畫面
        public GameObject m_ResultWinnerRoundFinalGO;   //Round Final  結算畫面

        public PKTourRoundTower m_RoundTower; //關卡佈景

        [Header("進場動畫相關")]
        public UILabel[] m_IntroPlayerNameLabelAry;
        public UserFBPic[] m_IntroPlayerFBPicAry;
        public UISprite[] m_IntroPlayerCountryAry;
        public UILabel[] m_IntroOppoNameLabelAry;
        public UserFBPic[] m_IntroOppoFBPicAry;
        public UISprite[] m_IntroOppoCountryAry;

        /// <summary>
        /// 0 puts the user on the left; any other value puts the user on the right.
        /// </summary>
        private int m_iMainPlayerPosition = 0;               //我是哪一位玩家
        /// <summary>
        /// Sent with ClickNextRoundBtn and in the CollectPrize message.
        /// </summary>
        private string m_strBattleID;
        private double m_MyScore;               //玩家的分數
        private string m_MyName;                //玩家名稱
        private string m_strMyThirdPartyID;         //第三方登入的ID
        private ThirdPartyType m_MyThirdPartyType;  //第三方登入的種類
        private string m_strMyThirdPartyPicUrl;     //第三方登入的照片網址

        private double m_OppoScore;             //對手分數
        private string m_OppoName;              //對手名稱
        private string m_strOppoThirdPartyID;           //對手FBID
        private ThirdPartyType m_OppoThirdPartyType;    //對手登入種類
        private string m_strOppoThirdPartyPicUrl;       //對手照片網址
        /// <summary>
        /// Round 10 is the final round; it selects the final layout, the light scale and the extra
        /// sounds stopped on return.
        /// </summary>
        private int m_round;                    //第幾回合
        private double m_PrePrize;              //未加碼獎金
        private double m_CurPrize;              //加碼獎金
        /// <summary>
        /// Shown on the window and sent as the prize when collecting.
        /// </summary>
        private double m_TotalPrize;            //總獎金
        private JSON m_data = null;
        
        public FHPKTourWindowWin() { }

        /// <summary>
        /// Runs on every enable, so each reopening of the window replays the laurel animations.
        /// </summary>
        public void OnEnable()
        {
            StartCoroutine(ResetLaurelAnimation());   //同一個文件調用Coroutine
        }

        #region override
        public override void InitData() { m_type = "WinResult"; }

        public override void SetData(JSON _data)
        {
            // Avatars are reset before the new data is read so no picture from a previous result
            // stays visible while the new one loads.
            SetAllPlayerDefalutAvatarPic();
            m_MyFBPic.SetDefaultPictureVisible(true);
            m_MyFBPic.SetUserPictureVisible(false);
            m_OppoFBPic.SetDefaultPictureVisible(true);
            m_OppoFBPic.SetUserPictureVisible(false);

            for (int i = 0; i < m_IntroPlayerFBPicAry.Length; i++)
            {
                m_IntroPlayerFBPicAry[i].SetDefaultPictureVisible(true);
                m_IntroPlayerFBPicAry[i].SetUserPictureVisible(false);
            }

            m_data = _data;

            // A missing key counts as position 0.
            if (m_data.fields.ContainsKey("main_player_position") == true)
            {
                m_iMainPlayerPosition = m_data.ToInt("main_player_position");
            }
            else
            {
                m_iMainPlayerPosition = 0;  //預設在左邊
            }

            m_strBattleID = m_data.ToString("battle_id");

            m_round = m_data.ToInt("round_no");

            // Example: round_no 10 shows the final layout with the final winner marker; rounds 1
            // to 9 show the normal layout and marker.
            if (m_round == 10)
            {
                m_ResultWinnerRound1to9GO.SetActive(false);
                m_ResultWinnerRoundFinalGO.SetActive(true);

                if (m_iMainPlayerPosition == 0)
                {
                    m_LeftWinnerObj_Final.SetActive(true);
                    m_RightWinnerObj_Final.SetActive(false);
                }
                else
                {
                    m_LeftWinnerObj_Final.SetActive(false);
                    m_RightWinnerObj_Final.SetActive(true);
                }
               
            }
            else
            {
                m_ResultWinnerRound1to9GO.SetActive(true);
                m_ResultWinnerRoundFinalGO.SetActive(false);


                if (m_iMainPlayerPosition == 0)
                {
                    m_LeftWinnerObj.SetActive(true);
                    m_RightWinnerObj.SetActive(false);
                }
                else
                {
                    m_LeftWinnerObj.SetActive(false);
                    m_RightWinnerObj.SetActive(true);
                }   
            }           

            // With a position other than 0, the server's player and opponent fields are swapped,
            // so the left side shows opponent_user_info and the user appears on the right.
            if (m_iMainPlayerPosition == 0)
            { 
                m_MyScore = m_data.ToDouble("player_score");
                m_OppoScore = m_data.ToDouble("opponent_score");
                SetLeftPlayerData(m_data.ToJSON("user_info"));
                SetRightPlayerData(m_data.ToJSON("opponent_user_info"));
            }
            else
            {
                m_MyScore = m_data.ToDouble("opponent_score");
                m_OppoScore = m_data.ToDouble("player_score");
                SetLeftPlayerData(m_data.ToJSON("opponent_user_info"));
                SetRightPlayerData(m_data.ToJSON("user_info"));
            }

            // Scores are formatted as they come, with no clamping of negative values.
            m_MyScoreUI.text = string.Format("{0:N0}", m_MyScore);
            m_OppoScoreUI.text = string.Format("{0:N0}", m_OppoScore);

            // Only total_prize is displayed and passed on; pre_prize and cur_prize are just
            // stored.
            m_PrePrize = m_data.ToDouble("pre_prize");
            m_CurPrize = m_data.ToDouble("cur_prize");
            m_TotalPrize = m_data.ToDouble("total_prize");

            m_RoundTower.SetRoundLayer(m_round);
            m_RoundUI.text = m_round.ToString();
            SetRoundNLight(m_round);
            m_TotalPrizeUI.text = string.Format("{0:N0}", m_TotalPrize);

            // Both states show NEXT_ROUND when a next round is allowed; otherwise the lobby state
            // offers prize collection and every other state only the lobby button.
            bool bCanNextRound = m_data.ToBoolean("can_next_round");

            if (DragonCtrl.State == DragonCtrl.DragonState.FISH_HUNTER_PK_TOURNAMENT_LOBBY)
            {
                if (bCanNextRound == true)
                {
                    //可以領獎、可以進行下一輪PK  只能投注額
                    showButton(BtnDisplayType.NEXT_ROUND);
                }
                else
                {
                    //可以領獎、不能進行下一輪PK
                    showButton(BtnDisplayType.GET_PRIZE);
                }
            }   
            else
            {
                if (bCanNextRound == true)
                {
                    //可以領獎、可以進行下一輪PK  只能投注額
                    showButton(BtnDisplayType.NEXT_ROUND);
                }
                else
                {
                    //不能領獎、不能進行下一輪PK  只能返回
                    showButton(BtnDisplayType.ONLY_LOBBY);

                }
            }
        }
        #endregion

        #region setData
        private void SetLeftPlayerData(JSON playerInfo)
        {
            // Parses the left side's third-party type, ID and picture URL in place, then applies
            // them to the main picture and every intro picture.
            JSON thirdPartyInfoJ = playerInfo.ToJSON("third_party_info");
            BaseFunc.ThirdPartyDataParse(thirdPartyInfoJ,
                ref m_MyThirdPartyType,
                ref m_strMyThirdPartyID,
                ref m_strMyThirdPartyPicUrl);
            
            m_MyFBPic.SetUserPic(m_strMyThirdPartyID, m_MyThirdPartyType, m_strMyThirdPartyPicUrl, true, true);
            
            for (int i = 0; i < m_IntroPlayerFBPicAry.Length; i++)
            {
                m_IntroPlayerFBPicAry[i].SetUserPic(m_strMyThirdPartyID, m_MyThirdPartyType, m_strMyThirdPartyPicUrl, true, true);
            }

            m_MyName = playerInfo.ToString("nickname");
            m_MyNameUI.text = m_MyName;

            for (int i = 0; i < m_IntroPlayerNameLabelAry.Length; i++)
            {
                m_IntroPlayerNameLabelAry[i].text = m_MyName;
            }

            // One country code sets every intro flag for this side.
            string countryCode = playerInfo.ToString("country");
            for (int i = 0; i < m_IntroPlayerCountryAry.Length; i++)
            {
                SetCountryFlag(m_IntroPlayerCountryAry[i], countryCode);
            }            
        }

        private void SetRightPlayerData(JSON playerInfo)
        {
            // Mirrors SetLeftPlayerData for the right side's fields and intro arrays.
            JSON thirdPartyInfoJ = playerInfo.ToJSON("third_party_info");
            BaseFunc.ThirdPartyDataParse(thirdPartyInfoJ,
                ref m_OppoThirdPartyType,
                ref m_strOppoThirdPartyID,
                ref m_strOppoThirdPartyPicUrl);
            
            m_OppoFBPic.SetUserPic(m_strOppoThirdPartyID, m_OppoThirdPartyType, m_strOppoThirdPartyPicUrl, true, true);
            
            for (int i = 0; i < m_IntroOppoFBPicAry.Length; i++)
            {
                m_IntroOppoFBPicAry[i].SetUserPic(m_strOppoThirdPartyID, m_OppoThirdPartyType, m_strOppoThirdPartyPicUrl, true, true);
            }

            m_OppoName = playerInfo.ToString("nickname");
            m_OppoNameUI.text = m_OppoName;

            for (int i = 0; i < m_IntroOppoNameLabelAry.Length; i++)
            {
                m_IntroOppoNameLabelAry[i].text = m_OppoName;
            }

            string countryCode = playerInfo.ToString("country");
            for (int i = 0; i < m_IntroOppoCountryAry.Length; i++)
            {
                SetCountryFlag(m_IntroOppoCountryAry[i], countryCode);
            }
        }

        private void SetAllPlayerDefalutAvatarPic()
        {
            // Hides every user picture and shows every default one for both sides, main and intro.
            m_MyFBPic.SetUserPictureVisible(false);
            for (int i = 0; i < m_IntroPlayerFBPicAry.Length; i++)
            {
                m_IntroPlayerFBPicAry[i].SetUserPictureVisible(false);
            }

            m_MyFBPic.SetDefaultPictureVisible(true);
            for (int i = 0; i < m_IntroPlayerFBPicAry.Length; i++)
            {
                m_IntroPlayerFBPicAry[i].SetDefaultPictureVisible(true);
            }

            m_OppoFBPic.SetUserPictureVisible(false);
            for (int i = 0; i < m_IntroOppoFBPicAry.Length; i++)
            {
                m_IntroOppoFBPicAry[i].SetUserPictureVisible(false);
            }

            m_OppoFBPic.SetDefaultPictureVisible(true);
            for (int i = 0; i < m_IntroOppoFBPicAry.Length; i++)
            {
                m_IntroOppoFBPicAry[i].SetDefaultPictureVisible(true);
            }
        }
        #endregion

        IEnumerator ResetLaurelAnimation()
        {
            // After 0.27 seconds each laurel tween and sprite animation is reset to its start and
            // played, so it always runs from the beginning.
            yield return new UnityEngine.WaitForSeconds(0.27f);     //等待 0.27秒

            foreach (TweenAlphaPlus ta in m_LaurelTA)
            {
                ta.ResetToBeginning(true);
                ta.PlayForward();
            }
            foreach (UISpriteAnimation sa in m_LaurelSA)
            {
                sa.ResetToBeginning();
                sa.Play();
            }
        }

        //設定當前回合Light數字
        private void SetRoundNLight(int _roundNum)
        {
            // The round number is passed straight to ChangeSprite, so the light sprite follows the
            // round.
            m_RoundLightUI.GetComponent<NGUISpriteChange>().ChangeSprite(_roundNum);

            // Rounds below 10 scale uniformly by 1.4; round 10 and above use the wider, flatter
            // 1.6 by 1.11.
            if (_roundNum < 10)
            {
                //Rounf 1 ~ 9
                m_RoundLightUI.transform.localScale = new Vector3(1.4f, 1.4f, 1.0f);
            }
            else
            {
                //Final Round = 10
                m_RoundLightUI.transform.localScale = new Vector3(1.6f, 1.11f, 1.0f);
            }
        }

        //切換button
        private void showButton(BtnDisplayType _type)
        {
            // GET_PRIZE and NEXT_ROUND each show one of the two buttons and leave the lobby button
            // where it is.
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
                // ONLY_LOBBY also moves the lobby button to local x 110.
                Vector3 lobbyBtnPos = m_LobbyBtn.gameObject.transform.localPosition; 
                lobbyBtnPos.x = 110;
                m_LobbyBtn.gameObject.transform.localPosition = lobbyBtnPos;
            }
        }

        public void ClickBackToLobbyBtn()
        {
            PlayButtonClickSound();

            // In the FISH_HUNTER state the controller returns to the PK lobby; in any other state
            // the window closes and the tower resets.
            if (DragonCtrl.State == DragonCtrl.DragonState.FISH_HUNTER)
            {
                FHPKTourCtrl.Instance.BackToPKLobby();
            }
            else
            {
                OnClickCloseWindow();
                m_RoundTower.ResetTower();

                // After the final round, the win and fireworks sounds stop and lobby music starts.
                if (m_round == 10)      //Final Round勝利並返回時
                {
                    FHPKTourCtrl.Instance.StopSound(PKTourDefine.SOUND.RESULT_WIN_R10);
                    FHPKTourCtrl.Instance.StopSound(PKTourDefine.SOUND.RESULT_WIN_R10_FIREWORKS);
                    FHPKTourCtrl.Instance.PlayMusic(PKTourDefine.BGM.PK_LOBBY);
                }
            }
            Debug.LogWarning("ClickBackToLobbyBtn");
        }

        public void ClickGetPrize()
        {
            // Resets the tower, closes the window and opens CollectPrize with the battle ID, round
            // and total prize, e.g. round 3 with prize 5000.
            m_RoundTower.ResetTower();
            OnClickCloseWindow();
            JSON chooseCouponJ = new JSON();
            chooseCouponJ["battle_id"] = m_strBattleID;
            chooseCouponJ["round"] = m_round;
            chooseCouponJ["prize"] = m_TotalPrize;
            FHPKTourWindowHandler.Instance.OpenMsg("CollectPrize", chooseCouponJ);
            Debug.LogWarning("ClickGetPrize");
        }

        public void ClickNextRoundBtn()
        {
            PlayButtonClickSound();
            // The battle ID from the last SetData identifies which battle to continue.
            FHPKTourCtrl.Instance.NextRound(m_strBattleID);
            Debug.LogWarning("ClickNextRoundBtn");
        }

        private void PlayButtonClickSound()
        {
            FHPKTourCtrl.Instance.PlaySound(PKTourDefine.SOUND.BUTTON_CLICK);
        }

        public void OnFinalWinnerAnimationFinished()
        {
            // Plays the text sound, then shows the final round on the tower.
            FHPKTourCtrl.Instance.PlaySound(PKTourDefine.SOUND.TEXT_BACK);
            m_RoundTower.ShowFinalRound();
        }

        public void OnWinnerAnimationFinished()
        {
            // Moves the tower display to the round from the last SetData.
            m_RoundTower.ShowNowRound(m_round);
        }
        private void SetCountryFlag(UISprite _countryFlag, string _flagCode)
        {
            // A null flag sprite is skipped; the sprite name comes from FlagCtrl by country code.
            if (_countryFlag != null)
            {
                _countryFlag.spriteName = FlagCtrl.Instance.GetFlagFileNameBykey(_flagCode);
            }
        }
    }
}
