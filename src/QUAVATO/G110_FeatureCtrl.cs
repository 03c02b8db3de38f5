/*
 * Plays the game's special features and manages quick stop around them. PlayFeature marks itself
 * playing, stores the data and branches on the key: "0" may show the dragon scream, "1" plays
 * waterfall particles on listed wheels one after another, and "2" waits before finishing. Every
 * path ends in Finish, immediately or after a delay. A waterfall on the last wheel queues a
 * follow-up "2" feature. Quick stop is turned off for spins whose results carry features and
 * restored when all wheels spin. Each wheel's waterfall stops when that wheel stops.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace QUAVATO
{
    public class G110_FeatureCtrl : FeatureRemoteEx
    {
        #region Serialization

        /// <summary>
        /// 冰冷的瀑布功能特效
        /// </summary>
        [SerializeField]
        private ParticleSystem[] m_WaterFallAry;

        /// <summary>
        /// 冰龍的嘶吼
        /// </summary>
        [SerializeField]
        private GameObject m_DragonScream;

        /// <summary>
        /// 轉盤
        /// </summary>
        [SerializeField]
        private UGUI_WheelBlockControllerEx m_WheelBlockCtrl;

        /// <summary>
        /// 特色控制
        /// </summary>
        [SerializeField]
        private FeatureControllerEx m_FeatureCtrl;

        /// <summary>
        /// 冰龍嘶吼的時長
        /// </summary>
        [SerializeField]
        private float m_fScreamTime = 0.5f;

        /// <summary>
        /// 瀑布播放的時間差
        /// </summary>
        [SerializeField]
        private float m_fWaterFallInterval = 0.5f;

        /// <summary>
        /// 延遲獎勵表演的時間
        /// </summary>
        [SerializeField]
        private float m_fDelayToShowAward = 1f;
        #endregion Serialization

        #region unity function

        private void Start()
        {
            // Subscribed here and removed in OnDestroy; WheelAry must keep the same wheels so each
            // per-wheel handler is matched.
            m_WheelBlockCtrl.Event_GetSpinRequest += CheckAndBlockQuickStop;
            m_WheelBlockCtrl.Event_AllSpin += OnAllSpin;

            for (var i = 0; i < m_WheelBlockCtrl.WheelAry.Length; i++)
            {
                m_WheelBlockCtrl.WheelAry[i].Event_WheelBreakAndBound += WhenSingleWheelStop;
            }
        }

        private void OnDestroy()
        {

            m_WheelBlockCtrl.Event_GetSpinRequest -= CheckAndBlockQuickStop;
            m_WheelBlockCtrl.Event_AllSpin -= OnAllSpin;

            for (var i = 0; i < m_WheelBlockCtrl.WheelAry.Length; i++)
            {
                m_WheelBlockCtrl.WheelAry[i].Event_WheelBreakAndBound -= WhenSingleWheelStop;
            }
        }
        #endregion unity function

        #region Implementation
        public override bool PlayFeature(SlotGameEx.FeatureData DataArg, List<short[]> ResultAry)
        {
            IsPlaying = true;
            m_Data = DataArg;
            switch (DataArg.FeatureKey)
            {
                case "0":
                    {
                        int index = Convert.ToInt32(DataArg.Value);

                        // Only value 1 plays the scream sound and object, finishing after
                        // m_fScreamTime; the object is left active afterwards.
                        if (index == 1)
                        {
                            SlotAudioManager.Instance.PlayOnce("prewin_show");
                            m_DragonScream.SetActive(true);
                            DG.Tweening.DOVirtual.DelayedCall(m_fScreamTime, () => { Finish(); });
                        }
                        else {
                            Finish();
                        }
                        return true;
                    }
                case "1":
                    {
                        // Each list entry is a wheel index into m_WaterFallAry and must be in
                        // range.
                        IList _Data = DataArg.Value as IList;
                        SlotAudioManager.Instance.PlayOnce("feature");
                        StartCoroutine(WaterFallShowProcess(_Data));
                        return true;
                    }
                case "2":
                    {
                        DG.Tweening.DOVirtual.DelayedCall(m_fDelayToShowAward, () => { Finish(); });
                        return true;
                    }
            }
            // Unknown keys finish at once; every path returns true.
            Finish();
            return true;
            // Local coroutine, so it can read the same fields and call Finish once the list is
            // done.
            IEnumerator WaterFallShowProcess(IList _data)
            {
                for (int i = 0; i < _data.Count; i++)
                {
                    int _index = Convert.ToInt32(_data[i]);
                    m_WaterFallAry[_index].Play();

                    // 如果是最後一格則結束
                    if (_index == m_WaterFallAry.Length - 1)
                    {
                        List<SlotGameEx.FeatureData> FeatureList = new List<SlotGameEx.FeatureData>();
                        FeatureList.Add(new SlotGameEx.FeatureData("2", 1, SlotGameEx.FeatureType.End));
                        m_FeatureCtrl.SetFeatureData(FeatureList);
                    }
                    // Waits after every entry, including the last, so Finish comes one interval
                    // after the final waterfall starts.
                    yield return new WaitForSeconds(m_fWaterFallInterval);
                }
                Finish();
            }
        }

        /// <summary>
        /// 檢查並阻止快速停止
        /// </summary>
        /// <param name="_Args"></param>
        private void CheckAndBlockQuickStop(SlotGameEx.WheelBlockResultArgs _Args)
        {
            // Any non-empty feature list blocks quick stop for this spin; OnAllSpin turns it back
            // on at the next spin.
            if (_Args.FeaturList != null && _Args.FeaturList.Count > 0)
            {
                m_WheelBlockCtrl.CanQuickStop = false;
            }
        }

        private void OnAllSpin()
        {
            m_WheelBlockCtrl.CanQuickStop = true;
        }

        /// <summary>
        /// 當單個輪盤停止時
        /// </summary>
        /// <param name="_wheelIndex"></param>
        /// <param name="_symbolAry"></param>
        private void WhenSingleWheelStop(int _wheelIndex, UGUI_SymbolEx[] _symbolAry)
        {
            // Stops only the stopping wheel's waterfall, so _wheelIndex must be within
            // m_WaterFallAry.
            if (m_WaterFallAry[_wheelIndex].isPlaying)
            {
                m_WaterFallAry[_wheelIndex].Stop();
            }

        }
        #endregion Implementation
    }
}
