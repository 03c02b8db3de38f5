/*
 * Extends the symbol-show prefab controller with the scatter (id 2) and wild behaviour of this
 * game. Scatters that land play Into and are recorded in m_ScatterPosList. The first one to finish
 * Into becomes the reference, so later scatters start their Loop at its time and stay in step. The
 * list is cleared when all wheels stop, unless SG entry is pending, or when the SG-entry bingo
 * plays. Wild controllers spawned by AddWildChild are kept in m_WildPosList for
 * PlayBingoAnimaPrefab and released by ClearWildCtrl one frame later. InitialFinish and
 * DeInitialFinish create and drop the lists and the wheel-stop hook.
 */
namespace QUAVATO
{
    using System.Collections;
    using DG.Tweening;
    using UnityEngine;
    using PathologicalGames;

    public class G77_SymbolShowCtrl : UGUI_SymbolShowPrefabCtrl
    {
        #region === Private Var ===
        /// <summary>
        /// Wheel and sorted index of a scatter whose wheel-stop prefab ClearScatterPosList must
        /// release later.
        /// </summary>
        private class SymbolShowPosClass 
        {
            public int WheelIndex;
            public int SymbolSortedIndex;

            public SymbolShowPosClass(int w, int s)
            {
                this.WheelIndex = w;
                this.SymbolSortedIndex = s;
            }
        }

        /// <summary>
        /// Ties a spawned wild controller to its cell so PlayBingoAnimaPrefab can find it by wheel
        /// and sorted index.
        /// </summary>
        private class FGWildClass 
        {
            public int WheelIndex;
            public int SymbolSortedIndex;
            public G77_WildSymCtrl WildCtrl;
            public FGWildClass(int w, int s, G77_WildSymCtrl c)
            {
                this.WheelIndex = w;
                this.SymbolSortedIndex = s;
                this.WildCtrl = c;
            }
        }
        

        private const string c_DelayProcessTweenKey = "G77SymShowDelayProcess";

        /// <summary>
        /// One cached yield instruction is shared by every DoDelayDespawnWild coroutine.
        /// </summary>
        private WaitForEndOfFrame m_WaitForDelayToDespawn = new WaitForEndOfFrame();
        
        /// <summary>
        /// Reference scatter for loop timing; ClearScatterPosList sets it back to null.
        /// </summary>
        private G77_SpecialSymCtrl m_FirstScatter;
        private DynamicList<SymbolShowPosClass> m_ScatterPosList;
        private DynamicList<FGWildClass> m_WildPosList;
        
        /// <summary>
        /// Off-screen spot where a wild prefab waits one frame before its bingo shows.
        /// </summary>
        private Vector3 m_FakePos = new Vector3(10000, 0f, 0f);
        #endregion === Private Var ===

        #region === Private Function ===
        protected override void InitialFinish()
        {
            m_WheelBlockControllerEx.Event_Finished += OnWheelsAllStop;
            m_ScatterPosList = new DynamicList<SymbolShowPosClass>();
            m_WildPosList = new DynamicList<FGWildClass>();
        }

        protected override void DeInitialFinish()
        {
            m_WheelBlockControllerEx.Event_Finished -= OnWheelsAllStop;

            StopAllCoroutines();

            m_ScatterPosList = null;
            m_WildPosList = null;
            m_FirstScatter = null;

            DOTween.Kill(c_DelayProcessTweenKey);
        }

        public override void PlayWheelStopAnimaPrefab(int SymbolId, Transform PrefabTform, int WheelIndex, int SortedIndex)
        {
            // Only scatters have a wheel-stop animation here; other ids are ignored.
            if (SymbolId == 2)
            {
                G77_SpecialSymCtrl ScatterCtrl = PrefabTform.GetComponent<G77_SpecialSymCtrl>();
                ScatterCtrl.Event_PlayIntoFinished -= OnScatterIntoAniComplete;
                // Removing before adding keeps a single handler when a pooled prefab is reused.
                // The handler also unsubscribes itself once it runs.
                ScatterCtrl.Event_PlayIntoFinished += OnScatterIntoAniComplete;

                UGUI_SymbolEx TargetSymbol = m_WheelBlockControllerEx.GetSymbolByIndex(WheelIndex, SortedIndex);
                // Takes the reel symbol's order so the Spine scatter draws at that symbol's depth.
                ScatterCtrl.SetOrder(TargetSymbol.GetOrder());
                ScatterCtrl.PlayInto();
                
                m_ScatterPosList.Add(new SymbolShowPosClass(WheelIndex, SortedIndex));
            }
        }

