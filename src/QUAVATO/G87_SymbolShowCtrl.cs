/*
 * Adapts the base symbol-show controller to this game's reels. Scatter animation instances are
 * kept in one shared list with a cursor, and wilds with ids 4 to 9 are handed to the game
 * manager's wild manager. A spin-request handler records two facts from each spin result: whether
 * the first wheel result has scatters, and whether special game 1 is in its INIT state. The stop,
 * bingo, enter-special-game and hide callbacks branch on those two flags. OnPrepareSpinFinish
 * empties the list and resets the flags before each spin, so the list only holds the current
 * spin's scatters. Bingo calls take scatters in list order by advancing the cursor.
 */
namespace QUAVATO
{
    using UnityEngine;

    public class G87_SymbolShowCtrl : UGUI_SymbolShowPrefabCtrl
    {
        /// <summary>
        /// Parent transform for the lock-wild prefab that ShowLockWildEffect creates.
        /// </summary>
        [SerializeField]
        private Transform m_SGSymbolRoot;

        /// <summary>
        /// Created over the first wild on the fifth reel on a feature game's first spin.
        /// </summary>
        [SerializeField]
        private GameObject m_RespinLockWildStopPrefab;

        /// <summary>
        /// Spawned from the pool whenever a scatter must be shown and no usable stop instance
        /// exists for it.
        /// </summary>
        [SerializeField]
        private GameObject m_ScatterBingoPrefab;

        /// <summary>
        /// Scatter controllers in the order they were added: stop animations first, then any added
        /// by scatter bingo or OpenScatter. It is created on first use and emptied by
        /// ClearScatterList.
        /// </summary>
        private DynamicList<G87_AnimSymCtrl> m_ScatterList = null;
        /// <summary>
        /// Set from each spin result when the first wheel result holds scatters, and also by
        /// ShowScattersAnim. While it is true, HideAnimaPrefab leaves scatter stop prefabs in
        /// place.
        /// </summary>
        private bool m_IsReadyToShowScatterAnim = false;
        /// <summary>
        /// When true, a scatter that finishes its stop animation is removed and its symbol shown
        /// again, and PlayScatterAudio stays silent.
        /// </summary>
        private bool m_IsNeedClearScatter = false;// 連線時scatter非/轉動時出現的情況下的狀態設定 
        private bool m_IsScatterAudioPlaying = false;
        /// <summary>
        /// Index into m_ScatterList of the scatter the next scatter bingo will reuse.
        /// ClearScatterList and PlayEnterSGBingoAnimaPrefab reset it to zero.
        /// </summary>
        private int m_ScatterListIndex = 0;

        /// <summary>
        /// Set from the spin result when special game 1 is in INIT. The fifth reel's stop consumes
        /// it and clears it.
        /// </summary>
        private bool m_IsHaveFeatureGame = false;//計算是否為小遊戲中第一次轉

        #region Unity function
        protected override void InitialFinish()
        {
            // The event is static, so DeInitialFinish must remove this handler, or the event keeps
            // calling a torn-down controller.
            MainGameHostEx.s_Event_SpinRequest += OnResultCallBack;
        }

        protected override void DeInitialFinish()
        {
            MainGameHostEx.s_Event_SpinRequest -= OnResultCallBack;
        }
        #endregion

        protected override void OnPrepareSpinFinish()
        {
            // Runs before every spin. It drops the previous spin's scatters and resets the award
            // start delay, which the feature-game reel stop may have raised to 0.6 seconds.
            m_IsNeedClearScatter = false;
            m_IsScatterAudioPlaying = false;
            ClearScatterList();
            MainGameHostEx.MonoRef.GetAwardController.ChangeStartDelayTime(0f);
        }

