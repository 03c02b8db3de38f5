/*
 * Relays animation-timeline callbacks to code. Each public method, when called (for example by an
 * animation event on the same object), does one of four things: it invokes its matching Action if
 * one is subscribed, plays a fixed one-shot sound, fires the Animator "InitBack" trigger, or
 * deactivates the object. G96_AwardCtrl subscribes JackpotEnd to Event_AnimeEnd and removes it
 * again when that end fires.
 */
using System;
using UnityEngine;

namespace QUAVATO
{
    public class G96_AnimationEvent : MonoBehaviour
    {
        public Action Event_AnimeEnd;
        public Action Event_TransitionChance;
        public Action Event_OpeningBoardLoop;
        public Action Event_ShowEBEndBG;

        public void AnimeEnd()
        {
            if (Event_AnimeEnd != null) Event_AnimeEnd();
        }

        /// <summary>
        /// Raises Event_TransitionChance, not an event named after this method.
        /// </summary>
        public void BonusTransfrom()
        {
            if (Event_TransitionChance != null) Event_TransitionChance();
        }

        public void OpeningBoardPreLoop()
        {
            if (Event_OpeningBoardLoop != null) Event_OpeningBoardLoop();
        }

        public void ShowEBEndBG()
        {
            if (Event_ShowEBEndBG != null) Event_ShowEBEndBG();
        }

        public void SGInitBack()
        {
            // Does nothing when no Animator sits on this object.
            Animator _animator = this.GetComponent<Animator>();
            if (_animator != null)
            {
                _animator.SetTrigger("InitBack");
            }
        }

        public void PlaySGOpeningSound()
        {
            SlotAudioManager.Instance.PlayOnce("bonus_changestage");
        }

        public void PlayJpManFallSound()
        {
            SlotAudioManager.Instance.PlayOnce("jp_man_fall");
        }

        public void PlayJpBoardSound()
        {
            SlotAudioManager.Instance.PlayOnce("jp_board");
        }

        public void PlayExtraBuyStartSound()
        {
            SlotAudioManager.Instance.PlayOnce("extra_buy_start");
        }

        public void AnimeEndCloseSelf()
        {
            this.gameObject.SetActive(false);
        }
    }
}
