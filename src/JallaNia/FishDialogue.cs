/*
 * Shows speech lines for a fish through the shared dialogue manager. On enable it clears its
 * flags, waits m_INTO_TIME seconds, then tries an intro line unless Catch was called first. Hits
 * count only after that wait, and the third through tenth hit may each try a hit line. A line that
 * appears starts a 5.5-second cooldown. When the cooldown runs out, Update allows lines again and
 * restarts the hit count.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace JallaNia
{
    public class FishDialogue : MonoBehaviour
    {
        private void OnEnable()
        {
            // m_HitCount is not cleared here; only End and an expiring cooldown reset it.
            this.isShowing = false;
            this.m_INTO_Flag = false;
            this.m_IsCatching = false;
            base.StartCoroutine(this.DelayShow());
        }

        private void Update()
        {
            if (this.m_Cooldown > 0f)
            {
                this.m_Cooldown -= Time.deltaTime;
                if (this.m_Cooldown <= 0f)
                {
                    this.m_Cooldown = 0f;
                    this.isShowing = false;
                    this.m_HitCount = 0;
                }
            }
        }

        private IEnumerator DelayShow()
        {
            yield return new WaitForSeconds(this.m_INTO_TIME);
            if (!this.isShowing && !this.m_IsCatching && PlayerUIManager.Instance.m_DialogueManager != null)
            {
                // ShowDialogue's result becomes isShowing, so a line that is declined leaves the
                // fish free to try again on hits.
                this.isShowing = PlayerUIManager.Instance.m_DialogueManager.ShowDialogue(base.gameObject, "FISHINTO_", this.INTO_ODDS);
            }
            if (this.isShowing)
            {
                this.m_Cooldown = 5.5f;
            }
            // Set whether or not the intro appeared, so hits start counting after the delay either
            // way.
            this.m_INTO_Flag = true;
            yield break;
        }

        public void Catch()
        {
            this.m_IsCatching = true;
        }

        public void Hit()
        {
            if (this.m_INTO_Flag)
            {
                this.m_HitCount++;
                // With no line shown, hits 3 to 10 each try once. Past 10, nothing is tried until
                // End or an expiring cooldown resets the count.
                if (!this.isShowing && this.m_HitCount >= 3 && this.m_HitCount <= 10 && PlayerUIManager.Instance.m_DialogueManager != null)
                {
                    this.isShowing = PlayerUIManager.Instance.m_DialogueManager.ShowDialogue(base.gameObject, "FISHHIT_", this.HIT_ODDS);
                    if (this.isShowing)
                    {
                        this.m_Cooldown = 5.5f;
                    }
                }
            }
        }

        /// <summary>
        /// m_IsCatching is left set here; only OnEnable clears it.
        /// </summary>
        public void End()
        {
            if (PlayerUIManager.Instance.m_DialogueManager != null)
            {
                PlayerUIManager.Instance.m_DialogueManager.CloseDialogue(base.gameObject);
            }
            this.isShowing = false;
            this.m_INTO_Flag = false;
            this.m_HitCount = 0;
        }

        private bool isShowing;

        private int m_HitCount;

        private float m_Cooldown;

        public int INTO_ODDS = 10;

        public int HIT_ODDS = 5;

        public float m_INTO_TIME = 5f;

        private bool m_INTO_Flag;

        private bool m_IsCatching;
    }
}
