/*
 * Plays a language-specific start board before a special game and then hands control back through
 * the callback sent with the enter message. Awake subscribes to the agent's enter-message event.
 * On a first entry with the sg_map flag "10" set, the board plays its enter animation, loops, and
 * ends with its exit animation, hiding after three seconds or on the start button. Without that
 * flag, the start button only calls OnEnd, and a recovery entry calls OnEnd at once.
 * Event_HideComplete holds the callback until OnEnd, and m_IsHide stops the board from hiding
 * twice.
 */
using UnityEngine;
using System;
using DG.Tweening;

namespace QUAVATO
{
    public class G87_SGStartCtrl : MonoBehaviour
    {
        [SerializeField]
        private SpineAnimationCtrl m_SpineAnimCtrl =null;//出現動畫
        /// <summary>
        /// OnCustomEnterSGMessage assigns rather than adds, so only the callback of the latest
        /// message runs when OnEnd fires.
        /// </summary>
        public Action Event_HideComplete; //隱藏結束

        #region SpineAnimaKey
        /// <summary>
        /// Awake appends the current language name to each key; if no clip has that name, the show
        /// methods overwrite the key with the English one, and that key stays for later shows.
        /// </summary>
        private string m_EnterAnimaKey = "IN_";
        private string m_LoopAnimaKey = "Loop_";
        private string m_ExitAnimaKey = "Out_";
        private string m_LangStr = string.Empty;
        #endregion

        /// <summary>
        /// ShowBoard resets this and OnClickHide sets it, so the three-second timer and a
        /// start-button click can't both start the exit animation.
        /// </summary>
        private bool m_IsHide = false;  //判斷是否已經按下離開按鈕
        private Tween m_WaitForBoardLoopEndTween = null;
        private Tween m_WaitForShowSkipTween = null;

        #region 聲音
        private AudioSource m_LoopAudio = null;
        #endregion
        private void Awake()
        {
            // This stays subscribed for the object's whole life, and OnDestroy removes it.
            SpecialGameAgent.s_CustomEnterSGMessage += OnCustomEnterSGMessage;

            m_LangStr = MultLang.NowLangType.ToString();
            m_EnterAnimaKey += m_LangStr;
            m_LoopAnimaKey += m_LangStr;
            m_ExitAnimaKey += m_LangStr;

            m_SpineAnimCtrl.gameObject.SetActive(false);
        }

        private void OnDestroy()
        {
            SlotGDK.Instance.Event_ClickSpGameStartBtn -= OnClickHide;
            SlotGDK.Instance.Event_ClickSpGameStartBtn -= OnEnd;

            SpecialGameAgent.s_CustomEnterSGMessage -= OnCustomEnterSGMessage;

            if (m_WaitForBoardLoopEndTween != null)
            {
                DOTween.Kill(m_WaitForBoardLoopEndTween);
            }

            if (m_WaitForShowSkipTween != null)
            {
                DOTween.Kill(m_WaitForShowSkipTween);
            }
        }

        /// <summary>
        /// 顯示Board 
        /// </summary>
        private void ShowBoard()
        {
            m_IsHide = false;
            ShowAppear();
        }

        /// <summary>
        /// 角色和板子出現
        /// </summary>
        private void ShowAppear()
        {
            m_SpineAnimCtrl.gameObject.SetActive(true);

            // If the current language has no enter clip, the English one is used.
            if (!m_SpineAnimCtrl.CheckSpineAnimaExist(m_EnterAnimaKey))
            {
                m_EnterAnimaKey = "IN_en";
            }

            m_SpineAnimCtrl.m_sAnimationName = m_EnterAnimaKey;
            m_SpineAnimCtrl.IsLoop = false;
            // OnAppearComplete clears this callback before the loop starts, so the looping clip
            // never calls it again.
            m_SpineAnimCtrl.SetCompleteEvent(OnAppearComplete);
            m_SpineAnimCtrl.ResetSpineAnima();

            //音效
            PlayMysteryEnterAudio();
        }

        /// <summary>
        /// 角色循環
        /// </summary>
        private void ShowLoop()
        {
            m_SpineAnimCtrl.gameObject.SetActive(true);

            if (!m_SpineAnimCtrl.CheckSpineAnimaExist(m_LoopAnimaKey))
            {
                m_LoopAnimaKey = "Loop_en";
            }

            m_SpineAnimCtrl.m_sAnimationName = m_LoopAnimaKey;
            m_SpineAnimCtrl.IsLoop = true;
            m_SpineAnimCtrl.ResetSpineAnima();

            //音效
            PlayMysteryLoopAudio();
        }

