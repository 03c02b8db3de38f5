/*
 * Shows a battle result by choosing one of several child result windows and playing a matching
 * sound. OnOpenWindowEvent reads opponent_done, player_win_result and round_no from the data
 * stored by SetOpen. GetWindowType maps these to a type name, and only the window whose
 * GetResultType equals that name is activated and given the data.
 */
namespace PKTournament
{
    using UnityEngine;

    public class PKTourMsgBattleResult : PKTourMsgBase
    {
        public PKTourResultWindow[] m_Window;

        AudioCtrlManager m_AudioMgr;
        
        /// <summary>
        /// Hiding every window at Awake ensures that the open event later shows only the chosen
        /// one.
        /// </summary>
        private void Awake()
        {
            foreach (PKTourResultWindow wnd in m_Window)
            {
                wnd.gameObject.SetActive(false);
            }
        }
        
        public void PlayOpenWindowSound( string _winName, int _round)
        {
            m_AudioMgr = PKTourCtrl.Instance.GetAudioManager();
            
            if (_winName == "LoseResult")
            {
                PKTourCtrl.Instance.PlaySound(PKTourDefine.SOUND.RESULT_LOSE, false);
            }
            else if (_winName == "WinResult")
            {
                // Rounds up to 9 play the normal win sound. From round 10 on, the music stops and
                // the R10 sounds play instead.
                if (_round <= 9)
                {
                    PKTourCtrl.Instance.PlaySound(PKTourDefine.SOUND.RESULT_WIN, false);
                }
                else
                {
                    PKTourCtrl.Instance.StopMusic();
                    PKTourCtrl.Instance.PlaySound(PKTourDefine.SOUND.RESULT_WIN_R10, true);
                    PKTourCtrl.Instance.PlaySound(PKTourDefine.SOUND.RESULT_WIN_R10_PLAYER_IN, false);
                }
            }
            else if(_winName == "TieResult")
            {
                PKTourCtrl.Instance.PlaySound(PKTourDefine.SOUND.RESULT_TIE, false);
            }
            else if (_winName == "UnfinishResult")
            {
                // An unfinished result reuses the tie sound.
                PKTourCtrl.Instance.PlaySound(PKTourDefine.SOUND.RESULT_TIE, false);
            }
        }

        public override void OnOpenWindowEvent()
        {
            gameObject.SetActive(true);

            bool isOpponentDone = m_data.ToBoolean("opponent_done");

            // 玩家是否過關(0輸 1贏 2平)
            int iPlayerResult = m_data.ToInt("player_win_result");

            // 回合數
            int iRoundNo = m_data.ToInt("round_no");

            
            // 出現小局面
            string strWindowType = GetWindowType(isOpponentDone, iPlayerResult);
            for (int i = 0; i < m_Window.Length; i++)
            {
                if (m_Window[i].GetResultType() == strWindowType)
                {
                    m_Window[i].SetObjActive(true);
                    
                    // 播放音效
                    PlayOpenWindowSound(strWindowType, iRoundNo);
                    
                    m_Window[i].SetData(m_data);
                }
                else
                {
                    m_Window[i].SetObjActive(false);
                }
            }
        }

        /// <summary>
        /// If the opponent is done but the result is outside 0 to 2, the method returns an empty
        /// string, no window matches, and all windows stay hidden.
        /// </summary>
        string GetWindowType(bool isOpponentDone, int PlayerResult)
        {
            string strType = string.Empty;

            
            if (isOpponentDone)
            {
                if (PlayerResult == 0)
                    strType = "LoseResult";
                else if (PlayerResult == 1)
                    strType = "WinResult";
                else if (PlayerResult == 2)
                    strType = "TieResult";
            }
            else
            {
                strType = "UnfinishResult";
            }
            
            return strType;
        }
    }
}
