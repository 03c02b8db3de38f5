/*
 * A popup page for choosing how many cards of one weapon-card tier to use. Init registers
 * long-press and animation-end listeners, records the fly object's start position and a
 * seat-dependent target, and caches the seat's player UI controller and the manager. Show reads
 * the tier button's level, count and bet, clamps the use count, fills texts and sprites, and opens
 * the page. Confirm remembers the count for that level, calls the manager's StartWeaponCard, and
 * runs a coroutine. The coroutine waits until both the hide animation has ended and
 * DisplayUseCount has been called, or until 10 seconds pass. It then tweens the count object,
 * tells the player UI to display it, and closes the page.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using ALLAVEX;

namespace JallaNia
{
    public class WeaponCardUsePage : MonoBehaviour
    {
        [SerializeField]
        private Text m_WeaponCardNameText;
        [SerializeField]
        private Text m_HaveCountText;
        [SerializeField]
        private Text m_CurrentCountText;
        [SerializeField]
        private Text m_FlyObjCountText;
        [SerializeField]
        private Text m_BetText;
        [SerializeField]
        private Text m_FlyObjBetText;
        [SerializeField]
        private Image m_WeaponCardImg;
        [SerializeField]
        private Image m_FlyObjWeaponCardImg;
        [SerializeField]
        private GameObject m_UIMask;//頁面透明遮罩物件

        [SerializeField]
        private Sprite[] m_ElectricImages = new Sprite[5];
        [SerializeField]
        private Sprite[] m_DrillImages = new Sprite[5];
        [SerializeField]
        private LongPressHandler m_PlusLongPress;
        [SerializeField]
        private LongPressHandler m_MinusLongPress;
        [SerializeField]
        private Button m_PlusBtn;
        [SerializeField]
        private Button m_MinusBtn;

        [SerializeField]
        private Animator m_Animator;
        [SerializeField]
        private AnimationEvents m_AnimationEvents;

        [SerializeField]
        private Transform m_FlyCountTrans;
        [SerializeField]
        private Transform m_FlyPos_Left;
        [SerializeField]
        private Transform m_FlyPos_Right;
        [SerializeField]
        private float m_fFlyTime = 0.5f;

        /// <summary>
        /// Non-null only while the fly sequence runs; DisplayUseCount checks it, and the coroutine
        /// clears it at the end.
        /// </summary>
        private Coroutine m_FlyCoroutine;
        private const float m_cFlyTimeOut = 10f;
        private float m_fTime;
        /// <summary>
        /// The coroutine proceeds only after both this flag (set by OnHideEnd) and m_bIsReadyToFly
        /// (set by DisplayUseCount) are true; both are reset when it finishes.
        /// </summary>
        private bool m_bIsHideEnd;
        private bool m_bIsReadyToFly;
        /// <summary>
        /// The fly object's local position captured in Init; Show restores it so a previous fly
        /// does not leave the object displaced.
        /// </summary>
        private Vector3 m_FlayStartPos;
        private Vector3 m_FlyPos;

        private ESkillType m_SelectedType = ESkillType.None;
        /// <summary>
        /// The setter refreshes button interactivity and both count labels. With a max of 3, a
        /// value of 3 disables plus and a value of 1 disables minus, so m_iMaxCount must be set
        /// before this is assigned.
        /// </summary>
        private int m_iUseCount
        {
            get { return i_UseCount; }
            set
            {
                i_UseCount = value;
                m_PlusBtn.interactable = (value < m_iMaxCount);
                m_MinusBtn.interactable = (value > 1);
                if (null != m_CurrentCountText)
                    m_CurrentCountText.text = "X" + value.ToString();
                if (null != m_FlyObjCountText)
                    m_FlyObjCountText.text = "X" + value.ToString();
            }
        }
        private int i_UseCount = 1;

        private PlayerUICtrl m_playerUICtrl;
        private WeaponCardManager m_WeaponCardMgr;
        private WeaponCardTierBtn m_SelectedTierBtn;
        /// <summary>
        /// This and m_iMaxCount are reset to 1 in OnDisable.
        /// </summary>
        private int m_iPlayerPossess = 1;
        private int m_iMaxCount = 1;
        private const int m_cMaxUseCount = 1000;
        /// <summary>
        /// One remembered use count per level index, five slots that start at 1; the parsed level
        /// must fall in 0 to 4 to index it.
        /// </summary>
        private int[] m_prevUseCountAry;
        private int m_iCurLevel;
        private double m_dBet;
        

        #region Unity Method
        /// <summary>
        /// Undoes the listener registrations made in Init and stops any running fly sequence.
        /// </summary>
        private void OnDestroy()
        {
            if (null != m_PlusLongPress)
                m_PlusLongPress.OnLongPressEvent.RemoveListener(OnClickPlus);
            if (null != m_MinusLongPress)
                m_MinusLongPress.OnLongPressEvent.RemoveListener(OnClickMinus);
            if (null != m_FlyCoroutine)
                StopCoroutine(m_FlyCoroutine);
            if (null != m_AnimationEvents)
                m_AnimationEvents.AnimationEnd.RemoveAllListeners();
        }
        /// <summary>
        /// Clears only the current selection; the use count and the remembered per-level counts
        /// persist across hides.
        /// </summary>
        private void OnDisable()
        {
            m_SelectedType = ESkillType.None;
            m_SelectedTierBtn = null;
            m_iPlayerPossess = 1;
            m_iMaxCount = 1;
            m_dBet = 0;
        }
        #endregion
        #region 類別方法
        public void Init(WeaponCardManager weaponCardMgr)
        {
            m_prevUseCountAry = new int[5];
            for (int i=0; i< m_prevUseCountAry.Length; i++)
            {
                m_prevUseCountAry[i] = 1;
            }

            if (null != m_PlusLongPress)
                m_PlusLongPress.OnLongPressEvent.AddListener(OnClickPlus);
            if (null != m_MinusLongPress)
                m_MinusLongPress.OnLongPressEvent.AddListener(OnClickMinus);
            if (null != m_AnimationEvents)
                m_AnimationEvents.AnimationEnd.AddListener(OnHideEnd);
            if (null != m_FlyCountTrans)
                m_FlayStartPos = m_FlyCountTrans.localPosition;
            // Seats 0 and 3 fly toward the left target; every other seat flies toward the right.
            int seat = ValriZo.GameClient.Instance.getGameSystem().getMainPlayer().seat;
            if (null != m_FlyPos_Left && null != m_FlyPos_Right)
                m_FlyPos = (seat == 0 || seat == 3) ? m_FlyPos_Left.localPosition : m_FlyPos_Right.localPosition;

            m_playerUICtrl = PlayerUIManager.Instance.GetPlayerUICtrl(seat);
            m_WeaponCardMgr = weaponCardMgr;
            // The page starts hidden until Show opens it.
            gameObject.SetActive(false);
        }
        public void Show(ESkillType type, WeaponCardTierBtn btn)
        {
            // A null button leaves the page state unchanged.
            if (null == btn)
                return;
            if (null != m_FlyCountTrans)
                m_FlyCountTrans.localPosition = m_FlayStartPos;
            m_SelectedType = type;
            m_SelectedTierBtn = btn;
            string sCurLevel = btn.m_sLevel;
            // The button's level string must match a WeaponCardLevel name exactly; otherwise the
            // page closes.
            if (System.Enum.IsDefined(typeof(WeaponCardManager.WeaponCardLevel), sCurLevel))
            {
                m_iCurLevel = (int)System.Enum.Parse(typeof(WeaponCardManager.WeaponCardLevel), sCurLevel);
                m_iPlayerPossess = btn.m_iCount;
                m_dBet = btn.m_dBet;
                // Example: possessing 1500 gives a max of 1000; possessing 4 with a remembered 7
                // gives a use count of 4.
                m_iMaxCount = Mathf.Min(m_iPlayerPossess, m_cMaxUseCount);
                m_iUseCount = (m_prevUseCountAry[m_iCurLevel] > m_iMaxCount) ? m_iMaxCount : m_prevUseCountAry[m_iCurLevel];
                string sBet = BetToString(m_dBet);
                if (null != m_BetText)
                    m_BetText.text = sBet;
                if (null != m_FlyObjBetText)
                    m_FlyObjBetText.text = sBet;
                if (null != m_HaveCountText)
                    m_HaveCountText.text = string.Format(LanguageManager.Instance.GetStaticString("WeaponCard_HaveCount"), m_iPlayerPossess);
                SetWeaponCardData(type, m_iCurLevel, sCurLevel);
                SetPageSwitch(true);
            }
            else
            {
                SetPageSwitch(false);
            }
        }
        #endregion
        #region UI Event
        public void OnClickPlus()
        {
            // The ++ goes through the setter twice. At a max of 5, it first sets 6 (enabling
            // nothing new, but updating the labels), then clamps back to 5. Long-pressing plus
            // calls this too.
            m_iUseCount = Mathf.Min(++m_iUseCount, m_iMaxCount);
        }
        public void OnClickMinus()
        {
            // As with plus, the decrement briefly sets 0 before clamping back to 1.
            m_iUseCount = Mathf.Max(--m_iUseCount, 1);
        }
        public void OnClickMax()
        {
            m_iUseCount = m_iMaxCount;
        }
        public void OnClickConfirm()
        {
            // Stores the count before starting, so the next Show for this level preselects it.
            m_prevUseCountAry[m_iCurLevel] = m_iUseCount;

            if (null != m_WeaponCardMgr)
            {
                // Only the mask hides here; the page stays active so the animator and the
                // coroutine can keep running.
                if (null != m_UIMask)
                    m_UIMask.SetActive(false);
                m_WeaponCardMgr.StartWeaponCard(m_SelectedType, m_SelectedTierBtn, m_iUseCount);
                if (null != m_FlyCoroutine)
                    StopCoroutine(m_FlyCoroutine);
                // Any earlier fly sequence is stopped first, so only one runs at a time.
                m_FlyCoroutine = StartCoroutine(UseCountFly());
            }
            else
            {
                // With no manager, confirming just closes the page.
                SetPageSwitch(false);
            }
        }
        public void OnClickClose()
        {
            SetPageSwitch(false);
        }
        #endregion
        #region Public Method
        /// <summary>
        /// 轉移投放武器卡圖示 至UI
        /// </summary>
        /// <returns></returns>
        public bool DisplayUseCount()
        {
            // Succeeds only while a fly sequence is running and a player UI controller exists; on
            // success it releases the coroutine's wait.
            if (null != m_playerUICtrl && null != m_FlyCoroutine)
            {
                m_bIsReadyToFly = true;
                return true;
            }
            m_bIsReadyToFly = false;
            return false;
        }
        #endregion
        #region 自定義私有方法
        /// <summary>
        /// Picks sprites by card type and level. A level beyond the sprite array leaves the images
        /// unchanged but still sets the name; other types change nothing.
        /// </summary>
        private void SetWeaponCardData(ESkillType type, int iLevel, string sLevel)
        {
            switch (type)
            {
                case ESkillType.Ts_skc_electric:
                    if (iLevel < m_ElectricImages.Length)
                    {
                        if (null != m_WeaponCardImg)
                            m_WeaponCardImg.sprite = m_ElectricImages[iLevel];
                        if (null != m_FlyObjWeaponCardImg)
                            m_FlyObjWeaponCardImg.sprite = m_ElectricImages[iLevel];
                    }
                    if (null != m_WeaponCardNameText)
                        m_WeaponCardNameText.text = sLevel + " " + LanguageManager.Instance.GetStaticString("ELECTRIC_CARD");
                    break;
                case ESkillType.Ts_skc_drill:
                    if (iLevel < m_DrillImages.Length)
                    {
                        if (null != m_WeaponCardImg)
                            m_WeaponCardImg.sprite = m_DrillImages[iLevel];
                        if (null != m_FlyObjWeaponCardImg)
                            m_FlyObjWeaponCardImg.sprite = m_DrillImages[iLevel];
                    }
                    if (null != m_WeaponCardNameText)
                        m_WeaponCardNameText.text = sLevel + " " + LanguageManager.Instance.GetStaticString("DRILL_CARD");
                    break;
                default:
                    break;
            }
        }
        /// <summary>
        /// All open and close paths go through here, so auto-shoot is paused exactly while the page
        /// is shown.
        /// </summary>
        private void SetPageSwitch(bool bIsOn)
        {
            gameObject.SetActive(bIsOn);
            if (null != m_UIMask)
                m_UIMask.SetActive(bIsOn);
            WeaponManager.Instance.m_bPauseAutoShoot = bIsOn;
        }
        private IEnumerator UseCountFly()
        {
            if (null != m_FlyCountTrans && null != m_Animator)
            {
                // Starting this animation should eventually raise AnimationEnd, which calls
                // OnHideEnd and sets the hide flag.
                m_Animator.SetBool("ToStart", true);
                m_fTime = Time.timeSinceLevelLoad;
                // Polls every frame using time since level load, against the 10-second limit.
                while (Time.timeSinceLevelLoad - m_fTime < m_cFlyTimeOut && (!m_bIsReadyToFly || !m_bIsHideEnd))
                    yield return null;
                //Time Out
                if (Time.timeSinceLevelLoad - m_fTime >= m_cFlyTimeOut)
                {
                    // On timeout, the tween and the UI command are skipped, but the page still
                    // closes.
                    Debug.LogError("WeaponCardUsePage Time Out!");
                }
                //方塊投出效果
                else
                {
                    float x = m_FlayStartPos.x;
                    // The x tween runs in parallel and only writes the captured local x. The y
                    // tween below applies both values and forces z to 0.
                    DOTween.To(_x => x = _x, m_FlayStartPos.x, m_FlyPos.x, m_fFlyTime).SetEase(Ease.Linear);
                    // Only the y tween is awaited; both share m_fFlyTime, so they finish together.
                    // X moves linearly, while y uses InBack, which dips backward before
                    // travelling.
                    yield return DOTween.To(_y => m_FlyCountTrans.localPosition = new Vector3(x, _y, 0), m_FlayStartPos.y, m_FlyPos.y, m_fFlyTime).SetEase(Ease.InBack).WaitForCompletion();
                    if (null != m_playerUICtrl)
                        m_playerUICtrl.SendWeaponCardUICommand(m_SelectedType, WeaponCardUIAction.DisplayUseCount);
                }
                m_Animator.SetBool("ToStart", false);
            }
            // Closing and resetting the flags ensures the next confirm starts with a fresh wait.
            SetPageSwitch(false);
            m_bIsHideEnd = false;
            m_bIsReadyToFly = false;
            m_FlyCoroutine = null;
        }
        private void OnHideEnd() { m_bIsHideEnd = true; }
        /// <summary>
        /// Examples: 25000 gives "25K", 10500 gives "10,500" because it is not a multiple of 1000,
        /// 2,500,000 gives "2,500,000", and 12,500,000 gives "12M". N0 uses the current culture's
        /// separators.
        /// </summary>
        private string BetToString(double dBet)
        {
            string sOut = string.Empty;
            if (dBet >= 10000 && dBet < 1000000 && dBet % 1000 == 0)
            {
                // The division is exact here because of the multiple-of-1000 check; the M branch
                // below truncates instead.
                int Kbet = (int)(dBet / 1000);
                sOut = string.Format("{0:N0}", Kbet) + "K";
            }
            else if (dBet >= 10000000)
            {
                int Mbet = (int)(dBet / 1000000);
                sOut = string.Format("{0:N0}", Mbet) + "M";
            }
            else
            {
                sOut = string.Format("{0:N0}", dBet);
            }
            return sOut;
        }
        #endregion
    } 
}
