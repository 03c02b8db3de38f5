/*
 * Adds win text, staggered timing and sounds to eliminations on top of the base award controller.
 * ShowEliminateAward despawns old texts and resets the text delay before handing off to the base.
 * EliminateAward sends collect symbols (IDs 25 to 27) to the base and the collect event, and every
 * other elimination through NormalEliminate. NormalEliminate removes the cells, adds the win to
 * the down bar, and spawns a number text at the centre of the group. It then schedules the text's
 * reveal and sound and pushes the next reveal 0.6 s later. CheckAndAnnounceSG starts the diamond
 * bingo on flagged cells after a delay.
 */
using QUAVATO.GenericGameDataSet;
using DG.Tweening;
using PathologicalGames;
using System;
using UnityEngine;

namespace QUAVATO
{
    /// <summary>
    /// 中獎控制器
    /// </summary>
    public class G94_AwardCtrl : M3G_AwardCtrl
    {
        /// <summary>
        /// Added to the y of the text's world position in GetAwardPos.
        /// </summary>
        const int Y_Correction = 46;
        /// <summary>
        /// Gap between consecutive text reveals within one ShowEliminateAward pass.
        /// </summary>
        const float AwardIntervalTime = 0.6f;
        /// <summary>
        /// Reveal delay of the first text after ShowEliminateAward.
        /// </summary>
        const float AwardShowDelayTime = 0.5f;

        public Action<short[][]> Event_SymbolCollect;
        public Func<int, bool> Event_FlyWildBeatCheck;
        public Action<int, Vector3> Event_FlyWildBeat;
       
        [Header("G94_AwardCtrl Object")]
        [SerializeField] private SpawnPool m_TextAnimePool;
        [SerializeField] private GameObject m_AwardTextAnime;
        [SerializeField] private Transform m_TextAnimeParents;
        [SerializeField] private Font[] m_AwardNumFontAry;
        //-------------
        /// <summary>特殊消除</summary>
        private bool m_bFeatureEliminate;
        /// <summary>鬥雞Wild原始位置</summary>
        private short[][] m_aWildPos;
        /// <summary>中獎文字顯示延遲時間</summary>
        private float m_fAwardTextDelayTime;

        [Header("G94_AwardCtrl Parameter")]
        [SerializeField] private float m_fCollectTime = 2.0f;
        /// <summary>
        /// Length of the down bar win animation, and the lead time before AnnounceSGTime at which
        /// the scatter part starts.
        /// </summary>
        [SerializeField] private float m_fScatterTime = 1.0f;
        [SerializeField] private float m_fReshowWildTime = 0.7f;
        [SerializeField] private float m_fFlyBeatRainbowBearTime = 0.5f;

        //特殊加倍消除
        /// <summary>資金倍數</summary>
        [NonSerialized] public int m_iComboOdds = 1;


        /// <summary>是否為特殊消除，骰子圖示集氣</summary>
        public bool IsFeatureEliminate { get { return m_bFeatureEliminate; } }

        #region initial
        public override void Init()
        {
            base.Init();
        }
        #endregion

        #region Function
        /// <summary>重製結算資料紀錄</summary>
        public override void ResetAwardData()
        {
            base.ResetAwardData();
            m_bFeatureEliminate = false;
        }

        /// <summary>顯示中獎消除</summary>
        public override void ShowEliminateAward()
        {
            m_TextAnimePool.DespawnAll();
            // Resetting here makes each pass reveal its first text at 0.5 s.
            m_fAwardTextDelayTime = AwardShowDelayTime;
            base.ShowEliminateAward();
        }

        protected override float EliminateAward(int _index, M3G_ShowAwardArgs.EliminationInfo _info)
        {
            float t = 0f;

            // IDs 25 to 27 inclusive are collect symbols and mark the pass as a feature
            // elimination until ResetAwardData.
            if (_info.SymbolID >= 25 && _info.SymbolID <= 27) // collect
            {
                base.EliminateAward(_index, _info);
                // The base's own return value is ignored; collect eliminations always report
                // m_fCollectTime.
                t = m_fCollectTime;
                m_bFeatureEliminate = true;
                if (Event_SymbolCollect != null)
                {
                    Event_SymbolCollect(_info.PosAry);
                }
            }
            else
            {
                t = m_fEliminateAwardTime;
                // The fly-wild check runs before NormalEliminate, which raises Event_FlyWildBeat
                // at its end.
                if (Event_FlyWildBeatCheck != null && Event_FlyWildBeatCheck(_index) == true)
                {
                    t += m_fFlyBeatRainbowBearTime;
                }
                NormalEliminate(_index, _info);
                // NormalEliminate has already added 0.6 s, so this adds the delay at which this
                // text appears; e.g. for the first elimination the delay goes from 0.5 to 1.1 and
                // 0.5 is added, for the second from 1.1 to 1.7 and 1.1 is added.
                t += m_fAwardTextDelayTime - AwardIntervalTime;
            }

            return t;
        }
        #endregion

        #region 一般消除

