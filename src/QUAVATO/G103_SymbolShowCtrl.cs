/*
 * Adapts the base symbol-show controller to this game's bomb symbol (ID 4), scatter (ID 2) and
 * symbols with ID 10 or above. Each spin preparation clears the bomb effects held by the game
 * manager's BombsManager and forgets the remembered scatter. When wheels stop, bomb symbols get a
 * bomb object from BombsManager instead of the base stop animation, and the first scatter prefab
 * is kept for GetFirstScatterLoopTime. When special-game bingo is shown and CheckNextSpecialGame
 * returns 1, a looping trigger sound starts and BombsManager plays the bingo effects in place of
 * the base prefabs. StopAudioWithBombTrigger is the shown way to end that sound.
 */
using UnityEngine;
using System.Collections.Generic;
using DG.Tweening;

namespace QUAVATO
{
    public class G103_SymbolShowCtrl : UGUI_SymbolShowPrefabCtrl
    {
        #region =====OVERRIDE=====
        /// <summary>
        /// Paired with DeInitialFinish, which removes the same handler, so init and deinit cycles
        /// don't stack subscriptions.
        /// </summary>
        protected override void InitialFinish()
        {
            m_SymbolShowPrefabRule.RuleBreak += MyRuleBreak;
        }
        
        protected override void DeInitialFinish()
        {
            m_SymbolShowPrefabRule.RuleBreak -= MyRuleBreak;
        }

        protected override void OnPrepareSpinFinish()
        {
            G103_GameManager.Instance.BombsManager.ClearAllSymbolShowBomb();
            // Cleared so that the next spin records its own first stopped scatter.
            m_FirstScatterCtrl = null;
        }

        public override void CreateAllShowingSymbolsOffclipping()
        {
            // Does nothing while the wheel block controller object or any of its parents is
            // inactive.
            if (m_WheelBlockControllerEx.gameObject.activeInHierarchy)
                base.CreateAllShowingSymbolsOffclipping();
        }

        protected override void SpawnBingoAnimaPrefab(List<short[]> SymbolList, bool IsShowSGBingo)
        {
            if (IsShowSGBingo)
            {
                // Only a result of 1 takes the bomb path; any other value clears leftover bomb
                // effects and falls through to the base bingo prefabs.
                int k = MainGameHostEx.MonoRef.GetSpecialGameAgent.CheckNextSpecialGame();
                if (k==1)
                {
                    PlayAudioWithBombTrigger();
                    // 先試試看GamBlock，如果有回傳，那就不執行Emitter的Prefab
                    bool NowHaveBlockTrigger = G103_GameManager.Instance.BombsManager.ShowStopBombsBingoAnim();
                    // When ShowStopBombsBingoAnim returns false, an effect is spawned for each
                    // cell whose SymbolList entry, indexed by wheel then visible sorted index, is
                    // positive.
                    if (!NowHaveBlockTrigger)
                    {
                        // The bomb symbol's stop-animation prefab serves as the template for each
                        // recovered bingo effect.
                        UGUI_SymbolShowPrefabCtrl.SymbolShowSetting Setting = m_SymbolShowSettingList.Find(o => o.m_iSymbolID == 4);
                        for (int i = 0, max_i = SymbolList.Count; i < max_i; i++)
                            for (int j = 0, max_j = SymbolList[i].Length; j < max_j; j++)
                            {
                                if(SymbolList[i][j] > 0)
                                {
                                    Vector3 TargetPosition = m_WheelBlockControllerEx.GetSymbolTransByVisibleSortedIndex(i, j).position;
                                    // Depth is computed from wheel i and row j+1.
                                    G103_GameManager.Instance.BombsManager.ShowRecoveryBombsBingoAnim(TargetPosition, Setting.m_StopWheelAnimaPrefabArgs.m_AnimaPrefabTform,
                                        m_AnimaPrefabTform,G103_GameManager.Instance.BombsManager.ComputeDepth(i,j+1));
                                }               
                            }
                    }
                    // Returning here keeps the base from also spawning its bingo prefabs for this
                    // case.
                    return;
                }
                else
                {
                    ClearBombs();
                }
            }

            base.SpawnBingoAnimaPrefab(SymbolList, IsShowSGBingo);
        }

