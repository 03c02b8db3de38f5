/*
 * Shows the result of an unfinished PK round with the same labels as the tie window, but with no
 * battle id and no replay. SetData fills both players' scores, names and pictures plus the round
 * and accumulated prize, and shows any negative score as 0. UpdateOppoScore changes the opponent's
 * score after the window is open, using the same clamp.
 */
using UnityEngine;

namespace PKTournament
{
    public class PKTourWindowUnfinish : PKTourResultWindow
    {
        public UILabel m_MyScoreUI;
        public UILabel m_MyNameUI;
        public UserFBPic m_MyFBPic;

        public UILabel m_OppoScoreUI;
        public UILabel m_OppoNameUI;
        public UserFBPic m_OppoFBPic;

        public UILabel m_RoundUI;
        public UILabel m_AccuPrizeUI;

        public PKTourRoundTower m_RoundTower;

        private double m_MyScore;
        private string m_MyName;
        private string m_strMyThirdPartyID;
        private ThirdPartyType m_MyThirdPartyType;
        private string m_strMyThirdPartyPicUrl;

        private double m_OppoScore;
        private string m_OppoName;
        private string m_strOppoThirdPartyID;
        private ThirdPartyType m_OppoThirdPartyType;
        private string m_strOppoThirdPartyPicUrl;

        private int m_round;
        private double m_AccuPrize;

        private JSON m_data;

        public override void InitData()
        {
            m_type = "UnfinishResult";
        }

        /// <summary>
        /// Each profile picture is reset to its default image before being given the parsed
        /// third-party type, id and URL from its JSON block.
        /// </summary>
        public override void SetData(JSON _data)
        {
            m_data = _data;

            m_MyScore = m_data.ToDouble("player_score");
            m_MyFBPic.SetDefaultPictureVisible(true);
            m_MyFBPic.SetUserPictureVisible(false);

            m_OppoFBPic.SetDefaultPictureVisible(true);
            m_OppoFBPic.SetUserPictureVisible(false);

            JSON MyInfo = m_data.ToJSON("user_info");
            JSON tpMyInfo = MyInfo.ToJSON("third_party_info");
            BaseFunc.ThirdPartyDataParse(tpMyInfo, ref m_MyThirdPartyType, ref m_strMyThirdPartyID, ref m_strMyThirdPartyPicUrl);

            m_MyFBPic.SetUserPic(m_strMyThirdPartyID, m_MyThirdPartyType, m_strMyThirdPartyPicUrl, true, true);
            m_MyName = MyInfo.ToString("nickname");
            m_OppoScore = m_data.ToDouble("opponent_score");
            NobodyPic nobodyPic = m_OppoFBPic.GetComponentInChildren<NobodyPic>();

            JSON OppoInfo = m_data.ToJSON("opponent_user_info");
            JSON tpOppoInfo = OppoInfo.ToJSON("third_party_info");
            BaseFunc.ThirdPartyDataParse(tpOppoInfo, ref m_OppoThirdPartyType, ref m_strOppoThirdPartyID, ref m_strOppoThirdPartyPicUrl);

            m_OppoFBPic.SetUserPic(m_strOppoThirdPartyID, m_OppoThirdPartyType, m_strOppoThirdPartyPicUrl, true, true);
            m_OppoName = OppoInfo.ToString("nickname");
            m_round = m_data.ToInt("round_no");
            m_AccuPrize = m_data.ToDouble("pre_prize");

            m_RoundTower.SetRoundLayer(m_round);
            // A negative score is shown as 0 rather than as a minus value, e.g. -1 shows "0" while
            // 1500 shows 1,500 under en-US.
            if (m_MyScore >= 0)
            {
                m_MyScoreUI.text = string.Format("{0:N0}", m_MyScore);
            }
            else
            {
                m_MyScoreUI.text = "0";
            }
            
            m_MyNameUI.text = m_MyName;

            if (m_OppoScore >= 0)
            {
                m_OppoScoreUI.text = string.Format("{0:N0}", m_OppoScore);
            }
            else
            {
                m_OppoScoreUI.text = "0";
            }
            
            m_OppoNameUI.text = m_OppoName;

            m_RoundUI.text = m_round.ToString();
            m_AccuPrizeUI.text = string.Format("{0:N0}", m_AccuPrize);
        }

        /// <summary>
        /// Closes in place when the game is already in the tournament lobby state; from any other
        /// state the controller is asked to go to the PK lobby, if one exists.
        /// </summary>
        public void ClickBackToLobbyBtn()
        {
            PlayButtonClickSound();
            if (DragonCtrl.State == DragonCtrl.DragonState.PK_TOURNAMENT_LOBBY)
            {
                OnClickCloseWindow();
            }
            else
            {
                if (PKTourCtrl.Instance != null)
                    PKTourCtrl.Instance.ToPKLobby();
            }
        }

        private void PlayButtonClickSound()
        {
            PKTourCtrl.Instance.PlaySound(PKTourDefine.SOUND.BUTTON_CLICK, false);
        }

        /// <summary>
        /// Stores and redraws the opponent score with the same negative-to-0 rule as SetData; the
        /// opponent's name and picture are left unchanged.
        /// </summary>
        public void UpdateOppoScore(double dScore)
        {
            m_OppoScore = dScore;
            if (m_OppoScore >= 0)
            {
                m_OppoScoreUI.text = string.Format("{0:N0}", m_OppoScore);
            }
            else
            {
                m_OppoScoreUI.text = "0";
            }
        }

    }
}