        /// <summary>
        /// On the fifth reel (index 4) of a feature game's first spin, a lock-wild effect replaces
        /// the base stop animations. The lock sound plays and the award start is delayed by 0.6
        /// seconds. Every other reel uses the base behaviour. Clearing the flag means only one reel
        /// stop per result takes this branch.
        /// </summary>
        protected override void SpawnWheelStopAnimaPrefab(int WheelCtrlIndex, int WheelIndex, UGUI_SymbolEx[] SortedSymbolAry)
        {
            if (WheelIndex == 4 && m_IsHaveFeatureGame)//免費遊戲
            {
                // Reads sorted indexes 0 to 4, so the array needs at least five entries. The break
                // locks only the first symbol with id 1. The lock sound below plays even when no
                // such symbol is found.
                for (int Loop = 0; Loop < 5; ++Loop)
                {
                    if (SortedSymbolAry[Loop].m_SymbolInfo.SymbolID == 1)//Wild
                    {
                        ShowLockWildEffect(WheelIndex, Loop);
                        break;
                    }
                }

                PlayLockAudio();
                m_IsHaveFeatureGame = false;
                MainGameHostEx.MonoRef.GetAwardController.ChangeStartDelayTime(0.6f);
            }
            else
            {
                base.SpawnWheelStopAnimaPrefab(WheelCtrlIndex, WheelIndex, SortedSymbolAry);
            }
        }

        /// <summary>
        /// Only prefabs carrying G87_AnimSymCtrl are handled. Each gets a depth of WheelIndex * 10
        /// + SortedIndex (reel 2, row 3 gives 23), which is distinct per cell while rows stay under
        /// 10. Only scatters (id 2) are recorded in the list and play their stop animation.
        /// </summary>
        public override void PlayWheelStopAnimaPrefab(int SymbolId, Transform PrefabTform, int WheelIndex, int SortedIndex)
        {
            var inst = PrefabTform.GetComponent<G87_AnimSymCtrl>();
            if (inst == null)
            {
                return;
            }
            inst.SetDepth(WheelIndex * 10 + SortedIndex);

            if (SymbolId == 2)//Scatter
            {
                if (m_ScatterList == null)
                {
                    m_ScatterList = new DynamicList<G87_AnimSymCtrl>();
                }
                m_ScatterList.Add(inst);
                // With this hook, OnScatterStopAnimComplete can drop the scatter once its stop
                // animation ends, if a hide was requested meanwhile.
                inst.Event_StopAnimComplete += OnScatterStopAnimComplete;
                inst.PlayStop(WheelIndex, SortedIndex);
            }
        }

        /// <summary>
        /// Non-scatter ids with the component play their own bingo; ids 4 to 9 without it go to the
        /// wild manager. For a scatter, the stop instance at the cursor is reused in place of the
        /// pooled bingo prefab. If every recorded scatter has been used and fewer than three exist,
        /// a new scatter bingo prefab is spawned and appended instead.
        /// </summary>
        public override void PlayBingoAnimaPrefab(int SymbolId, Transform PrefabTform, int WheelIndex, int SortedIndex)
        {
            var inst = PrefabTform.GetComponent<G87_AnimSymCtrl>();
            if (SymbolId != 2)
            {
                if (inst == null)
                {
                    if (SymbolId >= 4 && SymbolId < 10)//Wild
                    {
                        G87_GameManager.Instance.WildManager.ShowBingo(WheelIndex, SortedIndex);

                        // When a wild on one of the first three reels sits on the cell of the
                        // scatter under the cursor, the cursor moves past that scatter. The next
                        // scatter bingo then pairs with the following list entry.
                        if (WheelIndex < 3 && m_ScatterList != null)
                        {
                            if (m_ScatterListIndex < m_ScatterList.Count)
                            {
                                G87_AnimSymCtrl ScatterCtrl = m_ScatterList[m_ScatterListIndex];
                                if (ScatterCtrl.GetWheelIndex == WheelIndex && ScatterCtrl.GetSymbolIndex == SortedIndex)
                                {
                                    m_ScatterListIndex++;
                                }
                            }
                        }
                    }
                }
                else
                {
                    inst.SetDepth(WheelIndex * 10 + SortedIndex);
                    inst.PlayBingo(SymbolId);
                }
            }
            else if (m_ScatterList != null)
            {
                // Example: with three scatters recorded, three scatter bingo calls use entries 0,
                // 1 and 2, and the third call wraps the cursor back to 0.
                int Count = m_ScatterList.Count;
                if (Count > m_ScatterListIndex)
                {
                    inst = m_ScatterList[m_ScatterListIndex];
                    inst.PlayBingo(SymbolId);
                    m_ScatterListIndex++;
                    if (m_ScatterListIndex >= Count)
                    {
                        m_ScatterListIndex = 0;
                    }

                    // The pooled bingo prefab goes back to the pool and the cell now points at the
                    // reused stop instance. HideAnimaPrefab therefore treats it as a stop prefab.
                    m_SymbolShowSpawnPool.Despawn(PrefabTform);
                    m_SymbolShowInfoAry[WheelIndex][SortedIndex].m_WheelStopAnimaPrefabTform = inst.transform;
                    m_SymbolShowInfoAry[WheelIndex][SortedIndex].m_BingoAnimaPrefabTform = null;
                }
                else if (Count < 3)//Scatter中獎顯示但是沒有轉動時出現的Scatter
                {
                    // The position is read before the despawn because the replacement spawns under
                    // m_AnimaPrefabTform and must be moved onto the cell.
                    var OriginPosition = PrefabTform.transform.position;
                    m_SymbolShowSpawnPool.Despawn(PrefabTform);
                    PrefabTform = m_SymbolShowSpawnPool.Spawn(m_ScatterBingoPrefab, m_AnimaPrefabTform);
                    PrefabTform.position = OriginPosition;
                    PrefabTform.localScale = Vector3.one;
                    m_SymbolShowInfoAry[WheelIndex][SortedIndex].m_WheelStopAnimaPrefabTform = PrefabTform;
                    m_SymbolShowInfoAry[WheelIndex][SortedIndex].m_BingoAnimaPrefabTform = null;

                    inst = PrefabTform.GetComponent<G87_AnimSymCtrl>();
                    inst.SetDepth(WheelIndex * 10 + SortedIndex);
                    inst.PlayBingo(SymbolId);
                    // Appending and advancing together keep Count equal to the cursor. With one
                    // scatter recorded, the next two calls each land here, and the call after that
                    // (Count 3) does nothing.
                    m_ScatterList.Add(inst);
                    m_ScatterListIndex++;
                }
            }
        }

