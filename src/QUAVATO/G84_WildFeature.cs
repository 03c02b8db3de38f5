/*
 * Plays the wild feature round from server data. For each result entry, a feature wild appears at
 * one cell, then pooled feature symbols are spawned on further cells, and each turns its cell
 * wild. A coroutine steps through the entries in order, waiting on flags set by event handlers of
 * the main G84_FeatureWildCtrl. Finish is called after a closing delay.
 */
using System.Collections.Generic;
using UnityEngine;
using PathologicalGames;
using System.Collections;
using QUAVATO;

namespace QUAVATO
{
    // SubGame "Wild Feature"
    public class G84_WildFeature : FeatureRemoteEx
    {
        [SerializeField]
        private G84_FeatureWildCtrl m_FeatureWild;
        [SerializeField]
        private Transform m_FeatureSymbolPrefabs;
        [SerializeField]
        private SpawnPool m_Pool;

        /// <summary>
        /// Copy of the JSON entries from the feature data; m_ResultListCount is its length at the
        /// time PlayFeature ran.
        /// </summary>
        DynamicList<JSON> m_ResultList;
        int m_ResultListCount;

        bool m_IsFeatureWildAppeared;
        bool m_IsOneFeatureComplete;

        private UnityEngine.WaitForSeconds m_WaitForDelayStart
            = new UnityEngine.WaitForSeconds(0.5f);
        private UnityEngine.WaitForSeconds m_WaitForDelayFinished
            = new UnityEngine.WaitForSeconds(1.0f);
        /// <summary>
        /// Created once on first use and then reused; they poll the flags, which are reset at the
        /// start of each entry.
        /// </summary>
        private UnityEngine.WaitUntil m_WaitForFeatureWildAppeard;
        private UnityEngine.WaitUntil m_WaitForOneFeatureComplete;


        private void Awake()
        {
            m_FeatureWild.Event_AppearComplete += OnFeatureWildAppearCompleate;
            m_FeatureWild.Event_ChangeComplete += OnFeatureWildChangedCompleate;
        }

        private void OnDestroy()
        {
            m_FeatureWild.Event_AppearComplete -= OnFeatureWildAppearCompleate;
            m_FeatureWild.Event_ChangeComplete -= OnFeatureWildChangedCompleate;
            StopAllCoroutines();
        }


        public override void StartFeature()
        {
            // Only raises IsPlaying; the round itself starts in PlayFeature.
            IsPlaying = true;
        }

        public override bool PlayFeature(SlotGameEx.FeatureData DataArg, List<short[]> ResultAry)
        {
            m_Data = DataArg;

            // Entries are copied out before the source list is cleared, so after this only the
            // copy holds them.
            IList ary = (IList)DataArg.Value;
            m_ResultListCount = ary.Count;

            if (m_ResultList == null)
                m_ResultList = new DynamicList<JSON>();

            m_ResultList.Clear();

            for (int i = 0; i < m_ResultListCount; i++)
            {
                m_ResultList.Add(ary[i] as JSON);
            }
            ary.Clear();
            ary = null;

            StartCoroutine(DoShowFeature());

            return true;
        }

        public override void PlayEnding()
        {
        }


        private IEnumerator DoShowFeature()
        {
            yield return m_WaitForDelayStart;

            for (int i = 0; i < m_ResultListCount; i++)
            {
                m_IsFeatureWildAppeared = false;
                m_IsOneFeatureComplete = false;

                JSON jsonData = m_ResultList[i];
                // Each entry holds an object f with the wild's cell x and y, further cells in
                // array c, and a symbol id s that is mapped to a sprite index.
                JSON wildJson = jsonData.ToJSON("f");
                int x = wildJson.ToInt("x");
                int y = wildJson.ToInt("y");
                int sID = jsonData.ToInt("s");

                m_FeatureWild.ShowAppear(x, y ,MainGameHostEx.MonoRef.GetSymbolSetting.CheckSymbolSpriteIndex(sID));
                PlayOpenAuio();
                CheckWaitForFeatureWildAppeardExsit();
                // Waits for OnFeatureWildAppearCompleate, which the main feature wild raises.
                yield return m_WaitForFeatureWildAppeard;
                PlayChangeAuio();

                JSON[] catchAry = jsonData.ToArray<JSON>("c");

                for (int j = 0, size = catchAry.Length; j < size; j++)
                {
                    x = catchAry[j].ToInt("x");
                    y = catchAry[j].ToInt("y");

                    var featureWild = m_Pool.Spawn(m_FeatureSymbolPrefabs, m_Pool.transform);
                    featureWild.localScale = Vector3.one;
                    var featureWildCtrl = featureWild.GetComponent<G84_FeatureWildCtrl>();
                    // Assigned with = rather than +=, so a pooled instance reused from earlier
                    // carries only this handler.
                    featureWildCtrl.Event_ChangeComplete = OnFeatureSymbolChangedCompleate;
                    featureWildCtrl.ShowAppear(x, y, MainGameHostEx.MonoRef.GetSymbolSetting.CheckSymbolSpriteIndex(sID));
                }

                CheckWaitForOneFeatureCompleteExsit();
                // The entry ends when the main feature wild reports its change, not when the
                // spawned symbols finish.
                yield return m_WaitForOneFeatureComplete;
            }

            yield return m_WaitForDelayFinished;

            Finish();
        }

        private void CheckWaitForFeatureWildAppeardExsit()
        {
            if (m_WaitForFeatureWildAppeard == null)
            {
                m_WaitForFeatureWildAppeard = new UnityEngine.WaitUntil(() => 
                {
                    return m_IsFeatureWildAppeared;
                });
            }
        }

        private void CheckWaitForOneFeatureCompleteExsit()
        {
            if (m_WaitForOneFeatureComplete == null)
            {
                m_WaitForOneFeatureComplete = new UnityEngine.WaitUntil(() => 
                {
                    return m_IsOneFeatureComplete;
                });
            }
        }


        private void OnFeatureWildAppearCompleate()
        {
            m_IsFeatureWildAppeared = true;
        }

        public void OnFeatureWildChangedCompleate(G84_FeatureWildCtrl FeatureWild)
        {
            // Turns the cell wild, hides the main instance and releases the coroutine's wait for
            // this entry.
            m_FeatureWild.ChangeSymbolBeWild();
            m_FeatureWild.gameObject.SetActive(false);
            m_IsOneFeatureComplete = true;
        }

        public void OnFeatureSymbolChangedCompleate(G84_FeatureWildCtrl FeatureWild)
        {
            // The handler is cleared before the object returns to the pool, so a later change on
            // the reused object does not call back here unless the handler is assigned again.
            FeatureWild.Event_ChangeComplete = null;
            FeatureWild.ChangeSymbolBeWild();
            m_Pool.Despawn(FeatureWild.transform);
        }


        private void PlayEffectAudio()
        {
            SlotAudioManager.Instance.PlayOnce(string.Empty);
        }

        private void PlayOpenAuio()
        {
            SlotAudioManager.Instance.PlayOnce("84_featurewild_open");
        }

        private void PlayChangeAuio()
        {
            SlotAudioManager.Instance.PlayOnce("84_featurewild_change");
        }
    }
}
