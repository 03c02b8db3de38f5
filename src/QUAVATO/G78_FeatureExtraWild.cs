/*
 * Runs the extra-wild feature. PlayFeature reads a grid of flags for each wheel from the feature
 * data and restarts the FeatureProcess coroutine. That coroutine shakes the feature bar, waits,
 * turns every flagged cell into a wild on its wheel, then plays the bar's prepare-trigger
 * animation for each affected wheel. StartFeature raises IsPlaying and PlayEnding lowers it once
 * the sequence finishes.
 */
using QUAVATO.SlotGameEx;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
namespace QUAVATO
{
    public class G78_FeatureExtraWild : FeatureRemoteEx
    {
        [SerializeField] G78_WheelEx[] m_WheelExAry;
        [SerializeField] G78_FeatureBar m_FeatureBar;
        Coroutine m_FeatureProcessCoroutine = null;
        /// <summary>
        /// Wheel indices collected during the wild pass; a wheel with several flagged rows is added
        /// once per flag. The list is cleared after the bar animations are started.
        /// </summary>
        List<int> m_FeatureWheelIndex = new List<int>();
        //特色畫面持續時長
        float m_fFeatureDuration = 0.5f;

        public override void StartFeature()
        {
            SlotGDK.Instance.Event_ActiveStopBtn(true);
            IsPlaying = true;
        }

        public override bool PlayFeature(FeatureData DataArg, List<short[]> ResultAry)
        {
            m_Data = DataArg;
            var PosJson = (DataArg.Value as JSON).ToJSON("wheel");

            // Stopping the earlier coroutine means a new call replaces a sequence that is still
            // running.
            if (m_FeatureProcessCoroutine != null)
            {
                StopCoroutine(m_FeatureProcessCoroutine);
            }
            m_FeatureProcessCoroutine = StartCoroutine(FeatureProcess(PosJson));
            return true;
        }

        IEnumerator FeatureProcess(JSON _PosJson)
        {
            yield return new WaitForSeconds(1.5f);
            m_FeatureBar.ShakeWheel();
            yield return new WaitForSeconds(m_FeatureBar.m_fShakeDuration);
            yield return new WaitForSeconds(0.7f);
            
            var targetPos = 0;

            // Each field is looked up by its index as a string, so keys are expected as "0", "1",
            // and so on, in m_WheelExAry order.
            for (int i = 0; i < _PosJson.fields.Count; i++)
            {
                var boolarry = _PosJson.ToArray<bool>(i.ToString());
                for (int j = 0; j < boolarry.Length; j++)
                {
                    if(boolarry[j] == true)
                    {
                        // The row index is offset by the wheel's symbols above the visible area;
                        // for example, a flag at j = 2 with OutOfTopSymbolAmount 1 gives position
                        // 3.
                        targetPos = j + m_WheelExAry[i].OutOfTopSymbolAmount;
                        m_WheelExAry[i].ExtraWild(targetPos, m_fFeatureDuration);
                        m_FeatureWheelIndex.Add(i);
                    }
                }
            }

            yield return new WaitForSeconds(m_fFeatureDuration);

            for (int i = 0; i < m_FeatureWheelIndex.Count; i++)
            {
                m_FeatureBar.PlayPrepareTriggerFeature(m_FeatureWheelIndex[i]);
            }
            m_FeatureWheelIndex.Clear();

            PlayEnding();
        }

        public override void PlayEnding()
        {
            IsPlaying = false;
        }
    }
}
