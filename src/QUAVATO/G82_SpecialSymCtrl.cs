/*
 * Drives one special-symbol prefab: it sets the sprite's sorting order, writes an abbreviated
 * award into each text and plays the "Collect" animation. An animation event launches a collect
 * effect from this prefab toward the bottom spin button. When that effect completes it calls
 * OnFinished, which hands this controller to the callback stored by PlayCollect.
 */
using System;
using UnityEngine;

namespace QUAVATO
{
    public class G82_SpecialSymCtrl : MonoBehaviour
    {
        [SerializeField]
        public SpriteRenderer m_Sprite;
        [SerializeField]
        public Animator m_Animator;
        [SerializeField]
        private UnityEngine.UI.Text[] m_AwardTextAry;
        private Action<G82_SpecialSymCtrl> Event_Finished;

        public void SetDepth(int DepthValue)
        {
            if (m_Sprite != null)
            {
                m_Sprite.sortingOrder = DepthValue;
            }

        }

        /// <summary>
        /// Zero or negative values blank every text instead of showing an abbreviation.
        /// </summary>
        public void SetText(double AwardValue)
        {
            for (int i = 0, c = m_AwardTextAry.Length; i < c; ++i)
            {
                if (AwardValue > 0)
                {
                    m_AwardTextAry[i].text = SlotBaseFunc.ScoreAbbr(AwardValue, 1);
                }
                else
                {
                    m_AwardTextAry[i].text = string.Empty;
                }
            }
        }

        /// <summary>
        /// 播放「每次 Spin 都增加」的動作的動畫
        /// </summary>
        public void PlayCollect(Action<G82_SpecialSymCtrl> OnFinishedCallback = null)
        {
            // Each call replaces the stored callback; without an Animator the callback fires at
            // once and no audio plays.
            Event_Finished = OnFinishedCallback;
            if (m_Animator != null)
            {
                m_Animator.SetTrigger("Collect");
                PlayCollectOneSpinAudio();
            }
            else
            {
                OnFinished();
            }
        }

        //Animation Event
        public void OnNeedPlayCollectEffect()
        {
            G82_GameManager.MonoRef.CollectEffectCtrl.PlayEffectToTarget(this.transform.position, SlotGameEx.SlotGameDataEx.s_BottomSpinBtnPosV3, -1.0f, OnFinished);
        }

        public void OnFinished()
        {
            if(Event_Finished != null)
            {
                Event_Finished.Invoke(this);
            }
        }

        private void PlayCollectOneSpinAudio()
        {
            SlotAudioManager.Instance.PlayOnce("82_fg_increase_spin");
        }
    }
}