        protected override void CreateStopAnim(SymbolShowSetting Setting, UGUI_SymbolEx Sym, int WheelIndex, int SymbolIndex)
        {
            // 炸彈Symbol不進行Emitter轉停動畫
            if (Sym.m_SymbolInfo.SymbolID == 4)
            {
                // Bomb symbols get their bomb object positioned at the symbol instead of the base
                // stop animation; ClearBombs later calls Show on every visible ID 4 symbol.
                Transform TargetSymbolBomb = G103_GameManager.Instance.BombsManager.GetStopBombChild(Sym.transform.position, 
                    Setting.m_StopWheelAnimaPrefabArgs.m_AnimaPrefabTform, m_AnimaPrefabTform,G103_GameManager.Instance.BombsManager.ComputeDepth(WheelIndex,SymbolIndex));
                StartCoroutine(WaitToHideSymbol(TargetSymbolBomb, WheelIndex, SymbolIndex));
                return;
            }
            base.CreateStopAnim(Setting, Sym, WheelIndex, SymbolIndex);
        }

        public override void PlayWheelStopAnimaPrefab(int SymID, Transform PrefabTform, int WheelIndex, int SortedIndex)
        {
            // Keeps only the first scatter's G103_ScatterCtrl in each spin; if that prefab lacks
            // the component, the field stays null and the next scatter is tried.
            if(SymID == 2 && m_FirstScatterCtrl == null)
            {
                m_FirstScatterCtrl = PrefabTform.GetComponent<G103_ScatterCtrl>();
            }
        }

        public override void PlayBingoAnimaPrefab(int SymID, Transform PrefabTform, int WheelIndex, int SortedIndex)
        {
           // IDs 10 and above reuse a LittleSymbolShowCtrl on the prefab when one exists,
           // switching its symbol and skipping the sorting step.
           if(SymID>=10)
            {
               LittleSymbolShowCtrl temp = PrefabTform.GetComponent<LittleSymbolShowCtrl>();

               if(temp != null)
                {
                    temp.ChangeSymbol(SymID);
                    return;
                }
            }

            SpriteRenderer Sp = PrefabTform.GetComponentInChildren<SpriteRenderer>(true);
            if (Sp != null)
                Sp.sortingOrder = 6 + WheelIndex * 3 + SortedIndex;
        }

        #endregion

        #region =====PRIVATE=====
        /// <summary>
        /// 第一顆Scatter Ctrl，控制XBOMB的生成
        /// </summary>
        private G103_ScatterCtrl m_FirstScatterCtrl;

        /// <summary>
        /// 觸發特徵的炸彈Audio
        /// </summary>
        private AudioSource m_BombTriggerAudio;
        #endregion

        #region =====函數=====
        /// <summary> 拿到目前scatter的迴圈次數 /// </summary>
        public int GetFirstScatterLoopTime()
        {
            if (m_FirstScatterCtrl != null)
                return m_FirstScatterCtrl.GetLoopAnimFrameIndex();
            // Returns 0 when no scatter has been recorded this spin.
            return 0;
        }

        private void ClearBombs()
        {
            if (G103_GameManager.Instance.BombsManager.CheckSymbolShowBombExist())
            {
                G103_GameManager.Instance.BombsManager.ClearAllSymbolShowBomb();

                // 將遊戲內原本的Symbol4竟然他顯示
                for (int i = 0, max_i = 5; i < max_i; i++)
                {
                    for (int j = 0, max_j = 3; j < max_j; j++)
                    {
                        UGUI_SymbolEx Symbol = m_WheelBlockControllerEx.GetSymbolByVisibleSortedIndex(i, j);
                        if (Symbol.m_SymbolInfo.SymbolID == 4)
                        {
                            Symbol.Show();
                        }
                    }
                }
            }
        }

        private void PlayAudioWithBombTrigger()
        {
            // Starts the loop only once; further calls while a source is stored don't stack
            // sounds.
            if (m_BombTriggerAudio == null)
            {
                m_BombTriggerAudio = SlotAudioManager.Instance.PlayLoop("103_feature_trigger");
            }
        }

        public void StopAudioWithBombTrigger()
        {
            if(m_BombTriggerAudio!=null)
            {
                SlotAudioManager.Instance.Stop(m_BombTriggerAudio);
                // Nulling the reference lets the next trigger start a new loop.
                m_BombTriggerAudio = null;
            }
           
        }
        #endregion

        private void MyRuleBreak(int SymbolID)
        {
        }
    }
}
