/*
 * Drives the electric-cannon weapon card panel for the local player or for another seat by turning
 * JSON commands from the weapon-card action table into UI changes. Init registers one handler per
 * action. ShowUI opens the panel and starts the animator, whose key events reveal the card text,
 * show the use count and then update the bet. Close plays the end animation and resets the bet
 * state. Shooting is allowed only after CountDownStart, and a timeout coroutine closes the card as
 * if the close button were pressed. Teardown completes only after both the hide animation and the
 * declare step have reported, in either order, through CheckFinish.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using ValriZo;
using DG.Tweening;
using ALLAVEX;
using UnityEngine;
using UnityEngine.UI;

namespace JallaNia
{
    public class WeaponCardUI_Electric : WeaponCardPlayerUI
    {
        /// <summary>
        /// Raised from ShowUI for the local player, with the skill type and the current use count.
        /// </summary>
        public System.Action<ESkillType, int> OnElectricSet;
        /// <summary>
        /// Raised once per accepted shot, after the shoot request has been sent and the buttons
        /// have been greyed out.
        /// </summary>
        public System.Action OnElectricShoot;
        /// <summary>
        /// Raised from Close, only when the panel belongs to the local player.
        /// </summary>
        public System.Action OnElectricClose;
        /// <summary>
        /// Raised when the CoolDown coroutine finishes, after the buttons have been re-enabled.
        /// </summary>
        public System.Action OnElectricCoolDownFinish;
        /// <summary>
        /// Raised by CheckFinish for the local player, only when no bet reset is pending.
        /// </summary>
        public System.Action<ESkillType> OnElectricFinish;

        [SerializeField]
        private WeaponCardUsePage   m_UsePage;
        [SerializeField]
        private Animator            m_Animator;
        [SerializeField]
        private GameObject          m_GlowCircleObj;
        [SerializeField]
        private GameObject          m_BetButtonRoot;
        [SerializeField]
        private GameObject          m_BetText;      // UI上的金額文字
        [SerializeField]
        private Button              m_BtnShoot;
        [SerializeField]
        private Button              m_BtnClose;
        [SerializeField]
        private Image               m_BtnCloseImg;
        [SerializeField]
        private Image               m_CoolDownImg;
        [SerializeField]
        private GameObject          m_FireImageRoot;
        [SerializeField]
        private GameObject          m_ElectricCardTextRoot;
        [SerializeField]
        private Text                m_ElectricCardCountText;

        [SerializeField]
        private GameObject[]        m_LevelImgs;
        [SerializeField]
        private GameObject[]        m_SelfObjects;
        [SerializeField]
        private GameObject[]        m_OtherPlayerObjects;   
        [SerializeField]
        private Image               m_SelfBtnImg;
        [SerializeField]
        private Text                m_SelfBetText;
        [SerializeField]
        private Text                m_SelfUseCountTtext;
        [SerializeField]
        private Text                m_OtherPlayerBetText;
        [SerializeField]
        private Text                m_OtherPlayerUseCountText;

        [SerializeField]
        private float               m_fMaxTextScale = 1.5f;
        [SerializeField]
        private float               m_TextScaleTime = 0.3f;
        [SerializeField]
        private AnimationCurve      m_TextScaleCurve;

        /// <summary>
        /// The next three arrays are filled in Init from child components, inactive children
        /// included; they stay null if their root is unassigned.
        /// </summary>
        private Text[]              m_ElectricCardTexts;
        private Button[]            m_BetBtns;
        private Image[]             m_FireImgMultLan;

        private GameObject  m_UIRoot;
        private AnimationEvents m_AnimationEvents;
        /// <summary>
        /// The level key passed to the server, to the skill model and to SetWeaponCardLevel. ShowUI
        /// and SetData can overwrite it.
        /// </summary>
        private string      m_sLevel = "S";
        /// <summary>
        /// Stays -1 until ShowUI supplies a "Seat" value, so OnLeaveTable ignores every seat before
        /// then.
        /// </summary>
        private int         m_iSeat = -1;
        private int         m_iUseCount = 1;
        private double      m_dBet;
        private SkillSystem m_skillSystem;
        /// <summary>
        /// A pending bet-reset payload stored by ResetBet; CheckFinish reapplies it and reopens the
        /// panel instead of raising OnElectricFinish.
        /// </summary>
        private JSON        m_resetBetJSON; 
        private bool        m_bIsPlayerSelf = false;
        private float       m_fCoolDownStartTime = 0.0f;
        /// <summary>
        /// Default countdown in seconds, used when CountDownStart gets no "fCountDownTime".
        /// </summary>
        private const float m_fCountDownTime = 30.0f;
        private Coroutine   m_CoolDownCoroutine;
        private Coroutine   m_CountDownCoroutine;
        /// <summary>
        /// While false for the local player, BetToString shows the bet for a single use;
        /// UpdateBetValue sets it and Close and OnUIButtonClose clear it.
        /// </summary>
        private bool        m_bIsBaseAwardSet = false;
        /// <summary>
        /// Set by CountDownStart and cleared on the first shot, so one countdown allows exactly one
        /// shoot request.
        /// </summary>
        private bool        m_bIsReadyToShoot = false;
        /// <summary>
        /// The two flags below gate CheckFinish: one is set when the hide animation ends, the other
        /// when the declare step finishes. Both are cleared together once the card is closed.
        /// </summary>
        private bool        m_bIsUIHide = false;
        private bool        m_bIsDeclareFinish = false;
        private GameSystem  m_GameSystem = null;

        /// <summary>
        /// Drops every subscriber and stops both coroutines, so a timed-out countdown or cooldown
        /// cannot call into a destroyed object. It also unhooks the leave-table callback and the
        /// animation listeners registered in Init.
        /// </summary>
        private void OnDestroy()
        {
            OnElectricSet = null;
            OnElectricShoot = null;
            OnElectricClose = null;
            OnElectricCoolDownFinish = null;
            OnElectricFinish = null;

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
                m_AnimationEvents.AnimationEnd.RemoveAllListeners();
                for (int i = 0; i < m_AnimationEvents.AnimationCenter.Count; i++)
                {
                    m_AnimationEvents.AnimationCenter[i].RemoveAllListeners();
                }
            }
            
        }

        // 按鈕事件: 發射武器
        public void OnUIButtonShoot()
        { 
            // m_SkillModel becomes null after HideDeclareBoard, so a late click after the board is
            // hidden sends nothing.
            if (m_SkillModel != null && m_bIsReadyToShoot)
            {
                // Cleared before sending so that a second click in the same countdown is ignored.
                m_bIsReadyToShoot = false;
                // 送出發射封包
                Skc_SkillElectric skc = m_SkillModel as Skc_SkillElectric;
                if (skc != null)
                {
                    // The second argument tells the model whether the player still holds electric
                    // cards, and the third is the number of uses the bet was computed for.
                    skc.PlayerShoot(m_sLevel, m_PlayerUICtrl.GetWeaponCardCount() > 0, m_iUseCount);
                }
                // 關閉按鈕點選
                SetUIClickable(false);
                // 事件
                if (OnElectricShoot != null)
                {
                    OnElectricShoot.Invoke();
                }
                if (AudioManager.Instance != null)
                {
                    AudioManager.Instance.PlayOneShot("03_weapon_Laser");
                }
            }
        }

        // 按鈕事件: 取消發射武器
        public void OnUIButtonClose()
        {
            // 送出切換武器封包
            if (m_skillSystem != null && m_skillSystem.getSkcElectricObject() != null)
            {
                // Tells the server the card is being dropped for this level before the panel is
                // closed locally.
                m_skillSystem.getSkcElectricObject().SendSwitchWeapon(m_sLevel);
            }
            // 關閉
            CountDownEnd(null);
            Close(null);
            m_bIsBaseAwardSet = false;
        }

        /// <summary>
        /// Maps each weapon-card action to its JSON handler, using the JSON overload of Init rather
        /// than this method. It then caches systems, hides the animated root and collects child
        /// components. The panel starts hidden until ShowUI turns the root back on.
        /// </summary>
        protected override void Init()
        {
            m_WeaponCardUIActions.Add(WeaponCardUIAction.Init, Init);
            m_WeaponCardUIActions.Add(WeaponCardUIAction.SetData, SetData);              // 設定其他玩家狀況下使用
            m_WeaponCardUIActions.Add(WeaponCardUIAction.SetClickable, SetUIClickable);  // 設定是否可發射
            m_WeaponCardUIActions.Add(WeaponCardUIAction.CloseUI, Close);                // 關閉UI
            m_WeaponCardUIActions.Add(WeaponCardUIAction.ShowUI, ShowUI);                // 顯示UI
            m_WeaponCardUIActions.Add(WeaponCardUIAction.DisplayUseCount, DisplayUseCount);
            m_WeaponCardUIActions.Add(WeaponCardUIAction.ResetBet, ResetBet);
            m_WeaponCardUIActions.Add(WeaponCardUIAction.CountDownStart, CountDownStart);
            m_WeaponCardUIActions.Add(WeaponCardUIAction.CountDownEnd, CountDownEnd);
            m_WeaponCardUIActions.Add(WeaponCardUIAction.HideDeclareBoard, HideDeclareBoard);
            m_WeaponCardUIActions.Add(WeaponCardUIAction.DeclareFinish, DeclareFinish);
            m_WeaponCardUIActions.Add(WeaponCardUIAction.StartCoolDown, StartCoolDown);

            m_skillSystem = GameClient.Instance.getSkillSystem();
            m_GameSystem = GameClient.Instance.getGameSystem();
            if (m_GameSystem != null)
            {
                // Unsubscribed in OnDestroy; the handler acts only when the leaving seat equals
                // m_iSeat.
                m_GameSystem.OnLeaveTableAction += OnLeaveTable;
            }
            if (m_Animator != null)
            {
                // The animator's own GameObject is the panel root that ShowUI, OnAnimationHideEnd
                // and OnLeaveTable toggle.
                m_UIRoot = m_Animator.gameObject;
                m_UIRoot.SetActive(false);
            }
            if (m_ElectricCardTextRoot != null)
            {
                m_ElectricCardTexts = m_ElectricCardTextRoot.GetComponentsInChildren<Text>(true);
                m_ElectricCardTextRoot.SetActive(false);
            }
            if (m_BetButtonRoot != null)
            {
                m_BetBtns = m_BetButtonRoot.GetComponentsInChildren<Button>(true);
            }
            if (m_FireImageRoot != null)
            {
                m_FireImgMultLan = m_FireImageRoot.GetComponentsInChildren<Image>(true);
            }

            // The methods below are handed to the child AnimationEvents component so the animator
            // clips can call them at key frames. OnDestroy clears that component's listeners
            // again.
            m_AnimationEvents = GetComponentInChildren<AnimationEvents>(true);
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
        /// Before UpdateBetValue has run for the local player, the amount is formatted as if for a
        /// single use. For example, a bet of 10 with a use count of 3 is passed on as (10, 1) until
        /// the update animation fires, and as (10, 3) afterwards.
        /// </summary>
        protected override string BetToString(double dBet, int iUseCount = 1)
        {
            if (!m_bIsBaseAwardSet && m_bIsPlayerSelf)
            {
                iUseCount = 1;
            }

            return base.BetToString(dBet, iUseCount);
        }

        // 資料初始化
        private void Init(JSON data)
        {
            // 初始化電磁砲卡數
            if(m_PlayerUICtrl != null)
            {
                m_PlayerUICtrl.InitWeaponCard(ESkillType.Ts_skc_electric);
            }
        }

        // 資料設定
        private void SetData(JSON data)
        {
            if (data != null)
            {
                if (data.fields.ContainsKey("sLevel"))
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

                // 設定金額
                if (m_bIsPlayerSelf)
                {
                    if (m_SelfBetText != null)
                    {
                        m_SelfBetText.text = BetToString(m_dBet, m_iUseCount);
                    }
                    if (m_SelfUseCountTtext != null)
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
                if (m_ElectricCardCountText != null)
                {
                    if (m_bIsPlayerSelf)
                    {
                        // The card count text is filled only for the local player and only when
                        // "sCount" is present; other players see it blanked.
                        if (data.fields.ContainsKey("sCount"))
                        {
                            m_ElectricCardCountText.text = data.ToString("sCount");
                        }
                    }
                    else
                    {
                        m_ElectricCardCountText.text = string.Empty;
                    }
                }
                // 顯示牌面文字
                if (data.fields.ContainsKey("bShowText") && m_ElectricCardTextRoot != null)
                {
                    // Without "bShowText" the card text root keeps whatever state it had.
                    m_ElectricCardTextRoot.SetActive(data.ToBoolean("bShowText"));
                }
                
            }
        }

        // 發射次數改變時呼叫
        private void DisplayUseCount(JSON data = null)
        {
            if (m_Animator != null)
            {
                m_Animator.SetBool("IsUpdate", true);
            }
            else
            {
                UpdateBetValue();
            }
        }

        /// <summary>
        /// Asks the skill model to recompute the base award for the current use count. It then
        /// marks the award as set, so BetToString uses the real count, and redraws the local bet
        /// text. The text scale is tweened from 1 to m_fMaxTextScale (1.5 by default) over
        /// m_TextScaleTime seconds, shaped by m_TextScaleCurve, and the buttons are then released.
        /// </summary>
        private void UpdateBetValue()
        {
            // 計算金額
            if (m_SkillModel != null)
            {
                Skc_SkillElectric skc = m_SkillModel as Skc_SkillElectric;
                if (skc != null)
                {
                    skc.UpdateBaseAward(m_iUseCount);
                }
            }
            // 設定金額
            m_bIsBaseAwardSet = true;
            m_SelfBetText.text = BetToString(m_dBet, m_iUseCount);
            Transform textTrans = m_SelfBetText.transform;
            DOTween.To((_s) => { textTrans.localScale = Vector3.one * _s; }, 1.0f, m_fMaxTextScale, m_TextScaleTime).SetEase(m_TextScaleCurve);
            SetUIButtonsEnable(true);
        }

        // 設定武器卡片是否可點選
        private void SetUIClickable(JSON data)
        {
            SetUIClickable(data.ToBoolean("bIsClickable"));
        }

        // 設定武器卡片是否可點選
        private void SetUIClickable(bool bIsClickable)
        {
            if (!m_bIsPlayerSelf)
            {
                return;
            }

            Color textColor = bIsClickable ? Color.white : Color.gray;
            if (m_BtnShoot != null)
            {
                m_BtnShoot.interactable = bIsClickable;

                if (m_SelfBtnImg != null)
                {
                    // The button images take the normal or disabled tint from each button's own
                    // ColorBlock.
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
            //  設定文字顏色
            if (m_FireImgMultLan != null && m_FireImgMultLan.Length > 0)
            {
                for (int i = 0; i < m_FireImgMultLan.Length; i++)
                {
                    m_FireImgMultLan[i].color = textColor;
                }
            }
            if (m_ElectricCardTexts != null && m_ElectricCardTexts.Length > 0)
            {
                // Only alpha is changed, so each text keeps its colour: 1 when clickable and 0.5
                // otherwise.
                float fNewAlpha = bIsClickable ? 1.0f : 0.5f;
                for (int i = 0; i < m_ElectricCardTexts.Length; i++)
                {
                    Color newColor = m_ElectricCardTexts[i].color;
                    newColor.a = fNewAlpha;
                    m_ElectricCardTexts[i].color = newColor;
                }
            }
        }

        // ============== 倒數 ==============
        private void CountDownStart(JSON data)
        {
            float fCountDownTime = m_fCountDownTime;
            if (data != null)
            { 
                if (data.fields.ContainsKey("fCountDownTime"))
                {
                    fCountDownTime = data.ToFloat("fCountDownTime");
                }
            }

            // The stay time must be set before UpdateSystemMsg shows the message.
            SystemMsgManager.Instance.SetSkillCardStayTime(fCountDownTime);
            SystemMsgManager.Instance.UpdateSystemMsg("Skill_Card_Count_Down", ESystemMsgType.SkillCardMsg);

            // Replacing a running countdown keeps only one timeout active.
            if(m_CountDownCoroutine != null)
            {
                StopCoroutine(m_CountDownCoroutine);
            }
            m_CountDownCoroutine = StartCoroutine(CountDown(fCountDownTime));
            m_bIsReadyToShoot = true;
        }

        /// <summary>
        /// Stops the timeout coroutine. It ends the countdown message after an optional "fDelay" (0
        /// by default), but only if the current system message is still the skill-card one, so an
        /// unrelated message is left alone.
        /// </summary>
        private void CountDownEnd(JSON data)
        {
            float fDelay = 0.0f;
            if (data != null)
            {
                if (data.fields.ContainsKey("fDelay"))
                {
                    fDelay = data.ToFloat("fDelay");
                }
            }

            if (SystemMsgManager.Instance.GetMsgType() == ESystemMsgType.SkillCardMsg)
            {
                SystemMsgManager.Instance.OnShowTimeOut(fDelay);
            }
            
            if (m_CountDownCoroutine != null)
            {
                StopCoroutine(m_CountDownCoroutine);
            }
        }

        /// <summary>
        /// When the time runs out with no shot or close, the card is closed exactly as if the close
        /// button had been pressed, including the switch-weapon request.
        /// </summary>
        IEnumerator CountDown(float fTime)
        {
            yield return new WaitForSeconds(fTime);

            OnUIButtonClose();
        }
        // ============== 倒數 ==============

        // 關閉武器卡介面
        private void Close(JSON data)
        {
            bool bIsErrorClose = false;
            if (data != null)
            {
                if (data.fields.ContainsKey("bIsErrorClose"))
                {
                    bIsErrorClose = data.ToBoolean("bIsErrorClose");
                }
            }
            
            if (m_PlayerUICtrl != null && m_bIsPlayerSelf)
            {
                // 按鈕開啟
                m_PlayerUICtrl.BetBtnSetActive(true);
            }
            
            // 關閉按鈕點選
            SetUIClickable(false);

            if (m_bIsPlayerSelf)
            {
                SetUIButtonsEnable(false);
                if (OnElectricClose != null)
                {
                    OnElectricClose.Invoke();
                }
            }
            
           
            if (m_Animator != null && !bIsErrorClose)
            {
                m_Animator.SetBool("IsEnd", true);
            }
            else
            {
                if (bIsErrorClose)
                {
                    // An error close gets no separate DeclareFinish, so it is marked here so that
                    // the following hide step satisfies both CheckFinish conditions.
                    DeclareFinish(null);
                }
                OnAnimationHideEnd();
            }

            m_iUseCount = 1;
            m_dBet = 0.0;
            m_bIsBaseAwardSet = false;
        }

        // 電磁砲顯示文字動畫結束後呼叫
        private void OnAnimationTextHide()
        {
            if (m_ElectricCardTextRoot != null)
            {
                m_ElectricCardTextRoot.SetActive(false);
            }
        }

        // 電磁砲隱藏動畫結束後
        private void OnAnimationHideEnd()
        {
            if (m_bIsPlayerSelf)
            {
                // Only the local player's buttons are re-enabled here; other players' panels keep
                // the state ShowUI left them in.
                SetUIButtonsEnable(true);
                if (m_BetText != null)
                {
                    m_BetText.SetActive(true);
                }
                if(m_UIRoot != null)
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

            // Marks the hide half of the finish condition; the card closes only if DeclareFinish
            // has also run.
            m_bIsUIHide = true;
            CheckFinish();
        }

        /// <summary>
        /// For the local player, stores the payload and closes; CheckFinish later reapplies it and
        /// reopens the panel. Close re-enables the bet buttons, so they are switched off again
        /// right after it. Other players' panels just take the new data.
        /// </summary>
        private void ResetBet(JSON data)
        {
            if (m_bIsPlayerSelf)
            {
                // 關閉畫面
                m_resetBetJSON = data;
                Close(null);
                // 按鈕關閉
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

        // 顯示武器卡片
        private void ShowUI(JSON data)
        {
            if (data != null)
            {
                // 是否為玩家本人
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
            else // 關閉 GlowCircle
            {
                if (m_GlowCircleObj != null && m_GlowCircleObj.activeSelf)
                {
                    m_GlowCircleObj.SetActive(false);
                }
            }
            // UI
            if (m_UIRoot != null)
            {
                m_UIRoot.SetActive(true);
            }
            if (m_ElectricCardTextRoot != null)
            {
                m_ElectricCardTextRoot.SetActive(false);
            }
            if (m_BetText != null)
            {
                m_BetText.SetActive(false);
            }

            // 播放開啟動畫
            bool bIsAniPlayed = m_Animator != null && m_Animator.GetBool("IsStart") ? true : false;
            if (m_Animator == null)
            {
                bIsAniPlayed = true;
            }

            // 設定物件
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
            
            // 自己本人使用動畫才需要關掉按鈕事件
            if (m_bIsPlayerSelf)
            {
                if (!bIsAniPlayed)
                {
                    SetUIButtonsEnable(false);
                }
              
                if (OnElectricSet != null)
                {
                    OnElectricSet.Invoke(ESkillType.Ts_skc_electric, m_iUseCount);
                }
            }
            else
            {
                SetUIButtonsEnable(false);
                if (m_PlayerUICtrl != null)
                {
                    if (m_OtherPlayerBetText != null)
                    {
                        // Other players' bet is taken from the controller's stored bet for this
                        // level rather than from m_dBet.
                        m_OtherPlayerBetText.text = BetToString(m_PlayerUICtrl.GetWeaponCardBet(ESkillType.Ts_skc_electric, m_sLevel), m_iUseCount);
                    }
                    if (m_OtherPlayerUseCountText != null)
                    {
                        m_OtherPlayerUseCountText.text = m_iUseCount.ToString();
                    }
                }
            }

            // The countdown message is ended on a normal open, but left running when the panel is
            // reopened after a bet reset.
            if (m_bIsPlayerSelf && m_resetBetJSON == null && SystemMsgManager.Instance.GetMsgType() == ESystemMsgType.SkillCardMsg)
            {
                SystemMsgManager.Instance.OnShowTimeOut();
            }

            if (m_Animator != null)
            {
                if (!bIsAniPlayed)
                {
                    m_Animator.SetBool("IsStart", true);
                }
            }
            else
            {
                // Without an animator, the show-end step runs at once.
                OnAnimationShowEnd();
            }
        }

        // 電磁砲顯示文字動畫出現時呼叫
        private void OnAnimationTextShow()
        {
            if (m_ElectricCardTextRoot != null)
            {
                m_ElectricCardTextRoot.SetActive(true);
            }
        }

        // 電磁砲開始動畫結束後
        private void OnAnimationShowEnd()
        {
            if (m_PlayerUICtrl != null && m_bIsPlayerSelf)
            {
                // 關閉其他按鈕事件
                m_PlayerUICtrl.BetBtnSetActive(false);
            }
            
            OnAnimationTextShow();

            if (m_bIsPlayerSelf)
            {
                // 檢查使用次數並顯示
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

        // 設定是否啟用按鈕
        private void SetUIButtonsEnable(bool bEnable)
        {
            // Both buttons must be assigned here. Bet buttons follow bEnable too.
            m_BtnShoot.enabled = bEnable;
            m_BtnClose.enabled = bEnable;

            if (m_BetBtns != null && m_BetBtns.Length > 0)
            {
                for (int i = 0; i < m_BetBtns.Length; i++)
                {
                    m_BetBtns[i].enabled = bEnable;
                }
            }
        }

        // 開始武器冷卻時間
        private void StartCoolDown(JSON data)
        {
            SetUIButtonsEnable(false);
            SetUIClickable(true);

            float fCoolDownTime = 0.0f;
            if (data.fields.ContainsKey("fCoolDown"))
            {
                fCoolDownTime = data.ToFloat("fCoolDown");
            }

            m_fCoolDownStartTime = Time.timeSinceLevelLoad;
            if (m_CoolDownImg != null)
            {
                m_CoolDownImg.fillAmount = 1.0f;
            }
            if (m_CoolDownCoroutine != null)
            {
                StopCoroutine(m_CoolDownCoroutine);
            }
            m_CoolDownCoroutine = StartCoroutine(CoolDown(fCoolDownTime));
        }

        /// <summary>
        /// Drains the fill from 1 to 0 in proportion to the elapsed time. For example, with fTime
        /// 4, 1 s after the start the fill is 1 - 1/4 = 0.75. With fTime 0 the loop never runs, so
        /// the fill drops to 0 and the buttons are released at once.
        /// </summary>
        private IEnumerator CoolDown(float fTime)
        {
            float fTimePassed = 0.0f;
            while (fTimePassed < fTime)
            {
                fTimePassed = Time.timeSinceLevelLoad - m_fCoolDownStartTime;
                if (m_CoolDownImg != null)
                {
                    m_CoolDownImg.fillAmount = 1.0f - fTimePassed / fTime;
                }
                yield return new WaitForEndOfFrame();
            }

            if (m_CoolDownImg != null)
            {
                m_CoolDownImg.fillAmount = 0.0f;
            }
            SetUIButtonsEnable(true);
            if (OnElectricCoolDownFinish != null)
            {
                OnElectricCoolDownFinish.Invoke();
            }
        }

        // 隱藏公布板
        private void HideDeclareBoard(JSON data)
        {
            if (m_SkillModel != null)
            {
                bool bUseAnimation = true;
                if (data != null)
                {
                    if (data.fields.ContainsKey("bUseAnimation"))
                    {
                        bUseAnimation = data.ToBoolean("bUseAnimation");
                    }
                }
                m_SkillModel.HideDeclaredBoard(bUseAnimation);
                m_SkillModel = null;
            }
        }

        // 公布完點數點完畢，通知關閉
        private void DeclareFinish(JSON data)
        {
            m_bIsDeclareFinish = true;

            CheckFinish();

            if (m_PlayerUICtrl != null)
            {
                m_PlayerUICtrl.WeaponCardDeclareFinish(ESkillType.Ts_skc_electric, m_bIsPlayerSelf);
            }
        }

        /// <summary>
        /// Completes teardown only when both the hide and declare flags are set, whichever arrived
        /// last. It clears both flags so the next card use starts from scratch.
        /// </summary>
        private void CheckFinish()
        {
            if (m_bIsUIHide && m_bIsDeclareFinish)
            {
                if (m_bIsPlayerSelf)
                {
                    if (m_PlayerUICtrl != null)
                    {
                        m_PlayerUICtrl.CloseWeaponCard();
                    }

                    if (m_resetBetJSON != null)  // 是否需要重置金額
                    {
                        // SetData must run before ShowUI(null), because the null payload keeps the
                        // current level and use count. The field is cleared only afterwards, so
                        // ShowUI still sees a pending reset and does not end the countdown
                        // message.
                        SetData(m_resetBetJSON);
                        ShowUI(null);
                        m_resetBetJSON = null;
                    }
                    else if (OnElectricFinish != null)
                    {
                        OnElectricFinish.Invoke(ESkillType.Ts_skc_electric);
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
        /// When the panel's own seat leaves, it restores the table UI and hides the declare board
        /// without animation. It then closes that seat's shot on the electric skill object. Other
        /// seats are ignored.
        /// </summary>
        private void OnLeaveTable(int iSeat)
        {
            if (iSeat == m_iSeat)
            {
                SetUIButtonsEnable(true);

                if (m_UIRoot != null)
                {
                    m_UIRoot.SetActive(false);
                }
                if (m_ElectricCardTextRoot != null)
                {
                    m_ElectricCardTextRoot.SetActive(false);
                }

                if (m_PlayerUICtrl != null && m_bIsPlayerSelf)
                {
                    m_PlayerUICtrl.BetBtnSetActive(true);
                }
                if(m_BetText != null)
                {
                    m_BetText.SetActive(true);
                }

                JSON data = new JSON();
                data["bUseAnimation"] = false;
                HideDeclareBoard(data);

                m_skillSystem.getSkcElectricObject().ClosePlayerShoot(iSeat);
            }
        }

        /// <summary>
        /// Activates only the level image whose index equals the controller's level for the key.
        /// For example, a level of 2 with four images shows only index 2. A level outside the
        /// array's range leaves all images hidden.
        /// </summary>
        private void SetWeaponCardLevel(string sLevel)
        {
            if (m_LevelImgs != null && m_LevelImgs.Length > 0)
            {
                int iLevel = m_PlayerUICtrl.GetWeaponCardLevel(sLevel);
                GameObject levelImg = null;
                for (int i = 0; i < m_LevelImgs.Length; i++)
                {
                    levelImg = m_LevelImgs[i];
                    if (levelImg != null)
                    {
                        levelImg.SetActive(i == iLevel);
                    }
                }
            }
        }
    }
}
