/*
 * Connects the auto-play count menu with the auto-play counter on the spin button. Incoming
 * auto-spin data rebuilds the menu with OnClickTimes as its selection handler. A selection hides
 * the menu, turns the item's ID back into the spin count and raises Event_ClickSpinTimes with it.
 * ChangeAutoPlayStatus shows the counter as hidden, infinite or a number, and stopping auto play
 * hides it and raises the same event with zero. Showing and hiding the menu also slide the in-game
 * community table when that feature is switched on.
 */
using DG.Tweening;
using System;
using UnityEngine;

namespace QUAVATO
{
    public class AutoSpinHandler : MonoBehaviour
    {
        [SerializeField]
        private AutoPlayTimesMenu m_TimesMenuRoot;

        [Header("Auto Play Button")]
        [SerializeField]
        private GameObject m_AutoPlayRoot;

        [SerializeField]
        private GameObject m_InfiniteSprite;

        [SerializeField]
        private UILabel m_AutoPlayTimesLabel;

        public AudioSource m_StartAutoPlaySound;

        public AudioSource m_StopAutoPlaySound;

        /// <summary>
        /// Receives the chosen spin count; 0 is sent when auto play is stopped.
        /// </summary>
        public Action<int> Event_ClickSpinTimes;

        private bool m_IsAutoPlaying;

        public bool IsAutoPlaying
        {
            get { return m_IsAutoPlaying; }
        }

        private int[] m_AutoSpinTimesAry;

        private bool m_IsCanUseAutoPlay = true;
        private bool m_IsCanShowTimesMenu = true;

        /// <summary>
        /// Null args or an empty count array are ignored, leaving the previous menu and flags as
        /// they were.
        /// </summary>
        public void SetAutoSpinTimesData(SlotGameEx.AutoSpinArgs Args)
        {
            if (Args != null && Args.TimesAry != null && Args.TimesAry.Length > 0) {

                m_IsCanUseAutoPlay = Args.IsCanAutoSpin;
                // Whether the menu may open follows the IsCanAutoSpin flag until
                // UnlockAutoPlayMenu forces both flags on.
                m_IsCanShowTimesMenu = m_IsCanUseAutoPlay;
                m_AutoSpinTimesAry = new int[Args.TimesAry.Length];
                m_AutoSpinTimesAry = Args.TimesAry;

                m_TimesMenuRoot.SetupMenu(m_IsCanShowTimesMenu, Args.TimesAry, OnClickTimes,
                    Args.UnlockLvAry, Args.EnableAry, Args.UnlockVip);
            }
        }

        public void UnlockAutoPlayMenu()
        {
            m_IsCanUseAutoPlay = true;
            m_IsCanShowTimesMenu = true;
            m_TimesMenuRoot.UnLock();
        }

        public void ShowTimesMenu()
        {
            if (m_IsCanShowTimesMenu) {
                m_TimesMenuRoot.gameObject.SetActive(true);

                // Showing the menu calls HandleTableSlideOut with false, and hiding it calls it
                // with true. Either call happens only when the community switch is on and a room
                // system with a table controller exists.
                if (InGameCommunityCtrl.Instance.InGameCommunitySwitch) {
                    if (InGameCommunity.InGameRoomSystem.Instance != null && InGameCommunity.InGameRoomSystem.Instance.GetTableController() != null) {
                        InGameCommunity.InGameRoomSystem.Instance.HandleTableSlideOut(false, false);
                    }
                }
            }
        }

        public void HideTimesMenu()
        {
            m_TimesMenuRoot.gameObject.SetActive(false);

            if (InGameCommunityCtrl.Instance.InGameCommunitySwitch) {
                if (InGameCommunity.InGameRoomSystem.Instance != null && InGameCommunity.InGameRoomSystem.Instance.GetTableController() != null) {
                    InGameCommunity.InGameRoomSystem.Instance.HandleTableSlideOut(true, false);
                }
            }
        }

        public bool GetAutoSpinMenuActive()
        {
            return m_TimesMenuRoot.gameObject.activeInHierarchy;
        }

        private void OnClickTimes(object sender, EventArgs e)
        {
            if (SoundCtrl.Instance.SoundSwitch) {
                if (m_StartAutoPlaySound != null) {
                    m_StartAutoPlaySound.Play();
                }
            }

            m_TimesMenuRoot.gameObject.SetActive(false);

            UIButtonEventSender.OnTriggerArgs args = e as UIButtonEventSender.OnTriggerArgs;
            // The item ID is its index in the count array, so with counts {10, 50, -1} the second
            // item raises 50.
            int iID = m_AutoSpinTimesAry[args.ID];

            if (Event_ClickSpinTimes != null) {
                Event_ClickSpinTimes(iID);
            }
        }

        /// <summary>
        /// Times 0 hides the whole counter, -1 shows the infinite sprite, and any other value shows
        /// that number in the label.
        /// </summary>
        public void ChangeAutoPlayStatus(int Times)
        {
            if (Times == 0) {
                m_AutoPlayRoot.SetActive(false);
                m_AutoPlayTimesLabel.gameObject.SetActive(false);
                m_InfiniteSprite.SetActive(false);
            }
            else if(Times == -1) {
				m_AutoPlayRoot.SetActive(true);
				m_AutoPlayTimesLabel.gameObject.SetActive(false);
				m_InfiniteSprite.SetActive(true);
			}
            else {
                m_AutoPlayRoot.SetActive(true);
                m_AutoPlayTimesLabel.gameObject.SetActive(true);
                m_AutoPlayTimesLabel.text = Times.ToString();
                m_InfiniteSprite.SetActive(false);
            }
        }
        /// <summary>
        /// Stopping always resets the counter and raises 0, even when auto play was not shown as
        /// running.
        /// </summary>
        public void OnClickStopAutoPlay() //Action! Trigger by NGUI Button Action
        {
            if (SoundCtrl.Instance.SoundSwitch) {
                if (m_AutoPlayRoot.gameObject.activeSelf) { //Will Trigger sound once when stop auto play in the right way.
                    if (m_StopAutoPlaySound != null) {
                        m_StopAutoPlaySound.Play();
                    }
                }
            }

            ChangeAutoPlayStatus(0);

            if (Event_ClickSpinTimes != null) {
                Event_ClickSpinTimes(0);
            }
        }
    }
}
