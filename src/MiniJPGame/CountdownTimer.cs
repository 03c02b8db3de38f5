/*
 * One-second countdown that raises the static OnCountDownTimeUp event when it reaches 1 and then
 * restarts itself. StartCountDown stops any running Counter coroutine and launches a new one.
 * SetPause freezes the decrement while the label keeps refreshing. StopCountDown sets a flag that
 * ends counting and turns later starts into a hide. The widget is hidden by moving it off screen
 * and is shown back in its original place once the count equals m_ShowHint. Init must supply the
 * audio manager first, because counts below 10 play a clock sound through it.
 */
namespace MiniJPGame
{
    using System.Collections;
    using UnityEngine;

    /// <summary>
    /// 倒數時會發出的事件。
    /// </summary>
    public class CountdownTimer : MonoBehaviour
    {
        public delegate void CountDownTimeUp();
        /// <summary>
        /// Static, so every subscriber hears time-up from any timer instance.
        /// </summary>
        public static event CountDownTimeUp OnCountDownTimeUp;

        public TweenRotation m_trBG;
        public UILabel m_NumLabel;

        public int m_TotalTime = 15;
        public int m_ShowHint = 9;

        private int count;
        private Vector3 m_OriPos;
        /// <summary>
        /// Hiding moves the object 1000 units down and leaves it active.
        /// </summary>
        private Vector3 m_OutOfScreen = new Vector3(0f, -1000f, 0f);

        private Coroutine m_CountDownTimer;
        private bool m_bIsStopCounting;
        private bool m_bIsPauseCounting;

        AudioCtrlManager m_audioMgr;

        void Start()
        {
            m_trBG.ResetToBeginning(true);
            m_trBG.PlayForward();
            // Records the placed position before hiding, so IsActiveObj(true) can move the widget
            // back there.
            m_OriPos = transform.localPosition;
            IsActiveObj(false);
            m_bIsStopCounting = false;
            m_bIsPauseCounting = false;
        }

        public void Init(AudioCtrlManager _audioMgr)
        {
            m_audioMgr = _audioMgr;
        }

        public void StartCountDown()
        {
            // This class never clears the stop flag once StopCountDown has set it, so every later
            // start only keeps the widget hidden.
            if (m_bIsStopCounting)
            {
                IsActiveObj(false);
                return;
            }
            if (m_CountDownTimer != null)
                StopCoroutine(m_CountDownTimer);
            m_CountDownTimer = StartCoroutine(Counter());
        }

        public void StopCountDown()
        {
            m_bIsStopCounting = true;
            StopCoroutine(m_CountDownTimer);
            IsActiveObj(false);
        }

        IEnumerator Counter()
        {
            IsActiveObj(false);

            // Example with m_TotalTime 15: the first pass shows 14, and the loop exits after
            // showing 1, which is 14 one-second waits after the start.
            count = m_TotalTime;
            while (count > 1 && m_bIsStopCounting == false)
            {
                // While paused the count holds, but the label update and the one-second wait still
                // run, so the loop idles.
                if (m_bIsPauseCounting == false)
                {
                    count--;

                    if (count < 10)
                        m_audioMgr.PlaySound("Clock", true, false);
                }

                //---------------------------------
                // 更新倒數顯示。
                //---------------------------------
                m_NumLabel.text = count.ToString();

                // Checked on every pass, so while paused at the hint count the widget is re-shown
                // and its tween restarts each second.
                if (count == m_ShowHint)
                    IsActiveObj(true);

                yield return new WaitForSeconds(1.0f);
            }
            OnCountDownTimeUp();
            // Restarting here repeats the countdown until StopCountDown is called.
            StartCountDown();
        }

        public void IsActiveObj(bool _isActive)
        {
            if (_isActive)
            {
                // Showing also restarts the background rotation tween from its beginning.
                transform.localPosition = m_OriPos;
                m_trBG.ResetToBeginning(true);
                m_trBG.PlayForward();
            }
            else
                transform.localPosition = m_OutOfScreen;
        }

        /// <summary>
        /// 暫時停住倒數計時。
        /// </summary>
        /// <param name="_isPause"></param>
        public void SetPause(bool _isPause)
        {
            m_bIsPauseCounting = _isPause;
        }
    }
}
