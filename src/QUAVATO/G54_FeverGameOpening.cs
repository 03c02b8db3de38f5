/*
 * Shows the door-choice window for the fever game. Init labels each door with a spin count and
 * marks how many doors can be picked. The public hooks OnWindowOpened, OnButtonPickShowFinished
 * and OnWindowCloseFinished step through revealing the doors, fading them and closing the window.
 * Event_Touched reports the clicked index, and Event_OpeningFinished reports that the window has
 * closed.
 */
namespace QUAVATO
{
    #region

    using System;
    using System.Collections;
    using UnityEngine;
    using DG.Tweening;

    #endregion

    /// <summary>
    /// Machine_53 昭和時光(GSP54)控制器實作
    /// </summary>
    public class G54_FeverGameOpening : MonoBehaviour
    {
        #region static constant

        /// <summary>
        /// The button index is appended so each door's fade has its own id, which OnDestroy kills.
        /// </summary>
        private const string c_SelectDispearKey = "DispearSelect";
        private const string c_TitleAlphaChangeTweenKey = "TitleAlphaChangeTween";

        /// <summary>
        /// Shared 0.2 s delay used between button reveals.
        /// </summary>
        private WaitForSeconds m_WaitForSeconds = new WaitForSeconds(0.2f);

        #endregion

        #region class

        /// <summary>
        /// Scene references for one door. TimesLabels are cached lazily in Init, and IsShow decides
        /// whether the collider is enabled.
        /// </summary>
        [Serializable]
        public class ButtonItem
        {
            public Animator ButtonAnimator;
            public BoxCollider ButtonCollider;
            public GameObject BoxDarkMask;
            public GameObject BoxFrameMask;
            public GameObject BoxSpinTimes;

            [NonSerialized]
            public UILabel[] TimesLabels;

            [NonSerialized]
            public bool IsShow = true;
        }

        #endregion

        [SerializeField]
        private Animator m_WindowAni;

        [SerializeField]
        private UIWidget m_TitleWidget;

        [SerializeField]
        private ButtonItem[] m_ButtonAry;
        private int m_ButtonAryLength;
        private Vector3[] m_SelectionPosAry;

        public Action<int> Event_Touched;

        public Action Event_OpeningFinished;

        private Coroutine m_WaitForShowButtonsCoroutine;

        private void Awake()
        {
            m_ButtonAryLength = m_ButtonAry.Length;

            m_SelectionPosAry = new Vector3[m_ButtonAryLength];

            for (int i = 0; i < m_ButtonAryLength; ++i)
            {
                m_SelectionPosAry[i] = m_ButtonAry[i].ButtonAnimator.transform.localPosition;
            }

            ResetButton();
        }

        private void OnDestroy()
        {
            if (m_WaitForShowButtonsCoroutine != null)
            {
                StopCoroutine(m_WaitForShowButtonsCoroutine);
            }

            for (int i = 0; i < m_ButtonAryLength; ++i)
            {
                if (DG.Tweening.DOTween.IsTweening(c_SelectDispearKey + i))
                {
                    DG.Tweening.DOTween.Kill(c_SelectDispearKey + i);
                }
            }

            if (DG.Tweening.DOTween.IsTweening(c_TitleAlphaChangeTweenKey))
            {
                DG.Tweening.DOTween.Kill(c_TitleAlphaChangeTweenKey);
            }
        }

        /// <summary>
        /// Requires CountAry to have at least as many entries as there are buttons, read in
        /// reverse: with five buttons and [a,b,c,d,e], button 0 shows e and button 4 shows a. The
        /// first ShowSelectionCount buttons get the frame; the rest get the dark mask. Buttons stay
        /// hidden until DoShowButtons.
        /// </summary>
        public void Init(int[] CountAry, int ShowSelectionCount)
        {
            m_TitleWidget.alpha = 1;

            for (int i = 0; i < m_ButtonAryLength; ++i)
            {
                ButtonItem item = m_ButtonAry[i];
                int count = CountAry[m_ButtonAryLength - 1 - i];

                if (item.TimesLabels == null)
                {
                    item.TimesLabels = item.BoxSpinTimes.GetComponentsInChildren<UILabel>(true);
                }

                for (int j = 0, max = item.TimesLabels.Length; j < max; ++j)
                {
                    item.TimesLabels[j].text = count.ToString();
                }

                item.ButtonCollider.enabled = false;
                item.ButtonAnimator.gameObject.SetActive(false);

                item.IsShow = i < ShowSelectionCount;

                item.BoxDarkMask.SetActive(!item.IsShow);
                item.BoxFrameMask.SetActive(item.IsShow);
            }

            m_WindowAni.SetBool("Close", false);
        }

