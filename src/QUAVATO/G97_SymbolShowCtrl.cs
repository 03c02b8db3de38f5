/*
 * Adds game-specific handling to the symbol show controller. During free games, bingo prefabs are
 * asked from the free-game controller first and normal Poseidon symbols are restored on hide.
 * Score symbols (ID 4) get their score text and layer set. The first stopped scatter (ID 2) is
 * remembered so other scatters can sync their loop frame to it. That reference is cleared on
 * deinit, on a scatter bingo entry, or when a scatter's prefab is hidden.
 */
using System;
using UnityEngine;
using PathologicalGames;
using QUAVATO.SlotGameEx;

#region G97-Scripts
namespace QUAVATO {
    /// <summary>
    /// [97]Symbol Show Ctrl
    /// </summary>
    public class G97_SymbolShowCtrl : UGUI_SymbolShowPrefabCtrl {
#region Function
        /// <summary>
        /// Set only through SetFreeGameTime, and it switches the free-game branches below.
        /// </summary>
        private bool m_IsFreeGameing = false;
        /// <summary>
        /// The first scatter prefab seen on a wheel stop. G97_ScatterCtrl reads its loop frame
        /// through GetFirstScatterLoopTime.
        /// </summary>
        private G97_ScatterCtrl m_FirstScatter;
        /// <summary>
        /// Deinitial Finish
        /// </summary>
        protected override void DeInitialFinish() {
            // Forgets the first scatter so the next round picks a new one.
            m_FirstScatter = null;
        }
        /// <summary>
        /// Create Bingo Anim
        /// </summary>
        /// <param name="Setting"></param>
        /// <param name="Sym"></param>
        /// <param name="WheelIndex"></param>
        /// <param name="SymbolIndex"></param>
        /// <param name="IsShowSGBingo"></param>
        protected override void CreateBingoAnim(SymbolShowSetting Setting, UGUI_SymbolEx Sym, int WheelIndex, int SymbolIndex, bool IsShowSGBingo) {
            UnityEngine.Transform Prefab = null;
            // In free games the free-game controller may supply the prefab. If it returns null,
            // the normal prefab is created from the pool at the symbol's position.
            if(m_IsFreeGameing) {
                Prefab = G97_GameManager.Instance.FreeGameCtrl.CallShowBingoPoseidon(WheelIndex, SymbolIndex);
            }
            if(Prefab == null) {
                Prefab = CreatPrefab(Setting.m_BingoAnimaPrefabArgs.m_AnimaPrefabTform, m_AnimaPrefabTform, Sym.transform.position, UnityEngine.Vector3.one);
            }

            m_SymbolShowInfoAry[WheelIndex][SymbolIndex].m_BingoAnimaPrefabTform = Prefab;
            // The created prefab is recorded in the show info before the hide coroutine starts, so
            // later hides find it.
            StartCoroutine(WaitToHideSymbol(Prefab, WheelIndex, SymbolIndex));
            if(IsShowSGBingo) {
                PlayEnterSGBingoAnimaPrefab(Sym.m_SymbolInfo.SymbolID, Prefab, WheelIndex, SymbolIndex);
            } else {
                if(!m_IsFreeGameing) {
                    if(Sym.m_SymbolInfo.Type == SymbolType.Normal) {
                        G97_AnimSymCtrl AnimSym = Prefab.GetComponent<G97_AnimSymCtrl>();
                        // Depth is WheelIndex times 10 plus SymbolIndex. For example, wheel 2 and
                        // symbol 3 give 23, so later wheels draw above earlier ones.
                        AnimSym.SetDepth((WheelIndex * 10) + SymbolIndex);
                    }
                }
            }
        }
        /// <summary>
        /// Play Wheel Stop Anima Prefab
        /// </summary>
        /// <param name="SymID"></param>
        /// <param name="PrefabTform"></param>
        public override void PlayWheelStopAnimaPrefab(int SymID, Transform PrefabTform, int WheelIndex, int SymbolIndex) {
            switch(SymID) {
                case 2:
                    // Keeps only the first scatter that stops. Later ones are ignored until the
                    // reference is cleared.
                    if(m_FirstScatter == null) {
                        G97_ScatterCtrl Ctrl = PrefabTform.GetComponent<G97_ScatterCtrl>();
                        m_FirstScatter = Ctrl;
                    }
                break;
            }
        }
        /// <summary>
        /// Play Enter SGBingo Anima Prefab
        /// </summary>
        /// <param name="SymID"></param>
        /// <param name="PrefabTform"></param>
        public override void PlayEnterSGBingoAnimaPrefab(int SymID, Transform PrefabTform, int WheelIndex, int SymbolIndex) {
            switch(SymID) {
                case 4: {
                //Calculate Score
                G9798_WheelEx Wheel = m_WheelBlockControllerEx.WheelAry[WheelIndex] as G9798_WheelEx;
                G9798_FeatureSymCtrl Ctrl = PrefabTform.GetComponent<G9798_FeatureSymCtrl>();
                Ctrl.SetScore(Wheel.GetScoreStr(SymbolIndex));
                Ctrl.SetNormalFont();
                // Moves the score symbol under the feature center's FeatureSymRoot, then sets its
                // depth by symbol index.
                Ctrl.ChangeToOriginLayer(G9798_FeatureCenter.Instance.FeatureSymRoot.transform);
                Ctrl.SetDepth(SymbolIndex);
                }
                break;
                case 2: {
                    // A scatter entering its bingo animation drops the sync reference.
                    m_FirstScatter = null;
                }
                break;
            }
        }
        /// <summary>
        /// Hide Anima Prefab
        /// </summary>
        /// <param name="WheelIndex"></param>
        /// <param name="SortedIndex"></param>
        protected override void HideAnimaPrefab(int WheelIndex, int SortedIndex) {
            if(m_IsFreeGameing) {
                // In free games the normal Poseidon at that position is shown again before the
                // base class hides the prefab.
                G97_GameManager.Instance.FreeGameCtrl.CallShowTargetNormalPoseidon(WheelIndex, SortedIndex);
            }
            base.HideAnimaPrefab(WheelIndex, SortedIndex);
            if(m_SymbolShowInfoAry[WheelIndex][SortedIndex].m_SymbolEx != null) {
                // Hiding any scatter clears the reference, so the next wheel stop can register a
                // new first scatter.
                if(m_SymbolShowInfoAry[WheelIndex][SortedIndex].m_SymbolEx.m_SymbolInfo.Type == SymbolType.Scatter) {
                    m_FirstScatter = null;
                }
            }

        }
        /// <summary>
        /// Get Symbol Show Pool
        /// </summary>
        /// <returns></returns>
        public SpawnPool GetSymbolShowPool() {
            return m_SymbolShowSpawnPool;
        }
        /// <summary>
        /// Set Free Game Time
        /// </summary>
        /// <param name="IsFreeGameing"></param>
        public void SetFreeGameTime(bool IsFreeGameing) {
            m_IsFreeGameing = IsFreeGameing;
        }
        public int GetFirstScatterLoopTime() {
            if(m_FirstScatter != null) {
                // Returns 0 when no first scatter is known, which makes a new loop start from its
                // first frame.
                return m_FirstScatter.GetLoopAnimFrameIndex();
            } else {
                return 0;
            }
        }
#endregion
    }
}
#endregion
