/*
 * Fills the result window for an unfinished PK round with both players' scores, names and
 * pictures, the round number and the accumulated prize, all read from the JSON passed to SetData.
 * main_player_position decides whether the server's player or opponent fields go on the left, and
 * which side gets the undone marker. Player pictures and names load only on the first SetData
 * after the window opens; m_bIsPlayerInfoSet blocks reloading until ClickBackToLobbyBtn clears it.
 * UpdateOppoScore lets the right-hand score be refreshed between SetData calls.
 */
using UnityEngine;

using DG.Tweening;

namespace PKTournament
{
    public class FHPKTourWindowUnfinish : PKTourResultWindow
    {
        public UILabel m_MyScoreUI;             //我的分數
        public UILabel m_MyNameUI;              //我的名稱顯示
        public UserFBPic m_MyFBPic;         //玩家大頭貼
        public GameObject m_LeftUndone;         //左邊我是失敗者

        public UILabel m_OppoScoreUI;       //對手分數
        public UILabel m_OppoNameUI;        //對手名稱顯示
        public UserFBPic m_OppoFBPic;       //對手大頭貼
        public GameObject m_RightUndone;        //右邊對手是失敗者

        public UILabel m_RoundUI;               //第幾回合
        public UILabel m_AccuPrizeUI;           //累積獎金
        public PKTourRoundTower m_RoundTower;   //關卡佈景

        private int m_iMainPlayerPosition = 0;               //我是哪一位玩家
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
        private int m_round;                    //第幾回合
        private double m_AccuPrize;             //累積獎金

        /// <summary>
        /// Set at the end of SetData and cleared in ClickBackToLobbyBtn, so repeated SetData calls
        /// refresh only scores, markers, round and prize.
        /// </summary>
        private bool m_bIsPlayerInfoSet = false;
        private JSON m_data = null;

        public FHPKTourWindowUnfinish() { }

        #region override
        public override void InitData() { m_type = "UnfinishResult"; }

        public override void SetData(JSON _data)
        {
            m_data = _data;

            if (m_bIsPlayerInfoSet == false)
            {
                // Pictures start on the default avatar until SetUserPic supplies the user's own.
                m_MyFBPic.SetDefaultPictureVisible(true);
                m_MyFBPic.SetUserPictureVisible(false);
                m_OppoFBPic.SetDefaultPictureVisible(true);
                m_OppoFBPic.SetUserPictureVisible(false);
            }

            // A missing key counts as position 0.
            if (m_data.fields.ContainsKey("main_player_position") == true )
            {
                m_iMainPlayerPosition = m_data.ToInt("main_player_position");
            }
            else
            {
                m_iMainPlayerPosition = 0;  //預設在左邊
            }
            
            // Position 0 puts user_info and player_score on the left and marks the right side
            // undone; any other value swaps both sides and marks the left.
            if (m_iMainPlayerPosition == 0)
            {
                m_MyScore = m_data.ToDouble("player_score");
                m_OppoScore = m_data.ToDouble("opponent_score");
                if (m_bIsPlayerInfoSet == false)
                {
                    SetLeftPlayerData(m_data.ToJSON("user_info"));
                    SetRightPlayerData(m_data.ToJSON("opponent_user_info"));
                }
                m_LeftUndone.SetActive(false);
                m_RightUndone.SetActive(true);
            }
            else
            {
                m_MyScore = m_data.ToDouble("opponent_score");
                m_OppoScore = m_data.ToDouble("player_score");
                if (m_bIsPlayerInfoSet == false)
                {
                    SetLeftPlayerData(m_data.ToJSON("opponent_user_info"));
                    SetRightPlayerData(m_data.ToJSON("user_info"));
                }
                m_LeftUndone.SetActive(true);
                m_RightUndone.SetActive(false);
            }

            // Negative scores display as "0"; e.g. 12500 shows as 12,500 under comma grouping.
            if (m_MyScore >= 0)
                m_MyScoreUI.text = string.Format("{0:N0}", m_MyScore);
            else
                m_MyScoreUI.text = "0";

            if (m_OppoScore >= 0)
                m_OppoScoreUI.text = string.Format("{0:N0}", m_OppoScore);
            else
                m_OppoScoreUI.text = "0";

            m_round = m_data.ToInt("round_no");

            m_AccuPrize = m_data.ToDouble("pre_prize");

            // The round number also picks the tower layer shown.
            m_RoundTower.SetRoundLayer(m_round);
            m_RoundUI.text = m_round.ToString();
            m_AccuPrizeUI.text = string.Format("{0:N0}", m_AccuPrize);
            m_bIsPlayerInfoSet = true;
        }
        #endregion


        private void SetLeftPlayerData(JSON playerInfo)
        {
            JSON thirdPartyInfoJ = playerInfo.ToJSON("third_party_info");
            // Fills the left side's third-party type, ID and picture URL in place; SetUserPic then
            // uses them.
            BaseFunc.ThirdPartyDataParse(thirdPartyInfoJ, 
                ref m_MyThirdPartyType,
                ref m_strMyThirdPartyID,
                ref m_strMyThirdPartyPicUrl);

            m_MyFBPic.SetUserPic(m_strMyThirdPartyID, m_MyThirdPartyType, m_strMyThirdPartyPicUrl, true, true);
            m_MyName = playerInfo.ToString("nickname");
            m_MyNameUI.text = m_MyName;
        }

        private void SetRightPlayerData(JSON playerInfo)
        {
            JSON thirdPartyInfoJ = playerInfo.ToJSON("third_party_info");
            BaseFunc.ThirdPartyDataParse(thirdPartyInfoJ,
                ref m_OppoThirdPartyType,
                ref m_strOppoThirdPartyID,
                ref m_strOppoThirdPartyPicUrl);

            m_OppoFBPic.SetUserPic(m_strOppoThirdPartyID, m_OppoThirdPartyType, m_strOppoThirdPartyPicUrl, true, true);
            m_OppoName = playerInfo.ToString("nickname");
            m_OppoNameUI.text = m_OppoName;
        }

        public void ClickBackToLobbyBtn()
        {
            PlayButtonClickSound();

            // In the tournament lobby state only this window closes; in other states the
            // controller takes the player back to the PK lobby.
            if (DragonCtrl.State == DragonCtrl.DragonState.FISH_HUNTER_PK_TOURNAMENT_LOBBY)
            {
                OnClickCloseWindow();
            }
            else
            {
                FHPKTourCtrl.Instance.BackToPKLobby();
            }

            // Lets the next SetData load player pictures and names again.
            m_bIsPlayerInfoSet = false;
            Debug.LogWarning("ClickBackToLobbyBtn");
        }

        private void PlayButtonClickSound()
        {
            FHPKTourCtrl.Instance.PlaySound(PKTourDefine.SOUND.BUTTON_CLICK);
        }

        /// <summary>
        /// Applies the same negative-to-"0" rule as SetData to the right-hand score.
        /// </summary>
        public void UpdateOppoScore(double dScore)
        {
            m_OppoScore = dScore;
            if (m_OppoScore >= 0)
                m_OppoScoreUI.text = string.Format("{0:N0}", m_OppoScore);
            else
                m_OppoScoreUI.text = "0";
        }
    }
}
