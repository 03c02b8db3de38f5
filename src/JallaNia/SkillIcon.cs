/*
 * Drives one skill button in the skill bar. It shows an owned, trial or diamond-priced quantity
 * taken from a SkillIconData, and it dims and masks the button while the skill is VIP-locked, in
 * use or cooling down. It also runs a short tutorial for trial items. StartUsing fills the mask
 * for the skill's duration, and StopUsing hands over to the ColdDown coroutine, whose end releases
 * the click lock and may fire the skill again. Holding the pointer past one second either fires
 * the skill with the loop flag set or, while the skill is in use, arms a repeat flag on
 * SkillUIManager that ColdDown and the CloseRe...SkillBtn methods read and clear.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using ValriZo;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

namespace JallaNia
{
    /// <summary>
    /// Pointer down, up and exit feed the long-press timer that Update reads. The icon also listens
    /// to PlayerUIManager's info-page close event, and to InputController's left mouse button while
    /// a tutorial tip is up.
    /// </summary>
    public class SkillIcon : MonoBehaviour,IPointerDownHandler,IPointerUpHandler,IPointerExitHandler
    {
        /// <summary>
        /// 指示Index
        /// </summary>
        [NonSerialized]
        public int IconIndex;

        /// <summary>
        /// 指示圖示ID
        /// </summary>
        public ESkillType IconID = ESkillType.None;

        /// <summary>
        /// 冷卻遮罩
        /// </summary>
        [SerializeField]
        UnityEngine.UI.Image m_CDMask;

        /// <summary>
        /// 指示顯示技能數量
        /// </summary>
        [SerializeField]
        UnityEngine.UI.Text m_CountLabel;
        
        /// <summary>
        /// 技能數量的物件
        /// </summary>
        [SerializeField]
        GameObject m_CountLabelObject;

        /// <summary>
        /// 技能數量技能鑽石的物件
        /// </summary>
        [SerializeField]
        GameObject m_DimondObject;

        /// <summary>
        /// 指示顯示技能價值
        /// </summary>
        [SerializeField]
        UnityEngine.UI.Text m_DimondLabel;

        #region 六期會闖關：點擊感知問題
        /// <summary>
        /// Seconds that HideMsg and HideTiroTip wait before hiding. SetMsgText overwrites it, so
        /// the tip's hide delay follows the last message set; the default is 20.
        /// </summary>
        private float m_MsgShowTime = 20;
        #endregion

        // 起始化
        void Start()
        {
            // Subscribing here lets a trial tutorial that waits on isInfoClose begin once the info
            // page shuts. The count, price and in-use visuals start hidden until SetData or
            // StartUsing shows them.
            PlayerUIManager.Instance.OnInfoPageClose += OnInfoClose;
            m_CountLabelObject.SetActive(false);
            SetDimondObjectShow(false);
            m_UsingImg.SetActive(false);
        }

        /// <summary>
        /// Counts nested lock requests instead of holding one flag. Setting IsLockSkill true twice
        /// and false once leaves the count at 1, so the skill still reads as locked and keeps its
        /// full mask. Extra false sets are clamped at 0.
        /// </summary>
        private int isLockSkillCount = 0;
        public bool IsLockSkill {
            get {
                if (isLockSkillCount > 0)
                    return true;

                return false;
            }
            set {
                if (value) {
                    isLockSkillCount++;
                    // Locking fills the cooldown mask and tears down any trial tutorial that is
                    // running.
                    SetCDShowing();
                    CloseTiro();
                }
                else {
                    isLockSkillCount--;
                    if(isLockSkillCount <= 0) {
                        isLockSkillCount = 0;
                        // The mask is cleared only when there is no cooldown or VIP click lock and
                        // no Violent, Thunder or ThunderTwo repeat is pending, because those
                        // states keep the button covered.
                        if (!IsClickLocked && !DropItemManager.Instance.m_SkillUIManager.IsReViolentSkill && !DropItemManager.Instance.m_SkillUIManager.IsReThunderSkill && !DropItemManager.Instance.m_SkillUIManager.IsReThunderTwoSkill)
                            SetCDClose();
                    }
                }
            }
        }

        /// <summary>
        /// 檢查按鈕開關
        /// </summary>
        public void CloseReLockSkillBtn() {
            // Each of these four methods acts only on the icon whose IconID matches. It hides the
            // repeat indicator and clears that skill's repeat flag on SkillUIManager, so ColdDown
            // will not fire the skill again.
            if (IconID == ESkillType.Lock) {
                m_LoopSkillObj.SetActive(false);
                DropItemManager.Instance.m_SkillUIManager.IsReLockSkill = false;
            }
        }

        public void CloseReViolentSkillBtn() {
            if (IconID == ESkillType.Violent) {
                m_LoopSkillObj.SetActive(false);
                DropItemManager.Instance.m_SkillUIManager.IsReViolentSkill = false;
            }
        }

        public void CloseReThunderSkillBtn() {
            if (IconID == ESkillType.Thunder) {
                m_LoopSkillObj.SetActive(false);
                DropItemManager.Instance.m_SkillUIManager.IsReThunderSkill = false;
            }
        }

        public void CloseReThunderTwoSkillBtn() {
            if (IconID == ESkillType.ThunderTwo) {
                m_LoopSkillObj.SetActive(false);
                DropItemManager.Instance.m_SkillUIManager.IsReThunderTwoSkill = false;
            }
        }


        /// <summary>
        /// 指示其是否正在使用
        /// </summary>
        [SerializeField]
        GameObject m_UsingImg;
        /// <summary>
        /// 倒數中的物件
        /// </summary>
        [SerializeField]
        GameObject m_UsingSecObject;
        /// <summary>
        /// 指示使用技能倒數顯示的秒數
        /// </summary>
        [SerializeField]
        UnityEngine.UI.Text m_UsingSecLabel;

        /// <summary>
        /// 指示是否為鎖定中
        /// </summary>
        [SerializeField]
        GameObject m_VIPLockObject;
        /// <summary>
        /// VIP 圖示
        /// </summary>
        [SerializeField]
        Image m_VIPSprite;

        /// <summary>
        /// SetData sets this when the data is VIP-locked and no trial items are left. A later
        /// unlocked SetData reads it to undo SetLock's dimming and mask.
        /// </summary>
        public bool VipNotEnough = false;

        /// <summary>
        /// 指示是否為鎖定狀態
        /// </summary>
        [NonSerialized]
        public bool IsClickLocked = false;

        /// <summary>
        /// 指示是否在使用中
        /// </summary>
        [NonSerialized]
        public bool IsUsing = false;

        /// <summary>
        /// 技能文字颳跳效果
        /// </summary>
        public void SetJumpText(int _value) {
            // Pops the icon to 105 % scale, then tweens it back to 1 over 0.2 s.
            transform.localScale = Vector3.one * 1.05f;

            transform.DOScale(1,0.2f);
        }

        // 狀態
        private enum TiroState { Tip1, Tip2, close };
        // 預設狀態
        private TiroState m_TiroState = TiroState.close;

        /// <summary>
        /// 操作提示
        /// </summary>
        [SerializeField]
        UnityEngine.UI.Text m_MsgText;
         /// <summary>
        /// 操作提示
        /// </summary>
        [SerializeField]
        GameObject m_MsgObject;

        /// <summary>
        /// 操作提示
        /// </summary>
        [SerializeField]
        GameObject m_TiroTip;

        /// <summary>
        /// 試用標記文字
        /// </summary>
        [SerializeField]
        GameObject m_TestObject;

        /// <summary>
        /// 試用道具文字
        /// </summary>
        [SerializeField]
        UnityEngine.UI.Text m_TestLabel;

        /// <summary>
        /// 道具圖示
        /// </summary>
        [SerializeField]
        Sprite m_ItemImg;

        // 是否開啟新手教學提示
        public bool isTiroFlag = true;

        #region 六期會第二輪：技能倒數監聽技能是否已經開啟，如果沒打開就正常開
        // 技能數值
        private int m_Quantity;

        // 指示是鑽石支付
        private int m_NeedDiamond;

        // 技能試用道具數
        private int m_TestQuantity;

        // 技能數量
        private int m_CourrentCount;

        /// <summary>
        /// 冷卻時間
        /// </summary>
        private float m_CDTime;

        /// <summary>
        /// VIP 等級
        /// </summary>
        [NonSerialized]
        public int m_VIP;

        /// <summary>
        /// 技能贈送首數
        /// </summary>
        private int m_GiftQuantity;

        /// <summary>
        /// Duration in seconds of the current use. StartUsing sets it and the UsingSkill countdown
        /// reads it.
        /// </summary>
        private float m_SkillTime;

        /// <summary>
        /// 技能物件
        /// </summary>
        private SkillIconData m_SkillUpdataData;

        public bool RejectSkUsing {
            get { return IsRejectSkUsing; }
        }
        private bool IsRejectSkUsing = false;

        /// <summary>
        /// Must be run with StartCoroutine; RejectSkUsing then stays true for sWaitTime seconds.
        /// Overlapping runs share one flag, so the first run to finish clears it while a later run
        /// is still waiting.
        /// </summary>
        public IEnumerator DelayRejectSkill(float sWaitTime) {
            IsRejectSkUsing = true;
            yield return new WaitForSeconds(sWaitTime);
            IsRejectSkUsing = false;
        }

        public bool IsCostDiamond {
            get {
                // True whenever SetShow has shown the diamond price. That happens when the normal
                // count is zero and no trial items remain.
                return m_DimondObject.activeSelf;
            }
        }

        /// <summary>
        /// 是否已經沒有數量了
        /// </summary>
        public bool IsQentityZero {
            get {
                // True only when both the owned count and the trial count are at or below zero;
                // either pool alone keeps the skill usable.
                return m_Quantity <= 0 && m_TestQuantity <= 0;
            }
        }

        /// <summary>
        /// 取得道具價格
        /// </summary>
        public int ItemCost {
            get {
                return m_NeedDiamond;
            }
        }

        /// <summary>
        /// 初始化
        /// </summary>
        /// <param name="Index"></param>
        /// <param name="Data"></param>
        public void Init(int Index, SkillIconData Data) {
            // First-time setup. isInit is raised only after SetData, so OnInfoClose cannot start a
            // tutorial for an icon that has no data yet.
            IconIndex = Index;
            m_SkillUpdataData = Data;
            SetData(Data);
            isInit = true;
        }
        private bool isInit = false;

        /// <summary>
        /// 設置技能Icon資料
        /// </summary>
        /// <param name="Data"></param>
        public void SetData(SkillIconData Data) {
            // Copies counts, cooldown, price and VIP level from Data, then rebuilds every visual
            // that depends on them: the count or trial label, the price tag, the VIP lock overlay
            // and the tutorial. It runs on Init, on each StartUsing and at the end of the trial
            // tutorial, so it must stay safe to repeat.
            m_Quantity = Data.NormalQuantity;
            m_TestQuantity = Data.Test_Quantity;
            m_CDTime = Data.ColdDownTime;
            m_NeedDiamond = Data.Diamond;
            m_DimondLabel.text = m_NeedDiamond.ToString();
            m_VIP = Data.VIP;
            m_GiftQuantity = Data.Gift_Quantity;

            // When trial items exist, the trial label takes priority. Otherwise a count of 0 swaps
            // the count label for the diamond price. Example: Normal 0 and Test 0 shows the price;
            // Normal 3 and Test 2 shows only the trial label.
            SetShow(m_Quantity <= 0, m_TestQuantity <= 0 );
            SetCount(m_Quantity);
            SetTestCount(m_TestQuantity);

            if (Data.IsLocking && m_TestQuantity <= 0) {
                VipNotEnough = true;
                m_VIPSprite.sprite = PlayerUIManager.Instance.GetVIPSprite(m_VIP);
                // close is the last TiroState, so this tests that no tutorial is running. While a
                // tutorial runs, the lock overlay and SetLock wait for a later SetData.
                if (m_TiroState >= TiroState.close || !isTiroFlag) {
                    m_VIPLockObject.SetActive(true);
                    SetLock();
                }
            }
            else {
                 // Leaving a VIP lock undoes SetLock: the click lock is released, the mask is
                 // emptied and the price and count return to full alpha.
                 if(VipNotEnough) {
                    IsClickLocked = false;
                    m_CDMask.fillAmount = 0;

                    Color color = new Color(1,1,1,1);
                    m_DimondObject.GetComponent<Image>().color = color;
                    m_DimondLabel.color = color;
                    m_CountLabel.color = color;

                }
                 VipNotEnough = false;
                m_VIPLockObject.SetActive(false);
            }

            // A trial tutorial starts here only after the info page has closed once and only while
            // the skill is not locked. Otherwise OnInfoClose or SetCDClose may start it later.
            if (isTiroFlag && m_TestQuantity > 0 && m_TiroState == TiroState.close && isInfoClose && !IsLockSkill) {
                StartTiro();
            }
        }


        //  設置新指標技能
        public void SetUpData(SkillIconData Data) {
            // Only stores the data for this skill. Nothing on screen changes until the next
            // StartUsing or the tutorial's end in ColdDown calls SetData with it; ColdDown also
            // reads its IsLocking.
            m_SkillUpdataData = Data;
        }

        // 其他視窗關閉時判斷技能是否要開啟新手教學
        private void OnInfoClose()
        {
            // Starts the trial tutorial for an initialised icon that has trial items and no
            // tutorial running. It then records that the info page has closed, so SetData may
            // start tutorials from now on.
            if (isTiroFlag && isInit && m_TestQuantity > 0 && m_TiroState == TiroState.close)
            {
                StartTiro();
            }
            isInfoClose = true;
        }

        public void UnLock() {
            // Stops the cooldown coroutine and clears the in-use state. The mask fill and
            // IsClickLocked keep whatever values they had.
            StopCDEffect();
            IsUsing = false;
            m_UsingImg.SetActive(false);
        }

        /// <summary>
        /// 設置顯示數量
        /// </summary>
        /// <param name="Count">數量</param>
        public void SetCount(int Count) {
            // Stores the count and writes it to the count label. SetShow decides whether that
            // label is visible.
            m_CourrentCount = Count;
            m_CountLabel.text = Count.ToString();
        }

        /// <summary>
        /// 設置道具試用數量
        /// </summary>
        public void SetTestCount(int Count) {
            // The localized SKILL_SAMPLE string serves as a format pattern, with the count as its
            // first argument.
            m_TestLabel.text = string.Format(LanguageManager.Instance.GetStaticString("SKILL_SAMPLE"), Count);
        }

        /// <summary>
        /// 檢查玩家是否有足夠的鑽石來購買技能
        /// </summary>
        /// <param name="PlayersDimond"></param>
        /// <returns></returns>
        public bool CheckDimond(int PlayersDimond) {
            // A player who has exactly the price can afford it: 50 diamonds against a cost of 50
            // returns true.
            return PlayersDimond >= m_NeedDiamond;
        }

        /// <summary>
        /// 判斷技能數量是否為0
        /// </summary>
        /// <param name="IsCounZero"></param>
        public void SetShow(bool IsCounZero = false, bool IsTestZero = true) {
            // The defaults show the count label and no trial label. Neither branch ever shows the
            // count label and the trial label together.
            if (IsTestZero) {
                m_CountLabelObject.SetActive(!IsCounZero);
                SetDimondObjectShow(IsCounZero);
                m_TestObject.SetActive(false);
            } else {
                m_TestObject.SetActive(true);
                m_CountLabelObject.SetActive(false);
                SetDimondObjectShow(false);
            }
        }

        /// <summary>
        /// 根據文字去顯示鑽石樣式的大小
        /// </summary>
        /// <returns></returns>
        private Vector2 GetDiamondObjectSize() {
            // The width follows the digit count of the price label: 1 digit gives 58, 2 digits
            // give 74, 3 digits give 90, and any other length keeps 90. The height is always 32.
            // Example: price 120 gives 90 × 32.
            Vector2 Size = new Vector2(90, 32);
            int Lenght = m_DimondLabel.text.Length;
            if (Lenght == 1)
            {
                Size.x = 58;
            }
            else if (Lenght == 2)
            {
                Size.x = 74;
            }
            else if (Lenght == 3)
            {
                Size.x = 90;
            }
            return Size;
        }

        /// <summary>
        /// 設置是否為鎖定狀態
        /// </summary>
        public void SetLock() {
            // Click-locks the icon, fills the mask and drops the price tag, price text and count
            // to half alpha. The VipNotEnough branch of SetData restores them.
            IsClickLocked = true;
            SetCDShowing();
            Color color = new Color(1, 1, 1, 0.5f);
            m_DimondObject.GetComponent<Image>().color = color;
            m_DimondLabel.color = color;
            m_CountLabel.color = color;
        }

        /// <summary>
        /// 指示是否顯示鑽石樣式物件
        /// </summary>
        /// <param name="show"></param>
        private void SetDimondObjectShow(bool show) {
            // The price text is switched separately from the price tag object.
            m_DimondObject.SetActive(show);
            m_DimondLabel.gameObject.SetActive(show);
        }

        /// <summary>
        /// 開始使用技能启动
        /// </summary>
        /// <param name="_time"></param>
        public void StartUsing(float _time) {
            // Re-applies the stored data before the countdown, so the counts reflect any data
            // pushed through SetUpData.
            IsUsing = true;
            m_SkillTime = _time;
            m_UsingImg.SetActive(true);
            SetData(m_SkillUpdataData);
            // Started by name so that StopUsing can stop it with StopCoroutine("UsingSkill").
            // Unity only stops a coroutine by name when it was started by name.
            StartCoroutine("UsingSkill");

            // Using the skill during Tip1 moves the tutorial on. The first tip is hidden, its shot
            // listener is removed, and the second message is shown and hides itself after 20
            // seconds.
            if (m_TiroState == TiroState.Tip1) {
                m_TiroState = TiroState.Tip2;
                if (m_TiroTip != null && m_TiroTip.activeInHierarchy) {
                    InputController.Instance.MouseLeftBtnDown -= OnShootWhenMouseDown;
                    m_TiroTip.SetActive(false);
                    StopCoroutine("HideTiroTip");
                }
                SetMsgText(LanguageManager.Instance.GetStaticString("SKILL_LOCK_TIRO2"), 20, true);
            }
        }

        public void StopUsing() {
            // Ends the use countdown and starts the cooldown. The cooldown keeps IsClickLocked
            // true until ColdDown finishes.
            IsUsing = false;
            m_UsingImg.SetActive(false);
            SetUsingSecObjectShow(false);

            StopCoroutine("UsingSkill");
            ShowCDEffect();
        }

        private void SetUsingSecObjectShow(bool show) {
        }

        /// <summary>
        /// 使用技能倒數
        /// </summary>
        /// <returns></returns>
        private IEnumerator UsingSkill() {
            // The two mask coroutines each set their own mask rotation before filling, so the
            // countdown and the cooldown do not inherit each other's orientation.
            m_CDMask.transform.localRotation = new Quaternion(0, 180, 0, 0);
            // The mask fills from 0 toward 1 over m_SkillTime while the label rounds the seconds
            // left upward. Example: with m_SkillTime 5 and i at 2.4, the label shows 3 and the
            // fill is 0.52. A time of 0 skips the loop.
            for (float i = m_SkillTime; i > 0; i -= Time.deltaTime)
            {
                m_UsingSecLabel.text = ((int)i + 1).ToString();
                m_CDMask.fillAmount = (m_SkillTime - i)/m_SkillTime;
                yield return 0;
            }
            // If the loop ran at all, the mask is left fully covered when the use ends.
            if (m_CDMask.fillAmount != 0)
            {
                m_CDMask.fillAmount = 1;
            }
        }

        public void SetCDShowing() {
            m_CDMask.fillAmount = 1;
        }

        public void SetCDClose() {
            // Clearing the mask also gives a pending trial tutorial another chance to start
            // through CheckTiro.
            m_CDMask.fillAmount = 0;
            CheckTiro();
        }

        private void CloseTiro() {
            // Only trial icons have a tutorial to tear down. The shot listener and both hide
            // timers are dropped and the tip and message are hidden. m_TiroState is left
            // unchanged.
            if (isTiroFlag && m_TestQuantity > 0) {
                InputController.Instance.MouseLeftBtnDown -= OnShootWhenMouseDown;
                StopCoroutine("HideTiroTip");
                StopCoroutine("HideMsg");
                if (m_TiroTip != null) {
                    m_TiroTip.SetActive(false);
                }
                if (m_MsgObject != null) {
                    m_MsgObject.SetActive(false);
                    m_MsgText.gameObject.SetActive(false);
                }
            }
        }

        // 檢查新手教學是否開啟 (只允許跳一次)
        private void CheckTiro() {
            // Restarts the tutorial at Tip1 whenever the tutorial flag is on and trial items
            // remain, whatever the current state is.
            if (isTiroFlag && m_TestQuantity > 0) {
                StartTiro();
            }
        }

        public void StopCDEffect() {
            StopCoroutine("ColdDown");
        }

        public void ShowCDEffect() {
            // IsClickLocked stays true until the coroutine ends. StopCDEffect stops the coroutine
            // without clearing the lock.
            IsClickLocked = true;
            StartCoroutine("ColdDown");
        }

        /// <summary>
        /// 冷卻中
        /// </summary>
        /// <returns></returns>
        private IEnumerator ColdDown() {
            m_CDMask.transform.localRotation = new Quaternion(0, 0, 0, 0);
            // The mask drains by deltaTime / m_CDTime each frame, so it empties in about m_CDTime
            // seconds. With m_CDTime 2 at 60 frames per second it loses about 0.0083 per frame.
            // Image clamps fillAmount at 0, which ends the loop. A cooldown of 0 or less clears
            // the mask at once.
            if (m_CDTime > 0)
            {
                var _time = m_CDTime;
                m_CDMask.fillAmount = 1;
                while (m_CDMask.fillAmount > 0)
                {
                    _time -= Time.deltaTime;
                    yield return 0;
                    m_CDMask.fillAmount -= Time.deltaTime / m_CDTime;
                }
            }
            else
            {
                m_CDMask.fillAmount = 0;
            }
            IsClickLocked = false;
            // A lock raised during the cooldown keeps the mask full after the cooldown ends.
            if (IsLockSkill) {
                SetCDShowing();
            }
            // Last trial item used during Tip2: shows the VIP upgrade popup with the next VIP
            // level and the gift quantity. It then asks the skill system for fresh item data, four
            // seconds later when the skill is VIP-locked. Finally it refreshes the icon and ends
            // the tutorial. The yield break also skips the repeat handling below.
            if (m_TiroState == TiroState.Tip2 && m_TestQuantity == 1) {
                PopWindow_Global.Instance.MSGPanel.UpdateMSG(string.Format(LanguageManager.Instance.GetStaticString("SKILL_LOCK_TIRO4"), m_VIP + 1), Msg_behavior_advance.TMsgType.Normal, delegate (GameObject obj) {
                    PopWindow_Global.Instance.MSGPanel.CloseWindow(null);
                }, null, m_ItemImg, false, string.Format(LanguageManager.Instance.GetStaticString("SKILL_LOCK_TIRO3"), m_GiftQuantity));
                if (m_SkillUpdataData.IsLocking) {
                    Invoke("DelayVipLock", 4);
                }
                else {
                    ValriZo.GameClient.Instance.getSkillSystem().SendSkillItemsMessage();
                }
                SetData(m_SkillUpdataData);
                m_TiroState = TiroState.close;

                yield break;
            }

            // When more trial items are left, the tutorial simply ends without the popup.
            if (m_TiroState == TiroState.Tip2 && m_TestQuantity > 1) {
                m_TiroState = TiroState.close;
            }


            // Repeat flags armed by CheckLoop fire the skill again through
            // SkillUIManager.OnClickItem as soon as this icon's cooldown ends. The call receives
            // this same icon with IsLoopSkill cleared. This method leaves the flag set;
            // CloseRe...SkillBtn clears it.
            if (DropItemManager.Instance.m_SkillUIManager.IsReLockSkill) {
                Debug.LogError("Lock RE!!!!");
                if (IconID == ESkillType.Lock) {
                    var bb = new SkillIcon();
                    bb = this;
                    bb.IconID = ESkillType.Lock;
                    bb.IsLoopSkill = false;
                    DropItemManager.Instance.m_SkillUIManager.OnClickItem(bb);
                }
            }

            if (DropItemManager.Instance.m_SkillUIManager.IsReViolentSkill) {
                Debug.LogError("Violent RE !!!");
                if (IconID == ESkillType.Violent) {
                    var ss = new SkillIcon();
                    ss = this;
                    ss.IconID = ESkillType.Violent;
                    ss.IsLoopSkill = false;
                    DropItemManager.Instance.m_SkillUIManager.OnClickItem(ss);
                }
            }

            if (DropItemManager.Instance.m_SkillUIManager.IsReThunderSkill) {
                if (IconID == ESkillType.Thunder) {
                    var ss = new SkillIcon();
                    ss = this;
                    ss.IconID = ESkillType.Thunder;
                    ss.IsLoopSkill = false;
                    DropItemManager.Instance.m_SkillUIManager.OnClickItem(ss);
                }
            }
            if (DropItemManager.Instance.m_SkillUIManager.IsReThunderTwoSkill) {
                if (IconID == ESkillType.ThunderTwo) {
                    var ss = new SkillIcon();
                    ss = this;
                    ss.IconID = ESkillType.ThunderTwo;
                    ss.IsLoopSkill = false;
                    DropItemManager.Instance.m_SkillUIManager.OnClickItem(ss);
                }
            }

        }
        #endregion

        #region 操作說明
        /// <summary>
        /// Set by OnInfoClose. Until it is set, SetData does not start tutorials.
        /// </summary>
        private bool isInfoClose = false;
        public void StartTiro() {
            // The tutorial moves from close to Tip1 here, to Tip2 in StartUsing, and back to close
            // when ColdDown ends. Tip1 listens for the next left mouse press. Its message is shown
            // without a hide timer, so it stays until the first shot starts HideMsg.
            InputController.Instance.MouseLeftBtnDown += OnShootWhenMouseDown;
            m_TiroState = TiroState.Tip1;
            if (m_TiroTip != null && !m_TiroTip.activeInHierarchy) {
                m_TiroTip.SetActive(true);
            }
            if (m_MsgObject != null) {
                SetMsgText(LanguageManager.Instance.GetStaticString("SKILL_LOCK_TIRO1"), 20, false);
            }
        }

        // 當玩家射擊的時候調用
        private void OnShootWhenMouseDown() {
            // A one-shot listener: it removes itself, then both hide timers run for m_MsgShowTime
            // seconds.
            InputController.Instance.MouseLeftBtnDown -= OnShootWhenMouseDown;
            StartCoroutine("HideTiroTip");
            StartCoroutine("HideMsg");
        }

        public GameObject m_SkillTextObj;

        public void SetMsgText(string _msg, float _showTime = 20, bool isHide = true) {
            #region 六期會闖關：點擊感知問題
            // Stopping any pending HideMsg first keeps an older timer from hiding the new message
            // early.
            StopCoroutine("HideMsg");
            m_MsgShowTime = _showTime;
            #endregion
            m_MsgText.text = _msg;
            if (m_MsgObject != null && !m_MsgObject.activeInHierarchy) {
                m_MsgObject.SetActive(true);
                m_MsgText.gameObject.SetActive(true);
            }
            if (isHide)
                StartCoroutine("HideMsg");
        }

        IEnumerator HideMsg() {
            yield return new WaitForSeconds(m_MsgShowTime);
            if (m_MsgObject != null) {
                m_MsgObject.SetActive(false);
                m_MsgText.gameObject.SetActive(false);
            }
        }

        IEnumerator HideTiroTip() {
            // Uses the same m_MsgShowTime as HideMsg; the value is read when the wait begins.
            yield return new WaitForSeconds(m_MsgShowTime);
            if (m_TiroTip != null) {
                m_TiroTip.SetActive(false);
            }
        }

        private void DelayVipLock() {
            // Called by name through Invoke from ColdDown, four seconds after the tutorial popup.
            ValriZo.GameClient.Instance.getSkillSystem().SendSkillItemsMessage();
        }
        #endregion

        /// <summary>
        /// 技能快速鍵
        /// </summary>
        [SerializeField]
        GameObject m_HotKeyObject;

        #region 最後一次技能

        [SerializeField]
        GameObject m_LoopSkillObj;

        [NonSerialized]
        public bool IsLoopSkill = false;

        /// <summary>
        /// IsStartClick and LastTime form a long press. OnPointerDown starts it, pointer up or exit
        /// cancels it, and Update acts once Ping (1 second) has passed.
        /// </summary>
        private bool IsStartClick = false;

        private float LastTime;

        private float Ping = 1;

        void Update() {
            // Fires once per press, because IsStartClick is cleared at once. While the skill is in
            // use, the press arms a repeat through CheckLoop. Otherwise it sends this same icon to
            // OnClickItem, with IsLoopSkill set for Lock, Violent, Thunder and ThunderTwo; other
            // types are sent with IsLoopSkill unchanged.
            if (IsStartClick && (Time.time - LastTime) > Ping) {
                IsStartClick = false;

                if (IsUsing) {
                    CheckLoop();
                }
                else {
                    var aa = new SkillIcon();
                    aa = this;
                    if (IconID == ESkillType.Lock) {
                        aa.IconID = ESkillType.Lock;
                        aa.IsLoopSkill = true;
                    }
                    else if(IconID == ESkillType.Violent) {
                        aa.IconID = ESkillType.Violent;
                        aa.IsLoopSkill = true;
                    }
                    else if(IconID == ESkillType.Thunder) {
                        aa.IconID = ESkillType.Thunder;
                        aa.IsLoopSkill = true;
                    }
                    else if(IconID == ESkillType.ThunderTwo) {
                        aa.IconID = ESkillType.ThunderTwo;
                        aa.IsLoopSkill = true;
                    }

                    DropItemManager.Instance.m_SkillUIManager.OnClickItem(aa);
                }
            }
        }

        public void CheckLoop() {
            // Arms the repeat flag for this icon's skill type and shows the repeat indicator;
            // types other than these four leave both untouched. IsLoopSkill is cleared in every
            // case.
            if (IconID == ESkillType.Lock) {
                DropItemManager.Instance.m_SkillUIManager.IsReLockSkill = true;
                m_LoopSkillObj.SetActive(true);
            }
            else if (IconID == ESkillType.Violent) {
                DropItemManager.Instance.m_SkillUIManager.IsReViolentSkill = true;
                m_LoopSkillObj.SetActive(true);
            }
            else if (IconID == ESkillType.Thunder) {
                DropItemManager.Instance.m_SkillUIManager.IsReThunderSkill = true;
                m_LoopSkillObj.SetActive(true);
            }
            else if (IconID == ESkillType.ThunderTwo) {
                DropItemManager.Instance.m_SkillUIManager.IsReThunderTwoSkill = true;
                m_LoopSkillObj.SetActive(true);
            }

            IsLoopSkill = false;
        }

        #region IPointerDownHandler 实现

        public void OnPointerDown(PointerEventData eventData) {
            IsStartClick = true;
            LastTime = Time.time;
        }

        #endregion

        #region IPointerUpHandler 实现

        public void OnPointerUp(PointerEventData eventData) {
            IsStartClick = false;
        }

        #endregion

        #region IPointerExitHandler 实现

        public void OnPointerExit(PointerEventData eventData) {
            IsStartClick = false;
        }

        #endregion

        #endregion
    }
}