        public override void PlayBingoAnimaPrefab(int SymbolId, Transform PrefabTform, int WheelIndex, int SortedIndex)
        {
            // Ids of 10 and above get no custom bingo handling.
            if (SymbolId < 10)
            {
                // 根據位置取得Symbol
                UGUI_SymbolEx Symbol = m_WheelBlockControllerEx.GetSymbolByIndex(WheelIndex, SortedIndex);

                if (SymbolId == 2)
                {
                    // Scatter
                    var SymShowInfo = m_SymbolShowInfoAry[WheelIndex][SortedIndex];
                    // The scatter bingo prefab is returned to the pool at once. The cell instead
                    // activates its off-clipping transform and hides the reel symbol.
                    m_SymbolShowSpawnPool.Despawn(PrefabTform);
                    SymShowInfo.m_BingoAnimaPrefabTform = null;

                    if (SymShowInfo.m_OffClippingTform != null)
                    {
                        SymShowInfo.m_OffClippingTform.gameObject.SetActive(true);
                    }

                    if (SymShowInfo.m_SymbolEx != null)
                    {
                        SymShowInfo.m_SymbolEx.Hide();
                    }
                }
                else if (Symbol.m_SymbolInfo.Type == SlotGameEx.SymbolType.Wild)
                {
                    // Wild
                    G77_WildSymCtrl WildCtrl = null;
                    // Wild id 1 reuses the bingo prefab: it is parked at m_FakePos and initialised
                    // with multiplier 0 and not-all. After one frame's delta time, it plays Bingo
                    // and returns to its original position, so it stays out of view until Bingo
                    // has started.
                    if(SymbolId == 1)
                    {
                        var OriPos = PrefabTform.transform.localPosition;
                        PrefabTform.transform.localPosition = m_FakePos;

                        WildCtrl = PrefabTform.GetComponent<G77_WildSymCtrl>();

                        WildCtrl.Init(SymbolId, 0, false);
                        WildCtrl.SetOrder(Symbol.GetOrder());

                        DOVirtual.DelayedCall(Time.deltaTime, () =>
                        {
                            WildCtrl.PlayBingo();
                            PrefabTform.transform.localPosition = OriPos;
                        }); 
                        
                    }
                    else
                    {
                        // Other wild ids play the controller AddWildChild spawned for this cell.
                        // If none was registered, nothing plays, but the generic bingo prefab is
                        // still despawned.
                        FGWildClass Data = this.m_WildPosList.Find((FGWildClass o) => { return (o.WheelIndex == WheelIndex && o.SymbolSortedIndex == SortedIndex); });
                        if (Data != null)
                        {
                            WildCtrl = Data.WildCtrl;
                            WildCtrl.PlayBingo();
                        }
                        m_SymbolShowSpawnPool.Despawn(PrefabTform);
                        m_SymbolShowInfoAry[WheelIndex][SortedIndex].m_BingoAnimaPrefabTform = null;
                    }
                }
            }
        }

