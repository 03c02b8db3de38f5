/*
 * Drives the drill weapon card panel for one seat, for either the local player or another player,
 * in response to JSON commands that Init registers in m_WeaponCardUIActions. ShowUI opens the
 * panel and starts the Animator. Animation key events then call back into the show, bet-update and
 * hide steps, and without an Animator the same steps are called directly. CountDownStart arms one
 * shot and a timer that closes the card if the player does not act; shooting, closing and cooldown
 * update button state and raise the public events. A close completes only once both the hide
 * animation and the declare have finished, tracked by two flags that CheckFinish checks and
 * clears, after which a queued bet reset may reopen the panel.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using ValriZo;

namespace JallaNia
{
    public class WeaponCardUI_Drill : WeaponCardPlayerUI
    {
        /// <summary>
        /// Events for listeners outside this panel; OnDestroy clears all five. OnDrillSet gets the
        /// use count each time the local player's panel is shown, and OnDrillFinish fires at the
        /// end of a close unless a queued bet reset reopens the panel instead.
        /// </summary>
        public System.Action<ESkillType, int> OnDrillSet;
        public System.Action OnDrillShoot;
        public System.Action OnDrillClose;
        public System.Action OnDrillCoolDownFinish;
        public System.Action<ESkillType> OnDrillFinish;

        [SerializeField]
        private WeaponCardUsePage m_UsePage;
        [SerializeField]
        private Animator m_Animator;
        [SerializeField]
        private GameObject m_GlowCircleObj;
        [SerializeField]
        private GameObject m_BetButtonRoot;
        [SerializeField]
        private GameObject m_BetText;
        [SerializeField]
        private Button m_BtnShoot;
        [SerializeField]
        private Button m_BtnClose;
        [SerializeField]
        private Image m_BtnCloseImg;
        [SerializeField]
        private Image m_CoolDownImg;
        [SerializeField]
        private GameObject m_FireImageRoot;
        [SerializeField]
        private GameObject m_DrillCardTextRoot;
        [SerializeField]
        private Text m_DrillCardCountText;
        /// <summary>
        /// Level badge images; SetWeaponCardLevel shows only the one whose index matches the
        /// current level.
        /// </summary>
        [SerializeField]
        private GameObject[] m_LevelImgs;

        /// <summary>
        /// Shown only on the local player's panel, while m_OtherPlayerObjects are shown only on
        /// other players' panels; ShowUI switches both sets.
        /// </summary>
        [SerializeField]
        private GameObject[] m_SelfObjects;
        [SerializeField]
        private GameObject[] m_OtherPlayerObjects;
        [SerializeField]
        private Image m_SelfBtnImg;
        [SerializeField]
        private Text m_SelfBetText;
        [SerializeField]
        private Text m_SelfUseCountTtext;
        [SerializeField]
        private Text m_OtherPlayerBetText;
        [SerializeField]
        private Text m_OtherPlayerUseCountText;

        /// <summary>
        /// Peak scale of the self bet text in UpdateBetValue's tween, which runs from 1 toward this
        /// value over m_TextScaleTime seconds, eased by m_TextScaleCurve.
        /// </summary>
        [SerializeField]
        private float m_fMaxTextScale = 1.5f;
        [SerializeField]
        private float m_TextScaleTime = 0.3f;
        [SerializeField]
        private AnimationCurve m_TextScaleCurve;
        private Text[] m_DrillCardTexts;
        private Button[] m_BetBtns;
        private Image[] m_FireImgMultLan;
        /// <summary>
        /// Set in Init to the Animator's GameObject; it is the panel root that ShowUI activates and
        /// the hide paths deactivate. Stays null when no Animator is assigned.
        /// </summary>
        private GameObject m_UIRoot;
        private ALLAVEX.AnimationEvents m_AnimationEvents;
        private double m_dBet;
        private SkillSystem m_skillSystem;
        /// <summary>
        /// A bet-reset payload waiting to be applied: ResetBet stores it before closing, and
        /// CheckFinish applies it and reopens the panel once the close completes.
        /// </summary>
        private JSON m_resetBetJSON;
        private bool m_bIsPlayerSelf;
        /// <summary>
        /// Level string passed to the drill and to GetWeaponCardLevel; replaced by Level in ShowUI
        /// or by sLevel in SetData.
        /// </summary>
        private string m_sLevel = "S";
        /// <summary>
        /// Seat this panel shows; -1 until ShowUI gets a Seat, and OnLeaveTable reacts only to a
        /// matching seat.
        /// </summary>
        private int m_iSeat = -1;
        private int m_iUseCount = 1;
        private float m_fCoolDownStartTime;
        private Coroutine m_CoolDownCoroutine;
        /// <summary>
        /// Countdown in seconds used when CountDownStart's payload has no fCountDownTime.
        /// </summary>
        private const float m_fCountDownTime = 30.0f;
        private Coroutine m_CountDownCoroutine;
        /// <summary>
        /// False until UpdateBetValue runs; while false, BetToString shows the local player's bet
        /// at a use count of 1.
        /// </summary>
        private bool m_bIsBaseAwardSet;
        /// <summary>
        /// Set by CountDownStart and cleared by the first shot, so each countdown allows one shot.
        /// </summary>
        private bool m_bIsReadyToShoot;
        /// <summary>
        /// m_bIsUIHide and m_bIsDeclareFinish are the two halves of a close; CheckFinish acts only
        /// when both are true and then resets both.
        /// </summary>
        private bool m_bIsUIHide;
        private bool m_bIsDeclareFinish;
        private GameSystem m_GameSystem;

        /// <summary>
        /// Undoes what Init and the timers set up: event subscribers, both running coroutines, the
        /// seat-leave subscription and the listeners on every animation key event.
        /// </summary>
        private void OnDestroy()
        {
            OnDrillSet = null;
            OnDrillShoot = null;
            OnDrillClose = null;
            OnDrillCoolDownFinish = null;
            OnDrillFinish = null;

            if (m_CoolDownCoroutine != null)
            {
                StopCoroutine(m_CoolDownCoroutine);
            }
            if(m_CountDownCoroutine != null)
            {
                StopCoroutine(m_CountDownCoroutine);
            }

            if (m_GameSystem != null)
            {
                m_GameSystem.OnLeaveTableAction -= OnLeaveTable;
            }

            if (m_AnimationEvents != null)
            {
                for (int i = 0; i < m_AnimationEvents.AnimationCenter.Count; i++)
                {
                    m_AnimationEvents.AnimationCenter[i].RemoveAllListeners();
                }
            }
        }

        /// <summary>
        /// Handler for the shoot button. It works only after CountDownStart has armed it and while
        /// a skill model is held (HideDeclareBoard clears it), and it disarms first so repeated
        /// clicks give one shot. The controls are then greyed until StartCoolDown makes them
        /// clickable again.
        /// </summary>
        public void OnUIButtonShoot()
        {
            if (m_SkillModel != null && m_bIsReadyToShoot)
            {
                m_bIsReadyToShoot = false;
                Skc_SkillDrill drill = m_SkillModel as Skc_SkillDrill;
                if(drill != null)
                {
                    // The second argument is true while the player still has weapon cards left.
                    drill.PlayerShoot(m_sLevel, m_PlayerUICtrl.GetWeaponCardCount() > 0, m_iUseCount);
                }
                SetUIClickable(false);
                if (OnDrillShoot != null)
                {
                    OnDrillShoot();
                }

                if (AudioManager.Instance != null)
                {
                    AudioManager.Instance.PlayOneShot("03_weapon_Laser", 1.0f);
                }
            }
        }

        /// <summary>
        /// Handler for the close button, also reached when the countdown runs out. It tells the
        /// drill object to switch weapon with zero values, stops the countdown and its system
        /// message, then runs the normal close.
        /// </summary>
        public void OnUIButtonClose()
        {
            if (m_skillSystem != null && m_skillSystem.getSkcDrillObject() != null)
            {
                m_skillSystem.getSkcDrillObject().SendSwitchWeapon(m_sLevel, 0, 0);
            }

            CountDownEnd(null);
            Close(null);
            m_bIsBaseAwardSet = false;
        }

        /// <summary>
        /// Registers each JSON command handler in the base class's action table, then caches scene
        /// references. The Init entry resolves to the Init(JSON) overload below, since every
        /// registered handler takes a JSON argument.
        /// </summary>
        protected override void Init()
        {
            m_WeaponCardUIActions.Add(WeaponCardUIAction.Init, Init);
            m_WeaponCardUIActions.Add(WeaponCardUIAction.SetData, SetData);
            m_WeaponCardUIActions.Add(WeaponCardUIAction.SetClickable, SetUIClickable);
            m_WeaponCardUIActions.Add(WeaponCardUIAction.CloseUI, Close);
            m_WeaponCardUIActions.Add(WeaponCardUIAction.ShowUI, ShowUI);
            m_WeaponCardUIActions.Add(WeaponCardUIAction.DisplayUseCount, DisplayUseCount);
            m_WeaponCardUIActions.Add(WeaponCardUIAction.ResetBet, ResetBet);
            m_WeaponCardUIActions.Add(WeaponCardUIAction.CountDownStart, CountDownStart);
            m_WeaponCardUIActions.Add(WeaponCardUIAction.CountDownEnd, CountDownEnd);
            m_WeaponCardUIActions.Add(WeaponCardUIAction.HideDeclareBoard, HideDeclareBoard);
            m_WeaponCardUIActions.Add(WeaponCardUIAction.DeclareFinish, DeclareFinish);
            m_WeaponCardUIActions.Add(WeaponCardUIAction.StartCoolDown, StartCoolDown);

            m_skillSystem = GameClient.Instance.getSkillSystem();
            m_GameSystem = GameClient.Instance.getGameSystem();
            if(m_GameSystem != null)
            {
                // Removed again in OnDestroy.
                m_GameSystem.OnLeaveTableAction += OnLeaveTable;
            }

            // The Animator's GameObject doubles as the panel root and starts hidden until ShowUI.
            if(m_Animator != null)
            {
                m_UIRoot = m_Animator.gameObject;
                m_UIRoot.SetActive(false);
            }
            if(m_DrillCardTextRoot != null)
            {
                // Inactive children are included because the text root is hidden right after;
                // SetUIClickable later fades these texts.
                m_DrillCardTexts = m_DrillCardTextRoot.GetComponentsInChildren<Text>(true);
                m_DrillCardTextRoot.SetActive(false);
            }
            if(m_BetButtonRoot != null)
            {
                m_BetBtns = m_BetButtonRoot.GetComponentsInChildren<Button>(true);
            }
            if(m_FireImageRoot != null)
            {
                m_FireImgMultLan = m_FireImageRoot.GetComponentsInChildren<Image>(true);
            }

            // When an Animator is used, these handlers are reached through its key events; without
            // one, ShowUI, DisplayUseCount and Close call the show-end, bet-update and hide-end
            // steps directly.
            m_AnimationEvents = GetComponentInChildren<ALLAVEX.AnimationEvents>(true);
            if (m_AnimationEvents != null)
            {
                m_AnimationEvents.AddKeyEvent(OnAnimationTextShow);
                m_AnimationEvents.AddKeyEvent(OnAnimationShowEnd);
                m_AnimationEvents.AddKeyEvent(OnAnimationTextHide);
                m_AnimationEvents.AddKeyEvent(OnAnimationHideEnd);
                m_AnimationEvents.AddKeyEvent(UpdateBetValue);
            }
        }

        /// <summary>
        /// Until the base award is set, the local player's bet is formatted as a single use.
        /// Example: dBet 50 with use count 4 is passed on as (50, 1) before UpdateBetValue runs and
        /// as (50, 4) after it; other players' bets keep their use count.
        /// </summary>
        protected override string BetToString(double dBet, int iUseCount = 1)
        {
            if (!m_bIsBaseAwardSet && m_bIsPlayerSelf)
            {
                iUseCount = 1;
            }
            return base.BetToString(dBet, iUseCount);
        }

        /// <summary>
        /// Handler for the Init command; tells the player UI controller to set up the drill card.
        /// </summary>
        private void Init(JSON data)
        {
            if(m_PlayerUICtrl != null)
            {
                m_PlayerUICtrl.InitWeaponCard(ESkillType.Ts_skc_drill);
            }
        }

        /// <summary>
        /// Applies a payload with optional sLevel, iUse, dBet, sCount and bShowText; missing keys
        /// keep earlier values. The bet and use count go to the self or other-player texts
        /// according to the flag ShowUI sets, so which texts update depends on the last ShowUI
        /// payload.
        /// </summary>
        private void SetData(JSON data)
        {
            if(data != null)
            {
                if(data.fields.ContainsKey("sLevel"))
                {
                    m_sLevel = data.ToString("sLevel");
                }
                if (data.fields.ContainsKey("iUse"))
                {
                    m_iUseCount = data.ToInt("iUse");
                }
                if (data.fields.ContainsKey("dBet"))
                {
                    m_dBet = data.ToDouble("dBet");
                }
                SetWeaponCardLevel(m_sLevel);

                if(m_bIsPlayerSelf)
                {
                    if (m_SelfBetText != null)
                    {
                        m_SelfBetText.text = BetToString(m_dBet, m_iUseCount);
                    }
                    if(m_SelfUseCountTtext != null)
                    {
                        m_SelfUseCountTtext.text = m_iUseCount.ToString();
                    }
                }
                else
                {
                    if (m_OtherPlayerBetText != null)
                    {
                        m_OtherPlayerBetText.text = BetToString(m_dBet, m_iUseCount);
                    }
                    if (m_OtherPlayerUseCountText != null)
                    {
                        m_OtherPlayerUseCountText.text = m_iUseCount.ToString();
                    }
                }

				// The card count is shown only to the local player, and only when sCount is
				// present; other players' panels have it cleared.
				if(m_DrillCardCountText != null)
				{
					if(m_bIsPlayerSelf)
					{
						if(data.fields.ContainsKey("sCount"))
						{
							m_DrillCardCountText.text = data.ToString("sCount");
						}
					}
					else
					{
						m_DrillCardCountText.text = string.Empty;
					}
				}

                if (data.fields.ContainsKey("bShowText") && m_DrillCardTextRoot != null)
                {
                    m_DrillCardTextRoot.SetActive(data.ToBoolean("bShowText"));
                }
            }
        }

        /// <summary>
        /// Starts the bet update: with an Animator it sets IsUpdate and the animation's key event
        /// later calls UpdateBetValue, and without one it updates at once. The null default lets it
        /// be called both directly and as a JSON command.
        /// </summary>
        private void DisplayUseCount(JSON data = null)
        {
            if(m_Animator != null)
            {
                m_Animator.SetBool("IsUpdate", true);
            }
            else
            {
                UpdateBetValue();
            }
        }

        /// <summary>
        /// Tells the drill model the use count, marks the base award as set so BetToString stops
        /// forcing one use, redraws the self bet text with the full count, pulses its scale and
        /// re-enables the buttons that ShowUI disabled on first open.
        /// </summary>
        private void UpdateBetValue()
        {
            if (m_SkillModel != null)
            {
                Skc_SkillDrill drill = m_SkillModel as Skc_SkillDrill;
                if (drill != null)
                {
                    drill.UpdateBaseAward(m_iUseCount);
                }
            }

            m_bIsBaseAwardSet = true;
            m_SelfBetText.text = BetToString(m_dBet, m_iUseCount);
            Transform textTrans = m_SelfBetText.transform;
            // The setter writes the same factor to all three axes; with the defaults 1.5 and 0.3
            // the tween runs from 1 toward 1.5 over 0.3 seconds.
            DOTween.To((float _s) =>
            {
                textTrans.localScale = Vector3.one * _s;
            }, 1f, m_fMaxTextScale, m_TextScaleTime)
            .SetEase(m_TextScaleCurve);
            SetUIButtonsEnable(true);
        }

        private void SetUIClickable(JSON data)
        {
            SetUIClickable(data.ToBoolean("bIsClickable"));
        }

        /// <summary>
        /// Greys or restores the local player's controls; other players' panels are left unchanged.
        /// This changes only interactable state and colours, apart from SetUIButtonsEnable, which
        /// toggles the Button components themselves.
        /// </summary>
        private void SetUIClickable(bool bIsClickable)
        {
            if (!m_bIsPlayerSelf)
            {
                return;
            }

            Color color = bIsClickable ? Color.white : Color.gray;
            if (m_BtnShoot != null)
            {
                m_BtnShoot.interactable = bIsClickable;
                if(m_SelfBtnImg != null)
                {
                    // The button images copy the Button's own normal or disabled tint so the look
                    // matches the interactable state.
                    m_SelfBtnImg.color = bIsClickable ? m_BtnShoot.colors.normalColor : m_BtnShoot.colors.disabledColor;
                }
            }
            if (m_BtnClose != null)
            {
                m_BtnClose.interactable = bIsClickable;
                if (m_BtnCloseImg != null)
                {
                    m_BtnCloseImg.color = bIsClickable ? m_BtnClose.colors.normalColor : m_BtnClose.colors.disabledColor;
                }
            }
            if(m_FireImgMultLan != null && m_FireImgMultLan.Length > 0)
            {
                for(int i = 0; i < m_FireImgMultLan.Length; i++)
                {
                    m_FireImgMultLan[i].color = color;
                }
            }
            if(m_DrillCardTexts != null && m_DrillCardTexts.Length > 0)
            {
                // Drill card texts keep their colour and only change alpha: 1 when clickable, 0.5
                // when not.
                float fAlpha = bIsClickable ? 1.0f : 0.5f;
                for (int i = 0; i < m_DrillCardTexts.Length; i++)
                {
                    Color textColor = m_DrillCardTexts[i].color;
                    textColor.a = fAlpha;
                    m_DrillCardTexts[i].color = textColor;
                }
            }
        }

        /// <summary>
        /// Arms the shot and starts the timer that closes the card when it runs out. The duration
        /// comes from fCountDownTime or the 30-second default and is also given to SystemMsgManager
        /// with the countdown message; any earlier timer is stopped first so only one runs.
        /// </summary>
        private void CountDownStart(JSON data)
        {
            float fCountDownTime = m_fCountDownTime;
            if(data != null && data.fields.ContainsKey("fCountDownTime"))
            {
                fCountDownTime = data.ToFloat("fCountDownTime");
            }
            SystemMsgManager.Instance.SetSkillCardStayTime(fCountDownTime);
            SystemMsgManager.Instance.UpdateSystemMsg("Skill_Card_Count_Down", ESystemMsgType.SkillCardMsg);
            if(m_CountDownCoroutine != null)
            {
                StopCoroutine(m_CountDownCoroutine);
            }
            m_CountDownCoroutine = StartCoroutine(CountDown(fCountDownTime));
            m_bIsReadyToShoot = true;
        }

        /// <summary>
        /// Stops the countdown timer and, if the skill card message is still the current system
        /// message, times it out after fDelay seconds, which is 0 without a payload.
        /// </summary>
        private void CountDownEnd(JSON data)
        {
            float fDelay = 0.0f;
            if (data != null && data.fields.ContainsKey("fDelay"))
            {
                fDelay = data.ToFloat("fDelay");
            }
            if (SystemMsgManager.Instance.GetMsgType() == ESystemMsgType.SkillCardMsg)
            {
                SystemMsgManager.Instance.OnShowTimeOut(fDelay);
            }
            if(m_CountDownCoroutine != null)
            {
                StopCoroutine(m_CountDownCoroutine);
            }
        }

        /// <summary>
        /// Waits the full time and then closes as if the close button were pressed; CountDownEnd
        /// stops it before that when the card ends another way.
        /// </summary>
        private IEnumerator CountDown(float fTime)
        {
            yield return new WaitForSeconds(fTime);
            OnUIButtonClose();
        }

        /// <summary>
        /// The normal path sets IsEnd and lets the hide animation's key event finish the close.
        /// With no Animator, or when bIsErrorClose is true, the hide end runs directly, and an
        /// error close first marks the declare as finished so CheckFinish can complete without a
        /// DeclareFinish command. Use count, bet and base-award flag are reset after the close is
        /// started.
        /// </summary>
        private void Close(JSON data)
        {
            bool bIsErrorClose = false;
            if(data != null && data.fields.ContainsKey("bIsErrorClose"))
            {
                bIsErrorClose = data.ToBoolean("bIsErrorClose");
            }

            // Brings back the table's bet button for the local player; the show-end step hid it.
            if (m_PlayerUICtrl != null && m_bIsPlayerSelf)
            {
                m_PlayerUICtrl.BetBtnSetActive(true);
            }

            SetUIClickable(false);
            if(m_bIsPlayerSelf)
            {
                SetUIButtonsEnable(false);
                if (OnDrillClose != null)
                {
                    OnDrillClose();
                }
            }
            if(m_Animator != null && !bIsErrorClose)
            {
                m_Animator.SetBool("IsEnd", true);
            }
            else
            {
                if(bIsErrorClose)
                {
                    DeclareFinish(null);
                }
                OnAnimationHideEnd();
            }
            m_iUseCount = 1;
            m_dBet = 0;
            m_bIsBaseAwardSet = false;
        }

        private void OnAnimationTextHide()
        {
            if (m_DrillCardTextRoot != null)
            {
                m_DrillCardTextRoot.SetActive(false);
            }
        }

        /// <summary>
        /// End of the hide: deactivates the panel and the card text, shows the bet text again, and
        /// clears the three Animator flags so the next ShowUI counts as a first open and replays
        /// the show animation. The local player's buttons are enabled again first. It then records
        /// that the UI is hidden and checks whether the close can finish.
        /// </summary>
        private void OnAnimationHideEnd()
        {
            if(m_bIsPlayerSelf)
            {
                SetUIButtonsEnable(true);
                if (m_BetText != null)
                {
                    m_BetText.SetActive(true);
                }
                if (m_UIRoot != null)
                {
                    m_UIRoot.SetActive(false);
                }
                OnAnimationTextHide();
            }
            else
            {
                if (m_BetText != null)
                {
                    m_BetText.SetActive(true);
                }
                if (m_UIRoot != null)
                {
                    m_UIRoot.SetActive(false);
                }
                OnAnimationTextHide();
            }

            if (m_Animator != null)
            {
                m_Animator.SetBool("IsStart", false);
                m_Animator.SetBool("IsEnd", false);
                m_Animator.SetBool("IsUpdate", false);
            }
            m_bIsUIHide = true;
            CheckFinish();
        }

        /// <summary>
        /// For the local player the new bet is queued, the panel closes, and the bet button that
        /// Close showed is hidden again; CheckFinish later applies the queued data and reopens.
        /// Other players' panels take the new values in place.
        /// </summary>
        private void ResetBet(JSON data)
        {
            if(m_bIsPlayerSelf)
            {
                m_resetBetJSON = data;
                Close(null);
                if (m_PlayerUICtrl != null && m_bIsPlayerSelf)
                {
                    m_PlayerUICtrl.BetBtnSetActive(false);
                }
            }
            else
            {
                SetData(data);
            }
        }

        /// <summary>
        /// Opens the panel. A payload sets the self flag, level, seat and use count and turns the
        /// glow on; a null payload, as CheckFinish uses when reopening after a bet reset, turns the
        /// glow off and keeps the stored values.
        /// </summary>
        private void ShowUI(JSON data)
        {
            if (data != null)
            {
                if (data.fields.ContainsKey("IsPlayerSelf"))
                {
                    m_bIsPlayerSelf = data.ToBoolean("IsPlayerSelf");
                }
                if (data.fields.ContainsKey("Level"))
                {
                    m_sLevel = data.ToString("Level");
                }
                if (data.fields.ContainsKey("Seat"))
                {
                    m_iSeat = data.ToInt("Seat");
                }
                if (data.fields.ContainsKey("Use"))
                {
                    m_iUseCount = data.ToInt("Use");
                }

                SetWeaponCardLevel(m_sLevel);

                if (m_GlowCircleObj != null && !m_GlowCircleObj.activeSelf)
                {
                    m_GlowCircleObj.SetActive(true);
                }
            }
            else
            {
                if(m_GlowCircleObj != null && m_GlowCircleObj.activeSelf)
				{
					m_GlowCircleObj.SetActive(false);
				}
            }

            if (m_UIRoot != null)
            {
                m_UIRoot.SetActive(true);
            }
            if(m_DrillCardTextRoot != null)
            {
                m_DrillCardTextRoot.SetActive(false);
            }
            if (m_BetText != null)
            {
                m_BetText.SetActive(false);
            }

            // IsStart stays true while the panel is open, so a repeat ShowUI does not restart the
            // show animation or disable the buttons again.
            bool bIsNotFirstTime = m_Animator != null && m_Animator.GetBool("IsStart") ? true : false;
            if(m_Animator == null)
            {
                bIsNotFirstTime = true; //此方法等同於判定是否真的有要開啟鑽頭卡
            }

            if (m_SelfObjects != null && m_SelfObjects.Length > 0)
            {
                for (int i = 0; i < m_SelfObjects.Length; i++)
                {
                    m_SelfObjects[i].SetActive(m_bIsPlayerSelf);
                }
            }
            if (m_OtherPlayerObjects != null && m_OtherPlayerObjects.Length > 0)
            {
                for (int i = 0; i < m_OtherPlayerObjects.Length; i++)
                {
                    m_OtherPlayerObjects[i].SetActive(!m_bIsPlayerSelf);
                }
            }
            if (m_bIsPlayerSelf)
            {
                if (!bIsNotFirstTime)
                {
                    SetUIButtonsEnable(false);
                }
                if (OnDrillSet != null)
                {
                    OnDrillSet(ESkillType.Ts_skc_drill, m_iUseCount);
                }
            }
            else
            {
                SetUIButtonsEnable(false);
                if (m_PlayerUICtrl != null)
                {
                    if (m_OtherPlayerBetText != null)
                    {
                        m_OtherPlayerBetText.text = BetToString(m_PlayerUICtrl.GetWeaponCardBet(ESkillType.Ts_skc_drill, m_sLevel), m_iUseCount);
                    }
                    if (m_OtherPlayerUseCountText != null)
                    {
                        m_OtherPlayerUseCountText.text = m_iUseCount.ToString();
                    }
                }
            }
            // On a fresh open by the local player the countdown message is timed out at once, but
            // it is kept while a queued bet reset reopens the panel, because m_resetBetJSON is
            // cleared only after this ShowUI call returns.
            if(m_bIsPlayerSelf && m_resetBetJSON == null)
            {
                if(SystemMsgManager.Instance.GetMsgType() == ESystemMsgType.SkillCardMsg)
                {
                    SystemMsgManager.Instance.OnShowTimeOut(0);
                }
            }
            if (m_Animator != null)
            {
                if (!bIsNotFirstTime)
                {
                    m_Animator.SetBool("IsStart", true);
                }
            }
            else
            {
                OnAnimationShowEnd();
            }
        }

        private void OnAnimationTextShow()
        {
            if(m_DrillCardTextRoot != null)
            {
                m_DrillCardTextRoot.SetActive(true);
            }
        }

        /// <summary>
        /// End of the show: hides the table's bet button for the local player, shows the card text,
        /// then starts the bet update unless m_UsePage exists and its DisplayUseCount returns true.
        /// Other players' panels only get their buttons enabled.
        /// </summary>
        private void OnAnimationShowEnd()
        {
            if (m_PlayerUICtrl != null && m_bIsPlayerSelf)
            {
                m_PlayerUICtrl.BetBtnSetActive(false);
            }

            OnAnimationTextShow();

            if (m_bIsPlayerSelf)
            {
                if (m_UsePage == null || !m_UsePage.DisplayUseCount())
                {
                    DisplayUseCount();
                }
            }
            else
            {
                SetUIButtonsEnable(true);
            }
        }

        /// <summary>
        /// Turns the Shoot, Close and bet Button components on or off, apart from the interactable
        /// state and colours set by SetUIClickable, and unlike SetUIClickable it applies to other
        /// players' panels too.
        /// </summary>
        private void SetUIButtonsEnable(bool bEnable)
        {
            m_BtnShoot.enabled = bEnable;
            m_BtnClose.enabled = bEnable;
            if(m_BetBtns != null && m_BetBtns.Length > 0)
            {
                for(int i = 0; i < m_BetBtns.Length; i++)
                {
                    m_BetBtns[i].enabled = bEnable;
                }
            }
        }

        /// <summary>
        /// Starts a cooldown after a shot: the controls look clickable again but their components
        /// stay off until CoolDown finishes. fCoolDown defaults to 0, which ends the cooldown
        /// within this call. The start time is stored so CoolDown measures elapsed time from it.
        /// </summary>
        private void StartCoolDown(JSON data)
        {
            SetUIButtonsEnable(false);
            SetUIClickable(true);
            float fCoolDown = 0.0f;
            if (data.fields.ContainsKey("fCoolDown"))
            {
                fCoolDown = data.ToFloat("fCoolDown");
            }
            m_fCoolDownStartTime = Time.timeSinceLevelLoad;
            if (m_CoolDownImg != null)
            {
                m_CoolDownImg.fillAmount = 1.0f;
            }
            if(m_CoolDownCoroutine != null)
            {
                StopCoroutine(m_CoolDownCoroutine);
            }
            m_CoolDownCoroutine = StartCoroutine(CoolDown(fCoolDown));
        }

        /// <summary>
        /// Drains the fill from 1 to 0 by time since StartCoolDown. Example: with fTime 4, the fill
        /// is 0.75 at 1 second and 0.25 at 3 seconds. Once elapsed time reaches fTime the fill is
        /// set to 0, the buttons are enabled and OnDrillCoolDownFinish fires.
        /// </summary>
        private IEnumerator CoolDown(float fTime)
        {
            float fTimePassed = 0.0f;
            while (fTimePassed < fTime)
            {
                fTimePassed = Time.timeSinceLevelLoad - m_fCoolDownStartTime;
                if(m_CoolDownImg != null)
                {
                    m_CoolDownImg.fillAmount = 1.0f - fTimePassed / fTime;
                }
                yield return new WaitForEndOfFrame();
            }
            if(m_CoolDownImg != null)
            {
                m_CoolDownImg.fillAmount = 0;
            }
            SetUIButtonsEnable(true);
            if(OnDrillCoolDownFinish != null)
            {
                OnDrillCoolDownFinish();
            }
        }

        /// <summary>
        /// Hides the declared board on the skill model, animated unless bUseAnimation is false, and
        /// drops the model; after this, shooting and UpdateBetValue no longer reach the drill.
        /// </summary>
        private void HideDeclareBoard(JSON data)
        {
            if(m_SkillModel != null)
            {
                bool bUseAnimation = true;
                if (data != null && data.fields.ContainsKey("bUseAnimation"))
                {
                    bUseAnimation = data.ToBoolean("bUseAnimation");
                }
                m_SkillModel.HideDeclaredBoard(bUseAnimation);
                m_SkillModel = null;
            }
        }

        /// <summary>
        /// Marks the declare half of the close as done and tries to finish before telling the
        /// player UI controller, so the close completes within this call when the hide has already
        /// ended.
        /// </summary>
        private void DeclareFinish(JSON data)
        {
            m_bIsDeclareFinish = true;
            CheckFinish();
            if (m_PlayerUICtrl != null)
            {
                m_PlayerUICtrl.WeaponCardDeclareFinish(ESkillType.Ts_skc_drill, m_bIsPlayerSelf);
            }
        }

        /// <summary>
        /// Runs once both the hide and the declare have finished, in whichever order they arrive.
        /// For the local player a queued bet reset reapplies its data and reopens the panel instead
        /// of raising OnDrillFinish; both flags are then cleared for the next close.
        /// </summary>
        private void CheckFinish()
        {
            if(m_bIsUIHide && m_bIsDeclareFinish)
            {
                if (m_bIsPlayerSelf)
                {
                    if (m_PlayerUICtrl != null)
                    {
                        m_PlayerUICtrl.CloseWeaponCard();
                    }
                    if (m_resetBetJSON != null)
                    {
                        SetData(m_resetBetJSON);
                        ShowUI(null);
                        m_resetBetJSON = null;
                    }
                    else
                    {
                        if (OnDrillFinish != null)
                        {
                            OnDrillFinish(ESkillType.Ts_skc_drill);
                        }
                    }
                }
                else
                {
                    if (m_PlayerUICtrl != null)
                    {
                        m_PlayerUICtrl.CloseWeaponCard();
                    }
                }
                m_bIsUIHide = false;
                m_bIsDeclareFinish = false;
            }
        }

        /// <summary>
        /// For the panel's own seat it hides everything at once without animation, restores the bet
        /// button and bet text, hides the declared board without animation and tells the drill
        /// object to stop that seat's shooting.
        /// </summary>
        private void OnLeaveTable(int iSeat)
        {
            if(iSeat == m_iSeat)
            {
                SetUIButtonsEnable(true);
                if (m_UIRoot != null)
                {
                    m_UIRoot.SetActive(false);
                }
                if(m_DrillCardTextRoot != null)
                {
                    m_DrillCardTextRoot.SetActive(false);
                }
                if (m_PlayerUICtrl != null && m_bIsPlayerSelf)
                {
                    m_PlayerUICtrl.BetBtnSetActive(true);
                }
                if (m_BetText != null)
                {
                    m_BetText.SetActive(true);
                }
                JSON data = new JSON();
                data["bUseAnimation"] = false;
                HideDeclareBoard(data);

                m_skillSystem.getSkcDrillObject().ClosePlayerShoot(iSeat);
            }
        }

        /// <summary>
        /// Shows only the level image at the index the controller returns for the level; an index
        /// outside the array leaves them all hidden.
        /// </summary>
        private void SetWeaponCardLevel(string sLevel)
        {
            if(m_LevelImgs != null && m_LevelImgs.Length > 0)
            {
                int iIndex = m_PlayerUICtrl.GetWeaponCardLevel(sLevel);
                GameObject slotObject = null;
                for(int i = 0; i < m_LevelImgs.Length; i++)
                {
                    slotObject = m_LevelImgs[i];
                    if(slotObject != null)
                    {
                        slotObject.SetActive(i == iIndex);
                    }
                }
            }
        }
    }
}
