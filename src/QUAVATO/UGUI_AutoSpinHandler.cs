/*
 * Connects auto-play data, the times menu and the auto-play indicator. SetAutoSpinTimesData stores
 * the counts from AutoSpinArgs and rebuilds the menu; it must run before OnClickTimes, which reads
 * those counts by item index. Showing and hiding the menu also calls HandleTableSlideOut when the
 * in-game community switch is on. Picking a count hides the menu and raises Event_ClickSpinTimes
 * with that count, while stopping clears the indicator and raises it with 0.
 */
using UnityEngine;
using UnityEngine.UI;

namespace QUAVATO
{
    public class UGUI_AutoSpinHandler : MonoBehaviour
    {
        public System.Action<int> Event_ClickSpinTimes;

        [SerializeField]    private UGUI_AutoPlayTimesMenu m_TimesMenuRoot;

        [Header("Auto Play Button")]
        [SerializeField]    private GameObject m_AutoPlayRoot;
        [SerializeField]    private GameObject m_InfiniteSprite;
        [SerializeField]    private Text       m_AutoPlayTimesLabel;
        public AudioSource  m_StartAutoPlaySound;
        public AudioSource  m_StopAutoPlaySound;

        private bool m_IsAutoPlaying;
        public bool IsAutoPlaying
        {
            get { return m_IsAutoPlaying; }
        }

        /// <summary>
        /// Both flags start true, so the menu can be shown before any data arrives.
        /// SetAutoSpinTimesData copies IsCanAutoSpin into both, and UnlockAutoPlayMenu sets both
        /// back to true.
        /// </summary>
        private bool m_IsCanUseAutoPlay = true;
        private bool m_IsCanShowTimesMenu = true;
        private int[] m_AutoSpinTimesAry;

        public void SetAutoSpinTimesData(SlotGameEx.AutoSpinArgs Args)
        {
            if (Args == null)
                return;

            // Args with a null or empty TimesAry leave the stored counts, the flags and the menu
            // as they were.
            if (Args.TimesAry != null && Args.TimesAry.Length > 0)
            {
                m_IsCanUseAutoPlay = Args.IsCanAutoSpin;
                m_IsCanShowTimesMenu = m_IsCanUseAutoPlay;

                m_AutoSpinTimesAry = new int[Args.TimesAry.Length];
                // The field ends up referring to Args.TimesAry itself, the same array the menu is
                // built from.
                m_AutoSpinTimesAry = Args.TimesAry;

                // Whether the menu can be shown follows IsCanAutoSpin until UnlockAutoPlayMenu.
                m_TimesMenuRoot.SetupMenu(m_IsCanShowTimesMenu, Args.TimesAry, Args.UnlockLvAry, Args.EnableAry, Args.UnlockVip);
            }
        }
        public void UnlockAutoPlayMenu()
        {
            m_IsCanUseAutoPlay = true;
            m_IsCanShowTimesMenu = true;
            m_TimesMenuRoot.UnLock();
        }
        /// <summary>
        /// Does nothing while m_IsCanShowTimesMenu is false. Showing passes false as the first
        /// HandleTableSlideOut argument, and hiding passes true.
        /// </summary>
        public void ShowTimesMenu()
        {
            if (m_IsCanShowTimesMenu)
            {
                m_TimesMenuRoot.gameObject.SetActive(true);
                if (InGameCommunityCtrl.Instance.InGameCommunitySwitch)
                {
                    if (InGameCommunity.InGameRoomSystem.Instance != null && InGameCommunity.InGameRoomSystem.Instance.GetTableController() != null)
                        InGameCommunity.InGameRoomSystem.Instance.HandleTableSlideOut(false, false);
                }
            }
        }
        /// <summary>
        /// Unlike ShowTimesMenu it checks no flag, so every call hides the menu and, with the
        /// community switch on, signals the table.
        /// </summary>
        public void HideTimesMenu()
        {
            m_TimesMenuRoot.gameObject.SetActive(false);
            if (InGameCommunityCtrl.Instance.InGameCommunitySwitch)
            {
                if (InGameCommunity.InGameRoomSystem.Instance != null && InGameCommunity.InGameRoomSystem.Instance.GetTableController() != null)
                    InGameCommunity.InGameRoomSystem.Instance.HandleTableSlideOut(true, false);
            }
        }

        /// <summary>
        /// activeInHierarchy is also false when a parent is inactive, even if the menu object
        /// itself is active.
        /// </summary>
        public bool GetAutoSpinMenuActive()
        {
            return m_TimesMenuRoot.gameObject.activeInHierarchy;
        }

        /// <summary>
        /// 0 hides the indicator and -1 shows the infinite sprite. Any other value, negatives
        /// included, shows the number; for example, 25 sets the label text to 25.
        /// </summary>
        public void ChangeAutoPlayStatus(int Times)
        {
            if (Times == 0)
            {
                m_AutoPlayRoot.SetActive(false);
                m_AutoPlayTimesLabel.gameObject.SetActive(false);
                m_InfiniteSprite.SetActive(false);
            }
            else if (Times == -1)
            {
                m_AutoPlayRoot.SetActive(true);
                m_AutoPlayTimesLabel.gameObject.SetActive(false);
                m_InfiniteSprite.SetActive(true);
            }
            else
            {
                m_AutoPlayRoot.SetActive(true);
                m_AutoPlayTimesLabel.gameObject.SetActive(true);
                m_AutoPlayTimesLabel.text = Times.ToString();
                m_InfiniteSprite.SetActive(false);
            }
        }

        public void OnClickStopAutoPlay()
        {
            // The stop sound plays only while the indicator root is active, so stopping when no
            // auto-play is shown is silent.
            if (SoundCtrl.Instance.SoundSwitch && m_AutoPlayRoot.gameObject.activeSelf && m_StopAutoPlaySound != null)
            {
                m_StopAutoPlaySound.Play();
            }
            ChangeAutoPlayStatus(0);
            if(Event_ClickSpinTimes != null)
                Event_ClickSpinTimes(0);
        }

        public void OnClickTimes(int _ID)
        {
            if (SoundCtrl.Instance.SoundSwitch && m_StartAutoPlaySound != null)
            {
                m_StartAutoPlaySound.Play();
            }
            m_TimesMenuRoot.gameObject.SetActive(false);
            // _ID is an index into the stored counts, not a count; an ID outside the array throws
            // before the event is raised.
            int _times = m_AutoSpinTimesAry[_ID];
            if (Event_ClickSpinTimes != null)
                Event_ClickSpinTimes(_times);
        }
    } // end of class
} // end of namespace
