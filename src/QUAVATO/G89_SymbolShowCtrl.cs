/*
 * Adds this game's scatter and wild behaviour to the symbol-show prefab controller for a
 * five-reel, three-row grid. Symbol ID 2 drives the per-reel scatter backgrounds. They are shown
 * when a reel stops on a scatter, shown looping on init when a special game is pending, and faded
 * out when the prefab is hidden, unless that special game is pending. Symbol ID 1 plays a
 * wild-stop sound at most once per spin, and OnPrepareSpinFinish resets that limit. Reels flagged
 * through SetRuleDisplayWheel are marked as bonus-checked again on each spin.
 */
using UnityEngine;
using UnityEngine.Events;
using DG.Tweening;

namespace QUAVATO
{
    /// <summary>
    /// 遊戲中顯示元件控制(SymbolShowPrefab)
    /// </summary>
    public class G89_SymbolShowCtrl : UGUI_SymbolShowPrefabCtrl
    {
        [SerializeField]
        private G89_ScatterBGItem[] m_ItemAry = null;

        /// <summary>
        /// Set only while null and not cleared in this class, so it keeps the first scatter prefab
        /// ever stopped.
        /// </summary>
        private G89_AnimSymCtrl m_FirstScatter = null;
        /// <summary>
        /// One flag per reel for indices 0 to 4, sized to the five reels the loops below assume.
        /// </summary>
        private bool[] m_CheckRuleTempAry = new bool[5];
        /// <summary>
        /// Keeps the wild-stop sound to one play until ResetWildStopAudioStatus clears it.
        /// </summary>
        private bool m_IsPlayWildStopAudioIng = false;

        protected override void InitialFinish()
        {
            //主遊戲檢查Feature Prepare進來的連續符號
            if (MainGameHostEx.MonoRef.GetSpecialGameAgent.CheckReadyToEnterSpecialGame())
            {
                UGUI_SymbolEx _Item;
                // Scans reels 0 to 4 by rows 0 to 2. A reel holding several scatters calls
                // ShowLoop more than once, and the later calls return early because the sprite is
                // already visible.
                for (int i = 0; i < 5; i++)
                {
                    for (int j = 0; j < 3; j++)
                    {
                        _Item = m_WheelBlockControllerEx.GetSymbolByVisibleSortedIndex(i, j);
                        if (_Item.m_SymbolInfo.SymbolID == 2)
                        {
                            m_ItemAry[i].ShowLoop();
                        }
                    }
                }
            }
        }

        protected override void OnPrepareSpinFinish()
        {
            ResetWildStopAudioStatus();

            // The stored flags are applied on every spin, so a reel stays marked until
            // SetRuleDisplayWheel sets it false.
            for (int i = 0; i < 5; i++)
            {
                if (m_CheckRuleTempAry[i])
                {
                    m_SymbolShowPrefabRule.SetTargetWheelIsChecked((int)RULE_CHECK_INDEX.Bonus, i);
                }
            }
        }

        /// <summary>
        /// 播放轉輪停止時的動畫
        /// </summary>
        /// <param name="SymbolId">符號ID</param>
        /// <param name="PrefabTform">生成的預置物</param>
        /// <param name="WheelIndex">轉輪index</param>
        /// <param name="SortedIndex">符號index</param>
        public override void PlayWheelStopAnimaPrefab(int SymbolId, Transform PrefabTform, int WheelIndex, int SortedIndex)
        {
            G89_AnimSymCtrl _AnimSym = PrefabTform.GetComponent<G89_AnimSymCtrl>();
            if (_AnimSym != null)
            {
                // Depth is the reel times 10 plus the row, e.g. reel 3 row 2 gives 32, which keeps
                // each cell distinct while rows stay below 10.
                _AnimSym.SetDepth((WheelIndex * 10) + SortedIndex);

                if (SymbolId == 2)
                {
                    m_ItemAry[WheelIndex].Show();

                    if(m_FirstScatter == null)
                    {
                        m_FirstScatter = _AnimSym;
                    }
                }
                else if (SymbolId == 1)
                {
                    // A wild plays the sound only when its reel's stop-sequence entry in the wheel
                    // controller is not negative.
                    if (G89_GameManager.Instance.WheelCtrl.StopWheelSequenceAry[WheelIndex] > -1)
                    {
                        PlayWildStopAudio();
                    }
                }
            }
        }

