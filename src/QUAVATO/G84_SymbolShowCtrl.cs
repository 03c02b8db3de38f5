/*
 * Drives the symbol animation prefabs that the base class spawns when wheels stop, on line wins
 * and when the feature round starts, plus pasted wild markers that ride along a wheel. The scatter
 * controller remembered at wheel stop is shown again once all wheels stop, and it is reused for
 * the scatter bingo. A flag reset in OnPrepareSpinFinish limits the feature-trigger sound to one
 * play per spin. Paste markers are kept in a list keyed by wheel and symbol index; PassNextSymbol
 * shifts them and RotationFeatureWildPaste snaps them into place.
 */
using UnityEngine;
using PathologicalGames;

namespace QUAVATO
{
    // 負責 WheelStopped 跟 Bingo 播放動畫跟隱藏 Symbol 
    public class G84_SymbolShowCtrl : UGUI_SymbolShowPrefabCtrl
    {
        [Header("Custom")]
        [SerializeField]
        private Transform m_MaskAnimPrefabsRoot;
        [SerializeField]
        private Transform m_FeatureWildBingoPrefabs;
        [SerializeField]
        private Transform m_FeatureWildPastePrefabs;

        /// <summary>
        /// Set by the first feature-wild change sound of a spin and cleared in OnPrepareSpinFinish.
        /// </summary>
        private bool m_IsPlayFeatureTriggerAudio = false;

        private class FeatureWildPasteItem
        {
            public Transform ChildTrans;
            public int WheelIndex = -1;
            public int SymbolIndex = -1;

            public FeatureWildPasteItem(int W, int S, Transform T)
            {
                WheelIndex = W;
                SymbolIndex = S;
                ChildTrans = T;
            }
        }
        /// <summary>
        /// Created on the first paste and reused afterwards; while it is null, the shift and
        /// reposition methods return without doing anything.
        /// </summary>
        private DynamicList<FeatureWildPasteItem> m_FeatureWildPasteList = null;

        /// <summary>
        /// Scatter animation controller of the current spin; cleared when a spin is prepared and
        /// when the controller is torn down.
        /// </summary>
        private G84_AnimSymCtrl m_ScatterCtrl = null;
        
		protected override void InitialFinish ()
		{
            m_WheelBlockControllerEx.Event_AllStopped += OnWheelsAllStopped;
		}
        
		protected override void DeInitialFinish()
		{
            m_WheelBlockControllerEx.Event_AllStopped -= OnWheelsAllStopped;
            m_ScatterCtrl = null;
        }


        protected override void OnPrepareSpinFinish()
        {
            m_ScatterCtrl = null;
            m_IsPlayFeatureTriggerAudio = false;
        }


        public override void PlayWheelStopAnimaPrefab(int SymbolId, Transform PrefabTform, int WheelIndex, int SortedIndex)
        {
            var symCtrl = PrefabTform.GetComponent<G84_AnimSymCtrl>();
            var sym = m_WheelBlockControllerEx.GetSymbolByIndex(WheelIndex, SortedIndex);

            // Depth follows the on-reel symbol's draw order, so the animation layers like the
            // symbol it covers.
            symCtrl.SetDepth(sym.GetOrder());

            // Symbol id 2 is treated as the scatter here: its controller and reel symbol are kept
            // so StopScatterAnim can show that symbol again after every wheel has stopped.
            if (SymbolId == 2)
            {
                m_ScatterCtrl = symCtrl;
                m_ScatterCtrl.SetSymbol(sym);
            }
        }

        public override void PlayBingoAnimaPrefab(int SymbolId, Transform PrefabTform, int WheelIndex, int SortedIndex)
        {
            var symCtrl = PrefabTform.GetComponent<G84_AnimSymCtrl>();
            var sym = m_WheelBlockControllerEx.GetSymbolByIndex(WheelIndex, SortedIndex);

            symCtrl.SetDepth(sym.GetOrder());
        }

