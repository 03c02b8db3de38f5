/*
 * Drives one weapon card panel: its animator, its tier buttons and their cooldown display, with
 * the manager passed in through Init. A tier click passes a global click check, the clickable flag
 * and the in-progress toggle flag, then maps the button's array index to a WeaponCardLevel and
 * asks the manager to select the card. TriggerToggle plays the show or end animation and fades
 * every tier's text. StartCoolDown runs a coroutine that moves each tier's cooldown ratio from 1
 * to 0 and then raises Event_CoolDownFinish. StopCoolDown raises the same event when it cuts a
 * running cooldown short.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using ValriZo;

namespace JallaNia
{
    public class WeaponCardButton : MonoBehaviour, IPointerExitHandler, IPointerEnterHandler
    {
        [SerializeField]
        private RectTransform m_WeaponTierBtnRoot;

        [SerializeField]
        private RectTransform m_WeaponTierTextRoot;

        [SerializeField]
        private Button m_Btn;

        [SerializeField]
        private Image m_CoolDownImage;

        [SerializeField]
        private GameObject[] m_CoolDownHideObj;

        [SerializeField]
        private Animator m_Animator;

        [SerializeField]
        private Animator m_WeaponCardPanelAnimator;

        [SerializeField]
        private Vector2 From = new Vector2(400f, 0f);

        [SerializeField]
        private Vector2 To = new Vector2(0f, 0f);

        /// <summary>
        /// The array index is the WeaponCardLevel value: SetTierButtonData writes at (int)level and
        /// SelectTier reads the level back from the index.
        /// </summary>
        [SerializeField]
        private WeaponCardTierBtn[] m_TierBtns = new WeaponCardTierBtn[5];

        /// <summary>
        /// The default fade time, used whenever TriggerToggle is given a negative time.
        /// </summary>
        [SerializeField]
        private float m_fToggleTime = 0.2f;

        private ESkillType m_WeaponCardType = ESkillType.None;
        private bool m_bIsClickable = true;
        private bool m_bIsTween = false;
        private bool m_bIsMouseEnter = false;
        private bool m_bToShow;
        /// <summary>
        /// The coroutine handles are kept so a running coroutine can be stopped before a
        /// replacement starts.
        /// </summary>
        private Coroutine m_StateSwitchCoroutine = null;
        private Coroutine m_CoolDownCoroutine = null;
        public Action Event_CoolDownFinish;

        private WeaponCardManager m_SKCMgr;

        /// <summary>
        /// Clearing the delegate drops the subscribers' references when the panel is destroyed.
        /// </summary>
        private void OnDestroy()
        {
            Event_CoolDownFinish = null;
        }

        public void Init(WeaponCardManager skcMgr)
        {
            m_SKCMgr = skcMgr;
        }

        public void SetWeaponCardType(ESkillType skillType)
        {
            this.m_WeaponCardType = skillType;
        }

        public ESkillType GetWeaponCardType()
        {
            return m_WeaponCardType;
        }

        /// <summary>
        /// Returns null when the array is null, iLevel is at or past its length, or the slot is
        /// empty. Only the upper bound is checked, so iLevel is expected to be non-negative.
        /// </summary>
        public WeaponCardTierBtn GetTierButton(int iLevel)
        {
            if ((m_TierBtns != null) && (iLevel < m_TierBtns.Length) && (m_TierBtns[iLevel] != null))
            {
                return m_TierBtns[iLevel];
            }
            return null;
        }

        /// <summary>
        /// Uses the same checks as GetTierButton and returns 0 in place of a bet when the tier is
        /// not available.
        /// </summary>
        public double GetBet(int iLevel)
        {
            double Bet = 0;
            if ((m_TierBtns != null) && (iLevel < m_TierBtns.Length) && (m_TierBtns[iLevel] != null))
            {
                return m_TierBtns[iLevel].m_dBet;
            }
            return Bet;
        }

        /// <summary>
        /// For example, a level with value 2 fills slot 2 with that level's name, the count and the
        /// bet. A level past the array's end is ignored.
        /// </summary>
        public void SetTierButtonData(WeaponCardManager.WeaponCardLevel weaponCardLevel, int iCount, double dBet)
        {
            if (m_TierBtns != null && m_TierBtns.Length > (int)weaponCardLevel)
            {
                m_TierBtns[(int)weaponCardLevel].SetData(weaponCardLevel.ToString(), iCount, dBet);
            }
        }

        /// <summary>
        /// Nothing changes when no cooldown image is assigned. Otherwise clickable clears the
        /// overlay (fill 0) and not clickable covers it fully (fill 1).
        /// </summary>
        public void SetClickable(bool bEnable)
        {
            if (m_CoolDownImage != null)
            {
                if (bEnable)
                {
                    m_bIsClickable = true;
                    m_CoolDownImage.fillAmount = 0;
                }
                else
                {
                    m_bIsClickable = false;
                    m_CoolDownImage.fillAmount = 1;
                }
            }
        }

        public void OnClickBtn()
        {
			if (Global.Instance.IsCanClick() == false) {
				return;
			}
            if (!m_bIsClickable || m_bIsTween)
            {
                return;
            }
        }

        /// <summary>
        /// All three gates must pass before the tier is selected; a toggle in progress blocks
        /// clicks just as the cooldown state does.
        /// </summary>
        public void OnClickTierBtn(WeaponCardTierBtn skcBtn)
        {
			if (Global.Instance.IsCanClick() == false) {
				return;
			}
            if (!m_bIsClickable || m_bIsTween)
            {
                return;
            }
            SelectTier(skcBtn);
        }

        //-------------------------------
        // IPointerEnterHandler
        // IPointerExitHandler
        public void OnPointerEnter(PointerEventData eventData)
        {
            // Entering stops any pending delay coroutine; the handle is kept, and a later stop on
            // it has no effect.
            m_bIsMouseEnter = true;
            if (m_StateSwitchCoroutine != null)
            {
                StopCoroutine(m_StateSwitchCoroutine);
            }
        }

        public void OnPointerExit(PointerEventData eventData)
        {
            m_bIsMouseEnter = false;
            // Only while the panel is shown does leaving restart a 3-second delay coroutine, so
            // repeated exits leave just one pending.
            if (m_bToShow)
            {
                if (m_StateSwitchCoroutine != null)
                {
                    StopCoroutine(m_StateSwitchCoroutine);
                }
                m_StateSwitchCoroutine = StartCoroutine(DelaySwitchState());
            }
        }

        //--------------------------------------------------

        public void SetTierButtonsInteractable(bool bEnable)
        {
            for (int idx = 0; idx < m_TierBtns.Length; ++idx)
            {
                m_TierBtns[idx].SetInteractable(bEnable);
            }
        }

        public void ResetTierButtons()
        {
            for (int idx = 0; idx < m_TierBtns.Length; ++idx)
            {
                m_TierBtns[idx].m_bIsSelected = false;
            }
        }

        public void TriggerToggle(bool bIsShow, float fToggleTime = -1f)
        {
            // For example, TriggerToggle(true) fades the texts over m_fToggleTime, 0.2 seconds by
            // default.
            if (fToggleTime < 0f)
            {
                fToggleTime = m_fToggleTime;
            }
            m_bToShow = bIsShow;
            m_bIsTween = true;

            if (m_StateSwitchCoroutine != null)
            {
                StopCoroutine(m_StateSwitchCoroutine);
            }

            if (bIsShow)
            {
                m_WeaponCardPanelAnimator.Play("UI_WeaponCard_Show");
                if (AudioManager.Instance != null)
                {
                    AudioManager.Instance.PlayOneShot("01_weapon_open", 1f);
                }
            }
            else
            {
                // On hide, the manager is told the panel is closing before the end animation
                // plays; on show, the opening sound plays only if an AudioManager exists.
                m_SKCMgr.OnToggleFinish(this, false);
                m_WeaponCardPanelAnimator.Play("UI_WeaponCard_End");
            }
            if (m_TierBtns != null && m_TierBtns.Length > 0)
            {
                for (int idx = 0; idx < m_TierBtns.Length; ++idx)
                {
                    m_TierBtns[idx].FadeText(bIsShow, fToggleTime);
                }
            }
        }

        public void StartCoolDown(float fTime)
        {
            // Any running cooldown is stopped, so only one cooldown runs at a time and a new time
            // restarts it from full.
            if (m_CoolDownCoroutine != null)
            {
                StopCoroutine(m_CoolDownCoroutine);
            }
            // A coroutine can only start on an active object; when the panel is inactive, no
            // cooldown runs and the finish event is not raised.
            if (gameObject.activeInHierarchy)
            {
                m_CoolDownCoroutine = StartCoroutine(CoolDown(fTime));            
            }
        }

        public void StopCoolDown()
        {
            // This acts only while a cooldown is running; it then ends in the same state as a
            // natural finish, with ratio 0 and the finish event raised.
            if (m_CoolDownCoroutine != null)
            {
                StopCoroutine(m_CoolDownCoroutine);
                m_CoolDownCoroutine = null;
                SetTierButtonCoolDownRatio(0f);
                if (Event_CoolDownFinish != null)
                {
                    Event_CoolDownFinish.Invoke();
                }
            }
        }

        //-------------------------------------------------------
        // COROUTINES

        private IEnumerator DelaySwitchState(float delayTime = 3f)
        {
            yield return new WaitForSeconds(delayTime);
        }

        private IEnumerator CoolDown(float fCoolDownTime)
        {
            // The ratio comes from elapsed level time rather than a frame count, so its speed does
            // not depend on frame rate. With a 4-second cooldown and 1 second elapsed, the ratio
            // is 0.75.
            float timePassed = 0f;
            float fCoolDownStartTime = Time.timeSinceLevelLoad;
            float fRatio = 1f;
            SetTierButtonCoolDownRatio(1f);

            // A zero or negative time skips the loop, so the ratio goes straight from 1 to 0 and
            // the event fires right away.
            while (timePassed < fCoolDownTime)
            {
                yield return new WaitForEndOfFrame();
                timePassed = Time.timeSinceLevelLoad - fCoolDownStartTime;
                fRatio = 1 - (timePassed / fCoolDownTime);
                SetTierButtonCoolDownRatio(fRatio);
            }
            // The last pass in the loop can compute a ratio below 0, so the ratio is set to
            // exactly 0 afterwards.
            SetTierButtonCoolDownRatio(0f);

            if (Event_CoolDownFinish!= null)
            {
                Event_CoolDownFinish.Invoke();
            }

            // The handle is cleared after the finish, so a later StopCoolDown does nothing and
            // does not raise the event a second time.
            m_CoolDownCoroutine = null;
        }

        //-------------------------------------------------------
        // PRIVATE METHODS

        private void SetTierButtonCoolDownRatio(float fRatio)
        {
            if (m_TierBtns != null && m_TierBtns.Length > 0)
            {
                for (int idx = 0; idx < m_TierBtns.Length; ++idx)
                {
                    m_TierBtns[idx].SetCoolDownRatio(fRatio);
                }
            }
        }

        private void SetButtonObjects(bool bIsClickable)
        {
            if (m_CoolDownImage != null)
            {
                // Clickable hides the cooldown image and shows the hide-list objects and the
                // animator. Not clickable does the reverse.
                m_CoolDownImage.gameObject.SetActive(!bIsClickable);
            }
            if (m_CoolDownHideObj != null && m_CoolDownHideObj.Length > 0)
            {
                for (int idx = 0; idx < m_CoolDownHideObj.Length; ++idx)
                {
                    m_CoolDownHideObj[idx].SetActive(bIsClickable);
                }
            }
            if (m_Animator != null)
            {
                m_Animator.enabled = bIsClickable;
            }
        }

        private void TriggerToggle()
        {
        }

        private void SelectTier(WeaponCardTierBtn skcBtn = null)
        {
            if (skcBtn != null && m_SKCMgr != null)
            {
                // IndexOf returns -1 for a button that is not in the array. The index is used only
                // when it is a defined WeaponCardLevel value, and the manager then receives the
                // button itself.
                int iCardTier = Array.IndexOf(m_TierBtns, skcBtn);
                if (Enum.IsDefined(typeof(WeaponCardManager.WeaponCardLevel), iCardTier))
                {
                    string _level = ((WeaponCardManager.WeaponCardLevel)iCardTier).ToString();
                    m_SKCMgr.SelectWeaponCard(m_WeaponCardType, skcBtn);
                }
            }
        }
    }
}