        /// <summary>
        /// Applies to scatters and to every id from 4 up. It takes the oldest recorded scatter and
        /// resets the cursor. If that instance is inactive, a fresh scatter bingo prefab is spawned
        /// at the cell and the wild manager is told the cell's wild is hidden. Otherwise the pooled
        /// prefab is simply returned. With no recorded scatters, a new scatter prefab is always
        /// spawned. In every case the result plays its win animation.
        /// </summary>
        public override void PlayEnterSGBingoAnimaPrefab(int SymbolId, Transform PrefabTform, int WheelIndex, int SortedIndex)
        {
            if (SymbolId == 2 || SymbolId >= 4)
            {
                if (m_ScatterList != null && m_ScatterList.Count > 0)
                {
                    m_ScatterListIndex = 0;

                    var Inst = m_ScatterList[0];
                    // Each call consumes one entry, so successive calls take scatters in the order
                    // they were recorded.
                    m_ScatterList.RemoveAt(0);

                    if(!Inst.gameObject.activeInHierarchy)
                    {
                        var OriginPosition = PrefabTform.transform.position;
                        m_SymbolShowSpawnPool.Despawn(PrefabTform);
                        PrefabTform = m_SymbolShowSpawnPool.Spawn(m_ScatterBingoPrefab, m_AnimaPrefabTform);
                        PrefabTform.position = OriginPosition;
                        PrefabTform.localScale = Vector3.one;

                        Inst = PrefabTform.GetComponent<G87_AnimSymCtrl>();

                        G87_GameManager.Instance.WildManager.OneWildBeHide(WheelIndex, SortedIndex);
                    }
                    else
                    {
                        m_SymbolShowSpawnPool.Despawn(PrefabTform);
                    }

                    // Moving the reference from the stop slot to the bingo slot sends it through
                    // HideAnimaPrefab's bingo branch and StopBingoAnimaPrefab later.
                    m_SymbolShowInfoAry[WheelIndex][SortedIndex].m_WheelStopAnimaPrefabTform = null;
                    m_SymbolShowInfoAry[WheelIndex][SortedIndex].m_BingoAnimaPrefabTform = Inst.transform;
                    Inst.PlayWin();
                }
                else
                {
                    var OriginPosition = PrefabTform.transform.position;
                    m_SymbolShowSpawnPool.Despawn(PrefabTform);
                    PrefabTform = m_SymbolShowSpawnPool.Spawn(m_ScatterBingoPrefab, m_AnimaPrefabTform);
                    PrefabTform.position = OriginPosition;
                    PrefabTform.localScale = Vector3.one;
                    m_SymbolShowInfoAry[WheelIndex][SortedIndex].m_WheelStopAnimaPrefabTform = null;
                    m_SymbolShowInfoAry[WheelIndex][SortedIndex].m_BingoAnimaPrefabTform = PrefabTform;

                    var Inst = PrefabTform.GetComponent<G87_AnimSymCtrl>();
                    Inst.PlayWin();
                }

                //Scatter有輪帶聲，所以免費遊戲Wild獨立播放音效
                PlayScatterAudio();
            }
        }