        public override void PlayEnterSGBingoAnimaPrefab(int SymbolId, Transform PrefabTform, int WheelIndex, int SortedIndex)
        {
            // The reel symbol is hidden so only the animation shows; the +100 depth below lifts
            // the animation above neighbouring symbols.
            HideSymbol(WheelIndex, SortedIndex);
            
            var symCtrl = PrefabTform.GetComponent<G84_AnimSymCtrl>();
            var sym = m_WheelBlockControllerEx.GetSymbolByIndex(WheelIndex, SortedIndex);

            symCtrl.SetDepth(sym.GetOrder() + 100);

            if (SymbolId == 1)      // Wild
            {
                // The wild's prefab is swapped for the feature-wild bingo prefab at the same world
                // position. The swap is written back into the show info, so later hide calls
                // despawn the new object and not the returned one.
                var pos = PrefabTform.position;

                m_SymbolShowSpawnPool.Despawn(PrefabTform);

                PrefabTform = m_SymbolShowSpawnPool.Spawn(m_FeatureWildBingoPrefabs, m_AnimaPrefabTform);
                PrefabTform.localScale = Vector3.one;
                PrefabTform.position = pos;
                PrefabTform.gameObject.SetActive(true);

                m_SymbolShowInfoAry[WheelIndex][SortedIndex].m_WheelStopAnimaPrefabTform = PrefabTform;
                PlayFeatureWildChangeAudio();

                // The reel symbol itself becomes symbol id 4, so later checks for id 4 find a
                // feature wild at this cell.
                m_SymbolShowInfoAry[WheelIndex][SortedIndex].m_SymbolEx.ChangeSymbol(m_WheelBlockControllerEx.GetSymbolInfo(4));
            }
            else if (SymbolId == 4) // SG Bingo
            {
                // Relies on m_ScatterCtrl having been set earlier in the spin, either by the
                // wheel-stop hook or by the id-2 branch below.
                m_ScatterCtrl.PlayReocverBingo();
                PlayFeatureWildChangeAudio();
            }
            else if (SymbolId == 2) // Scatter
            {
                m_ScatterCtrl = symCtrl;
            }
        }


        public void HideSymbolAllShowed(int WheelIndex, int SortedIndex)
        {
            var info = m_SymbolShowInfoAry[WheelIndex][SortedIndex];

            // Only one prefab is released: the wheel-stop prefab when present, otherwise the bingo
            // prefab.
            if (info.HaveAnimaPrefabTform())
            {
                if (info.m_WheelStopAnimaPrefabTform != null)
                {
                    m_SymbolShowSpawnPool.Despawn(info.m_WheelStopAnimaPrefabTform.transform);
                    StopWheelStopAnimaPrefab
                        (
                            info.m_SymbolEx.m_SymbolInfo.SymbolID, info.m_WheelStopAnimaPrefabTform,
                            WheelIndex, SortedIndex
                        );
                    info.m_WheelStopAnimaPrefabTform = null;
                }
                else if (info.m_BingoAnimaPrefabTform != null)
                {
                    m_SymbolShowSpawnPool.Despawn(info.m_BingoAnimaPrefabTform.transform);
                    StopBingoAnimaPrefab
                        (
                            info.m_SymbolEx.m_SymbolInfo.SymbolID, info.m_BingoAnimaPrefabTform,
                            WheelIndex, SortedIndex
                        );
                    info.m_BingoAnimaPrefabTform = null;
                }
            }
            if (info.m_OffClippingTform != null)
                info.m_OffClippingTform.gameObject.SetActive(false);
            if (info.m_SymbolEx != null)
                info.m_SymbolEx.Hide();
        }

        private void StopScatterAnim()
        {
            if (m_ScatterCtrl != null)
            {
                m_ScatterCtrl.gameObject.SetActive(false);
                m_ScatterCtrl.GetSymbol().Show();
            }
        }