        public override void PlayEnterSGBingoAnimaPrefab(int SymbolId, Transform PrefabTform, int WheelIndex, int SortedIndex)
        {
            if (SymbolId < 10)
            {
                // 根據位置取得Symbol
                UGUI_SymbolEx Symbol = m_WheelBlockControllerEx.GetSymbolByIndex(WheelIndex, SortedIndex);

                if (SymbolId == 2)
                {
                    // Scatter
                    ClearScatterPosList();
                    
                    G77_SpecialSymCtrl ScatterCtrl = PrefabTform.GetComponent<G77_SpecialSymCtrl>();

                    ScatterCtrl.SetOrder(Symbol.GetOrder());

                    ScatterCtrl.PlayBingo();
                    
                    var SymShowInfo = m_SymbolShowInfoAry[WheelIndex][SortedIndex];
                    if (SymShowInfo.m_OffClippingTform != null)
                    {
                        SymShowInfo.m_OffClippingTform.gameObject.SetActive(false);
                    }

                    if (SymShowInfo.m_SymbolEx != null)
                    {
                        SymShowInfo.m_SymbolEx.Hide();
                    }

                    // 播放音效
                    PlayBingoTempAudio("77_fg_trigger");
                }
            }
        }

        /// <summary>
        /// 刪除Wild動畫物件
        /// </summary>
        protected override void DeSpawnBingoAnimaPrefab(System.Collections.Generic.List<short[]> _SymbolList, bool _bIsShowSGBingo)
        {
            // The existing comment covers this early return; it only applies when no list is given
            // and SG entry is ready.
            if (MainGameHostEx.MonoRef.IsReadyToEnterSG() && _SymbolList == null)
            {
                // 這邊是遊戲產生Session時所發生的重轉
                return;
            }
            
            // A null list hides every cell; otherwise only cells flagged 1 are hidden.
            if (_SymbolList == null)
            {
                for (int i = 0; i < m_SymbolShowInfoAry.Length; i++)
                {
                    for (int j = 0; j < m_SymbolShowInfoAry[i].Length; j++)
                    {
                        HideAnimaPrefab(i, j);
                    }
                }
            }
            else
            {
                //hide bingo
                for (int i = 0; i < _SymbolList.Count; i++)
                {
                    for (int j = 0; j < _SymbolList[i].Length; j++)
                    {
                        if (_SymbolList[i][j] == 1)
                        {
                            // 根據位置取得Symbol
                            UGUI_SymbolEx Symbol = m_WheelBlockControllerEx.GetSymbolByVisibleSortedIndex(i, j);

                            // 半透明必須除當，因為BlueWild會變透明，造成好像壞掉的狀態
                            if(Symbol.m_SymbolInfo.Type != SlotGameEx.SymbolType.Wild)
                            {
                                // _SymbolList counts visible rows only, while m_SymbolShowInfoAry
                                // also holds the rows above them. Example: with one row above,
                                // visible row 2 maps to sorted index 3.
                                HideAnimaPrefab(i, j + m_WheelBlockControllerEx.WheelAry[i].OutOfTopSymbolAmount);
                            }
                        }
                    }
                }
            }

            AfterDespawnAllBingoPrefabs();
        }

        protected override void HideAnimaPrefab(int WheelIndex, int SortedIndex)
        {
            var SymShowInfo = m_SymbolShowInfoAry[WheelIndex][SortedIndex];

            if(SymShowInfo != null)
            {
                // Non-scatter cells always hide. Scatter cells, or cells without a symbol, hide
                // only while SG entry is not ready, so the entering scatter bingo stays on screen.
                if(SymShowInfo.m_SymbolEx != null &&
                   SymShowInfo.m_SymbolEx.m_SymbolInfo.SymbolID != 2)
                {
                    base.HideAnimaPrefab(WheelIndex, SortedIndex);
                }
                else if(!MainGameHostEx.MonoRef.IsReadyToEnterSG())
                {
                    base.HideAnimaPrefab(WheelIndex, SortedIndex);
                }
            }
        }