        private void ResetButton()
        {
            for (int i = 0; i < m_ButtonAryLength; ++i)
            {
                m_ButtonAry[i].ButtonCollider.enabled = false;
                m_ButtonAry[i].ButtonAnimator.SetInteger("ButtonStatus", 0);

                m_ButtonAry[i].ButtonAnimator.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// Activates the buttons 0.2 s apart, then waits another 0.2 s before enabling colliders,
        /// and only on IsShow buttons, so no click lands before every door has appeared.
        /// </summary>
        private IEnumerator DoShowButtons()
        {
            for (int i = 0; i < m_ButtonAryLength; ++i)
            {
                m_ButtonAry[i].ButtonAnimator.gameObject.SetActive(true);
                yield return m_WaitForSeconds;
            }

            yield return m_WaitForSeconds;

            for (int i = 0; i < m_ButtonAryLength; ++i)
            {
                m_ButtonAry[i].ButtonCollider.enabled = m_ButtonAry[i].IsShow;
            }
        }

        public void OnWindowOpened()
        {
            m_WaitForShowButtonsCoroutine = StartCoroutine(DoShowButtons());
        }

        /// <summary>
        /// Disables every collider first so a second pick cannot happen. Event_Touched fires before
        /// the pick animation starts.
        /// </summary>
        public void OnButtonClicked(int Index)
        {
            for (int i = 0; i < m_ButtonAryLength; ++i)
            {
                m_ButtonAry[i].ButtonCollider.enabled = false;
            }

            if (Event_Touched != null)
            {
                Event_Touched.Invoke(Index);
            }

            m_ButtonAry[Index].ButtonAnimator.SetInteger("ButtonStatus", 1);

            PlayClickDoorSound();
        }

        /// <summary>
        /// Fades all buttons over 0.5 s. lvIsClose is shared by every completion closure, so only
        /// the first fade to finish calls WindowClose. Alpha is reset to 1 so the next Init shows
        /// the buttons again.
        /// </summary>
        public void OnButtonPickShowFinished()
        {
            bool lvIsClose = false;

            for (int i = 0; i < m_ButtonAryLength; ++i)
            {
                UIWidget widget = m_ButtonAry[i].ButtonAnimator.GetComponent<UIWidget>();

                DG.Tweening.DOVirtual.Float(1, 0.01f, 0.5f, (float a) =>
                {
                    widget.alpha = a;
                }).OnComplete(() =>
                {
                    widget.alpha = 1;

                    if (!lvIsClose)
                    {
                        lvIsClose = true;
                        WindowClose();
                    }
                }).SetId(c_SelectDispearKey + i);
            }
        }

        /// <summary>
        /// Fades the title out over 0.25 s, plays the close animation, and hides and resets the
        /// buttons.
        /// </summary>
        public void WindowClose()
        {
            DG.Tweening.DOVirtual.Float(1, 0.01f, 0.25f, (float a) =>
            {
                m_TitleWidget.alpha = a;
            }).SetId(c_TitleAlphaChangeTweenKey);

            PlayCloseDoorsSound();

            m_WindowAni.SetBool("Close", true);

            ResetButton();
        }

        /// <summary>
        /// Raised once the window has closed; G54_FeverGame handles it with OnOpeningFinished.
        /// </summary>
        public void OnWindowCloseFinished()
        {
            if (Event_OpeningFinished != null)
            {
                Event_OpeningFinished.Invoke();
            }
        }

        #region Audio

        private void PlayCloseDoorsSound()
        {
            SlotAudioManager.Instance.PlayOnce("08_Free_change2", null, true);
        }

        private void PlayClickDoorSound()
        {
            SlotAudioManager.Instance.PlayOnce("09_Free_click", null, true);
        }

        #endregion
    }
}