        /// <summary>
        /// Lets G84_TraceSymbolCtrl register a trace effect that came to rest on a cell as that
        /// cell's wheel-stop prefab, so HideSymbolAllShowed despawns it like any other stop
        /// animation.
        /// </summary>
        public void SetStopAnim(G84_AnimSymCtrl SymCtrl, int WheelIndex, int SortedIndex)
        {
            var info = m_SymbolShowInfoAry[WheelIndex][SortedIndex];
            info.m_WheelStopAnimaPrefabTform = SymCtrl.transform;
        }

        public void ShowFeatureWildPaste(int WheelIndex, int SymbolIndex)
        {
            if (m_FeatureWildPasteList == null)
                m_FeatureWildPasteList = new DynamicList<FeatureWildPasteItem>();

            // The marker is parented under the mask root and placed at the target symbol's current
            // world position.
            var child = m_SymbolShowSpawnPool.Spawn(m_FeatureWildPastePrefabs, m_MaskAnimPrefabsRoot);
            child.localScale = new Vector3(1.0f, 1.0f, 1.0f);
            child.position = m_WheelBlockControllerEx.GetSymbolByIndex(WheelIndex, SymbolIndex).transform.position;
            child.gameObject.SetActive(true);

            m_FeatureWildPasteList.Add(new FeatureWildPasteItem(WheelIndex, SymbolIndex, child));
        }

        public void PassNextSymbol(int WheelIndex)
        {
            if (m_FeatureWildPasteList == null)
                return;

            // Holds the last inactive marker found on the wheel; if several are inactive, one call
            // removes only that last one.
            int removeIndex = -1;

            for (int i = 0, size = m_FeatureWildPasteList.Count; i < size; i++)
            {
                if (m_FeatureWildPasteList[i].WheelIndex == WheelIndex)
                {
                    if (!m_FeatureWildPasteList[i].ChildTrans.gameObject.activeSelf)
                    {
                        removeIndex = i;
                    }

                    // Every marker on the wheel moves up one slot, and index 0 is the floor: a
                    // marker at 2 goes to 1, then 0, then stays at 0 on later calls.
                    m_FeatureWildPasteList[i].SymbolIndex -= 1;

                    if (m_FeatureWildPasteList[i].SymbolIndex < 0)
                    {
                        m_FeatureWildPasteList[i].SymbolIndex = 0;
                    }
                }
            }

            if (removeIndex > -1)
            {
                m_SymbolShowSpawnPool.Despawn(m_FeatureWildPasteList[removeIndex].ChildTrans);
                m_FeatureWildPasteList.RemoveAt(removeIndex);
            }
        }

        public void RotationFeatureWildPaste(int WheelIndex)
        {
            if (m_FeatureWildPasteList == null)
                return;

            for (int i = 0, size = m_FeatureWildPasteList.Count; i < size; i++)
            {
                if (m_FeatureWildPasteList[i].WheelIndex == WheelIndex)
                {
                    // Snaps each marker of the wheel onto whichever symbol now sits at its stored
                    // index.
                    m_FeatureWildPasteList[i].ChildTrans.position
                    = m_WheelBlockControllerEx.GetSymbolByIndex
                        (m_FeatureWildPasteList[i].WheelIndex, m_FeatureWildPasteList[i].SymbolIndex)
                            .transform.position;
                }
            }
        }


        private void OnWheelsAllStopped(int CtrlIndex)
        {
            StopScatterAnim();
        }

        public void AddFeatureWildAudo()
        {
            AddStopWheelTempAudio("84_featurewild_stop");
        }

        private void PlayFeatureWildChangeAudio()
        {
            if (m_IsPlayFeatureTriggerAudio)
            {
                return;
            }

            m_IsPlayFeatureTriggerAudio = true;
            SlotAudioManager.Instance.PlayOnce("84_featurewild_trigger");
        }
    }
}