        /// <summary>
        /// 全部一起消失
        /// </summary>
        private void ShowDisappear()
        {
            if (!m_SpineAnimCtrl.CheckSpineAnimaExist(m_ExitAnimaKey))
            {
                m_ExitAnimaKey = "Out_en";
            }

            m_SpineAnimCtrl.m_sAnimationName = m_ExitAnimaKey;
            m_SpineAnimCtrl.IsLoop = true;
            // When the exit clip completes, OnHideComplete finishes the sequence.
            m_SpineAnimCtrl.SetCompleteEvent(OnHideComplete);
            m_SpineAnimCtrl.ResetSpineAnima();

            //音效
            StopMysteryLoopAudio();
            PlayMysteryExitAudio();
        }

        /// <summary>
        /// 隱藏 
        /// </summary>
        private void Hide()
        {
            ShowDisappear();
        }

        #region 按鈕事件
        private void SetCanSkip()
        {
            MainGameHostEx.MonoRef.GetSpecialGameAgent.ShowStartSpecialGameMessage();
        }
        #endregion

        #region UI事件
        private void OnCustomEnterSGMessage(int SGID, JSON SGData, Action EnterCallBack)
        {
            // Each entry keeps its own callback, called once its board hides.
            Event_HideComplete = EnterCallBack;

            // SGID 0 marks the first entry; any other value is treated as recovery, which skips
            // the board.
            if (SGID == 0) //第一次進入特殊遊戲
            {
                JSON SGJson = SGData.ToJSON("sg_map");
                // If this flag is set, the board plays and auto-hides; otherwise only the agent's
                // start message is shown, and its button goes straight to OnEnd.
                bool isWatch = SGJson.ToBoolean("10");
                if (isWatch)
                {
                    ShowBoard();
                    // The tween is kept so OnDestroy can kill it; if the button already hid the
                    // board, the m_IsHide guard makes this call do nothing.
                    m_WaitForBoardLoopEndTween = DOVirtual.DelayedCall(3, OnClickHide);
                }
                else
                {
                    // Removing the handler before adding it leaves a single subscription even if
                    // this runs more than once.
                    SlotGDK.Instance.Event_ClickSpGameStartBtn -= OnEnd;
                    SlotGDK.Instance.Event_ClickSpGameStartBtn += OnEnd;
                    MainGameHostEx.MonoRef.GetSpecialGameAgent.ShowStartSpecialGameMessage();
                }
            }
            else//Recovery走這邊,不show這個板子
            {
                OnEnd();
            }
        }

        public void OnClickHide()
        {
            if (m_IsHide)
            {
                return;
            }
            m_IsHide = true;

            Hide();
        }

        public void OnAppearComplete(string AnimKey)
        {
            m_SpineAnimCtrl.SetCompleteEvent(null);

            SlotGDK.Instance.Event_ClickSpGameStartBtn -= OnClickHide;
            // Removing before adding keeps one OnClickHide subscription on the start button.
            SlotGDK.Instance.Event_ClickSpGameStartBtn += OnClickHide;

            ShowLoop();

            // After two seconds the start message is shown, so the start button, which now calls
            // OnClickHide, can cut the loop short.
            m_WaitForShowSkipTween = DOVirtual.DelayedCall(2f, SetCanSkip);
        }

        public void OnHideComplete(string AnimKey)
        {
            m_SpineAnimCtrl.SetCompleteEvent(null);

            m_SpineAnimCtrl.gameObject.SetActive(false);

            // Dropping OnEnd here stops the button from finishing a second time; OnEnd then runs
            // once after a half-second delay that ignores time scale.
            SlotGDK.Instance.Event_ClickSpGameStartBtn -= OnEnd;
            SlotGDK.Instance.Event_ActiveSpinBtn(true);

            DOVirtual.DelayedCall(0.5f, OnEnd, true);
        }

        private void OnEnd()
        {
            // The handler unsubscribes itself so a button-triggered finish invokes the callback
            // only once.
            SlotGDK.Instance.Event_ClickSpGameStartBtn -= OnEnd;
            SlotGDK.Instance.Event_ActiveSpinBtn(true);

            if (Event_HideComplete != null)
            {
                Event_HideComplete();
            }
        }
        #endregion

        #region 配音
        private void PlayMysteryEnterAudio()
        {
            SlotAudioManager.Instance.PlayOnce("87_mystery_open");
        }

        private void PlayMysteryLoopAudio()
        {
            m_LoopAudio = SlotAudioManager.Instance.PlayLoop("87_mystery_bgm");
        }

        private void StopMysteryLoopAudio()
        {
            // This is null if the loop never started, for example when the board hid before its
            // enter animation completed.
            if (m_LoopAudio != null)
            {
                SlotAudioManager.Instance.Stop(m_LoopAudio);
            }
            m_LoopAudio = null;
        }

        private void PlayMysteryExitAudio()
        {
            SlotAudioManager.Instance.PlayOnce("87_mystery_close");
        }
        #endregion
    }
}