        /// <summary>
        /// Only ids 4 to 9 are forwarded to the wild manager; other ids do nothing, and the base
        /// method is not called.
        /// </summary>
        public override void StopBingoAnimaPrefab(int SymbolId, Transform PrefabTform, int WheelIndex, int SortedIndex)
        {
            if (SymbolId < 10 && SymbolId >= 4)
            {
                G87_GameManager.Instance.WildManager.StopBingo(WheelIndex, SortedIndex);
            }
        }

        /// <summary>
        /// Restores a cell after its animation. A stop prefab is despawned and its stop callback
        /// run, except that scatter stop prefabs are handled through the scatter list. Otherwise a
        /// bingo prefab is despawned. Either way, the off-clipping copy is reactivated or the reel
        /// symbol shown.
        /// </summary>
        protected override void HideAnimaPrefab(int WheelIndex, int SortedIndex)
        {
            var SymbolInfo = m_SymbolShowInfoAry[WheelIndex][SortedIndex];
            if (SymbolInfo.HaveAnimaPrefabTform())
            {
                if (SymbolInfo.m_WheelStopAnimaPrefabTform != null)
                {
                    // While no scatter animation is pending, the oldest list entry (not
                    // necessarily this cell's scatter) is dropped at once if its loop is playing.
                    // Setting m_IsNeedClearScatter makes the rest leave the list as their stop
                    // animations end.
                    if (SymbolInfo.m_SymbolEx.m_SymbolInfo.SymbolID == 2 && m_ScatterList != null && m_ScatterList.Count > 0)
                    {
                        if (m_IsReadyToShowScatterAnim == false)
                        {
                            var inst = m_ScatterList[0];

                            if(inst.IsLoopAnimPlaying==true)
                            {
                                m_ScatterList.RemoveAt(0);
                                m_SymbolShowSpawnPool.Despawn(SymbolInfo.m_WheelStopAnimaPrefabTform.transform);
                                StopWheelStopAnimaPrefab(SymbolInfo.m_SymbolEx.m_SymbolInfo.SymbolID, SymbolInfo.m_WheelStopAnimaPrefabTform, WheelIndex, SortedIndex);
                                SymbolInfo.m_WheelStopAnimaPrefabTform = null;
                            }
                            
                            m_IsNeedClearScatter = true;
                        }
                    }
                    else
                    {
                        m_SymbolShowSpawnPool.Despawn(SymbolInfo.m_WheelStopAnimaPrefabTform.transform);
                        StopWheelStopAnimaPrefab(SymbolInfo.m_SymbolEx.m_SymbolInfo.SymbolID, SymbolInfo.m_WheelStopAnimaPrefabTform, WheelIndex, SortedIndex);
                        SymbolInfo.m_WheelStopAnimaPrefabTform = null;
                    }
                }
                else if (SymbolInfo.m_BingoAnimaPrefabTform != null)
                {
                    m_SymbolShowSpawnPool.Despawn(SymbolInfo.m_BingoAnimaPrefabTform.transform);
                    StopBingoAnimaPrefab(SymbolInfo.m_SymbolEx.m_SymbolInfo.SymbolID, SymbolInfo.m_BingoAnimaPrefabTform, WheelIndex, SortedIndex);
                    SymbolInfo.m_BingoAnimaPrefabTform = null;
                }

                // This also runs for a scatter whose prefab was kept, so the reel symbol shows
                // beneath it.
                if (SymbolInfo.m_OffClippingTform != null)
                {
                    SymbolInfo.m_OffClippingTform.gameObject.SetActive(true);
                }
                else if (SymbolInfo.m_SymbolEx != null)
                {
                    SymbolInfo.m_SymbolEx.Show();
                }
            }
        }

