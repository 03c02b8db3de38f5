/*
 * Shows a prize-collection message. On open it reads the battle id, round and prize from the
 * window data and shows the prize. When the round is 10 it turns on the firework and coin
 * fountain, stops the music and plays the winner sound. Clicking collect asks the controller for
 * the prize, then closes 1.5 seconds later after stopping the sound it started.
 */
using UnityEngine;

namespace PKTournament
{
    public class PKTourWindowCollect : PKTourMsgBase
    {
        public UILabel m_PrizrUI;

        public GameObject m_CoinGO;
        public GameObject m_Firework;
        public GameObject m_CoinFountain;

        private string m_strBattleID;
        private int m_round;
        private double m_Prize;

        public override void OnOpenWindowEvent()
        {
            base.OnOpenWindowEvent();

            m_strBattleID = m_data.ToString("battle_id");
            m_round = m_data.ToInt("round");
            m_Prize = m_data.ToDouble("prize");

            // Both effects are set in each branch, so a reused window never keeps them from an
            // earlier round-10 open.
            if (m_round == 10)
            {
                m_Firework.SetActive(true);
                m_CoinFountain.SetActive(true);
            }
            else
            {
                m_Firework.SetActive(false);
                m_CoinFountain.SetActive(false);
            }

            // N0 rounds to a whole number with the current culture's group separators, e.g.
            // 1234567.8 shows as 1,234,568 under en-US.
            m_PrizrUI.text = string.Format("{0:N0}", m_Prize);

            PlayWindowSound(m_round);
        }

        public void ClickGetPrize()
        {
            PKTourCtrl.Instance.GetPrize(m_strBattleID, m_CoinGO.transform);
            // Invoke finds CloseWindow by its name string, so renaming that method silently stops
            // the delayed close.
            Invoke("CloseWindow", 1.5f);
        }

        /// <summary>
        /// Stops the sound PlayWindowSound chose for this round. In round 10 it also brings back
        /// the lobby music stopped on open, and refreshes the winner list when a lobby instance
        /// exists.
        /// </summary>
        private void CloseWindow()
        {
            if (m_round == 10)
            {
                PKTourCtrl.Instance.StopSound(PKTourDefine.SOUND.COLLECT_WINNER);
                PKTourCtrl.Instance.PlayMusic(PKTourDefine.BGM.PK_LOBBY);
                if (PKTourLobby.Instance != null)
                {
                    PKTourLobby.Instance.ForceUpdateWinnerList();
                }
            }
            else
            {
                PKTourCtrl.Instance.StopSound(PKTourDefine.SOUND.COLLECT_NORMALWIN);
            }
            OnClose();
        }

        private void PlayWindowSound(int _round)
        {
            if (_round == 10)
            {
                PKTourCtrl.Instance.StopMusic();
                PKTourCtrl.Instance.StopSound(PKTourDefine.SOUND.RESULT_WIN_R10);
                PKTourCtrl.Instance.PlaySound(PKTourDefine.SOUND.COLLECT_WINNER, true);
            }
            else
            {
                PKTourCtrl.Instance.PlaySound(PKTourDefine.SOUND.COLLECT_NORMALWIN, false);
            }
        }


    }
}
