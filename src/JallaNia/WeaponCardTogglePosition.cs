/*
 * Shows and hides the weapon card panel by playing states on its animator. A click toggles the
 * panel, subject to a global click permission. While the panel is shown, moving the pointer out
 * schedules an automatic hide after 3 seconds, and moving it back in cancels that timer. The panel
 * text is turned on by an animation event rather than directly, so it appears only partway through
 * the show animation.
 */
using UnityEngine;
using UnityEngine.UI;
using ALLAVEX;
using ValriZo;
using DG.Tweening;
using System.Collections;

namespace JallaNia
{
    public class WeaponCardTogglePosition : MonoBehaviour
    {
        [SerializeField]
        private float               m_fToggleTime       = 0.2f;

        [SerializeField]
        private Animator            m_WeaponCardPanelAnimator;
        [SerializeField]
        private GameObject          m_BackGroundBtn;
        [SerializeField]
        private GameObject          m_WeaponCardText;


        /// <summary>
        /// The requested visibility. Toggles invert it, and the animation event mirrors it onto the
        /// text object.
        /// </summary>
        private bool                m_bToShow;
        private bool                m_bIsTween;
        


        Coroutine                   m_StateSwitchCoroutine;
        WeaponCardManager           m_SKCMgr;

        bool                        m_bIsMouseEnter;
        /// <summary>
        /// Entering stops any pending auto-hide, so the panel stays open while the pointer is over
        /// it.
        /// </summary>
        public void                 OnPointerEnter       (UnityEngine.EventSystems.PointerEventData eventData)
        {
            m_bIsMouseEnter = true;

            if (m_StateSwitchCoroutine != null)
                StopCoroutine(m_StateSwitchCoroutine);
        }
        /// <summary>
        /// The timer is restarted on each exit, so only the last exit counts. Nothing is scheduled
        /// when the panel is already hidden.
        /// </summary>
        public void                 OnPointerExit        (UnityEngine.EventSystems.PointerEventData eventData)
        {
            m_bIsMouseEnter = false;

            if (m_bToShow == true)
            {
                if (m_StateSwitchCoroutine != null)
                    StopCoroutine(m_StateSwitchCoroutine);

                m_StateSwitchCoroutine = StartCoroutine(DelaySwitchState(3));
            }
        }
        /// <summary>
        /// This calls the parameterless toggle, which inverts whatever state is current when the
        /// delay ends, not the state at scheduling time.
        /// </summary>
        IEnumerator                 DelaySwitchState     (float delayTime = 3)
        {
            yield return new WaitForSeconds(delayTime);

            TriggerToggle();
        }


        [SerializeField]
        private Animator            m_Animator;
        [SerializeField]
        private Image               m_CoolDownImage;
        [SerializeField]
        private GameObject[]        m_CoolDownHideObj;

        protected AnimationEvents	m_AniEvents;
		protected bool				m_IsAddEventInAnimation;

		/// <summary>
		/// The AnimationEvents lookup also checks this object itself. One is added here only if
		/// none exists.
		/// </summary>
		void Start()
		{
            m_AniEvents = GetComponentInChildren<AnimationEvents>();

            if (m_AniEvents == null)
                m_AniEvents = gameObject.AddComponent<AnimationEvents>();
			
			
			if (m_IsAddEventInAnimation == false)
				m_IsAddEventInAnimation = true;
		}


        public  bool                GetShowState
        {
            get { return m_bToShow; }
        }
        bool                        m_bIsClickable      = true;
        /// <summary>
        /// Both the global click permission and the local clickable flag must allow the click
        /// before the panel toggles.
        /// </summary>
        public  void                OnClickBtn()
        {
            if(!Global.Instance.IsCanClick())
                return;            
            if (m_bIsClickable == false)
                return;

            TriggerToggle();
        }
        private void                TriggerToggle        ()
        {
            TriggerToggle(!m_bToShow);
        }
        /// <summary>
        /// A negative time falls back to the serialized toggle time. Any pending auto-hide is
        /// cancelled so it cannot flip the state right after an explicit toggle. Hiding turns off
        /// the background button and the text at once, before the end animation plays.
        /// </summary>
        public void                 TriggerToggle        (bool bIsShow, float fToggleTime = -1)
        {
            if (fToggleTime < 0)
				fToggleTime = m_fToggleTime;

            m_bToShow       = bIsShow;
            m_bIsTween      = true;

            if (m_StateSwitchCoroutine != null)
                StopCoroutine(m_StateSwitchCoroutine);

            if (bIsShow == true)
            {
                m_WeaponCardPanelAnimator.Play("UI_WeaponCard_Show");
                m_BackGroundBtn.SetActive(true);
                
				if(AudioManager.Instance != null)
				{
					AudioManager.Instance.PlayOneShot("01_weapon_open", 1);
				}
            }
            else
            {
                m_BackGroundBtn.SetActive(false);
                m_WeaponCardText.SetActive(false);

                m_WeaponCardPanelAnimator.Play("UI_WeaponCard_End");
            }
        }


		
        /////////////////////////////< Animation Event >/////////////////////////////
		public void                 OnAnimationEvent     ()
		{
            // Called from the animation. It mirrors m_bToShow, so the text appears during the show
            // animation and stays off when hiding.
            m_WeaponCardText.SetActive(m_bToShow);
		}



        /// <summary>
        /// When not clickable, this shows the cooldown image, hides each listed object and stops
        /// m_Animator. Clickable reverses all three.
        /// </summary>
        private void                SetButtonObjects     (bool bIsClickable)
        {
            if (m_CoolDownImage != null)
                m_CoolDownImage.gameObject.SetActive(!bIsClickable);

            if (m_CoolDownHideObj != null  &&  m_CoolDownHideObj.Length > 0)
            {
                for (int i = 0; i < m_CoolDownHideObj.Length; i++)
                    m_CoolDownHideObj[i].SetActive(bIsClickable);
            }

            if (m_Animator != null)
                m_Animator.enabled = bIsClickable;
        }
    }
}