        /// <summary>
        /// Pops every entry and unhooks its stop callback. It then despawns whatever stop prefab is
        /// recorded for that instance's cell. The cursor is reset even when the list was never
        /// created.
        /// </summary>
        private void ClearScatterList()
        {
            if (m_ScatterList != null)
            {
                while (m_ScatterList.Count > 0)
                {
                    var Inst = m_ScatterList.Pop();
                    Inst.Event_StopAnimComplete -= OnScatterStopAnimComplete;
                    var InstInfo = m_SymbolShowInfoAry[Inst.GetWheelIndex][Inst.GetSymbolIndex];

                    if (InstInfo.m_WheelStopAnimaPrefabTform != null)
                    {
                        m_SymbolShowSpawnPool.Despawn(InstInfo.m_WheelStopAnimaPrefabTform.transform);
                        InstInfo.m_WheelStopAnimaPrefabTform = null;
                    }
                }
            }
            m_ScatterListIndex = 0;
        }

        /// <summary>
        /// Returns, in seconds, how far the oldest scatter is into its current loop cycle, or 0
        /// when none is recorded.
        /// </summary>
        public float GetFirstScatterLoopTime()
        {
            if (m_ScatterList != null && m_ScatterList.Count > 0)
            {
                var Inst = m_ScatterList[0];
                return Inst.GetLoopTime();
            }
            return 0f;
        }

        /// <summary>
        /// Runs only when the cell has no stop prefab and the list already has entries. The first
        /// listed scatter on the same reel is unhooked, cleared from its cell, and despawned if
        /// active. A new idle scatter at this cell then replaces it in the same list slot. With no
        /// scatter on that reel, the new idle scatter is appended.
        /// </summary>
        public void OpenScatter(int WheelIndex,int SortedIndex)//手動開scatter(key會觸發scatter)
        {
            var WheelInfo = m_SymbolShowInfoAry[WheelIndex][SortedIndex];

            if (m_SymbolShowInfoAry[WheelIndex][SortedIndex].m_WheelStopAnimaPrefabTform == null && m_ScatterList != null && 
                    m_ScatterList.Count > 0)
            {
                int hasIdx = m_ScatterList.FindIndex((G87_AnimSymCtrl o) =>
                {
                    return o.GetWheelIndex == WheelIndex;
                });

                if (hasIdx > -1)
                {
                    var hasInst = m_ScatterList[hasIdx];
                    hasInst.Event_StopAnimComplete -= OnScatterStopAnimComplete;
                    var hasInfo = m_SymbolShowInfoAry[hasInst.GetWheelIndex][hasInst.GetSymbolIndex];
                    // The cell is cleared only if it still references this instance, so another
                    // prefab there is left alone.
                    if (hasInfo.m_WheelStopAnimaPrefabTform == hasInst.transform)
                    {
                        hasInfo.m_WheelStopAnimaPrefabTform = null;
                    }
                    if (hasInst.gameObject.activeInHierarchy)
                    {
                        m_SymbolShowSpawnPool.Despawn(hasInst.transform);
                    }
                    Transform ScatterPrefab = m_SymbolShowSpawnPool.Spawn(m_ScatterBingoPrefab, m_AnimaPrefabTform);
                    ScatterPrefab.position = WheelInfo.m_SymbolEx.transform.position;
                    ScatterPrefab.localScale = Vector3.one;
                    hasInst = ScatterPrefab.GetComponent<G87_AnimSymCtrl>();
                    hasInst.PlayIdle(WheelIndex, SortedIndex);
                    m_ScatterList[hasIdx] = hasInst;
                    return;
                }

                Transform ScatterPrefab2 = m_SymbolShowSpawnPool.Spawn(m_ScatterBingoPrefab, m_AnimaPrefabTform);
                ScatterPrefab2.position = WheelInfo.m_SymbolEx.transform.position;
                ScatterPrefab2.localScale = Vector3.one;
                G87_AnimSymCtrl inst = ScatterPrefab2.GetComponent<G87_AnimSymCtrl>();
                inst.PlayIdle(WheelIndex, SortedIndex);
                m_ScatterList.Add(inst);
            }
        }