        private void NormalEliminate(int _index, M3G_ShowAwardArgs.EliminationInfo _info)
        {
            // The combo multiplier feeds both the down bar amount and the sound tier, while the
            // text shows the base win and the multiplier separately.
            double win = _info.WinNumber * m_iComboOdds;
            double _odds = (double)win / M3G_GameData.Instance.TotalBet;

            m_WheelBlockCtrl.Eliminate(_info.PosAry);

            DownBarOuputUIArgs _args = new DownBarOuputUIArgs();
            _args.OutputType = OutputType.DownBar_PlayWinAnime_Add;
            _args.WinNumAnimeTarget = win;
            _args.WinAnimeTime = m_fEliminateAwardTime;
            m_InputCtrl.UIOutput(_args);

            Vector3 _awardPos = GetAwardPos(_info.PosAry);
            Transform _obj = m_TextAnimePool.Spawn(m_AwardTextAnime, m_TextAnimeParents);
            // Kept hidden until the delayed call below activates it.
            _obj.gameObject.SetActive(false);
            _obj.position = _awardPos;
            // The font is picked by symbol ID modulo the font count; e.g. 3 fonts and ID 7 give
            // index 1.
            int fontIndex = (_info.SymbolID) % m_AwardNumFontAry.Length;
            G94_CollectTextCtrl ctrl = _obj.GetComponent<G94_CollectTextCtrl>();
            string winText = string.Empty;
            // With m_iComboOdds at 3 and a win of 1200 the text reads 1,200x3 in a culture that
            // uses commas; at 1 only the number shows.
            if (m_iComboOdds > 1)
            {
                winText = _info.WinNumber.ToString("N0") + "x" + m_iComboOdds;
            }
            else
            {
                winText = _info.WinNumber.ToString("N0");
            }
            ctrl.ChangeWinNum(winText, m_AwardNumFontAry[fontIndex]);
            DOVirtual.DelayedCall(m_fAwardTextDelayTime, () =>
            {
                _obj.gameObject.SetActive(true);
                if (SlotAudioManager.Instance != null)
                {
                    // Ratio tiers: above 0 and below 1 plays win_1, below 10 (0 included) plays
                    // win_2, 10 or more plays win_3; e.g. a win of 50 on a bet of 100 gives 0.5
                    // and win_1.
                    if (_odds < 1 && _odds > 0)
                        SlotAudioManager.Instance.PlayOnce("win_1");
                    else if (_odds < 10)
                        SlotAudioManager.Instance.PlayOnce("win_2");
                    else if (_odds >= 10)
                        SlotAudioManager.Instance.PlayOnce("win_3");
                }
            });
            // Pushes the next text 0.6 s after this one.
            m_fAwardTextDelayTime += AwardIntervalTime;
            if (Event_FlyWildBeat != null)
            {
                Event_FlyWildBeat(_index, _awardPos);
            }
        }
        #endregion

        #region Scatter or Bingo
        public override bool CheckAndAnnounceSG()
        {
            bool Return = false;
            if (m_SGSymbolPos != null)
            {
                // The alarm plays at once; the scatter part waits AnnounceSGTime minus
                // m_fScatterTime, so its win animation ends at AnnounceSGTime.
                SlotAudioManager.Instance.PlayOnce("bingo_alarm");
                DOVirtual.DelayedCall(AnnounceSGTime - m_fScatterTime, () =>
                {
                    SlotAudioManager.Instance.PlayOnce("scatter");
                    for (var w = 0; w < m_SGSymbolPos.Length; w++)
                    {
                        for (var h = 0; h < m_SGSymbolPos[w].Length; h++)
                        {
                            // Each cell flagged exactly 1 must hold a G94_Symbol; the down bar
                            // request is sent once per flagged cell, each time with the same total
                            // win.
                            if (m_SGSymbolPos[w][h] == 1)
                            {
                                var diamond = m_WheelBlockCtrl.GetVsblSymbol(w, h) as G94_Symbol;
                                diamond.StartDiamondBingo();
                                DownBarOuputUIArgs _args = new DownBarOuputUIArgs();
                                _args.OutputType = OutputType.DownBar_PlayWinAnime;
                                _args.WinNumAnimeTarget = m_dTotalWin;
                                _args.WinAnimeTime = m_fScatterTime;
                                m_InputCtrl.UIOutput(_args);
                            }
                        }
                    }
                });
                // Returns true as soon as positions exist, before the delayed effects run.
                Return = true;
            }
            return Return;
        }
        #endregion
        #region G94 Functions
        /// <summary> 紀錄鬥雞Wild位置 </summary>
        public void SetWildPos(short[][] _pos)
        {
            // Keeps the given array reference, not a copy.
            m_aWildPos = _pos;
        }

        /// <summary>取得文字中心位置</summary>
        private Vector3 GetAwardPos(short[][] _ary)
        {
            Vector3 _pos = Vector3.one;

            // The minimum bounds start at the array sizes so the first positive cell replaces
            // them; _ary needs at least one row, and the bounds are valid indices only once a
            // positive cell is found.
            int minW = _ary.Length;
            int maxW = 0;
            int minH = _ary[0].Length;
            int maxH = 0;

            for (int w = 0; w < _ary.Length; w++)
            {
                for (int h = 0; h < _ary[w].Length; h++)
                {
                    if (_ary[w][h] > 0)
                    {
                        maxW = w > maxW ? w : maxW;
                        minW = w < minW ? w : minW;

                        maxH = h > maxH ? h : maxH;
                        minH = h < minH ? h : minH;
                    }
                }
            }

            // Uses the symbols at the (minW, minH) and (maxW, maxH) corners; e.g. positive cells
            // at (1,0) and (2,2) give the midpoint of those two symbols.
            Vector3 _leftDown = m_WheelBlockCtrl.GetVsblSymbol(minW, minH).transform.position;
            Vector3 _rightUp = m_WheelBlockCtrl.GetVsblSymbol(maxW, maxH).transform.position;

            // z is 0 because of the two-argument constructor.
            _pos = new Vector3((_leftDown.x + _rightUp.x) * 0.5f, (_leftDown.y + _rightUp.y) * 0.5f + Y_Correction);
            return _pos;
        }
        #endregion
    }
}