        /// <summary>
        /// 清除所有影響到Symbol是否Show和Enable
        /// Pool內執行的動畫
        /// </summary>
        public override void ClearAllPrefab()
        {
            SymbolShowInfo SymShowInfo = null;
            for (int i = 0; i < m_SymbolShowInfoAry.Length; i++)
            {
                for (int j = 0; j < m_SymbolShowInfoAry[i].Length; j++)
                {
                    SymShowInfo = m_SymbolShowInfoAry[i][j];
                    // Only cells with a symbol are reset and shown. DespawnAll afterwards returns
                    // anything still spawned.
                    if (SymShowInfo.m_SymbolEx != null)
                    {
                        HideAnimaPrefab(i, j);
                        // 放在Pool下
                        if (SymShowInfo.m_OffClippingTform != null)
                        {
                            m_SymbolShowSpawnPool.Despawn(SymShowInfo.m_OffClippingTform);
                        }

                        // 呼叫show，teminate idle state
                        SymShowInfo.m_SymbolEx.Show();
                        SymShowInfo.m_SymbolEx.SetEnable(true);
                        SymShowInfo.Reset();
                    }
                }
            }
            m_SymbolShowSpawnPool.DespawnAll();
        }

        /// <summary>
        /// 清除入口判斷
        /// </summary>
        public void ClearScatterPosList()
        {
            // Drains the list from the front. Each entry's wheel-stop prefab is despawned and
            // passed to StopWheelStopAnimaPrefab before its reference is cleared.
            while (m_ScatterPosList.Count > 0)
            {
                SymbolShowPosClass Pos = m_ScatterPosList[0];
                SymbolShowInfo SymShowInfo = m_SymbolShowInfoAry[Pos.WheelIndex][Pos.SymbolSortedIndex];

                if (SymShowInfo.m_WheelStopAnimaPrefabTform != null)
                {
                    m_SymbolShowSpawnPool.Despawn(SymShowInfo.m_WheelStopAnimaPrefabTform.transform);
                    StopWheelStopAnimaPrefab(SymShowInfo.m_SymbolEx.m_SymbolInfo.SymbolID,
                                             SymShowInfo.m_WheelStopAnimaPrefabTform,
                                             Pos.WheelIndex,
                                             Pos.SymbolSortedIndex);
                    SymShowInfo.m_WheelStopAnimaPrefabTform = null;
                }
                m_ScatterPosList.RemoveAt(0);
            }
            
            // The next scatter to finish Into becomes the new reference.
            m_FirstScatter = null;
        }
        
        /// <summary>
        /// 添加進場遊戲時Wild
        /// </summary>
        /// <param name="WheelIndex"></param>
        /// <param name="SortedIndex"></param>
        /// <param name="MultiVlaue"></param>
        public G77_WildSymCtrl AddWildChild(int WheelIndex, int SortedIndex, int MultiVlaue, bool IsAll)
        {
            // 根據位置取得Symbol
            UGUI_SymbolEx Symbol = m_WheelBlockControllerEx.GetSymbolByIndex(WheelIndex, SortedIndex);

            // Wild
            Transform WildTform = m_SymbolShowSpawnPool.Spawn(m_SymbolShowSpawnPool._perPrefabPoolOptions[0].prefab,
                                                              Symbol.transform.position,
                                                              Quaternion.identity,
                                                              m_AnimaPrefabTform);
            G77_WildSymCtrl FGWildCtrl = WildTform.GetComponent<G77_WildSymCtrl>();
            // Spawned from the pool's first prefab at the reel symbol's world position under
            // m_AnimaPrefabTform, then initialised with the symbol id, multiplier and IsAll flag.
            FGWildCtrl.Init(Symbol.m_SymbolInfo.SymbolID, MultiVlaue, IsAll);
            FGWildCtrl.SetOrder(Symbol.GetOrder());
            FGWildClass Data = new FGWildClass(WheelIndex, SortedIndex, FGWildCtrl);
            // Registering the controller lets PlayBingoAnimaPrefab and ClearWildCtrl reach it
            // later.
            m_WildPosList.Add(Data);

            return FGWildCtrl;
        }

        public void ClearWildCtrl()
        {
            // The list is cleared right away, so the started coroutines hold the only references
            // to these wilds.
            for(int i = 0, Amount = m_WildPosList.Count; i < Amount; i++)
            {
                FGWildClass Data = m_WildPosList[i];

                StartCoroutine(DoDelayDespawnWild(Data.WildCtrl));
            }
            m_WildPosList.Clear();
        }