        /// <summary>
        /// 播放Bingo動畫
        /// </summary>
        /// <param name="SymbolId">符號ID</param>
        /// <param name="PrefabTform">生成的預置物</param>
        /// <param name="WheelIndex">轉輪index</param>
        /// <param name="SortedIndex">符號index</param>
        public override void PlayBingoAnimaPrefab(int SymbolId, Transform PrefabTform, int WheelIndex, int SortedIndex)
        {
            G89_AnimSymCtrl _AnimSym = PrefabTform.GetComponent<G89_AnimSymCtrl>();
            if (_AnimSym != null)
            {
                _AnimSym.SetDepth((WheelIndex * 10) + SortedIndex);
                _AnimSym.PlayBingo(SymbolId);
            }
        }

        protected override void HideAnimaPrefab(int WheelIndex, int SortedIndex)
        {
            // While a special game is pending, scatter backgrounds stay visible, matching the
            // looping display that InitialFinish sets up for that case.
            if (!MainGameHostEx.MonoRef.GetSpecialGameAgent.CheckReadyToEnterSpecialGame())
            {
                UGUI_SymbolShowPrefabCtrl.SymbolShowInfo _SymbolShowInfo = m_SymbolShowInfoAry[WheelIndex][SortedIndex];
                if (_SymbolShowInfo.m_SymbolEx != null)
                {
                    if (_SymbolShowInfo.m_SymbolEx.m_SymbolInfo.SymbolID == 2)
                    {
                        m_ItemAry[WheelIndex].ShowAlphaHide();
                    }
                }
            }

            base.HideAnimaPrefab(WheelIndex, SortedIndex);
        }

        /// <summary>
        /// 召喚特殊轉輪停輪
        /// </summary>
        /// <param name="WheelIndex">轉輪Index</param>
        /// <param name="SymbolAry">轉輪符號陣列</param>
        public void CallSpecialWheelStop(int WheelIndex, UGUI_SymbolEx[] SymbolAry)
        {
            // Reuses the inherited stop-animation spawn routine, passing 0 as the first argument
            // with the caller's own symbol array.
            SpawnWheelStopAnimaPrefab(0, WheelIndex, SymbolAry);
        }

        /// <summary>
        /// IsTweenHide chooses between the 0.25 s fade and the immediate hide for all five reels.
        /// </summary>
        public void ScatterBGAllHide(bool IsTweenHide = false)
        {
            for(int i = 0; i < 5; i++)
            {
                if (IsTweenHide)
                {
                    m_ItemAry[i].ShowAlphaHide();
                }
                else
                {
                    m_ItemAry[i].Hide();
                }
            }
        }

        public void ResetWildStopAudioStatus()
        {
            m_IsPlayWildStopAudioIng = false;
        }

        /// <summary>
        /// 設定特定輪軸是否要顯示規則檢查
        /// </summary>
        /// <param name="WheelIndex">轉輪Index</param>
        /// <param name="IsDontStop">是否顯示規則檢查</param>
        public void SetRuleDisplayWheel(int WheelIndex, bool IsDontStop)
        {
            // WheelIndex must be 0 to 4 to fit the flag array.
            m_CheckRuleTempAry[WheelIndex] = IsDontStop;
        }

        /// <summary>
        /// 取得第一顆Scatter Loop時間
        /// </summary>
        public float GetFirstScatterLoopTime()
        {
            // Returns 0 while no scatter has stopped yet.
            return m_FirstScatter != null ? m_FirstScatter.GetLoopTime() : 0f;
        }
        
        /// <summary>
        /// 播放Wild Stop音效
        /// </summary>
        private void PlayWildStopAudio()
        {
            if (m_IsPlayWildStopAudioIng)
            {
                return;
            }

            m_IsPlayWildStopAudioIng = true;
            SlotAudioManager.Instance.PlayOnce("musketeers_wildstop", null, true);
        }
    }
}
