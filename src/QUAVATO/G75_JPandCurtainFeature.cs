/*
 * Drives the jackpot gem-collect and curtain feature of a slot game. When the spin result arrives,
 * Event_GetSpinResult stores per-wheel gem flags, curtain values and the jackpot type and amount.
 * As each wheel stops, Event_WheelStopped moves that wheel's gems into m_GemShowList, and a
 * coroutine adds them one by one to the collect row. PlayFeature then runs the SwitchStatus state
 * machine: wait for that coroutine, play the collect and jackpot effects, show the award board
 * until it is clicked, fade it out, then reset shared state and call Finish. Some steps advance
 * only from animation events such as JpShowJPEffect and AshColor.
 */
using DG.Tweening;
using QUAVATO.SlotGameEx;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace QUAVATO
{
    [ExecuteInEditMode]
    public class G75_JPandCurtainFeature : FeatureRemoteEx
    {

        /// <summary>
        /// The numeric values double as indexes into m_JpAwardElement and as the jp_type value read
        /// from the feature data; NO_WIN (-1) indexes nothing.
        /// </summary>
        public enum JP_WIN_TYPE
        {
            NO_WIN = -1,
            GRAND = 0,
            MAJOR,
            MINOR
        }

        [SerializeField]
        private UGUI_WheelBlockControllerEx m_WheelBlockCtrl;
        [SerializeField]
        private G75_InGameJackpotCtrl m_JpCtrl;
        [SerializeField]
        private G75_WheelEx[] m_WheelAry;
        [SerializeField]
        private Animator[] m_GemCollectList;
        [SerializeField]
        private Animator[] m_GemShowList;
        [SerializeField]
        private float m_fGemShowIntervals = 0.5f;
        [SerializeField]
        private float m_fShowCollectResultTime = 0.5f;
        /// <summary>
        /// Not serialized, so the 3-second gap between SHOW_JP_EFFECT and SHOW_JP_AWARD_BOARD can
        /// be changed only here.
        /// </summary>
        private float m_fShowJPEffectTime = 3f;
        [SerializeField]
        private float m_fShowJPAwardBoardTime = 5f;
        [SerializeField]
        private float m_fBoardFadeOutTime = 0.5f;
        [SerializeField]
        private G75_CurtainCtrl m_CurtainCtrl;
        /// <summary>
        /// Indexed by (int)m_WinType throughout this class; AshColor and ClearAshColor walk indexes
        /// 0 to 2, so at least three entries are needed.
        /// </summary>
        [Header("各個等級的JP報獎用相關物件，")]
        [Header(" 0~2依序為Minor、Major、Grand。")]
        [SerializeField]
        private JP_AwardElement[] m_JpAwardElement;

        /// <summary>
        /// Next slot of m_GemCollectList to fill; DelayAppearGemCollect advances it and END resets
        /// it to 0.
        /// </summary>
        private short m_sGemCollectIndex;
        /// <summary>
        /// Handle of the running DelayAppearGemCollect pass, or null; WAIT_COLLECTING polls it and
        /// the coroutine clears it when done.
        /// </summary>
        private Coroutine m_GemShowingProcess;
        private Tween m_CloseAwardBoard;
        /// <summary>
        /// Award-board sound kept so DISAPEAR_BOARD can stop it.
        /// </summary>
        private AudioSource m_AwardBoardSound;

        /// <summary>
        /// Each wheel has one hidden row above its visible rows, so wheel row r is visible row r -
        /// 1.
        /// </summary>
        private const short TOP_INVISIBLE_SYMBOL_AMOUNT = 1;
        private const short VISIBLE_SYMBOL_AMOUNT = 6;

        public JP_WIN_TYPE m_WinType = JP_WIN_TYPE.NO_WIN;
        private double m_dThisJpWin = 0;
        /// <summary>
        /// Gray level used for R, G and B when AshColor dims the non-winning jackpot elements.
        /// </summary>
        private float m_AshConstNumber = 0.33f;
        enum Status
        {
            WAIT_COLLECTING,
            CHECK_SHOW_COLLECT_RESOULT,
            SHOW_JP_EFFECT,
            SHOW_JP_AWARD_BOARD,
            DISAPEAR_BOARD,
            END
        }


        /// <summary>
        /// One short[] of gem flags per wheel from gem_pos, where 1 marks a gem; each wheel's array
        /// is reversed in place when that wheel stops.
        /// </summary>
        private List<short[]> m_GemShowResultList = new List<short[]>();
        /// <summary>
        /// Index of the last gem revealed this spin; -1 means none, so the first gem makes it 0.
        /// </summary>
        private short m_sGemShowCount = -1;

        [Serializable]
        private class JP_AwardElement
        {
            public GameObject m_CollectAnim;
            public Animator m_JP1stAreaAnim;
            public Animator m_JP2ndAreaAnim;
            public GameObject m_JPAwardBoard;
            public Text m_JPAwardBoardNum;
            public Button m_BoardButton;
            public RectTransform m_InitPos;
            public GameObject m_ShineEffectParticle;
            public Image[] m_AshImages;
            public Text[] m_AshTexts;
            public Image m_AshBG;
            public Image[] m_TitleLightImags;
        }
        /// <summary>
        /// AshColor turns these black for non-GRAND wins, and ClearAshColor turns them back to
        /// white.
        /// </summary>
        [SerializeField]
        Image[] m_AshImgs;
        #region implemented methods
        // Use this for initialization
        void Start()
        {
            // The same subscriptions are removed in OnDestroy, so the handlers do not outlive this
            // component.
            m_WheelBlockCtrl.Event_GetSpinRequest += Event_GetSpinResult;
            m_WheelBlockCtrl.Event_AllSpin += Event_OnSpin;

            for (int i = 0; i < m_WheelAry.Length; i++)
            {
                m_WheelAry[i].Event_WheelStopped += Event_WheelStopped;
            }
        }

        void OnDestroy()
        {
            m_WheelBlockCtrl.Event_GetSpinRequest -= Event_GetSpinResult;
            m_WheelBlockCtrl.Event_AllSpin -= Event_OnSpin;

            for(int i = 0;i < m_WheelAry.Length;i++)
            {
                m_WheelAry[i].Event_WheelStopped -= Event_WheelStopped;
            }
        }

        public override void StartFeature()
        {
        }


        public override bool PlayFeature(SlotGameEx.FeatureData DataArg, List<short[]> ResultAry)
        {
            // Starts the state machine at the waiting step, so nothing is judged until the collect
            // pass for the stopped wheels has finished.
            IsPlaying = true;
            m_Data = DataArg;

            SwitchStatus(Status.WAIT_COLLECTING);
            return true;
        }

        public override void PlayEnding()
        {
        }

        #endregion
        #region private methods
        void ParseFeatureData(FeatureData DataArg)
        {
            // Keys that are absent leave the previous m_WinType and m_dThisJpWin in place.
            JSON data = (JSON)DataArg.Value;
            var gem_pos_list = (IList)data["gem_pos"];
            if (data.fields.ContainsKey("jp_type"))
            {
                m_WinType = (JP_WIN_TYPE)Convert.ToInt16(data["jp_type"]);
            }

            if (data.fields.ContainsKey("jp_win"))
            {
                m_dThisJpWin = Convert.ToDouble(data["jp_win"]);
            }

            if (m_WinType != JP_WIN_TYPE.NO_WIN)
            {
                // The win is reported to m_JpCtrl here, before any effect plays; AshColor later
                // calls PlayerGetJackpotAward with the same type and amount.
                m_JpCtrl.PlayerGetJackpotAwardButNeedKeepCount((int)m_WinType, m_dThisJpWin);
            }
        }
        #endregion


        #region switch feature status
        void SwitchStatus(Status _status)
        {
            switch (_status)
            {
                case Status.WAIT_COLLECTING:
                    // Re-checks every 0.1 s until DelayAppearGemCollect clears
                    // m_GemShowingProcess, so the collect row is complete before the result is
                    // shown.
                    if (m_GemShowingProcess == null)
                    {
                        SwitchStatus(Status.CHECK_SHOW_COLLECT_RESOULT);
                    }
                    else
                    {
                        DOVirtual.DelayedCall(0.1f, () =>
                        {
                            SwitchStatus(Status.WAIT_COLLECTING);
                        });
                    }
                    break;
                case Status.CHECK_SHOW_COLLECT_RESOULT:
                    // On a win, the final gem was held back by DelayAppearGemCollect and appears
                    // here after 1 second. The next state comes from the JpShowJPEffect animation
                    // event, not from this branch.
                    if (m_WinType > JP_WIN_TYPE.NO_WIN)
                    {
                        m_JpAwardElement[(int)m_WinType].m_CollectAnim.SetActive(true);
                        SlotAudioManager.Instance.PlayOnce("wuzetian_jp_flower", null, true);
                        for (int i = 0; i < m_GemShowList.Length; i++)
                        {
                            if (m_GemShowList[i].gameObject.activeSelf)
                            {
                                m_GemShowList[i].Play("EffectTurnning");
                            }
                        }

                        DOVirtual.DelayedCall(1f, () =>
                        {
                            
                            // m_sGemCollectIndex is where the coroutine stopped, which is the
                            // held-back gem; the check keeps it inside m_GemCollectList.
                            if (m_sGemCollectIndex < m_GemCollectList.Length)
                            {
                                m_GemCollectList[m_sGemCollectIndex].gameObject.SetActive(false);
                                // Turning the object off and on again makes its Animator start
                                // over, so Appear plays from the beginning.
                                m_GemCollectList[m_sGemCollectIndex].gameObject.SetActive(true);
                                m_GemCollectList[m_sGemCollectIndex].Play("Appear");
                            }
                            SlotAudioManager.Instance.PlayOnce("jp_collect_anime_" + ((int)m_WinType).ToString(), null, true);

                        });
                        
                    }
                    else
                    {
                        // Without a win, the revealed gems are returned to the wheels and the
                        // feature ends at once.
                        DisapearAllGemAnim();
                        SwitchStatus(Status.END);
                    }
                    break;
                case Status.SHOW_JP_EFFECT:
                    m_JpAwardElement[(int)m_WinType].m_JP1stAreaAnim.gameObject.SetActive(true);
                    m_JpAwardElement[(int)m_WinType].m_JP2ndAreaAnim.enabled = true;
                    m_JpAwardElement[(int)m_WinType].m_JP2ndAreaAnim.Play("JpTitleAppear", 0);

                    SlotAudioManager.Instance.PlayOnce("jp_win_effect", null, true);

                    DOVirtual.DelayedCall(m_fShowJPEffectTime, () =>
                    {
                        SwitchStatus(Status.SHOW_JP_AWARD_BOARD);
                    });
                    break;
                case Status.SHOW_JP_AWARD_BOARD:
                    // The GRAND amount text is scaled to 0.8 and the others to 0.65, and the text
                    // is moved back to m_InitPos on each show.
                    if (m_WinType != JP_WIN_TYPE.GRAND)
                    {
                        m_JpAwardElement[(int)m_WinType].m_JPAwardBoardNum.transform.localScale = Vector3.one * 0.65f;
                    }
                    else
                    {
                        m_JpAwardElement[(int)m_WinType].m_JPAwardBoardNum.transform.localScale = Vector3.one * 0.8f;
                    }

                    m_JpAwardElement[(int)m_WinType].m_JPAwardBoardNum.rectTransform.anchoredPosition = m_JpAwardElement[(int)m_WinType].m_InitPos.anchoredPosition;
                    // N0 rounds to a whole number and adds group separators, for example 1234567.4
                    // becomes 1,234,567 in an en-US culture.
                    m_JpAwardElement[(int)m_WinType].m_JPAwardBoardNum.text = m_dThisJpWin.ToString("N0");
                    m_JpAwardElement[(int)m_WinType].m_JPAwardBoard.SetActive(true);

                    // The board stays up until it is clicked; Event_ClickGetJPAward disables this
                    // button again and moves on to DISAPEAR_BOARD.
                    m_JpAwardElement[(int)m_WinType].m_BoardButton.enabled = true;

                    m_AwardBoardSound = SlotAudioManager.Instance.PlayOnce("jp_award_board_" + ((int)m_WinType).ToString(), null, false);

                    // The final true makes this 1.2-second delay ignore Time.timeScale.
                    DOVirtual.DelayedCall(1.2f, () =>
                    {
                        m_JpAwardElement[(int)m_WinType].m_AshTexts[0].color = new Color(1f, 1f, 1f, 0.5f);
                    }, true);
                    break;
                case Status.DISAPEAR_BOARD:
                    DisapearAllGemAnim();

                    if (m_AwardBoardSound != null)
                    {
                        SlotAudioManager.Instance.Stop(m_AwardBoardSound);
                        m_AwardBoardSound = null;
                    }

                    var _board = m_JpAwardElement[(int)m_WinType].m_JPAwardBoard;
                    // The board must carry a CanvasGroup. Its alpha tweens from 1 to 0 over
                    // m_fBoardFadeOutTime and is set back to 1 after hiding, so the next show
                    // starts opaque.
                    var _group = _board.GetComponent<CanvasGroup>();

                    DOVirtual.Float(1, 0, m_fBoardFadeOutTime, (value) =>
                    {
                        _group.alpha = value;
                    }).OnComplete
                    (() => 
                    { 
                        _board.SetActive(false);
                        _group.alpha = 1;

                        // The win animation is raised with the jackpot amount only after the fade
                        // has finished.
                        if(SlotGDK.Instance != null && SlotGDK.Instance.Event_ShowWinAnim != null)
                        {
                            SlotGDK.Instance.Event_ShowWinAnim(m_dThisJpWin, 1f);
                        }
                        SwitchStatus(Status.END);
                    });
                    break;
                case Status.END:
                    // Every award element is reset, not just the winning one. All per-spin state
                    // is cleared so the next spin starts with m_sGemShowCount at -1 and the
                    // collect index at 0.
                    for (int i = 0; i < m_JpAwardElement.Length; i++)
                    {
                        m_JpAwardElement[i].m_JP1stAreaAnim.gameObject.SetActive(false);
                        m_JpAwardElement[i].m_JP2ndAreaAnim.enabled = false;
                        m_JpAwardElement[i].m_ShineEffectParticle.SetActive(false);
                    }

                    m_sGemShowCount = -1;
                    m_sGemCollectIndex = 0;
                    m_GemShowingProcess = null;
                    m_GemShowResultList.Clear();
                    m_WinType = JP_WIN_TYPE.NO_WIN;

                    m_JpCtrl.AllPoolCounter();
                    ClearAshColor();
                    // Finish runs last, after all shared state has been reset.
                    Finish();
                    break;
            }
        }

        /// <summary>
        /// Shows collect gems from index 0 up to m_sGemShowCount, m_fGemShowIntervals apart.
        /// Event_WheelStopped can raise m_sGemShowCount while the pass runs, so gems from later
        /// wheels join the same pass.
        /// </summary>
        IEnumerator DelayAppearGemCollect()
        {
            while (m_sGemCollectIndex <= m_sGemShowCount && m_sGemCollectIndex < m_GemCollectList.Length)
            {

                // On a win, the last gem is left for CHECK_SHOW_COLLECT_RESOULT. With
                // m_sGemShowCount at 2, indexes 0 and 1 appear here, and the loop breaks at index
                // 2 because 3 > 2.
                if(m_WinType > JP_WIN_TYPE.NO_WIN
                && m_sGemCollectIndex + 1 > m_sGemShowCount)
                {
                    break;
                }

                m_GemCollectList[m_sGemCollectIndex].gameObject.SetActive(false);
                m_GemCollectList[m_sGemCollectIndex].gameObject.SetActive(true);
                m_GemCollectList[m_sGemCollectIndex].Play("Appear");
                m_sGemCollectIndex++;

                yield return new WaitForSeconds(m_fGemShowIntervals);
            }

            // Clearing the handle lets WAIT_COLLECTING proceed and lets the next wheel stop start
            // a new pass.
            m_GemShowingProcess = null;
        }

        /// <summary>
        /// Started on each spin: after one fixed update it plays Disappear on active collect gems
        /// from last to first, 0.03 s apart, then hides every element's collect animation.
        /// </summary>
        IEnumerator DelayDisappearGemCollect()
        {
            yield return new WaitForFixedUpdate();

            for (int i = m_GemCollectList.Length - 1; i >= 0; i--)
            {
                if (m_GemCollectList[i].gameObject.activeSelf)
                {
                    m_GemCollectList[i].Play("Disappear");
                    yield return new WaitForSeconds(0.03f);
                }
            }

            for (int i = 0; i < m_JpAwardElement.Length; i++)
            {
                m_JpAwardElement[i].m_CollectAnim.SetActive(false);
            }
        }

        /// <summary>
        /// 讓台面上露出來的珠寶消失
        /// </summary>
        void DisapearAllGemAnim()
        {
            for (int i = 0; i < m_GemShowList.Length; i++)
            {
                if (m_GemShowList[i].gameObject.activeSelf)
                {
                    m_GemShowList[i].gameObject.SetActive(false);

                    // Reverses the mapping in Event_WheelStopped: slot i lies on wheel i / 6 at
                    // row i % 6 + 1, so slot 7 is wheel 1, row 2.
                    G75_WheelEx _wheel = m_WheelAry[i / VISIBLE_SYMBOL_AMOUNT];
                    short _increaseIndex = (short)((i % VISIBLE_SYMBOL_AMOUNT) + TOP_INVISIBLE_SYMBOL_AMOUNT);

                    // Passes true for the row where Event_WheelStopped passed false when it moved
                    // the gem into m_GemShowList.
                    _wheel.HideorShowGem(_increaseIndex, true);
                }//if
            }//for
        }
        #endregion

        #region event methods

        public void Event_ClickGetJPAward()
        {
            // The button is disabled first, so a second click cannot start another fade.
            m_JpAwardElement[(int)m_WinType].m_BoardButton.enabled = false;
            SwitchStatus(Status.DISAPEAR_BOARD);
        }

        /// <summary>
        /// 當接收到後台回復之停輻結果
        /// </summary>
        /// <param name="_arg"></param>
        void Event_GetSpinResult(WheelBlockResultArgs _arg)
        {
            // Looks for feature key "0"; if the list has entries but none has that key, the result
            // is ignored.
            if (_arg.FeaturList.Count > 0)
            {
                FeatureData jpFeature = _arg.FeaturList.Find((value) =>
                {
                    return value.FeatureKey == "0";
                });
                if (jpFeature == null)
                {
                    return;
                }

                JSON data = (JSON)jpFeature.Value;
                var gem_pos_list = (IList)data["gem_pos"];
                // extend_pos holds one curtain value per wheel. Any value above 0 opens the
                // curtains and turns off quick stop, and Event_OnSpin turns quick stop back on.
                short[] extend = data.ToArray<short>("extend_pos");
                m_CurtainCtrl.Result = extend;

                bool IsExtend = false;
                for(int i = 0; i < extend.Length; i++)
                {
                    if(extend[i] > 0)
                    {
                        IsExtend = true;
                        break;
                    }
                }

                if (IsExtend)
                {
                    m_CurtainCtrl.OpenCurtainByAry();
                    m_WheelBlockCtrl.CanQuickStop = false;
                }

                // Rebuilt on each result. Each inner gem_pos list becomes a short[] that is stored
                // and also handed to the wheel with the same index.
                m_GemShowResultList.Clear();
                for (int i = 0; i < gem_pos_list.Count; i++)
                {
                    var _listInfo = (IList)gem_pos_list[i];

                    short[] temp = new short[_listInfo.Count];

                    for (int j = 0; j < _listInfo.Count; j++)
                    {
                        temp[j] = Convert.ToInt16(_listInfo[j]);
                    }

                    m_GemShowResultList.Add(temp);
                    //強行呼叫底層先寫入停輻結果
                    m_WheelAry[i].SetGemResult(temp);
                }

                // Parsed here, before any wheel stops, so m_WinType is already known when
                // DelayAppearGemCollect decides whether to hold back the last gem.
                ParseFeatureData(jpFeature);
            }
        }

        void Event_WheelStopped(int _index, UGUI_SymbolEx[] _symbolAry)
        {
            // With no stored gem result for this spin, wheel stops are ignored.
            if (m_GemShowResultList.Count == 0)
            {
                return;
            }

            // Reversed in place, so from here on the row indexes run opposite to the order in
            // gem_pos.
            Array.Reverse(m_GemShowResultList[_index]);

            // Rows covered by the curtain are skipped: Result 3 starts the scan at row 1 and
            // Result 1 at row 3. The last element is never checked.
            int curtain = 3 - m_CurtainCtrl.Result[_index];

            for (int j = 1 + curtain; j < m_GemShowResultList[_index].Length - 1; j++)
            {                
                if (m_GemShowResultList[_index][j] == 1)
                {
                    m_sGemShowCount++;
                    m_WheelAry[_index].HideorShowGem(j, false);

                    // Flattens wheel and row into an m_GemShowList index: wheel 1 with 6 visible
                    // rows and row 2 gives 1*6 + 2 - 1 = 7.
                    int _gemAtAryPos = (_index * m_WheelAry[_index].VisibleSymbolAmount) + j - TOP_INVISIBLE_SYMBOL_AMOUNT;

                    m_GemShowList[_gemAtAryPos].gameObject.SetActive(true);
                }//if
            }//for
            // Only one collect pass runs at a time; a pass already running picks up the raised
            // m_sGemShowCount.
            if (m_GemShowingProcess == null)
            {
                m_GemShowingProcess = StartCoroutine(DelayAppearGemCollect());
            }
        }

        void Event_OnSpin()
        {
            // Each spin undoes the previous result: quick stop is turned back on, the curtains are
            // reset and the collect row is cleared.
            m_WheelBlockCtrl.CanQuickStop = true;
            m_CurtainCtrl.ResetAllCurtain();
            StartCoroutine(DelayDisappearGemCollect());
        }

        #endregion

        #region Anim Event
        /// <summary>
        /// Animation event: sets the Loop trigger on collect gems 0 through m_sGemCollectIndex
        /// inclusive, stopping at the end of the list.
        /// </summary>
        public void GemListLoop()
        {
            for (int i = 0; i <= m_sGemCollectIndex; i++)
            {
                if(i >= m_GemCollectList.Length)
                {
                    break;
                }

                m_GemCollectList[i].SetTrigger("Loop");
            }

        }

        /// <summary>
        /// Animation event: plays Original on the active collect gems, from last to first.
        /// </summary>
        public void GemListClear()
        {
            for (int i = m_GemCollectList.Length - 1; i >= 0; i--)
            {
                if (m_GemCollectList[i].gameObject.activeSelf)
                {
                    m_GemCollectList[i].Play("Original");
                }
            }
        }

        /// <summary>
        /// Animation event that moves the state machine from the collect step to SHOW_JP_EFFECT.
        /// </summary>
        public void JpShowJPEffect()
        {
            SwitchStatus(Status.SHOW_JP_EFFECT);
        }

        /// <summary>
        /// Animation event: hands the win to m_JpCtrl, then dims each non-winning element to gray
        /// over 1 second. Images are tweened only if active in the hierarchy, while texts are
        /// always tweened. The background is set to white first, so its tween always starts from
        /// white.
        /// </summary>
        public void AshColor()
        {
            m_JpCtrl.PlayerGetJackpotAward((int)m_WinType, m_dThisJpWin);
            for(int i = 0; i < 3; i++)
            {
                if(i != (int)m_WinType)
                {
                    for (int j = 0; j < m_JpAwardElement[i].m_AshImages.Length; j++)
                    {
                        if (m_JpAwardElement[i].m_AshImages[j].gameObject.activeInHierarchy)
                        {
                            m_JpAwardElement[i].m_AshImages[j].DOColor(new Color(m_AshConstNumber, m_AshConstNumber, m_AshConstNumber), 1f);
                        }

                    }
                    for (int j = 0; j < m_JpAwardElement[i].m_AshTexts.Length; j++)
                    {
                        m_JpAwardElement[i].m_AshTexts[j].DOColor(new Color(m_AshConstNumber, m_AshConstNumber, m_AshConstNumber), 1f);
                    }
                    m_JpAwardElement[i].m_AshBG.color = Color.white;
                    m_JpAwardElement[i].m_AshBG.DOColor(new Color(m_AshConstNumber, m_AshConstNumber, m_AshConstNumber), 1f);
                }
            }
            // For any win other than GRAND, m_AshImgs turn black at once instead of tweening.
            if(m_WinType != JP_WIN_TYPE.GRAND)
            {
                for (int i = 0; i < m_AshImgs.Length; i++)
                {
                    m_AshImgs[i].color = Color.black;
                }
            }
        }

        /// <summary>
        /// Called from END to undo AshColor: all three elements and m_AshImgs return to white, and
        /// the title lights become fully transparent.
        /// </summary>
        void ClearAshColor()
        {
            for(int i = 0; i < 3; i++)
            {
                for (int j = 0; j < m_JpAwardElement[i].m_AshImages.Length; j++)
                {
                    m_JpAwardElement[i].m_AshImages[j].color = Color.white;
                }
                for (int j = 0; j < m_JpAwardElement[i].m_AshTexts.Length; j++)
                {
                    m_JpAwardElement[i].m_AshTexts[j].color = Color.white;
                }
                for (int j = 0; j < m_JpAwardElement[i].m_TitleLightImags.Length; j++)
                {
                    m_JpAwardElement[i].m_TitleLightImags[j].color = new Color(1f, 1f, 1f, 0f);
                }
                m_JpAwardElement[i].m_AshBG.color = Color.white;
            }
            for (int i = 0; i < m_AshImgs.Length; i++)
            {
                m_AshImgs[i].color = Color.white;
            }
        }
        #endregion
    }
}//namespace QUAVATO
