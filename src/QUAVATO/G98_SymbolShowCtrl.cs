/*
 * Extends the shared symbol-show controller for this game. It remembers the first scatter whose
 * stop prefab appears, so later scatters can start their loop from its frame. It forgets that
 * scatter when a scatter prefab is hidden, on scatter special-game bingo or at deinit. During free
 * games, wheels whose winning symbols hand off to a Poseidon wild skip the normal bingo prefabs,
 * hiding a prefab stops that wheel's wild animation, and the Poseidon symbol's shiny effect
 * appears only on wheels holding a gate frame. Bonus symbols entering the special game get their
 * wheel score and move to the feature root.
 */
using System.Collections.Generic;
using PathologicalGames;
using UnityEngine;

namespace QUAVATO
{
    public class G98_SymbolShowCtrl : UGUI_SymbolShowPrefabCtrl
    {
        private G98_ScatterCtrl m_FirstScatter;
        /// <summary>
        /// Set from outside through SetFreeGameTime; it switches on the free-game branches in bingo
        /// spawning and prefab hiding.
        /// </summary>
        private bool m_IsFreeGameing;

        protected override void DeInitialFinish()
        {
            m_FirstScatter = null;
        }

        protected override void SpawnBingoAnimaPrefab(List<short[]> SymbolList, bool IsShowSGBingo)
        {
            string audioCenter = string.Empty;

            for (int i = 0; i < SymbolList.Count; i++) {

                // The condition short-circuits. The free-game check, which also starts the wild
                // animation, runs only in free games and only when rows 0-2 of this wheel hold a
                // win; if it reports a wild, the whole wheel is skipped.
                if (m_IsFreeGameing && (SymbolList[i][0] == 1 ||
                    SymbolList[i][1] == 1 ||
                    SymbolList[i][2] == 1) &&
                    G98_GameManager.Instance.FreeGameCtrl.CheckAndPlayThisWheelHavePoseidonWild((short)i)) {
                    continue;
                }


                for (int j = 0; j < SymbolList[i].Length; j++) {
                    if (SymbolList[i][j] == 1) {
                        // Win rows exclude hidden top symbols: with OutOfTopSymbolAmount 1, row j
                        // = 2 maps to slot 3.
                        int SortedIndex = j + m_WheelBlockControllerEx.WheelAry[i].OutOfTopSymbolAmount;

                        if (!m_SymbolShowInfoAry[i][SortedIndex].ActiveSelf()) {
                            continue;
                        }

                        var symbol = m_WheelBlockControllerEx.WheelAry[i].GetSymbolEx(SortedIndex);
                        var targetSymbolShowSetting = m_SymbolShowSettingList.Find(_SearchSymbolShowSetting =>
                        {
                            return _SearchSymbolShowSetting.m_iSymbolID == symbol.m_SymbolInfo.SymbolID;
                        });

                        // Clears whatever prefab the slot shows before a bingo one is created.
                        HideAnimaPrefab(i, SortedIndex);

                        if (targetSymbolShowSetting != null) {
                            if (targetSymbolShowSetting.m_BingoAnimaPrefabArgs.m_AnimaPrefabTform != null) {
                                CreateBingoAnim(targetSymbolShowSetting, symbol, i, SortedIndex, IsShowSGBingo);
                            }

                            if (targetSymbolShowSetting.m_BingoAnimaPrefabArgs.m_sAudioKey != string.Empty) {
                                // Later matches overwrite earlier ones, so only the last non-empty
                                // key is played, once, after all wheels.
                                audioCenter = targetSymbolShowSetting.m_BingoAnimaPrefabArgs.m_sAudioKey;
                            }
                        }
                    }
                }
            }

            if (audioCenter != string.Empty) {
                PlayBingoTempAudio(audioCenter);
            }
        }

        public override void PlayWheelStopAnimaPrefab(int SymID, Transform PrefabTform, int WheelIndex, int SymbolIndex)
        {
            // Only the first scatter is kept; later ones leave the reference untouched until it is
            // cleared.
            if (SymID == (int)SlotGameEx.SymbolID.Scatter &&
                m_FirstScatter == null) {
                G98_ScatterCtrl targetScatterCtrl = PrefabTform.GetComponent<G98_ScatterCtrl>();
                m_FirstScatter = targetScatterCtrl;
            }
        }

