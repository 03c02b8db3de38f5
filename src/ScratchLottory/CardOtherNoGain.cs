/*
 * A no-gain panel that stores a click action through StartSet and plays its scale tween on demand;
 * CardResultWindow supplies CollectBtn as that action for both the multi-card and single-card
 * versions.
 */
using System;
using UnityEngine;

namespace ScratchLottory
{
    public class CardOtherNoGain : MonoBehaviour
    {
        private Action m_NoGainBtnClickCallBack;
        public TweenScale m_TweenScale;
        public void StartSet(Action NoGainBtn = null)
        {
            // A null argument keeps whatever action was stored before.
            if (NoGainBtn != null) { m_NoGainBtnClickCallBack = NoGainBtn; }
        }

        public void ClickNoGainBtn()
        {
            if (m_NoGainBtnClickCallBack != null) { m_NoGainBtnClickCallBack(); }
        }
        public void PlayTweenScale()
        {
            if (m_TweenScale != null)
            {
                m_TweenScale.PlayForward();
            }
            else
            {
                Debug.LogError("SL:Other NoGain Tween Error!!");
            }
        }

        private void OnDestroy()
        {
            m_NoGainBtnClickCallBack = null;
        }
    }
}
