/*
 * Shows a total-award board whose appearance runs in stages driven by outside calls. ShowBoard
 * fills every award text, selects the Spine enter animation and activates the Animator object.
 * OnAppearComplete then switches to the looping animation, starts the loop sound and enables the
 * button 0.25 seconds later. OnClickHide sets the Animator "Hide" trigger, and OnCallHide plays
 * the exit animation and stops the sound. OnHideComplete resets Spine to the enter animation and
 * deactivates the Animator object. m_IsHide links these steps so that a board already hiding
 * ignores further clicks.
 */
using UnityEngine;
using UnityEngine.UI;

namespace QUAVATO
{
    /// <summary>
    /// 東亞 [必須] - 活動關板結算
    /// </summary>
    public class G92_FreeGameBoard : MonoBehaviour
    {
        /// <summary>
        /// [--] - 事件(進場結束)
        /// </summary>
        public System.Action Event_AppearComplete;

        /// <summary>
        /// [--] - 事件(離場開始)
        /// </summary>
        public System.Action Event_DisapperStart;

        /// <summary>
        /// [--] - 事件(隱藏結束)
        /// </summary>
        public System.Action Event_HideComplete;

        /// <summary>
        /// [必須] - 獎項顯示文字
        /// </summary>
        [SerializeField] private Text[] m_AwardValueTextAry = null;

        /// <summary>
        /// [需要] - 獎項顯示文字縮小比例
        /// </summary>
        [SerializeField] private float m_SmallTextSize = 0.8f;

        /// <summary>
        /// [--] - spine 動畫控制
        /// </summary>
        [SerializeField] private SpineAnimationCtrl m_SpineAnimCtrl = null;

        /// <summary>
        /// [--] - Animator 控制
        /// </summary>
        [SerializeField] private Animator m_Animator = null;

        /// <summary>
        /// [--] - 點擊按鈕
        /// </summary>
        [SerializeField] private Button m_Button = null;

        /// <summary>
        /// [必須] - 循環動畫聲音 Key
        /// </summary>
        [SerializeField] private string m_LoopAudioKey = string.Empty;

        /// <summary>
        /// [--] - 進場動畫 (語系設定)
        /// </summary>
        private string m_EnterAnimaKey = "in_";

        /// <summary>
        /// [--] - 循環動畫 (語系設定)
        /// </summary>
        private string m_LoopAnimaKey = "loop_";

        /// <summary>
        /// [--] - 退場動畫 (語系設定)
        /// </summary>
        private string m_ExitAnimaKey = "out_";

        /// <summary>
        /// [--] - 語系字串
        /// </summary>
        private string m_LangStr = string.Empty;

        /// <summary>
        /// [--] - 文字數量
        /// </summary>
        private int m_TextCount = 0;

        /// <summary>
        /// [--] - 隱藏狀態
        /// </summary>
        private bool m_IsHide = false;

        /// <summary>
        /// [--] - 初始化狀態
        /// </summary>
        private bool m_IsInit = false;

        /// <summary>
        /// [--] - 播放中的音效
        /// </summary>
        private AudioSource m_LoopBGM = null;


        private void Awake()
        {
            // Init is guarded, so running it here and again from ShowBoard does the setup only
            // once.
            Init();
        }

        /// <summary>
        /// 初始化
        /// </summary>
        private void Init()
        {
            // Without this guard a second call would append the language suffix again and the
            // animation keys would no longer match.
            if (m_IsInit) { return; }

            m_TextCount = m_AwardValueTextAry.Length;
            // The current language enum's name is appended once to each prefix, so "in_" becomes
            // "in_" followed by that name, and the same for "loop_" and "out_".
            m_LangStr = MultLang.NowLangType.ToString();
            m_EnterAnimaKey += m_LangStr;
            m_LoopAnimaKey += m_LangStr;
            m_ExitAnimaKey += m_LangStr;

            // The button stays hidden until 0.25 seconds after OnAppearComplete, and the Animator
            // object stays inactive until ShowBoard.
            m_Button.gameObject.SetActive(false);
            m_Animator.gameObject.SetActive(false);
            m_IsInit = true;
        }


        /// <summary>
        /// [Call - 對外] - 顯示總獎項
        /// </summary>
        /// <param name="AwardValue"> 總獎項 </param>
        public void ShowBoard(double AwardValue)
        {
            // Covers a ShowBoard call made before Awake has run, as with an inactive object, so
            // the keys and text count are ready.
            Init();

            for (int i = 0; i < m_TextCount; i++)
            {
                // N0 rounds to a whole number with group separators, e.g. 1234567.8 becomes
                // "1,234,568" under a comma-grouping culture.
                m_AwardValueTextAry[i].text = AwardValue.ToString("N0");

                // Text longer than 11 characters, e.g. "12,345,678,901" with 14, is narrowed along
                // x by m_SmallTextSize to fit.
                if (m_AwardValueTextAry[i].text.Length > 11)
                {
                    m_AwardValueTextAry[i].transform.localScale = new Vector3(m_SmallTextSize, 1, 1);
                }
            }

            // Clearing the flag lets OnClickHide act again for this new showing.
            m_IsHide = false;
            ShowAppear();
            m_Animator.gameObject.SetActive(true);
        }

