/*
 * Runs the feature-symbol sequence in three steps that must be called in order. SetData loads the
 * feature items. ShowSpray plays spray and change effects on items whose symbol ID is below 20.
 * MoveScoreToTarget turns every item into its wet symbol, shows its win and flies each win text to
 * a target position. The FeatureItem list links the steps, because ShowSpray stores each change
 * effect on its item and MoveScoreToTarget reuses it. Completion is reported through
 * Event_SprayShowFinished, Event_FeatureWinMoveEnd and Event_FeatureShowAllFinished.
 */
using DG.Tweening;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace QUAVATO {
    public class G95_FeatureShowCtrl : MonoBehaviour {
        /// <summary>
        /// One feature position from the data: wheel index, symbol index, symbol ID and win, plus
        /// the change effect currently spawned for it, if there is one.
        /// </summary>
        protected class FeatureItem {
            public int WheelIndex;
            public int SymbolIndex;
            public int SymbolID;
            public long Win;
            public G95_ChangeEffectCtrl EffectCtrl;
        }

        public Action Event_SprayShowFinished = null;
        public Action Event_FeatureWinMoveEnd = null;
        public Action Event_FeatureShowAllFinished = null;

        [Header("Pools / Root")]
        [SerializeField]
        private PathologicalGames.SpawnPool m_SprayPool = null;
        [SerializeField]
        private PathologicalGames.SpawnPool m_FeatureSymPool = null;
        [SerializeField]
        private GameObject[] m_FeatureSymRootAry = null;
        [SerializeField]
        private GameObject m_FlyTextRoot = null;
        [Header("Prefabs")]
        [SerializeField]
        private GameObject m_SprayPrefabs = null;
        [SerializeField]
        private GameObject m_SymbolChangeEffectPrefabs = null;
        [SerializeField]
        private GameObject m_FlyTextPrefabs = null;
        [Header("Properties")]
        [SerializeField]
        private float m_FlyTime = 0.8f;

        private DynamicList<FeatureItem> m_FeatureItemList = null;
        /// <summary>
        /// Item count cached by SetData; both coroutines loop over this many items.
        /// </summary>
        private int m_FeatureItemListCount = 0;
        private bool m_HaveSprayShowed = false;
        private bool m_IsEffectMoveScoreComplete = false;
        /// <summary>
        /// Far off-screen position that a change effect is moved to while it waits to be despawned.
        /// </summary>
        private Vector3 m_BeforeDespawnEffectPos = new Vector3(10000.0f, 0.0f, 0.0f);
        private Vector3 m_FlyTextEndPos = Vector3.zero;
        /// <summary>
        /// Symbol infos for the three wet symbols, fetched from the wheel controller by
        /// GetWetSymInfo on first use.
        /// </summary>
        private SlotGameEx.SymbolInfomation m_M1SymInfo = null;
        private SlotGameEx.SymbolInfomation m_M2SymInfo = null;
        private SlotGameEx.SymbolInfomation m_M3SymInfo = null;
        /// <summary>
        /// Set by the first fly text of a batch so the fly sound plays once; it is reset when the
        /// scores arrive.
        /// </summary>
        private bool m_IsPlayFlyAudio = false;

        const string c_TweenFlyTextKey = "G95TweenFlyText";

        private readonly WaitForSeconds m_WaitForShowNextSpray = new WaitForSeconds(0.15f);
        private readonly WaitForSeconds m_WaitForAllSprayFinished = new WaitForSeconds(2.1f);
        private readonly WaitForSeconds m_WaitForShowScore = new WaitForSeconds(1.8f);
        private readonly WaitForSeconds m_WaitForHalfSecond = new WaitForSeconds(0.5f);
        private WaitUntil m_WaitForEffectMoveScoreComplete = null;

        private void OnDestroy() {
            // Coroutines and fly tweens are stopped first so that none of their callbacks run
            // while the list and pools are being emptied.
            StopAllCoroutines();

            DOTween.Kill(c_TweenFlyTextKey);
            if (m_FeatureItemList != null) {
                m_FeatureItemList.Clear();
            }
            m_FeatureItemList = null;

            m_FeatureSymPool.DespawnAll();
            m_SprayPool.DespawnAll();
        }

        public void SetData(JSON[] DataAry) {
            if (m_FeatureItemList == null) {
                m_FeatureItemList = new DynamicList<FeatureItem>();
            }
            m_FeatureItemList.Clear();

            for (int index = 0, count = DataAry.Length; index < count; index++) {
                JSON json = DataAry[index];

                FeatureItem Item = new FeatureItem();
                // Keys x, y, s and w fill the wheel index, symbol index, symbol ID and win.
                Item.WheelIndex = json.ToInt("x");
                Item.SymbolIndex = json.ToInt("y");
                Item.SymbolID = json.ToInt("s");
                Item.Win = json.ToInt64("w");

                // Each item is inserted at a random index of the list built so far, so items are
                // shown in a shuffled order rather than in data order.
                m_FeatureItemList.Insert(UnityEngine.Random.Range(0, m_FeatureItemList.Count), Item);
            }

            m_FeatureItemListCount = m_FeatureItemList.Count;
        }

        public void ShowSpray() {
            // Reset here so that DoShowSpray adds the extra 2.1-second wait only if it actually
            // sprayed a symbol.
            m_HaveSprayShowed = false;
            StartCoroutine(DoShowSpray());
        }

        public void MoveScoreToTarget(Vector3 TargetPos) {
            m_FlyTextEndPos = TargetPos;
            StartCoroutine(DoMoveScoreToTarget());
        }

        public bool HaveWetSymbol() {
            // True whenever SetData parsed at least one item, whatever its IDs.
            return m_FeatureItemListCount > 0;
        }


        public bool CheckNeedSpraySymbol()
        {
            int findIndex = -1;
            if (m_FeatureItemListCount > 0)
            {
                // Looks for any item whose symbol ID is below 20, meaning it still needs a spray;
                // an empty list gives false.
                findIndex = m_FeatureItemList.FindIndex(o => !CheckIsWetFeatureSym(o.SymbolID));
            }
            return findIndex > -1;
        }

        IEnumerator DoShowSpray() {
            for (int index = 0; index < m_FeatureItemListCount; index++) {
                FeatureItem item = m_FeatureItemList[index];
                // Items that already carry an ID of 20 or more get no spray and no change effect
                // here; DoMoveScoreToTarget creates their effects later.
                if (CheckIsWetFeatureSym(item.SymbolID) == false)
                {
                    UGUI_SymbolEx sym = G95_GameManager.Instance.WheelCtrl.GetSymbolByIndex(item.WheelIndex, item.SymbolIndex);
                    CreateSprayObj(sym.transform.position, item.WheelIndex, item.SymbolIndex);
                    CreateChangeEffectObj(sym.transform.position, item);

                    item.EffectCtrl.ShowChange();
                    m_HaveSprayShowed = true;
                    // Each spray waits 0.15 seconds before its reel symbol is hidden and the next
                    // spray starts. With 4 sprayed items, the loop takes 0.6 seconds, followed by
                    // the 2.1-second wait.
                    yield return m_WaitForShowNextSpray;

                    G95_GameManager.Instance.SymbolShowCtrl.HideSymbol(item.WheelIndex, item.SymbolIndex);
                }
            }
            if (m_HaveSprayShowed) {
                yield return m_WaitForAllSprayFinished;
            }
            if (Event_SprayShowFinished != null) {
                Event_SprayShowFinished();
            }

            yield break;
        }

        IEnumerator DoMoveScoreToTarget() {
            for (int index = 0; index < m_FeatureItemListCount; index++) {
                FeatureItem item = m_FeatureItemList[index];
                UGUI_SymbolEx sym = G95_GameManager.Instance.WheelCtrl.GetSymbolByIndex(item.WheelIndex, item.SymbolIndex);
                sym.Show();
                // Only items skipped by DoShowSpray lack an effect at this point.
                if (item.EffectCtrl == null) {
                    CreateChangeEffectObj(sym.transform.position, item);
                }
                item.EffectCtrl.ShowScore();
                // The reel symbol is swapped to the wet version chosen by GetWetSymInfo while the
                // score is showing.
                sym.ChangeSymbol(GetWetSymInfo(item.SymbolID));
            }

            PlayAudioWithScoreShowing();
            yield return m_WaitForShowScore;

            for (int index = 0; index < m_FeatureItemListCount; index++) {
                // The flag is cleared while the flights are launched, and
                // OnFeatureScoreMoveComplete sets it when a fly-text tween finishes its move.
                m_IsEffectMoveScoreComplete = false;

                FeatureItem item = m_FeatureItemList[index];
                // ShowPrepareFly plays TextCollect; when the effect reports completion,
                // OnFeatureSymScorePrepared spawns the flying text.
                item.EffectCtrl.ShowPrepareFly(OnFeatureSymScorePrepared);
                // The item drops its reference because the effect is despawned once its text
                // starts flying, and the pool may reuse it.
                item.EffectCtrl = null;

                G95_GameManager.Instance.SymbolShowCtrl.CreateTargetClipping(item.WheelIndex, item.SymbolIndex);
            }

            if (m_WaitForEffectMoveScoreComplete == null)
            {
                m_WaitForEffectMoveScoreComplete = new WaitUntil(() =>
                {
                    return m_IsEffectMoveScoreComplete;
                });
            }
            yield return m_WaitForEffectMoveScoreComplete;

            PlayAudioWithScoreFlyEnd();

            if (Event_FeatureWinMoveEnd != null)
            {
                Event_FeatureWinMoveEnd();
            }

            // Waits half a second after the move-end event before despawning all pooled effects
            // and sprays and reporting that the whole show is finished.
            yield return m_WaitForHalfSecond;

            m_FeatureSymPool.DespawnAll();
            m_SprayPool.DespawnAll();

            if (Event_FeatureShowAllFinished != null)
            {
                Event_FeatureShowAllFinished();
            }

            yield break;
        }


        void CreateSprayObj(Vector3 Pos, int WheelIndex, int SymbolIndex) {
            Transform tObj = m_SprayPool.Spawn(m_SprayPrefabs.transform, m_SprayPool.transform);
            AutoDespawnObj Despawnd = tObj.GetComponent<AutoDespawnObj>();
            Despawnd.SetPool(m_SprayPool);
            tObj.transform.position = Pos;
            tObj.gameObject.SetActive(true);

            // The spray angle depends on the column: column 0 takes -60 to 39 degrees, column 4
            // takes 150 to 249, and the others take -212 to 39, since the integer Random.Range
            // excludes its upper bound.
            float Degree = 0f;
            if (WheelIndex == 0) {
                Degree = UnityEngine.Random.Range(-60, 40);
            }
            else if (WheelIndex == 4) {
                Degree = UnityEngine.Random.Range(150, 250);
            } else {
                Degree = UnityEngine.Random.Range(-212, 40);
            }
            tObj.transform.localRotation = Quaternion.Euler(0, 0, Degree);

            // Reading the angle back normalises it to the range 0 to 360, so one test covers every
            // case: -60 becomes 300 and stays upright, while -212 becomes 148 and is flipped, like
            // 200.
            Degree = tObj.transform.localRotation.eulerAngles.z;
            if (Degree > 90f && Degree < 271f) {
                //反轉
                tObj.transform.localScale = new Vector3(1f, -1f, 1f);
            }
            else {
                tObj.transform.localScale = new Vector3(1f, 1f, 1f);
            }
        }

        void CreateChangeEffectObj(Vector3 Pos, FeatureItem Item) {
            // SymbolIndex is one-based here, so index 1 uses the first root, and items with the
            // same SymbolIndex share a parent.
            Transform tObj = m_FeatureSymPool.Spawn(m_SymbolChangeEffectPrefabs, m_FeatureSymRootAry[Item.SymbolIndex - 1].transform);
            tObj.transform.position = Pos;
            tObj.gameObject.SetActive(true);

            G95_ChangeEffectCtrl EffectCtrl = tObj.GetComponent<G95_ChangeEffectCtrl>();
            EffectCtrl.SetData(Item.SymbolID, Item.Win);
            Item.EffectCtrl = EffectCtrl;
        }

        void CreateFlyText(Vector3 StartPos, Vector3 EndPos, string TextStr) {
            Transform tObj = m_FeatureSymPool.Spawn(m_FlyTextPrefabs, m_FlyTextRoot.transform);
            tObj.transform.position = StartPos;

            G95_FlyTextCtrl FlyTextCtrl = tObj.GetComponent<G95_FlyTextCtrl>();
            FlyTextCtrl.SetData(m_FeatureSymPool, TextStr);
            
            tObj.gameObject.SetActive(true);

            // The text moves with an ease-in over m_FlyTime. At three quarters of that time, 0.6
            // seconds for the default of 0.8, the normal text starts fading. On arrival, the
            // completion flag is set and ShowEnd runs. Both tweens share c_TweenFlyTextKey so that
            // OnDestroy can kill them.
            float FlyTime = m_FlyTime;
            PlayAudioWithSocreFly();
            tObj.DOMove(EndPos, FlyTime).SetEase(Ease.InQuad).OnComplete(() => {
                OnFeatureScoreMoveComplete();
                FlyTextCtrl.ShowEnd();
            }).SetId(c_TweenFlyTextKey);

            DOVirtual.DelayedCall(FlyTime * 0.75f, FlyTextCtrl.ChangeNormalAlpha, false).SetId(c_TweenFlyTextKey);
        }

        bool CheckIsWetFeatureSym(int SymID) {
            return SymID >= 20;
        }

        public SlotGameEx.SymbolInfomation GetWetSymInfo(int SymID) {
            // IDs 10 and 20 map to wet symbol 20, IDs 11 and 21 map to 21, and any other ID maps
            // to 22; each info is cached after its first lookup.
            if (SymID == 10 || SymID == 20) {
                if (m_M1SymInfo == null) {
                    m_M1SymInfo = G95_GameManager.Instance.WheelCtrl.GetSymbolInfo(20);
                }
                return m_M1SymInfo;
            }
            else if (SymID == 11 || SymID == 21) {
                if (m_M2SymInfo == null) {
                    m_M2SymInfo = G95_GameManager.Instance.WheelCtrl.GetSymbolInfo(21);
                }
                return m_M2SymInfo;
            }
            else {
                if (m_M3SymInfo == null) {
                    m_M3SymInfo = G95_GameManager.Instance.WheelCtrl.GetSymbolInfo(22);
                }
                return m_M3SymInfo;
            }
        }

        /// <summary>
        /// Orders items by symbol ID, then by wheel index, then by symbol index, all ascending.
        /// </summary>
        int CompareFeatureItem(FeatureItem a, FeatureItem b) {
            if (a.SymbolID == b.SymbolID) {
                if (a.WheelIndex == b.WheelIndex) {
                    return a.SymbolIndex.CompareTo(b.SymbolIndex);
                }
                return a.WheelIndex.CompareTo(b.WheelIndex);
            }
            return a.SymbolID.CompareTo(b.SymbolID);
        }

        void OnFeatureSymScorePrepared(G95_ChangeEffectCtrl EffectCtrl) {
            Vector3 StartPos = EffectCtrl.GetTextPos();
            CreateFlyText(StartPos, m_FlyTextEndPos, EffectCtrl.GetTextContent());
            // The effect is moved off-screen and set to Wait rather than despawned at once; it is
            // despawned 0.1 seconds later under the fly-text tween key.
            EffectCtrl.transform.position = m_BeforeDespawnEffectPos;
            EffectCtrl.ShowWait();

            DOVirtual.DelayedCall(0.1f, () => {
                m_FeatureSymPool.Despawn(EffectCtrl.transform);
            }).SetId(c_TweenFlyTextKey);

        }

        void OnFeatureScoreMoveComplete() {
            m_IsEffectMoveScoreComplete = true;
        }

        private void PlayAudioWithScoreShowing() {
            SlotAudioManager.Instance.PlayOnce("sk_number_pop", null, true);
        }

        private void PlayAudioWithSocreFly() {
            if (!m_IsPlayFlyAudio)
                SlotAudioManager.Instance.PlayOnce("sk_number_fly", null, true);
            m_IsPlayFlyAudio = true;
        }

        private void PlayAudioWithScoreFlyEnd() {
            SlotAudioManager.Instance.PlayOnce("sk_number_in", null, true);
            m_IsPlayFlyAudio = false;
        }
    }
}
