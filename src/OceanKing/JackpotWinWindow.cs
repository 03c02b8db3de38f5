/*
 * Runs the jackpot win popup, from its opening animation to paying the win out as dropped coins.
 * Show stores the amount, blocks input with the collider and starts Play, a timed sequence that
 * counts the number up and finally reveals the collect button. ClickCollect shows the final number
 * and starts WaitFinish, which hides the window after three seconds and drops the coins for the
 * player's seat. m_CoroutineWaitFinish is the shared state: if Show runs while a payout is still
 * pending, the pending payout is dropped at once so it is not lost.
 */
using UnityEngine;
using System.Collections;

namespace OceanKing
{
    public class JackpotWinWindow : MonoBehaviour
    {
        public GameObject m_JpWindow;

        public GameObject m_CollectBtn;

        public NumberAnimationCurve m_NumberAnimationCurve;

        public BoxCollider m_BlockCollider;

        public OceanKingSceneModule m_OceanKingSceneModule;

        /// <summary>
        /// Amount of the current jackpot, read by Play, ClickCollect and WaitFinish, and kept as
        /// dPrevWin when Show replaces it.
        /// </summary>
        private double m_dWin;

        /// <summary>
        /// Non-null only while a WaitFinish is pending, so Show can tell that a collected win has
        /// not been paid yet.
        /// </summary>
        private Coroutine m_CoroutineWaitFinish;

        public void Show(double dWin)
        {
            m_NumberAnimationCurve.SetNumber(0);
            // Captured before the overwrite so that the earlier pending win is paid with its own
            // amount.
            double dPrevWin = m_dWin;
            m_dWin = dWin;

            m_CollectBtn.SetActive(false);
            m_JpWindow.SetActive(false);

            gameObject.SetActive(true);
            m_BlockCollider.enabled = true;

            StartCoroutine(Play());

            if (m_CoroutineWaitFinish != null)
            {
                StopCoroutine(m_CoroutineWaitFinish);
                // Pays out the earlier collected win that the stopped WaitFinish had not dropped yet.
                OceanKing_DropItemSystem.Instance.DropCoins(Vector3.zero, PlayerInfoManager.Instance.m_iPlayerBet, false, PlayerInfoManager.Instance.m_iSeatID, dPrevWin, true);
            }
            // Cleared so that a later Show cannot pay the same earlier win twice.
            m_CoroutineWaitFinish = null;
        }

        IEnumerator Play()
        {
            OceanKing_AudioManager.Instance.Play(OceanKing_AudioManager.Sound._04_jackpot_start, 1f, false);

            // Timeline: 2 s intro sound, then the window and shake, 0.5 s later the count-up, 1.5
            // s later the looping music, and 3 s later the collect button, about 7 s in all.
            yield return new WaitForSeconds(2.0f);

            OceanKing_AudioManager.Instance.Play(OceanKing_AudioManager.Sound._jackpot_bgm01, 1f, false);

            m_NumberAnimationCurve.SetNumber(0);
            m_JpWindow.SetActive(true);
            // The shake waits until the end of the frame in which the window was activated.
            yield return new WaitForEndOfFrame();
            m_OceanKingSceneModule.TriggerCameraShake(1, 5);

            yield return new WaitForSeconds(0.5f);
            m_NumberAnimationCurve.Play(0, m_dWin);

            yield return new WaitForSeconds(1.5f);
            OceanKing_AudioManager.Instance.Play(OceanKing_AudioManager.Sound._jackpot_bgm02, 1f, true);

            yield return new WaitForSeconds(3.0f);
            m_CollectBtn.SetActive(true);
        }

        public void ClickCollect()
        {
            // Shows the final amount at once, whatever value the count-up has reached.
            m_NumberAnimationCurve.SetNumber(m_dWin);

            // Repeated clicks restart the wait rather than starting a second payout.
            if (m_CoroutineWaitFinish != null)
            {
                StopCoroutine(m_CoroutineWaitFinish);
            }
            m_CoroutineWaitFinish = StartCoroutine(WaitFinish());
        }

        IEnumerator WaitFinish()
        {
            m_CollectBtn.SetActive(false);
            // Hiding the button stops further clicks, and disabling the collider releases the
            // input block during the 3 s wait.
            m_BlockCollider.enabled = false;

            yield return new WaitForSeconds(3f);

            OceanKing_AudioManager.Instance.Stop(OceanKing_AudioManager.Sound._jackpot_bgm02);
            // Clearing the handle before the payout means a Show arriving afterwards will not pay
            // this win again.
            if (m_CoroutineWaitFinish != null)
            {
                StopCoroutine(m_CoroutineWaitFinish);
            }
            m_CoroutineWaitFinish = null;

            m_JpWindow.SetActive(false);
            gameObject.SetActive(false);

            int iSeat = PlayerInfoManager.Instance.m_iSeatID;
            int iBet = PlayerInfoManager.Instance.m_iPlayerBet;

            // Pays m_dWin as it stands at this point.
            OceanKing_DropItemSystem.Instance.DropCoins(Vector3.zero, iBet, false, iSeat, m_dWin, true);
        }
    }
}
