/*
 * Shows the prize-collect window for a battle round. On open it reads the battle ID, round and
 * prize from the window data, shows fireworks and a coin fountain only for round 10, formats the
 * prize and starts a matching sound. Collecting passes the battle ID and the coin object's
 * transform to the controller, then closes after 1.5 seconds, stopping the sound that was chosen
 * on open.
 */
using UnityEngine;

namespace PKTournament
{
    public class FHPKTourWindowCollect : PKTourMsgBase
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

            if(m_round == 10)
            {
                m_Firework.SetActive(true);
                m_CoinFountain.SetActive(true);
            }
            else
            {
                m_Firework.SetActive(false);
                m_CoinFountain.SetActive(false);
            }

            // N0 gives grouped digits with no decimals; e.g. 1234567.6 shows as 1,234,568 under a
            // culture that groups with commas.
            m_PrizrUI.text= string.Format("{0:N0}", m_Prize);

            PlayWindowSound(m_round);
        }

        public void ClickGetPrize()
        {
            FHPKTourCtrl.Instance.GetPrize(m_strBattleID, m_CoinGO.transform);
            // Invoke calls the method by its name string, so renaming CloseWindow would silently
            // break the delayed close.
            Invoke("CloseWindow", 1.5f);
        }

        private void CloseWindow()
        {
            // Round 10 stopped the background music on open, so closing restores the lobby music
            // and refreshes the lobby's winner list when a lobby exists.
            if (m_round == 10)
            {
                FHPKTourCtrl.Instance.StopSound(PKTourDefine.SOUND.COLLECT_WINNER);
                FHPKTourCtrl.Instance.PlayMusic(PKTourDefine.BGM.PK_LOBBY);

                if (FHPKTourLobby.Instance != null)
                {
                    FHPKTourLobby.Instance.ForceUpdateWinnerList();
                }
            }
            else
            {
                FHPKTourCtrl.Instance.StopSound(PKTourDefine.SOUND.COLLECT_NORMALWIN);
            }

            OnClose();
        }

        private void PlayWindowSound(int _round)
        {
            if (_round == 10)
            {
                // Music and the round-10 result sounds are stopped first so only the winner
                // collect sound plays.
                FHPKTourCtrl.Instance.StopMusic();
                FHPKTourCtrl.Instance.StopSound(PKTourDefine.SOUND.RESULT_WIN_R10);
                FHPKTourCtrl.Instance.StopSound(PKTourDefine.SOUND.RESULT_WIN_R10_FIREWORKS);
                FHPKTourCtrl.Instance.PlaySound(PKTourDefine.SOUND.COLLECT_WINNER, true);
            }
            else
            {
                FHPKTourCtrl.Instance.PlaySound(PKTourDefine.SOUND.COLLECT_NORMALWIN, false);
            }
        }
    }
}
