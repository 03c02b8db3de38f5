/*
 * Plays the feature items won on a spin. PlayFeature builds a table from wheel index to item, and
 * after 0.7 s PlayNextFeature hands the bar one batch at a time. Wild and FreeSpin items of the
 * first entry's kind are grouped; any other kind goes alone. The bar receives FeaturePlayEnd as a
 * callback, which removes the played wheels and asks for the next batch. When the table is empty,
 * PlayEnding clears IsPlaying.
 */
using QUAVATO.SlotGameEx;
using System.Collections.Generic;
using UnityEngine;

namespace QUAVATO
{
    public class G78_FeatureTrigger : FeatureRemoteEx
    {
        [SerializeField] G78_FeatureBar m_FeatureBar;
        Dictionary<int, G78_FeatureItemInfo> m_TriggerFeatureItemDic = new Dictionary<int, G78_FeatureItemInfo>();

        public override void StartFeature()
        {
            SlotGDK.Instance.Event_ActiveStopBtn(true);
            IsPlaying = true;
        }

        public override bool PlayFeature(FeatureData DataArg, List<short[]> ResultAry)
        {
            m_Data = DataArg;
            var DataJson = DataArg.Value as JSON;
            // "wheel", "item" and "arg" are parallel arrays; entry i gives one wheel's item and
            // argument.
            var wheelAry = DataJson.ToArray<int>("wheel");
            var itemAry = DataJson.ToArray<int>("item");
            var argAry = DataJson.ToArray<double>("arg");
           
            // Cleared so wheels from an earlier round do not carry over; a wheel index repeated
            // within one payload makes Add throw.
            m_TriggerFeatureItemDic.Clear();


            for (int i = 0; i < wheelAry.Length; i++)
            {
                G78_FeatureItemInfo _G78FeatureItemInfo = 
                    new G78_FeatureItemInfo((G78_FeatureItemKind)System.Enum.ToObject(typeof(G78_FeatureItemKind), itemAry[i])
                    , argAry[i]);
                m_TriggerFeatureItemDic.Add(wheelAry[i], _G78FeatureItemInfo);
            }
            // Invoke calls the method by name after 0.7 s.
            Invoke("PlayNextFeature", 0.7f);
            return true;
        }

        void FeaturePlayEnd(int[] _iWheelIndexAry)
        {
            for (int i = 0; i < _iWheelIndexAry.Length; i++)
            {
                m_TriggerFeatureItemDic.Remove(_iWheelIndexAry[i]);
            }
            PlayNextFeature();
        }

        void PlayNextFeature()
        {
            if(m_TriggerFeatureItemDic != null && m_TriggerFeatureItemDic.Count > 0)
            {
                List<int> key = new List<int>(m_TriggerFeatureItemDic.Keys);
                // The first key as enumerated sets the kind for this batch.
                G78_FeatureItemKind _G78FeatureItemKind = m_TriggerFeatureItemDic[key[0]].m_FeatureItemKind;
                List<int> _iWheelIndexAry = new List<int>();
                List<double> _dArg = new List<double>();
                _iWheelIndexAry.Add(key[0]);
                _dArg.Add(m_TriggerFeatureItemDic[key[0]].m_dArg);

                for (int i = 1; i < key.Count; i++)
                {
                    if(_G78FeatureItemKind == m_TriggerFeatureItemDic[key[i]].m_FeatureItemKind)
                    {
                        // For example, if wheels 0 Wild, 2 FreeSpin and 4 Wild are enumerated from
                        // wheel 0, the first batch is wheels 0 and 4 with their arguments, and
                        // wheel 2 follows in a later batch.
                        if (_G78FeatureItemKind == G78_FeatureItemKind.Wild || _G78FeatureItemKind == G78_FeatureItemKind.FreeSpin) {
                            _iWheelIndexAry.Add(key[i]);
                            _dArg.Add(m_TriggerFeatureItemDic[key[i]].m_dArg);
                        }
                    }
                }

                m_FeatureBar.AddNextFeature(_iWheelIndexAry.ToArray(),
                                            _dArg.ToArray(),
                                            _G78FeatureItemKind,
                                            FeaturePlayEnd);
            }
            else
            {
                PlayEnding();
            }
        }

        public override void PlayEnding()
        {
            //打開允許使用者按下旋轉按鈕
            IsPlaying = false;
        }
    }
}
