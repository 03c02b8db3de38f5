/*
 * Shows the free-game total win. The amount is formatted into every text, the board is widened
 * when the number is long, and a language-specific Spine intro plays followed by a loop. A click
 * fires the Animator "Hide" trigger. When the hide animation completes, the sound stops, the intro
 * is rewound, and the public Event_ClickEnterGameStartButton is invoked; G84_FreeGame subscribes
 * to it to return to the main game.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace QUAVATO
{
    public class G84_FreeGameWinBoard : MonoBehaviour
    {
        public Action Event_ClickEnterGameStartButton;

        [SerializeField]
        private Animator m_Animator;

        [SerializeField]
        private SpineAnimationCtrl m_SpineAnimCtrl;

        [SerializeField]
        private RectTransform m_BoardRect;

        [SerializeField]
        private Text[] m_AwardValueTextAry;
        private int m_TextCount;

        private bool m_IsHide;
        /// <summary>
        /// Width read in Awake; it is the base that every resize starts from.
        /// </summary>
        private float m_BoardOriginWidth;

        private AudioSource m_Music;

        [SerializeField]
        private string m_EnterAnimaKey = "Enter_";
        [SerializeField]
        private string m_LoopAnimaKey = "Loop_";
        [SerializeField]
        private int m_BoardNumMaxLength = 9;
        private string m_LangStr = string.Empty;

        void Awake()
        {
            m_TextCount = m_AwardValueTextAry.Length;
            m_LangStr = MultLang.NowLangType.ToString();
            m_EnterAnimaKey += m_LangStr;
            m_LoopAnimaKey += m_LangStr;
            // Reading the width here means later changes made outside ShowBoard are not picked up.
            m_BoardOriginWidth = m_BoardRect.sizeDelta.x;
        }

        /// <summary>
        /// 顯示
        /// </summary>
        public void ShowBoard(double AwardValue)
        {
            // "N0" adds group separators and shows no decimals, so fractional amounts are rounded.
            string total = AwardValue.ToString("N0");

            for (int i = 0; i < m_TextCount; i++)
            {
                m_AwardValueTextAry[i].text = total;
            }

            // Each character beyond the limit adds 30 to the width. With the default limit of 9,
            // "1,234,567,890" has 13 characters, which gives 4 extra and 120 more width.
            if (total.Length > m_BoardNumMaxLength)
            {
                int offsetCount = total.Length - m_BoardNumMaxLength;
                m_BoardRect.sizeDelta = new Vector2(m_BoardOriginWidth + (offsetCount * 30), m_BoardRect.sizeDelta.y);
            }
            else
            {
                // Shorter numbers reset the board to its original width, undoing an earlier
                // widening.
                m_BoardRect.sizeDelta = new Vector2(m_BoardOriginWidth, m_BoardRect.sizeDelta.y);
            }

            m_IsHide = false;

            ShowAppear();
            PlayAppearAudio();
            m_Animator.gameObject.SetActive(true);
        }

        /// <summary>
        /// 播放開場動畫
        /// </summary>
        private void ShowAppear()
        {
            // Falls back to "Enter_en" when the language clip is missing; the field keeps the
            // fallback for later shows.
            if (!m_SpineAnimCtrl.CheckSpineAnimaExist(m_EnterAnimaKey))
            {
                m_EnterAnimaKey = "Enter_en";
            }

            m_SpineAnimCtrl.m_sAnimationName = m_EnterAnimaKey;
            m_SpineAnimCtrl.IsLoop = false;
            m_SpineAnimCtrl.ResetSpineAnima(-1);
        }

        /// <summary>
        /// 播放待機動畫
        /// </summary>
        private void ShowLoop()
        {
            if (!m_SpineAnimCtrl.CheckSpineAnimaExist(m_LoopAnimaKey))
            {
                m_LoopAnimaKey = "Loop_en";
            }

            m_SpineAnimCtrl.m_sAnimationName = m_LoopAnimaKey;
            m_SpineAnimCtrl.IsLoop = true;
            m_SpineAnimCtrl.ResetSpineAnima(-1);
        }

        /// <summary>
        /// 向Animator送出Hide指令
        /// </summary>
        private void Hide()
        {
            m_Animator.SetTrigger("Hide");
        }

        #region 從Spine Animation Event呼叫的function
        /// <summary>
        /// Spine播完Appear後觸發
        /// </summary>
        public void OnAppearComplete()
        {
            ShowLoop();
        }

        /// <summary>
        /// Spine可按按鈕開始準備取消的時間點
        /// </summary>
        public void OnCallHide()
        {
            m_IsHide = true;
        }
        #endregion // 從Spine Animation Event呼叫的function

        #region 從Inspector呼叫的function
        /// <summary>
        /// 按下開始按鈕
        /// </summary>
        public void OnClickHide()
        {
            // Once the guard is set by a click or by OnCallHide, further clicks do nothing.
            if (m_IsHide)
            {
                return;
            }

            m_IsHide = true;
            Hide();
        }

        /// <summary>
        /// Spine播完Hide後觸發
        /// </summary>
        public void OnHideComplete()
        {
            StopAudio();
            // Rewinds to the intro so the next ShowBoard starts cleanly.
            ShowAppear();

            if (Event_ClickEnterGameStartButton != null)
            {
                Event_ClickEnterGameStartButton();
            }
        }
        #endregion // 從Inspector呼叫的function

        #region AUDIO
        private void PlayAppearAudio()
        {
            // The one-shot sound is kept so StopAudio can cut it off if it is still playing.
            m_Music = SlotAudioManager.Instance.PlayOnce("84_total_win", null, false);
        }

        private void StopAudio()
        {
            if (m_Music != null)
            {
                SlotAudioManager.Instance.Stop(m_Music);
                m_Music = null;
            }
        }
        #endregion // AUDIO
    }
}
