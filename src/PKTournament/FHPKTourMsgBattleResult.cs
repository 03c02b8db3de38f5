/*
 * Shows the battle-result window that matches the server's outcome and plays its opening sound.
 * OnOpenWindowEvent reads m_data, picks a result name with GetWindowType, shows the m_Window entry
 * whose GetResultType matches that name and hides all the others.
 */
using UnityEngine;

namespace PKTournament
{
    // 結果視窗 & 功能
    public class FHPKTourMsgBattleResult : PKTourMsgBase
    {
        [SerializeField]
        public PKTourResultWindow[] m_Window;

        private AudioCtrlManager m_AudioMgr;

        public Rect m_TestBtnRect = new Rect(0, 80, 100, 40);

        #region UnityMethod
        /// <summary>
        /// All result windows start hidden, so OnOpenWindowEvent can tell when a window opens for
        /// the first time.
        /// </summary>
        private void Awake()
        {
            foreach (PKTourResultWindow w in m_Window)
            {
                w.gameObject.SetActive(false);
            }
        }
        #endregion

        /// <summary>
        /// Win sounds depend on the round: rounds up to 9 play the plain win sound, and from round
        /// 10 the music stops and three R10 sounds play, the first two with true as the second
        /// argument. UnfinishResult reuses the tie sound.
        /// </summary>
        public void PlayOpenWindowSound(string _winName, int _round)
        {
            m_AudioMgr = FHPKTourCtrl.Instance.GetAudioManager();
            if (_winName == "LoseResult")
            {
                FHPKTourCtrl.Instance.PlaySound(PKTourDefine.SOUND.RESULT_LOSE, false);
            }
            else if (_winName == "WinResult")
            {
                if (_round <= 9)
                    FHPKTourCtrl.Instance.PlaySound(PKTourDefine.SOUND.RESULT_WIN, false);
                else
                {
                    FHPKTourCtrl.Instance.StopMusic();
                    FHPKTourCtrl.Instance.PlaySound(PKTourDefine.SOUND.RESULT_WIN_R10, true);
                    FHPKTourCtrl.Instance.PlaySound(PKTourDefine.SOUND.RESULT_WIN_R10_FIREWORKS, true);
                    FHPKTourCtrl.Instance.PlaySound(PKTourDefine.SOUND.RESULT_WIN_R10_PLAYER_IN, false);
                }
            }
            else if (_winName == "TieResult")
            {
                FHPKTourCtrl.Instance.PlaySound(PKTourDefine.SOUND.RESULT_TIE, false);
            }
            else if (_winName == "UnfinishResult")
            {
                FHPKTourCtrl.Instance.PlaySound(PKTourDefine.SOUND.RESULT_TIE, false);
            }
        }

        #region Event

        #region -- OpenWindows --
        public override void OnOpenWindowEvent()
        {
            // 重開Active

            base.gameObject.SetActive(true);

            // opponent_done and player_win_result choose the window; round_no only affects the win
            // sound.
            bool isOpponentDone = m_data.ToBoolean("opponent_done");
            int PlayerWinResult = m_data.ToInt("player_win_result");
            int round_no = m_data.ToInt("round_no");
            string winName = GetWindowType(isOpponentDone, PlayerWinResult);

            // 循環出要開啟的視窗
            for (int i = 0; i < m_Window.Length; i++)
            {
                if (m_Window[i].GetResultType() == winName)
                {
                    // The sound plays only when the window was not already active, but SetData
                    // runs every time, so reopening refreshes the data without replaying the
                    // sound.
                    if (!m_Window[i].gameObject.activeInHierarchy)
                    {
                        m_Window[i].SetObjActive(true);
                        PlayOpenWindowSound(winName, round_no);
                    }
                    m_Window[i].SetData(m_data);

                }
                else
                {
                    m_Window[i].SetObjActive(false);
                }
            }
        }
        #endregion
        #endregion

        #region -- Window Change --
        /// <summary>
        /// If the opponent is not done the result is UnfinishResult; otherwise 0 gives lose, 1 win
        /// and 2 tie. Any other value returns an empty string, which matches no window, so every
        /// window is hidden.
        /// </summary>
        private string GetWindowType(bool isOpponentDone, int PlayerResult)
        {
            string _winName = string.Empty;
            if (isOpponentDone)
            {
                if (PlayerResult == 0)
                {
                    _winName = "LoseResult";
                }
                else if (PlayerResult == 1)
                {
                    _winName = "WinResult";
                }
                else if (PlayerResult == 2)
                {
                    _winName = "TieResult";
                }
            }
            else
            {
                _winName = "UnfinishResult";
            }
            return _winName;
        }
        #endregion
    }
}
