/*
 * Plays gold reel effects one after another. ShowEffect starts a coroutine that, for each positive
 * entry, activates that reel's effect, closes the matching bat a frame later and waits 0.25 s. The
 * effect objects call back OnEffectPrepareEnd and OnEffectFinished; the latter reopens the bat
 * and, when its index equals the last positive index seen, raises Event_EffectAllFinished.
 */
using System;
using System.Collections;
using UnityEngine;

namespace QUAVATO
{
    public class G77_GoldFeatureEffectCtrl : MonoBehaviour 
    {
        public Action<int> Event_EffectEffectPrepareEnd;
        public Action Event_EffectAllFinished;

        [SerializeField]
        private G77_BatsCtrl m_BatsCtrl;
        [SerializeField]
        private GameObject[] m_EffectAry;

        private int m_LastestGoldEffectIndex;

        private Coroutine m_ShowFeatureEffectCoroutine;

        private WaitForEndOfFrame m_WaitForEndOfFrame = new WaitForEndOfFrame();
        private WaitForSeconds m_WaitForEffectShowing = new WaitForSeconds(0.25f);

        private void Awake()
        {
            Init();
        }

        private void Init()
        {
            // Hides effect objects 0 to 3; m_EffectAry must hold at least four entries or this
            // throws.
            for (int i = 0; i < 4; i++)
            {
                m_EffectAry[i].SetActive(false);
            }
        }

        public void ShowEffect(int[] goldEffectAry)
        {
            m_ShowFeatureEffectCoroutine = StartCoroutine(ShowFeatureEffect(goldEffectAry));

            PlayGoldenEffectAudio();
        }

        private IEnumerator ShowFeatureEffect(int[] EffectAry)
        {
            for (int i = 0, count = EffectAry.Length; i < count; i++)
            {
                if(EffectAry[i] > 0)
                {
                    // Overwritten for each positive entry, so by the loop's end it holds the last
                    // one; e.g. [0,1,0,1] leaves 3.
                    m_LastestGoldEffectIndex = i;
                    ShowFeatureReelEffect(i);

                    yield return m_WaitForEndOfFrame;
                    m_BatsCtrl.CloseBat(i);

                    yield return m_WaitForEffectShowing;
                }
            }
        }

        private void ShowFeatureReelEffect(int EffectIndex)
        {
            m_EffectAry[EffectIndex].SetActive(true);
        }

        public void OnEffectPrepareEnd(int EffectIndex)
        {
            if (Event_EffectEffectPrepareEnd != null)
            {
                Event_EffectEffectPrepareEnd(EffectIndex);
            }
        }

        public void OnEffectFinished(int EffectIndex)
        {
            m_BatsCtrl.RevertBat(EffectIndex);
            // Every finished effect reopens its bat, but only the last index raises the completion
            // event.
            if (EffectIndex == m_LastestGoldEffectIndex && Event_EffectAllFinished != null)
            {
                Event_EffectAllFinished();
            }
        }

        private void PlayGoldenEffectAudio()
        {
            SlotAudioManager.Instance.PlayOnce("77_goldenreel_down", null, true);
        }
    }
}