        /// <summary>
        /// 清除動畫
        /// </summary>
        public void HideAllAnimaPrefab()
        {
            SymbolShowInfo SymShowInfo = null;
            for (int i = 0; i < m_SymbolShowInfoAry.Length; i++)
            {
                for (int j = 0; j < m_SymbolShowInfoAry[i].Length; j++)
                {
                    SymShowInfo = m_SymbolShowInfoAry[i][j];
                    if (SymShowInfo != null)
                    {
                        // A wheel-stop prefab is released in preference to a bingo prefab. The
                        // cell is then shown through its off-clipping transform, else its stored
                        // symbol, else the reel symbol at that index.
                        if (SymShowInfo.m_WheelStopAnimaPrefabTform != null)
                        {
                            m_SymbolShowSpawnPool.Despawn(SymShowInfo.m_WheelStopAnimaPrefabTform.transform);
                            StopWheelStopAnimaPrefab(SymShowInfo.m_SymbolEx.m_SymbolInfo.SymbolID, SymShowInfo.m_WheelStopAnimaPrefabTform, i, j);
                            SymShowInfo.m_WheelStopAnimaPrefabTform = null;
                        }
                        else if (SymShowInfo.m_BingoAnimaPrefabTform != null)
                        {
                            m_SymbolShowSpawnPool.Despawn(SymShowInfo.m_BingoAnimaPrefabTform.transform);
                            StopBingoAnimaPrefab(SymShowInfo.m_SymbolEx.m_SymbolInfo.SymbolID, SymShowInfo.m_BingoAnimaPrefabTform, i, j);
                            SymShowInfo.m_BingoAnimaPrefabTform = null;
                        }

                        if (SymShowInfo.m_OffClippingTform != null)
                        {
                            SymShowInfo.m_OffClippingTform.gameObject.SetActive(true);
                        }
                        else if (SymShowInfo.m_SymbolEx != null)
                        {
                            SymShowInfo.m_SymbolEx.Show();
                        }
                        else 
                        {
                            m_WheelBlockControllerEx.GetSymbolByIndex(i, j).Show();
                        }
                    }
                }
            }
        }

        private IEnumerator DoDelayDespawnWild(G77_WildSymCtrl WildCtrl)
        {
            // Switches to the empty state first, then waits for the end of the frame before
            // returning the wild to the pool.
            WildCtrl.PlayEmpty();

            yield return m_WaitForDelayToDespawn;

            // Skips wilds already returned to the pool, for example by DespawnAll in
            // ClearAllPrefab.
            if(m_SymbolShowSpawnPool.IsSpawned(WildCtrl.transform))
            {
                m_SymbolShowSpawnPool.Despawn(WildCtrl.transform);
            }
        }

        private void OnWheelsAllStop(int WheelCtrlIndex)
        {
            // While SG entry is pending, the scatter list is kept for PlayEnterSGBingoAnimaPrefab
            // to clear.
            if (!MainGameHostEx.MonoRef.IsReadyToEnterSG())
            {
                ClearScatterPosList();
            }
        }
        private void OnScatterIntoAniComplete(G77_SpecialSymCtrl Ctrl)
        {
            Ctrl.Event_PlayIntoFinished -= OnScatterIntoAniComplete;
            // The first scatter to finish Into loops from 0 and becomes the reference. A
            // differently named one starts at the reference's current loop time, so if the
            // reference is 0.6 s in, it starts at 0.6 s. One with the same name loops from 0.
            if (m_FirstScatter == null)
            {
                // 第一個
                Ctrl.PlayLoop();
                m_FirstScatter = Ctrl;
            }
            else if (Ctrl.gameObject.name != m_FirstScatter.gameObject.name)
            {
                float PlayTime = m_FirstScatter.GetLoopTime();
                Ctrl.PlayLoop(PlayTime);
            }
            else
            {
                Ctrl.PlayLoop();
            }
        }
        #endregion
    }
}
