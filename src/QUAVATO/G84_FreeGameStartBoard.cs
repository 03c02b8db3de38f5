/*
 * Shows the free-game start board when SpecialGameAgent raises its static custom-enter message for
 * SG id 0. It writes the spin count into every text, then plays a language-specific Spine intro
 * followed by a loop. A click fires the Animator "Hide" trigger. When the hide animation reports
 * completion, the sound stops, the intro is rewound for the next showing, and the callback stored
 * from the message is invoked.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace QUAVATO
{
    public class G84_FreeGameStartBoard : MonoBehaviour
    {
        /// <summary>
        /// Holds the callback from the latest message; it is replaced on each message and invoked
        /// in OnHideComplete.
        /// </summary>
        private Action Event_ClickEnterGameStartButton;

        [SerializeField]
        private Animator m_Animator;

        [SerializeField]
        private SpineAnimationCtrl m_SpineAnimCtrl;

        [SerializeField]
        private Text[] m_SpinTimesTextAry;
        private int m_SpinTimesCount;

        /// <summary>
        /// Click guard: cleared when the board is shown, set by a click or by OnCallHide.
        /// </summary>
        private bool m_IsHide;

        private AudioSource m_Music;

        [SerializeField]
        private string m_EnterAnimaKey = "Enter_";
        [SerializeField]
        private string m_LoopAnimaKey = "Loop_";
        private string m_LangStr = string.Empty;

        void Awake()
        {
            SpecialGameAgent.s_CustomEnterSGMessage += OnCustomEnterSGMessage;
            m_LangStr = MultLang.NowLangType.ToString();
            m_SpinTimesCount = m_SpinTimesTextAry.Length;
            // The language suffix is appended once, so with the language type en the key becomes
            // "Enter_en".
            m_EnterAnimaKey += m_LangStr;
            m_LoopAnimaKey += m_LangStr;
        }

        void OnDestroy()
        {
            SpecialGameAgent.s_CustomEnterSGMessage -= OnCustomEnterSGMessage;
        }

        /// <summary>
        /// 顯示
        /// </summary>
        private void ShowStartBoard(int SpinTimes)
        {
            for (int i = 0; i < m_SpinTimesCount; i++)
            {
                m_SpinTimesTextAry[i].text = SpinTimes.ToString();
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
            // Falls back to "Enter_en" when the Spine asset lacks the language clip; the field is
            // overwritten, so the fallback applies to every later show.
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

        /// <summary>
        /// 自訂義進入ＳＧ訊息
        /// </summary>
        private void OnCustomEnterSGMessage(int SGID, JSON SGData, Action EnterCallBack)
        {
            // Messages for other SG ids are ignored, and the board stays hidden.
            if (SGID != 0)
            {
                return;
            }

            // Each entry keeps its own callback, called once its board hides.
            Event_ClickEnterGameStartButton = EnterCallBack;

            JSON mgData = SGData.ToJSON("sg_map");
            // The spin count comes from key "1" of "sg_map".
            ShowStartBoard(mgData.ToInt("1"));
        }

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

        /// <summary>
        /// 按下開始按鈕
        /// </summary>
        public void OnClickHide()
        {
            // Once the guard is set, further clicks do nothing, so a click triggers Hide at most
            // once per showing.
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
            // Rewinds to the intro so the next show starts from its first frame.
            ShowAppear();

            if (Event_ClickEnterGameStartButton != null)
            {
                Event_ClickEnterGameStartButton();
            }
        }

        #region AUDIO
        private void PlayAppearAudio()
        {
            // A one-shot sound, kept so StopAudio can cut it off if it is still playing when the
            // board hides.
            m_Music = SlotAudioManager.Instance.PlayOnce("84_fg_trigger", null, false);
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
