/*
 * Feature step that adds buoys. It reads parallel wheel_index and buoy_state arrays from the
 * feature JSON and adds a buoy on each listed wheel through the feature game controller. IsPlaying
 * stays true until the collect animation has played, plus the fish wild struggle if any wheel
 * reported one.
 */
using UnityEngine;
using QUAVATO.SlotGameEx;
using System.Collections.Generic;

namespace QUAVATO
{
    public class G99_FeatureGameAddBuoy : FeatureRemoteEx
    {
        [SerializeField]
        private G99_FeatureGameCtrl m_FeatureGameCtrl;
        [SerializeField]
        private AnimationClip m_CollectAnimaClip;
        [SerializeField]
        private AnimationClip m_FishWildStruggleAnimaClip;

        public override void StartFeature()
        {
            IsPlaying = true;
        }

        public override bool PlayFeature(FeatureData DataArg, List<short[]> ResultAry)
        {
            SlotGDK.Instance.Event_ActiveSpinBtn(true);
            m_Data = DataArg;
            JSON _JSON = (JSON)DataArg.Value;
            int[] m_iWheelIndex = _JSON.ToArray<int>("wheel_index");
            // buoy_state is read with the same index i as wheel_index, so it needs at least as
            // many entries.
            int[] m_iBuoyState = _JSON.ToArray<int>("buoy_state");
            bool _bHaveFishWild = false;

            SlotAudioManager.Instance.PlayOnce("buoy_add", null, true);

            for (int i = 0; i < m_iWheelIndex.Length; i++)
            {
                if (m_FeatureGameCtrl.AddBuoy(m_iWheelIndex[i], m_iBuoyState[i]))
                {
                    _bHaveFishWild = true;
                }
            }
            float _fStruggleWaitTime = m_CollectAnimaClip.length;
            if (_bHaveFishWild)
            {
                _fStruggleWaitTime += m_FishWildStruggleAnimaClip.length;
                // Example: with a collect clip of 1.0 s and a struggle clip of 1.5 s, the wild
                // sound plays at 1.0 s and the feature ends at 2.5 s. Invoke finds the methods by
                // name, so renaming them breaks this.
                Invoke("PlayWildFishSound", m_CollectAnimaClip.length);
            }
            Invoke("PlayEnding", _fStruggleWaitTime);

            return true;
        }

        private void PlayWildFishSound()
        {
            SlotAudioManager.Instance.PlayOnce("feature_wild", null, true);
        }

        public override void PlayEnding()
        {
            IsPlaying = false;
        }
    }
}
