/*
 * Shows the bonus result board: one of three animated groups is chosen, jackpot first, then
 * coin-only when there are no free spins, else free spins, its Animator is rebound, the coin and
 * free-spin labels are filled and the grids resized. Callbacks passed in collect in m_CallBack and
 * run once after a wait of thirteen into-clip lengths plus one exit-clip length, the same value
 * GetWinBoardShowTimeLength returns; clips of 0.5 s and 1 s give 7.5 s.
 */
using UnityEngine;
using System.Collections;
using DG.Tweening;
namespace QUAVATO
{
    public class G70_BonusGameWinBoard : MonoBehaviour
    {
        #region /*-----取得遊戲節點-----*/
        [SerializeField]
        private Animator m_OnlyGetCoinGroupAnimator;
        [SerializeField]
        private Animator m_GetFreeSpinGroupAnimator;
        [SerializeField]
        private Animator m_GetJPGroupAnimator;
        [SerializeField]
        private UILabel[] m_CoinLabel;
        [SerializeField]
        private UILabel[] m_FreeSpinTimesLabel;
        [SerializeField]
        private AnimationClip m_WinBoardIntoAnimaClip;
        [SerializeField]
        private AnimationClip m_WinBoardExitAnimaClip;
        [SerializeField]
        private UIWidgetGrid[] m_UIWidgetGridAry;
        #endregion
        #region /*-----紀錄參數-----*/
        private Coroutine m_WinBoardCloseCallbackCoroutine;
        private System.Action m_CallBack;
        #endregion
        #region /*-----顯示/隱藏-----*/
        /// <summary>
        /// The object is activated first because StartCoroutine at the end needs an active
        /// GameObject.
        /// </summary>
        public void ShowWinBoard(double _dCoin, int _iFreeSpinTimes, bool _bIsGetJP, System.Action _CallBack)
        {
            gameObject.SetActive(true);
            // A jackpot takes precedence over the free-spin count; with zero free spins it still
            // shows the jackpot group with "0".
            if (_bIsGetJP)
            {
                m_OnlyGetCoinGroupAnimator.gameObject.SetActive(false);
                m_GetFreeSpinGroupAnimator.gameObject.SetActive(false);
                m_GetJPGroupAnimator.gameObject.SetActive(true);
                m_GetJPGroupAnimator.Rebind();
                for (int i = 0; i < m_FreeSpinTimesLabel.Length; i++)
                {
                    m_FreeSpinTimesLabel[i].text = _iFreeSpinTimes.ToString();
                }
            }
            else if (_iFreeSpinTimes == 0)
            {
                m_OnlyGetCoinGroupAnimator.gameObject.SetActive(true);
                m_GetFreeSpinGroupAnimator.gameObject.SetActive(false);
                m_GetJPGroupAnimator.gameObject.SetActive(false);
                m_OnlyGetCoinGroupAnimator.Rebind();
            }
            else
            {
                m_OnlyGetCoinGroupAnimator.gameObject.SetActive(false);
                m_GetFreeSpinGroupAnimator.gameObject.SetActive(true);
                m_GetJPGroupAnimator.gameObject.SetActive(false);
                m_GetFreeSpinGroupAnimator.Rebind();
                for (int i = 0; i < m_FreeSpinTimesLabel.Length; i++)
                {
                    m_FreeSpinTimesLabel[i].text = _iFreeSpinTimes.ToString();
                }
            }
            for (int i = 0; i < m_CoinLabel.Length; i++)
            {
                // "N0" rounds to a whole number with the current culture's group separators, so
                // 1234567.6 becomes "1,234,568" in an English culture.
                m_CoinLabel[i].text = _dCoin.ToString("N0");
            }
            for (int i = 0; i < m_UIWidgetGridAry.Length; i++)
            {
                m_UIWidgetGridAry[i].InitSize();
            }
            // Because the previous timer is stopped and restarted, callbacks from a call made
            // before its wait ended stay in m_CallBack and run together with this call's when the
            // new wait finishes.
            m_CallBack += _CallBack;
            if (m_WinBoardCloseCallbackCoroutine != null)
            {
                StopCoroutine(m_WinBoardCloseCallbackCoroutine);
            }
            m_WinBoardCloseCallbackCoroutine = StartCoroutine(WinBoardCloseCallBack());
        }
        #endregion
        #region /*-----取得狀態-----*/
        public float GetWinBoardShowTimeLength()
        {
            return m_WinBoardIntoAnimaClip.length * 13 + m_WinBoardExitAnimaClip.length;
        }
        #endregion
        #region /*-----CallBack-----*/
        private IEnumerator WinBoardCloseCallBack()
        {
            yield return new WaitForSeconds(m_WinBoardIntoAnimaClip.length * 13 + m_WinBoardExitAnimaClip.length);
            System.Action callBack = m_CallBack;
            // Cleared before the call so a later ShowWinBoard does not run these callbacks again.
            m_CallBack = null;
            if (callBack != null)
            {
                callBack();
            }
        }
        #endregion
        #region MonoBehaivor
        /// <summary>
        /// Drops any callbacks left so the board holds no delegate references after it is
        /// destroyed.
        /// </summary>
        private void OnDestroy()
        {
            m_CallBack = null;
        }
        #endregion
    }
}
