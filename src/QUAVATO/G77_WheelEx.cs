/*
 * Drives one reel of game 77 and decides, symbol by symbol, where a gold-reel background appears
 * behind it. Spin picks how many symbols pass before gold reels may start. ReadyToStop rolls
 * whether a short gold run lands on the result. Each PassTheSymbol shifts every symbol one slot
 * along the array and calls PassGoldReelBG, which adds to or ends the gold run on m_GoldReelBG
 * according to the current Status. Spin does not reset the run length in m_GoldReelCount, so a run
 * still counted when a spin ends keeps going at the start of the next one.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace QUAVATO
{
    /// <summary>
    /// 遊戲77 的轉輪控制
    /// </summary>
    public class G77_WheelEx : UGUI_WheelEx
    {
        [Header("Gold Reel Properties")]
        [SerializeField]
        private G77_GoldReel m_GoldReelBG;

        [Header("Others")]
        [SerializeField]
        private G77_Setting m_Setting;

        [Tooltip("開始SPIN後在幾格內會出現GoldReel")]
        [SerializeField]
        private short m_GoldReelStartIndexMax = 5;
        [Tooltip("開始SPIN後Random出NormalReel的比率(1-10)")]
        [SerializeField]
        private float m_AllNormalReelRate = 10f;
        [Tooltip("如果沒有全輪有金輪，多少機會出一部分GoldReel(%)")]
        [SerializeField]
        private float m_ResultPartGoldReelRate = 60f;
        [Tooltip("GoldReel最少要幾格")]
        [SerializeField]
        private short m_GoldReelMinCount = 10;
        [Tooltip("跑出GoldReel後，有多少百分比在旋轉時停止出GoldReel(%)")]
        [SerializeField]
        private float m_StopGoldReelRate = 30f;


        /// <summary>
        /// Length of the current gold run. It carries across spins and only DontAddGoldReel resets
        /// it.
        /// </summary>
        private short m_GoldReelCount;
        /// <summary>
        /// -1 turns off gold-reel checks while Rotating, 0 checks on every pass, and a positive
        /// value counts passes down to 0.
        /// </summary>
        private int m_NormalReelCount;
        private int m_ReelRandomMax;
        /// <summary>
        /// Number of symbols passed in the Stopping status during this spin, used to place the
        /// partial gold run on the result symbols.
        /// </summary>
        private int m_PassResultSymbolCount;
        private bool m_IsNeedAdd;
        private int m_RandomValue;
        private bool m_IsRandomPartGoldReelResult;
        /// <summary>
        /// How many partial-run gold reels are still to be placed while Stopping; 0 means none.
        /// </summary>
        private int m_RandomResultValue;
        /// <summary>
        /// AddGoldReel sets this and Spin clears it, so it records whether any gold reel was added
        /// during this spin.
        /// </summary>
        private bool m_IsHadGoldReel;
        private void OnDestroy()
        {
            // Kills the tweens keyed by this wheel's index so they do not keep running on a
            // destroyed object.
            DOTween.Kill(c_BreakAndBoundTweenKey + WheelIndex);
            DOTween.Kill("BreakAndBoundTweenKey_golden_" + WheelIndex);
        }

        public override void Init(int Index)
        {
            base.Init(Index);
            m_GoldReelCount = 0;
            m_GoldReelBG.Init(m_SymbolChangingPos.y, 125f);
            // With the defaults 5 and 10 this is 15, so Spin rolls 0 to 14 and gold reels can
            // start on 5 of the 15 values.
            m_ReelRandomMax = (int)(m_GoldReelStartIndexMax + m_AllNormalReelRate);
        }

        public override void Spin(SlotGameEx.WheelRotateInfo _info, UGUI_WheelFakeRotControllerEx _fakeCtrl)
        {
            m_RandomResultValue = 0;
            m_PassResultSymbolCount = 0;

            base.Spin(_info, _fakeCtrl);
            m_GoldReelBG.WheelSpining();
            m_NormalReelCount = -1;
            m_IsHadGoldReel = false;
            // Only a fresh spin rolls a start point. A run carried over from the last spin is
            // checked from the first pass.
            if (m_GoldReelCount == 0)
            {
                // Fast spins never start a new gold run while rotating.
                if (m_Setting.CheckIsFastSpin)
                {
                    m_NormalReelCount = -1;
                }
                else
                {
                    m_RandomValue = Random.Range(0, m_ReelRandomMax);
                    // Example: a roll of 3 lets three symbols pass before CheckGoldReelStatus is
                    // first called, while a roll of 7 leaves gold reels off for the rotation.
                    if (m_RandomValue < m_GoldReelStartIndexMax)
                    {
                        m_NormalReelCount = m_RandomValue;
                    }
                    else
                    {
                        m_NormalReelCount = -1;
                    }
                }
            }
            else
            {
                m_NormalReelCount = 0;
            }

        }

        public override void ReadyToStop()
        {
            base.ReadyToStop();
            //如果沒有得到全金輪的結果
            if (!m_GoldReelBG.IsGoldWheelResult)
            {
                // This roll decides whether a short gold run of 1 to 3 reels still lands near the
                // result when the full-gold result is not set.
                m_IsRandomPartGoldReelResult = Random.Range(0, 100) <= m_ResultPartGoldReelRate;
                if (m_IsRandomPartGoldReelResult)
                {
                    // Random.Range with ints excludes the upper bound, so this gives 1 or 2 and
                    // the other branch gives 1 to 3.
                    if (m_GoldReelBG.IsHaveSpecialSymResult)
                    {
                        m_RandomResultValue = Random.Range(1, 3);
                    }
                    else
                    {
                        m_RandomResultValue = Random.Range(1, 4);
                    }
                }
            }
        }

        protected override void PassTheSymbol(SlotGameEx.SymbolInfomation _info = null)
        {
            m_ThisLocalPosition = m_OriginWheelPos;
            m_ThisTransform.localPosition = m_ThisLocalPosition;
            //從後面先改，Symbol更換要依貼圖調整
            for (int i = m_SymbolAryUGUI.Length - 1; i >= 0; i--)
            {
                if (i != 0)
                {
                    m_SymbolAryUGUI[i].ChangeSymbol(m_SymbolAryUGUI[i - 1].m_SymbolInfo);
                    m_GoldReelBG.MoveNext(i);

                }
                else
                {
                    if (_info == null)
                    {
                        m_SymbolAryUGUI[i].ChangeSymbol(GetNextFakeSymbol());
                    }
                    else
                    {
                        m_SymbolAryUGUI[i].ChangeSymbol(_info);
                    }
                    // Runs once per pass, after the new symbol has entered slot 0.
                    PassGoldReelBG();
                }
            }


            if (Event_SymbolChanged != null)
            {
                Event_SymbolChanged(WheelIndex, m_SymbolAryUGUI);
            }
        }

        private void PassGoldReelBG()
        {
            if (m_Status == Status.Rotating)
            {
                if (m_NormalReelCount > -1)
                {
                    if (m_NormalReelCount == 0)
                    {
                        CheckGoldReelStatus();
                    }
                    else
                    {
                        --m_NormalReelCount;
                    }
                }
            }
            else if (m_Status == Status.ReadyToStop)
            {
                if (m_GoldReelBG.IsGoldWheelResult)
                {
                    //如果整輪都是金輪，有Added後則不能消失
                    if (!(m_IsHadGoldReel && m_GoldReelCount == 0))
                        AddGoldReel();
                }
                else
                {
                    if (m_GoldReelCount > 0)
                    {
                        CheckGoldReelStatus();
                    }

                }
            }
            else if (m_Status == Status.Stopping)
            {
                if (m_GoldReelBG.IsGoldWheelResult)
                {
                    AddGoldReel();
                }
                else
                {
                    // Example with 2 and no run in progress: passes 0 to 2 add nothing. Pass 3
                    // meets 3 >= 5-2 and adds, leaving 1. Pass 4 meets 4 >= 5-1 and adds, leaving
                    // 0. Later passes end the run.
                    if (m_RandomResultValue <= 3 && m_RandomResultValue > 0)
                    {
                        // A run still going continues over the first three result symbols. When
                        // the last planned reel is added, ShowBorder(0, true) is called before the
                        // count reaches 0.
                        if (m_GoldReelCount > 0 && m_PassResultSymbolCount < 3)
                        {
                            AddGoldReel();
                            if (m_RandomResultValue == 1)
                            {
                                m_GoldReelBG.ShowBorder(0, true);
                            }
                            --m_RandomResultValue;
                        }
                        else
                        {
                            if (m_PassResultSymbolCount >= 5 - m_RandomResultValue)
                            {
                                AddGoldReel();
                                --m_RandomResultValue;
                            }
                        }
                    }
                    else
                    {
                        DontAddGoldReel();
                    }
                }
                ++m_PassResultSymbolCount;
            }
        }

        private void CheckGoldReelStatus()
        {
            // Runs no longer than m_GoldReelMinCount always grow. Only longer runs can be ended by
            // the m_StopGoldReelRate roll.
            if (m_GoldReelCount > m_GoldReelMinCount)
            {
                m_IsNeedAdd = false;
                m_RandomValue = Random.Range(0, 100);
                if (m_RandomValue >= m_StopGoldReelRate)
                {
                    m_IsNeedAdd = true;
                }
            }
            else
            {
                m_IsNeedAdd = true;
            }
            if (m_IsNeedAdd)
            {
                AddGoldReel();
            }
            else
            {
                DontAddGoldReel();
            }
        }

        public void AddGoldReel()
        {
            m_IsHadGoldReel = true;
            m_GoldReelBG.AddFakeWheel();
            ++m_GoldReelCount;
        }

        public void DontAddGoldReel()
        {
            // Setting m_NormalReelCount to -1 as well keeps later Rotating passes from starting a
            // new run this spin.
            m_GoldReelCount = 0;
            m_NormalReelCount = -1;
            m_GoldReelBG.DontAddFakeWheel();
        }

    }
}