        /// <summary>
        /// Hides the reel symbol and creates the lock-wild prefab under the SG root at its
        /// position. It is recorded as the cell's stop prefab, which routes it through
        /// HideAnimaPrefab's stop-prefab path.
        /// </summary>
        public void ShowLockWildEffect(int WheelIndex,int SymbolIndex)
        {
            UGUI_SymbolEx SymbolEx = m_WheelBlockControllerEx.GetSymbolByIndex(WheelIndex, SymbolIndex);
            SymbolEx.Hide();

            Transform Prefab = CreatPrefab(m_RespinLockWildStopPrefab.transform, m_SGSymbolRoot, SymbolEx.transform.position, Vector3.one);
            m_SymbolShowInfoAry[WheelIndex][SymbolIndex].m_SymbolEx = SymbolEx;
            m_SymbolShowInfoAry[WheelIndex][SymbolIndex].m_WheelStopAnimaPrefabTform = Prefab;
        }

        #region functions only be called by MainGameHostEx
        /// <summary>
        /// MainGameHostEx呼叫進Free game時的設定expose出來
        /// </summary>
        public void EnterFreeGameSetting()
        {
            // Clearing the flag lets HideAnimaPrefab start removing scatter stop prefabs.
            m_IsReadyToShowScatterAnim = false;
        }

        public void ShowScattersAnim()
        {
            // While set, HideAnimaPrefab keeps scatter stop prefabs on screen.
            m_IsReadyToShowScatterAnim = true;
        }
        #endregion

        #region event
        private bool OnResultCallBack(System.EventArgs Args)//先存Spin結果，C#端沒Spin event可以收
        {
            // The cast expects every event argument to be a SpinResultExArgs. Only the first wheel
            // result's scatters are checked.
            var spinArgs = (SlotGameEx.SpinResultExArgs)Args;

            m_IsReadyToShowScatterAnim = spinArgs.WheelResultArgsList[0].ScatterAry != null && spinArgs.WheelResultArgsList[0].ScatterAry.Count > 0;

            m_IsHaveFeatureGame = spinArgs.GameStatusData.SpecialGameID == 1 && spinArgs.GameStatusData.SGState == SlotGameEx.SpecialGameState.INIT;

            return false;
        }

        /// <summary>
        /// Unhooks itself, so it runs at most once per subscription. If a clear was requested, the
        /// scatter is removed from the list, its cell's stop prefab despawned, its symbol shown,
        /// and false returned. Otherwise it returns true and the scatter stays listed.
        /// </summary>
        private bool OnScatterStopAnimComplete(G87_AnimSymCtrl Ctrl)
        {
            Ctrl.Event_StopAnimComplete -= OnScatterStopAnimComplete;
            if (m_IsNeedClearScatter == true)
            {
                m_ScatterList.Remove(Ctrl);
                var WheelStopInfo = m_SymbolShowInfoAry[Ctrl.GetWheelIndex][Ctrl.GetSymbolIndex];
                if (WheelStopInfo.m_WheelStopAnimaPrefabTform != null)
                {
                    m_SymbolShowSpawnPool.Despawn(WheelStopInfo.m_WheelStopAnimaPrefabTform.transform);
                    WheelStopInfo.m_WheelStopAnimaPrefabTform = null;
                }
                WheelStopInfo.m_SymbolEx.Show();

                return false;
            }

            return true;
        }

        /// <summary>
        /// Suppressed once scatters are being cleared.
        /// </summary>
        private void PlayScatterAudio()
        {
            if (m_IsNeedClearScatter == true)
            {
                return;
            }
            m_IsScatterAudioPlaying = true;
            SlotAudioManager.Instance.PlayOnce("87_sc_trigger", null, true);
        }

        private void PlayLockAudio()
        {
            SlotAudioManager.Instance.PlayOnce("87_fg_dog_lock", null, true);
        }
        #endregion
    }
}
