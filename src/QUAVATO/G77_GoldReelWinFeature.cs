/*
 * Plays the win presentation for gold reels. ParseRequest counts the reels flagged 1 to choose a
 * style. Three reels show the effect at once; four or five first wait for an alarm sound in a
 * coroutine, and five also starts the jackpot pool award animation beforehand. ShowWinEffect plays
 * the style's sound with the music lowered, positions and activates the style's effect object, and
 * sets its text. The feature ends when OnWinShowComplete runs, which recounts the pools, hides the
 * effect and calls Finish.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using QUAVATO.SlotGameEx;

namespace QUAVATO
{
    public class G77_GoldReelWinFeature : FeatureRemoteEx
    {
        #region Controller
        [Header("Controller")]
        [SerializeField]
        private G77_FreeGame m_FreeGame;
        [SerializeField]
        private G77_SymbolShowCtrl m_SymbolShowCtrl;
        [SerializeField]
        private UGUI_WheelBlockControllerEx m_WheelCtrl;
        [SerializeField]
        private InGameJackpotPoolsCtrl m_JackpotPoolCtrl;
        [SerializeField]
        private G77_JackpotBall m_JackpotBall;
        #endregion

        #region Win Animation Control
        [SerializeField]
        private GameObject[] m_WinEffectAry;
        [SerializeField]
        private Animator[] m_WinAnimatorAry;
        [SerializeField]
        private Text[] m_WinTextAry;

        /// <summary>
        /// Index into m_WinEffectAry, m_WinAnimatorAry and m_WinTextAry; -1 means no style was
        /// chosen.
        /// </summary>
        private int m_WinStyle;//0:3reel連線,1:4Reel,2:5reel
        private double m_Award;
        private int m_JpCount;
        #endregion

        #region  BoardAlarm
        private bool m_IsPlayAlarmComplete;
        private Coroutine m_Coroutine;
        /// <summary>
        /// Built once in Awake and reused. It polls m_IsPlayAlarmComplete, which the alarm sound's
        /// completion callback sets.
        /// </summary>
        private WaitUntil m_WaitUntil;
        #endregion

        private void Awake()
        {
            for(int i = 0, iMax = m_WinEffectAry.Length; i < iMax; i++)
            {
                m_WinEffectAry[i].SetActive(false);
            }

            m_WaitUntil = new WaitUntil(() => m_IsPlayAlarmComplete);
        }

        private void OnDestroy()
        {
            if(m_Coroutine != null)
            {
                StopCoroutine(m_Coroutine);
            }
        }

        /// <summary>
        /// Feature Start
        /// </summary>
        public override void StartFeature()
        {
            m_SymbolShowCtrl.HideAllAnimaPrefab();
        }

        /// <summary>
        /// 攔截連線條件
        /// </summary>
        /// <param name="DataArg"></param>
        /// <param name="ResultAry"></param>
        /// <returns></returns>
        public override bool PlayFeature(FeatureData DataArg, List<short[]> ResultAry)
        {
            IsPlaying = true;

            m_Data = DataArg;

            JSON SymbolJsonAry = DataArg.Value as JSON;

            SlotGDK.Instance.Event_ActiveSpinBtn.Invoke(true);

            ParseRequest(SymbolJsonAry);

            return true;
        }

        public override void PlayEnding()
        {
        }


        #region ParseRequest
        /// <summary>
        /// 特殊狀態的連線結果解析
        /// </summary>
        /// <param name="JsonData"></param>
        public void ParseRequest(JSON JsonData)
        {
            // 特殊玩法獎勵
            int[] ReelAry = JsonData.ToArray<int>("0");
            // Keys "0" to "3" hold the reel flags, the total win written into the effect text, the
            // award passed to the win animation, and the count later given to the jackpot ball.
            double WinValue_Total = JsonData.ToDouble("1");
            m_Award = JsonData.ToDouble("2");
            m_JpCount = JsonData.ToInt("3");

            m_WinStyle = -1;
            int StartReel = 0;
            int Count = 0;
            // Count is the number of reels flagged 1 and StartReel is the first of them; the
            // flagged reels need not be adjacent. Example: [0,1,1,1,0] gives Count 3 and StartReel
            // 1.
            for (int i = 0, iMax = ReelAry.Length; i < iMax; i++)
            {
                if (ReelAry[i] == 1)
                {
                    Count++;
                    if (Count == 1)
                    {
                        StartReel = i;
                    }
                }
            }

            // Style 0, 3連線
            if (Count == 3)
            {
                m_WinStyle = 0;
                // Moves to the reel after the first flagged one. For [0,1,1,1,0] the effect is
                // placed on reel 2, the middle of the three.
                StartReel++;

                ShowWinEffect(StartReel, WinValue_Total);
            }
            else if (Count > 3)
            {
                // Style 1, 4連線
                if (Count == 4)
                {
                    m_WinStyle = 1;
                    StartReel++;
                }
                else if(Count == 5)
                {
                    m_WinStyle = 2;
                    // Five flags put the effect on reel 2 whatever StartReel was.
                    StartReel = 2;

                    // 贏得JP時，先執行JP Pool的動畫
                    m_JackpotPoolCtrl.PlayerGetJackpotAward(4, WinValue_Total);
                }

                // Reached for four or more flags. With more than five the style stays -1, so after
                // the alarm ShowWinEffect does nothing. Counts below three start nothing here.
                m_Coroutine = StartCoroutine(DoWaitForAlarmToShow(StartReel, WinValue_Total));
            }
        }
        #endregion

        #region ShowWinEffect
        private void ShowWinEffect(int StartReel, double WinValue)
        {
            if(m_WinStyle > -1)
            {
                if (m_WinStyle == 0)
                {
                    Play3ReelsWinAudio();
                }
                else if (m_WinStyle == 1)
                {
                    Play4ReelsWinAudio();
                }
                else if (m_WinStyle == 2)
                {
                    Play5ReelsWinAudio();
                }

                GameObject ShowObj = m_WinEffectAry[m_WinStyle];
                // Only x is taken from the reel's local position; the effect keeps its own y.
                ShowObj.transform.localPosition = new Vector3(m_WheelCtrl.WheelAry[StartReel].transform.localPosition.x, ShowObj.transform.localPosition.y);
                ShowObj.gameObject.SetActive(true);

                // 特效做不同的方向播放
                if (m_WinStyle == 1)
                {
                    // For four reels the direction follows the start reel: [1,1,1,1,0] gives
                    // StartReel 1 and IsRight false, while [0,1,1,1,1] gives 2 and true.
                    m_WinAnimatorAry[1].SetBool("IsRight", StartReel >= 2);
                }

                m_WinTextAry[m_WinStyle].text = SlotBaseFunc.ScoreAbbr(WinValue, 1);

                // The separate win animation runs only for a positive award from key "2", with 2f
                // as its second argument.
                if(m_Award > 0f)
                {
                    SlotGDK.Instance.Event_ShowWinAnim.Invoke(m_Award, 2f);
                }
            }

        }

        private IEnumerator DoWaitForAlarmToShow(int StartReel, double WinValue)
        {
            // The flag is cleared before the sound is played, so the wait holds until this alarm's
            // completion callback sets it.
            m_IsPlayAlarmComplete = false;

            PlayAlarmAudio();

            // 等待警報音顯示完成
            yield return m_WaitUntil;

            ShowWinEffect(StartReel, WinValue);
        }
        #endregion

        private void FeatureWinEnd()
        {
            // m_WinStyle must still hold 0–2 from ParseRequest; -1 would be out of range for the
            // array.
            m_WinEffectAry[m_WinStyle].gameObject.SetActive(false);
            Finish();
        }

        public void OnWinShowNeedExit()
        {
            m_JackpotBall.SetTextValue(m_JpCount);
        }

        /// <summary>
        /// 贏得jp結算完成
        /// </summary>
        public void OnWinShowComplete()
        {
            // The pool counters restart before the effect is hidden and Finish ends the feature.
            m_JackpotPoolCtrl.AllPoolCounter();

            FeatureWinEnd();
        }

        #region Audios
        private void Play3ReelsWinAudio()
        {
            StopBGM();

            SlotAudioManager.Instance.PlayOnce("77_golden_small", PlayMainGameMusic, true);
        }

        private void Play4ReelsWinAudio()
        {
            StopBGM();

            SlotAudioManager.Instance.PlayOnce("77_golden_4reels_jp", PlayMainGameMusic, true);
        }

        private void Play5ReelsWinAudio()
        {
            StopBGM();

            SlotAudioManager.Instance.PlayOnce("77_golden_5reels_jp", PlayMainGameMusic, true);
        }

        private void StopBGM()
        {
            // Lowers rather than stops the music: the main game BGM and the free game BGM are both
            // brought down with 0.2. PlayMainGameMusic, passed as each win sound's completion
            // callback, raises them again.
            MainGameHostEx.MonoRef.SetMainGameBGMLower(0.2f);
            m_FreeGame.TweenBGMLower(0.2f);
        }

        private void PlayMainGameMusic()
        {
            MainGameHostEx.MonoRef.PlayMainGameBGM();
            m_FreeGame.TweenBGMHigher(0.2f);
        }

        private void PlayAlarmAudio()
        {
            SlotAudioManager.Instance.PlayOnce("bingo_alarm", () => m_IsPlayAlarmComplete = true, true);
        }
        #endregion

    }
}
