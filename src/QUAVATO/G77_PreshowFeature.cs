/*
 * Runs a pre-show feature that plays one feather effect per feather at once and links each effect
 * after the first to the bat before it. PlayFeature stores the data. For each index i above 0, it
 * closes bat i-1 and passes that bat's light state to effect i; effect 0 is always shown lit. It
 * then plays a notice sound. OnFeatherEffectEnd hides the finished effect, reverts its bat, and
 * calls Finish when the last-indexed effect ends. StartFeature only marks the feature as playing.
 */
namespace QUAVATO
{
    using System.Collections.Generic;
    using UnityEngine;

    public class G77_PreshowFeature : FeatureRemoteEx
    {
        #region === Private Var ===
        [SerializeField] private G77_BatsCtrl m_BatsCtrl;
        [SerializeField] private G77_FeatherEffectCtrl m_FeatherEffectCtrl;
        #endregion === Private Var ===

        #region === Private Function ===
        
        #endregion === Private Function ===

        #region === Public Function ===
        public override void StartFeature()
        {
            this.IsPlaying = true;
        }
        public override bool PlayFeature(SlotGameEx.FeatureData DataArg, List<short[]> ResultAry)
        {
            this.m_Data = DataArg;

            // Example with three feathers: effect 0 shows lit, effect 1 closes bat 0 and copies
            // its light state, and effect 2 does the same with bat 1.
            for (int i = 0; i < this.m_FeatherEffectCtrl.GetFeatherCount; i++)
            {
                var LightBat = true;
                if((i - 1) >= 0)
                {
                    this.m_BatsCtrl.CloseBat(i - 1);
                    LightBat = m_BatsCtrl.CheckBatIsLight(i - 1);
                }

                this.m_FeatherEffectCtrl.ShowEffect(i, LightBat);
            }

            PlayEffectAudio();

            // Always reports success.
            return true;
        }

        public override void PlayEnding()
        {
        }

        public void OnFeatherEffectEnd(int EffectIndex)
        {
            this.m_FeatherEffectCtrl.HideEffect(EffectIndex);

            if ((EffectIndex - 1) >= 0)
            {
                this.m_BatsCtrl.RevertBat(EffectIndex - 1);
            }
            // Finish is tied to the highest index ending, not to a count, so it fires even if
            // lower effects are still running.
            if(EffectIndex == (this.m_FeatherEffectCtrl.GetFeatherCount - 1))
            {
                Finish();
            }
        }

        private void PlayEffectAudio()
        {
            SlotAudioManager.Instance.PlayOnce("77_notice");
        }
        #endregion === Public Function ===
    }
}