        /// <summary>
        /// Spine - 進場動畫狀態
        /// </summary>
        private void ShowAppear()
        {
            if (m_SpineAnimCtrl != null)
            {
                // If no animation exists for the current language, the English-suffixed key is
                // used. The replacement is stored, so later calls use it directly.
                if (!m_SpineAnimCtrl.CheckSpineAnimaExist(m_EnterAnimaKey))
                {
                    m_EnterAnimaKey = m_EnterAnimaKey = "in_en";
                }

                m_SpineAnimCtrl.m_sAnimationName = m_EnterAnimaKey;
                m_SpineAnimCtrl.IsLoop = false;
                m_SpineAnimCtrl.ResetSpineAnima();
            }
        }

        /// <summary>
        /// Spine - 循環動畫狀態
        /// </summary>
        private void ShowLoop()
        {
            if (m_SpineAnimCtrl != null)
            {
                if (!m_SpineAnimCtrl.CheckSpineAnimaExist(m_LoopAnimaKey))
                {
                    m_LoopAnimaKey = m_LoopAnimaKey = "loop_en"; ;
                }

                m_SpineAnimCtrl.m_sAnimationName = m_LoopAnimaKey;
                m_SpineAnimCtrl.IsLoop = true;
                m_SpineAnimCtrl.ResetSpineAnima();
                // The loop sound starts together with the looping animation, and its source is
                // kept in m_LoopBGM so it can be stopped later.
                PlayLoopAudio();
            }
        }

        /// <summary>
        /// Spine - 退場動畫狀態
        /// </summary>
        private void ShowDisappear()
        {
            if (m_SpineAnimCtrl != null)
            {
                if (!m_SpineAnimCtrl.CheckSpineAnimaExist(m_ExitAnimaKey))
                {
                    m_ExitAnimaKey = m_ExitAnimaKey = "out_en";
                }

                m_SpineAnimCtrl.m_sAnimationName = m_ExitAnimaKey;
                m_SpineAnimCtrl.IsLoop = true;
                m_SpineAnimCtrl.ResetSpineAnima();
                // The loop sound stops as soon as the exit animation begins.
                StopLoopAudio();
            }
        }

        /// <summary>
        /// Animator - 隱藏狀態
        /// </summary>
        private void ShowHide()
        {
            m_Animator.SetTrigger("Hide");
        }

        /// <summary>
        /// 點擊按鈕開啟
        /// </summary>
        private void CallButtonEnable()
        {
            m_Button.gameObject.SetActive(true);
        }



        /// <summary>
        /// [Call] - 進場結束
        /// </summary>
        public void OnAppearComplete()
        {
            Event_AppearComplete?.Invoke();

            ShowLoop();
            // Invoke locates the method by its name string, so renaming CallButtonEnable silently
            // stops the button from appearing.
            Invoke("CallButtonEnable", 0.25f);
        }

        /// <summary>
        /// [Call] - 退場開始
        /// </summary>
        public void OnCallHide()
        {
            Event_DisapperStart?.Invoke();

            m_Button.gameObject.SetActive(false);
            // Marks the board as hiding so that clicks arriving during the exit are ignored.
            m_IsHide = true;
            ShowDisappear();
        }

        /// <summary>
        /// [Click] - 隱藏面板
        /// </summary>
        public void OnClickHide()
        {
            // Ignores repeat clicks so the "Hide" trigger is set once per showing.
            if (m_IsHide) { return; }

            m_IsHide = true;
            ShowHide();
        }

        /// <summary>
        /// [Call] - 隱藏完成
        /// </summary>
        public void OnHideComplete()
        {
            // The enter animation is reapplied before deactivation so the next showing starts from
            // its first pose.
            ShowAppear();
            m_Animator.gameObject.SetActive(false);

            Event_HideComplete?.Invoke();
        }


        #region === Loop Audio ===

        /// <summary>
        /// 撥放 BGM
        /// </summary>
        private void PlayLoopAudio()
        {
            // An empty key plays nothing, so m_LoopBGM stays null and the stop and fade steps do
            // nothing.
            if (m_LoopAudioKey.Length > 0)
            {
                m_LoopBGM = SlotAudioManager.Instance.PlayLoop(m_LoopAudioKey);
            }
        }

        /// <summary>
        /// 代 BGM 音量降低
        /// </summary>
        private void TweenLoopLowerAudio()
        {
            if (m_LoopBGM != null)
            {
                // Moves the volume from its current level to 0 over 0.5 and passes StopLoopAudio
                // as the completion callback.
                SlotAudioManager.Instance.VolumeMoveTowards(m_LoopBGM, m_LoopBGM.volume, 0f, 0.5f,  StopLoopAudio);
            }
        }

        /// <summary>
        /// 停止 BGM
        /// </summary>
        private void StopLoopAudio()
        {
            if (m_LoopBGM != null)
            {
                SlotAudioManager.Instance.Stop(m_LoopBGM);
            }

            // Clearing the reference keeps later stops from acting on a source that has already
            // been stopped.
            m_LoopBGM = null;
        }

        #endregion
    }

}