        public override void PlayBingoAnimaPrefab(int SymID, Transform PrefabTform, int WheelIndex, int SymbolIndex)
        {
            // 通用線贏分表現
            if (SymID >= 15) {
                // IDs of 15 and up change the small-symbol display to that ID when the prefab has
                // one.
                LittleSymbolShowCtrl littleSymCtrl = PrefabTform.GetComponent<LittleSymbolShowCtrl>();

                if (littleSymCtrl != null) {
                    littleSymCtrl.ChangeSymbol(SymID);
                }
            }
        }

        public override void PlayEnterSGBingoAnimaPrefab(int SymID, Transform PrefabTform, int WheelIndex, int SymbolIndex)
        {
            if (SymID == (int)SlotGameEx.SymbolID.MermaidBonus) {
                // Assumes the wheel is a G9798_WheelEx and the prefab carries
                // G9798_FeatureSymCtrl. The score text comes from the wheel at this symbol index,
                // and the same index sets the depth.
                G9798_WheelEx wheelEx = m_WheelBlockControllerEx.WheelAry[WheelIndex] as G9798_WheelEx;

                G9798_FeatureSymCtrl FeatureSymInstance = PrefabTform.GetComponent<G9798_FeatureSymCtrl>();
                FeatureSymInstance.SetScore(wheelEx.GetScoreStr(SymbolIndex));
                FeatureSymInstance.SetNormalFont();
                FeatureSymInstance.ChangeToOriginLayer(G9798_FeatureCenter.Instance.FeatureSymRoot.transform);
                FeatureSymInstance.SetDepth(SymbolIndex);
            }
            else if (SymID == (int)SlotGameEx.SymbolID.Scatter) {
                m_FirstScatter = null;
            }
        }

        protected override void HideAnimaPrefab(int WheelIndex, int SortedIndex)
        {
            base.HideAnimaPrefab(WheelIndex, SortedIndex);

            // Hiding a scatter's prefab drops the reference, so the next scatter stop becomes the
            // new first.
            if (m_SymbolShowInfoAry[WheelIndex][SortedIndex].m_SymbolEx != null && 
                m_SymbolShowInfoAry[WheelIndex][SortedIndex].m_SymbolEx.m_SymbolInfo.Type == SlotGameEx.SymbolType.Scatter) {
                m_FirstScatter = null;
            }

            if (m_IsFreeGameing) {
                G98_GameManager.Instance.FreeGameCtrl.StopPoseidonWildAnim((short)WheelIndex);
            }
        }

        protected override void CreateShinyPrefabs(SymbolShowSetting Setting, UGUI_SymbolEx Sym, int WheelIndex, int SymbolIndex)
        {
            if (Sym.m_SymbolInfo.SymbolID == (int)SlotGameEx.SymbolID.MermaidPoseidon) {
                // A Poseidon symbol on a wheel without a gate frame gets no shiny prefab and no
                // stop sound.
                bool isAppearGate = G98_GameManager.Instance.FreeGameCtrl.CheckThereIsGateFrameOnWheel((short)WheelIndex);
                if (isAppearGate) {
                    base.CreateShinyPrefabs(Setting, Sym, WheelIndex, SymbolIndex);
                    PlayAudioWithWildStop();
                }
            } else {
                base.CreateShinyPrefabs(Setting, Sym, WheelIndex, SymbolIndex);
            }
        }

        public SpawnPool GetSymbolShowPool()
        {
            return m_SymbolShowSpawnPool;
        }

        #region OUTSIDE_INTERFACE
        public void SetFreeGameTime(bool IsFreeGameing)
        {
            m_IsFreeGameing = IsFreeGameing;
        }

        public int GetFirstScatterLoopTime()
        {
            if (m_FirstScatter != null) {
                return m_FirstScatter.GetLoopAnimFrameIndex();
            }

            return 0;
        }
        #endregion

        // Audio
        private void PlayAudioWithWildStop()
        {
            SlotAudioManager.Instance.PlayOnce("98_free_wildstop", null, true);
        }
    }
}
