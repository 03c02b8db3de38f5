/*
 * Runs the lobby tool panel's open and closed states, its button layout, its red-dot hints and its
 * automatic closing. Start subscribes to input and feature-switch events, maps each assigned
 * button to its label, hides or shows the red dots from PlayerPrefs, and hooks an animation event.
 * Each toggle disables the child buttons and plays the show or end clip; the animation event
 * enables them again. The sale, gachapon, fish boat and activity mission switches change which
 * buttons are active, then call ChangeToolBtnPosition to redo the layout. All close timers share
 * one coroutine handle, which is stopped before a new timer starts.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using ValriZo;
using Cachapon;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using UnityEngine.UI;
namespace JallaNia {
/// <summary>
/// Slide-out tool panel. State is true while shown; opening starts a timer that closes it again
/// unless the pointer is over it, and a left click outside it closes it at once.
/// </summary>
public class TogglePosition : MonoBehaviour, IPointerExitHandler, IPointerEnterHandler {
	/// <summary>
	/// Written only by TriggerToggle(bool); the background click, pointer exit and outside-click
	/// handlers read it to decide whether there is anything to close.
	/// </summary>
	public bool State;

	public GameObject UIToolTextObj;
	public Vector2 From;
	public Vector2 To;
	public float Duration = 0.5f;

	private int m_iTotalBtnWidth;

	/// <summary>
	/// Set by the pointer enter and exit handlers; while true, opening starts no auto-close timer
	/// and outside clicks are ignored.
	/// </summary>
	[SerializeField]
	private bool m_MouseEnter;

	[SerializeField]
	private int m_NormalBtnWidth = 70;
	[SerializeField]
	private int m_NarrowBtnWidth = 60;
	[SerializeField]
	private float m_NarrowScale = 0.9f;
	/// <summary>
	/// Scale given to every active button and label when the layout is not normal and a flash sale
	/// is on; with the default 0.9, buttons shrink to 90%.
	/// </summary>
	[SerializeField]
	private Vector2 m_BtnBaseRect = new Vector2(7, 0);
	public bool m_bAutoChangeToInitState = true;

	/// <summary>
	/// Handle of the pending DelaySwitchState run; every path that starts a new timer stops this
	/// one first, so at most one close is pending.
	/// </summary>
	private Coroutine m_InitStateCoroutine;
	private ToggleAlpha m_ToggleAlpha;

	[SerializeField]
	private GameObject m_SaleBtn;
	[SerializeField]
	private GameObject m_BuyBtn;
	[SerializeField]
	private GameObject m_SaleBtnText;
	[SerializeField]
	private GameObject m_BuyBtnText;

	[SerializeField]
	private RectTransform m_RFishBoatBtn;
	[SerializeField]
	private RectTransform m_RActivityMissionBtn;
	[SerializeField]
	private RectTransform m_RGachaponBtn;
	[SerializeField]
	private RectTransform m_RChangeGunBtn;
	[SerializeField]
	private RectTransform m_RHomeBtn;
	[SerializeField]
	private RectTransform m_RBuyBtn;
	[SerializeField]
	private RectTransform m_RSaleBtn;
	[SerializeField]
	private RectTransform m_RMusicBtn;
	[SerializeField]
	private RectTransform m_RInfoBtn;
	[SerializeField]
	private RectTransform m_RLeaderBtn;

	[SerializeField]
	private RectTransform m_RSaleTxt;
	[SerializeField]
	private RectTransform m_RBuyTxt;
	[SerializeField]
	private RectTransform m_RInfoTxt;
	[SerializeField]
	private RectTransform m_RLeaderTxt;

	[SerializeField]
	private RectTransform m_LBLeftTime;
	[SerializeField]
	private RectTransform m_LBLeftTimeTxt;
	[SerializeField]
	private Vector2 m_LeftTimeFrom = new Vector2(-43.2f, 91.3f);
	[SerializeField]
	private Vector2 m_LeftTimeTo = new Vector2(50f, 91.3f);

	[SerializeField]
	private Image m_BGImg;

    /// <summary>
    /// Filled once in Start with every assigned button rect; only the leader, info, sale and buy
    /// buttons have a label, and the others map to null. RearrangeButtons walks it to keep each
    /// label's active state and scale matched to its button.
    /// </summary>
    private Dictionary<RectTransform, RectTransform> m_BtnRectTxtDict = new Dictionary<RectTransform, RectTransform>();

    // 新手教學 _ 按鍵提示紅點
    [Header("RedDot")]
    public GameObject ArrowRedDot;
    public GameObject WeaponChangeBtnRedDot;
    public GameObject GachaponBtnRedDot;
    public GameObject FishBoatBtnRedDot;
    /// <summary>
    /// Activated while the panel is open and deactivated on close.
    /// </summary>
    public GameObject BackGroundBtn;


    [Header("Animator")]
    [SerializeField]
    private Animator m_Animator;

    /// <summary>
    /// False from each toggle until the animation event fires, so OnClickTrigger ignores clicks
    /// while a show or end clip is running.
    /// </summary>
    [SerializeField]
    private bool m_bIsClickEnabled = true;

    protected ALLAVEX.AnimationEvents m_AniEvents;
    /// <summary>
    /// Guards against adding the animation-event listener a second time.
    /// </summary>
    protected bool m_IsAddEventInAnimation;

    /// <summary>
    /// Collected once in Start. By default GetComponentsInChildren skips inactive children, so
    /// buttons under objects that are inactive at that moment are not in this list.
    /// </summary>
    private Button[] m_ChildButtons;

	private float m_GetFlashSaleTime;
	/// <summary>
	/// Last flag passed to OnSaleSwitchCB. It is only stored when m_SaleBtn is assigned, and it
	/// decides whether the non-normal layout uses the narrow scale.
	/// </summary>
	private bool m_isFlashSale;

	[Header("ActivityMission")]
	[SerializeField]
	private ActivityMissionManager m_ActivityMission;

	// Use this for initialization
	void Start () {
		m_ToggleAlpha = gameObject.GetComponent<ToggleAlpha>();

		// Both subscriptions are removed in OnDestroy.
		InputController.Instance.MouseLeftBtnDown += OnMouseDown;
        Cachapon.FH_CachaponWindow.CachaponSwitchEvent += OnGachaponSwitch;

		gameObject.GetComponent<RectTransform>().anchoredPosition = From;
		UIToolTextObj.GetComponent<RectTransform>().anchoredPosition = From;

        if(m_Animator == null)
        {
            m_Animator = gameObject.GetComponentInChildren<Animator>();
        }

        if (m_RFishBoatBtn != null)
		m_BtnRectTxtDict.Add(m_RFishBoatBtn, null);
		if (m_RActivityMissionBtn != null)
		m_BtnRectTxtDict.Add(m_RActivityMissionBtn, null);
		if (m_RGachaponBtn != null)
		m_BtnRectTxtDict.Add(m_RGachaponBtn, null);
		if (m_RChangeGunBtn != null)
		m_BtnRectTxtDict.Add(m_RChangeGunBtn, null);
		if (m_RLeaderBtn != null)
		m_BtnRectTxtDict.Add(m_RLeaderBtn, m_RLeaderTxt);
		if (m_RInfoBtn != null)
		m_BtnRectTxtDict.Add(m_RInfoBtn, m_RInfoTxt);
		if (m_RHomeBtn != null)
		m_BtnRectTxtDict.Add(m_RHomeBtn, null);
		if (m_RSaleBtn != null)
		m_BtnRectTxtDict.Add(m_RSaleBtn, m_RSaleTxt);
		if (m_RBuyBtn != null)
		m_BtnRectTxtDict.Add(m_RBuyBtn, m_RBuyTxt);
		if (m_RMusicBtn != null)
		m_BtnRectTxtDict.Add(m_RMusicBtn, null);

		// Turns off each child button's built-in transition, so changing interactable leaves its
		// look alone; the change-gun button's alpha is set by hand in SetChildButtonsEnable.
		m_ChildButtons = GetComponentsInChildren<Button>();
		if (m_ChildButtons != null && m_ChildButtons.Length > 0)
		{
			for(int i = 0; i < m_ChildButtons.Length; i++)
			{
				m_ChildButtons[i].transition = Selectable.Transition.None;
			}
		}

		// The sale button starts hidden; OnGetSaleInfo shows or hides it later, and each call
		// redoes the layout.
		OnSaleSwitchCB(false);
        BuyCtrl.OnGetSaleInfo += OnSaleSwitchCB;
		if (GameLogic_Lobby.Instance != null)
		{
			GameLogic_Lobby.Instance.GetSaleSwitch();

			// Applies the gachapon and fish boat switches from the lobby data already received,
			// before any later switch event arrives.
			if (DragonCtrl.s_FH_EnterLobbyData != null)
            {
                OnGachaponSwitch(DragonCtrl.s_FH_EnterLobbyData.ToBoolean("enable_exchange_center"));
            }
            if (DragonCtrl.sFishHunterData != null)
            {
                OnFishBoatSwitch( DragonCtrl.sFishHunterData.m_bFishBoatOpen);
            }
		}

		// A dot is shown while its pref is 0, which is also the default when the key is missing.
		bool weaponChangeRedDot = PlayerPrefs.GetInt("WeaponShopChange", 0) == 0;
        bool gachaponRedDot = PlayerPrefs.GetInt("GachaponChange", 0) == 0;
        bool fishBoatRedDot =  PlayerPrefs.GetInt("FishBoatChange", 0) == 0;
        
		// A dot is hidden by scaling it to zero, not by deactivating it, and CheckArrowRedDot
		// reads that scale back for the fish boat dot.
		WeaponChangeBtnRedDot.transform.localScale = weaponChangeRedDot ? Vector3.one : Vector3.zero;
        FishBoatBtnRedDot.transform.localScale = fishBoatRedDot ? Vector3.one : Vector3.zero;
        
        if (GachaponBtnRedDot != null)
        {
             // Any non-zero gachapon value is rewritten to 1. A stored 2, which CheckArrowRedDot
             // treats as on, is therefore cleared before the arrow check just below.
             if (gachaponRedDot)
            {
                GachaponBtnRedDot.transform.localScale = Vector3.one;
            }
            else
            {
                GachaponBtnRedDot.transform.localScale = Vector3.zero;
                PlayerPrefs.SetInt("GachaponChange", 1);
                PlayerPrefs.Save();
            }
        }

        CheckArrowRedDot();

        m_AniEvents = GetComponentInChildren<ALLAVEX.AnimationEvents>();
        if (m_AniEvents == null)
        {
            m_AniEvents = gameObject.AddComponent<ALLAVEX.AnimationEvents>();
        }
        if (m_IsAddEventInAnimation == false)
        {
            // The listener goes on element 0 of AnimationCenter; when an animation event calls it,
            // OnAnimationEvent re-enables the child buttons.
            m_AniEvents.AnimationCenter.Add(new UnityEvent());
            m_AniEvents.AnimationCenter[0].AddListener(OnAnimationEvent);
            m_IsAddEventInAnimation = true;
        }

	}

	/// <summary>
	/// The sale button and its label follow the flag only when m_SaleBtn is assigned; the layout is
	/// redone in either case.
	/// </summary>
	private void OnSaleSwitchCB(bool _isFlashSale)
	{
		if (m_SaleBtn != null)
		{
			m_isFlashSale = _isFlashSale;

			m_SaleBtn.SetActive(m_isFlashSale);
			m_SaleBtnText.SetActive(m_isFlashSale);
		}
		ChangeToolBtnPosition();
	}

	private void OnGachaponSwitch(bool _isOpen)
	{
		if (m_RGachaponBtn != null)
		{
			m_RGachaponBtn.gameObject.SetActive(_isOpen);
		}
		ChangeToolBtnPosition();
	}

    public void OnFishBoatSwitch( bool _isOpen)
	{
        if(m_RFishBoatBtn != null)
        {
            m_RFishBoatBtn.gameObject.SetActive(_isOpen);
        }

        if (FishBoatManager.Instance != null)
        {
		    FishBoatManager.Instance.EnableFishBoat( _isOpen);
        }
		ChangeToolBtnPosition();
	}
    public void OnActivityMissionSwitch( bool bIsOpen)
    {
        // SetActive is called only when the wanted state differs from the current one.
        if ((m_RActivityMissionBtn != null) && (m_RActivityMissionBtn.gameObject.activeSelf != bIsOpen))
        {
            m_RActivityMissionBtn.gameObject.SetActive(bIsOpen);
        }

        ChangeToolBtnPosition();
    }
	/// <summary>
	/// The common and rookie game levels use the normal layout. Every other level, and the case
	/// with no lobby instance, uses the non-normal one.
	/// </summary>
	private void ChangeToolBtnPosition()
	{
        if(GameLogic_Lobby.Instance != null)
        {
            if (GameLogic_Lobby.Instance.gameLevel == GameLogic_Lobby.GameLevel.common || GameLogic_Lobby.Instance.gameLevel == GameLogic_Lobby.GameLevel.rookie)
		    {
			    RearrangeButtons(true);
		    }
		    else
		    {
			    RearrangeButtons(false);
		    }
        }
        else
        {
		    RearrangeButtons(false);
        }
	}

    /// <summary>
    /// Feature switches call SetActive first and only then arrive here, so the rookie branch below
    /// wins. At the rookie level isNormal is always true, so the change-gun, fish boat and gachapon
    /// buttons stay hidden whatever their switches say.
    /// </summary>
    private void RearrangeButtons(bool isNormal)
    {
		// The leader button, its label and the left-time pieces appear only in the non-normal
		// layout.
		m_RLeaderBtn.gameObject.SetActive(!isNormal);
		m_RLeaderTxt.gameObject.SetActive(!isNormal);
        m_LBLeftTime.gameObject.SetActive(!isNormal);
        m_LBLeftTimeTxt.gameObject.SetActive(!isNormal);
        if (GameLogic_Lobby.Instance != null && GameLogic_Lobby.Instance.gameLevel == GameLogic_Lobby.GameLevel.rookie)
        {
            m_RChangeGunBtn.gameObject.SetActive(!isNormal);
            m_RFishBoatBtn.gameObject.SetActive(!isNormal);
            m_RGachaponBtn.gameObject.SetActive(!isNormal);
            ArrowRedDot.SetActive(!isNormal);
        }

		int iBtnWidth = m_NormalBtnWidth;
        // Only a non-normal layout with a flash sale moves the target scale off 1; every other
        // combination keeps full size.
        Vector2 vScale = Vector2.one;
        if (isNormal)
        {
			if (m_isFlashSale)
            {
				iBtnWidth = m_NormalBtnWidth;
            }
        }
        else
        {
            if (m_isFlashSale)
            {
                vScale *= m_NarrowScale;
				iBtnWidth = m_NarrowBtnWidth;
            }
			else
			{
				iBtnWidth = m_NormalBtnWidth;
			}
        }

		// The home button's x scale records which scale was last applied. bInverse is true only
		// when that differs from the target; for example, home at 1 with a target of 0.9 rescales
		// everything, and a repeat call with the same target writes nothing.
		bool bPointerHomeState = m_RHomeBtn.localScale.x != 1;
        bool bPointerTargetState = vScale != Vector2.one;

		bool bInverse = (bPointerHomeState != bPointerTargetState);

        for (int i = 0; i < m_BtnRectTxtDict.Keys.Count; ++i)
        {
            var btn_rect = m_BtnRectTxtDict.Keys.ElementAt(i);
			RectTransform txt_rect = null;
			m_BtnRectTxtDict.TryGetValue(btn_rect, out txt_rect);

			// Each label follows its button's active state even when the button is inactive; after
			// that, only active buttons are rescaled.
			bool isActive = btn_rect.gameObject.activeSelf;

			if (txt_rect != null)
			{
				txt_rect.gameObject.SetActive(isActive);
			}

            if (!isActive)
				continue;

            if (bInverse)
            {
                btn_rect.localScale = new Vector3(vScale.x, vScale.y, 1);
				if (txt_rect != null)
				{
					txt_rect.localScale = new Vector3(vScale.x, vScale.y, 1);
				}
            }
        }
    }

    public void OnAnimationEvent()  
    {
        SetChildButtonsEnable(true);
    }

    /// <summary>
    /// Sets the click flag and the interactable state of every collected child button; the
    /// change-gun button gets the special handling below.
    /// </summary>
    private void SetChildButtonsEnable(bool bIsEnable)
    {
        m_bIsClickEnabled = bIsEnable;

        if (m_ChildButtons != null && m_ChildButtons.Length > 0)
        {
            for (int i = 0; i < m_ChildButtons.Length; ++i)
            {
                // The change-gun button is found by object name. While the main player's seat has
                // any of the listed skill states, it is dimmed to alpha 0.5, locked and fully
                // filled, whatever bIsEnable says.
                if (m_ChildButtons[i].name == "BtnChangeGun")
                {
                    int iSeat = GameClient.Instance.getGameSystem().getMainPlayerSeat();
                    bool bCannotUseSkill = GameClient.Instance.getSkillSystem().IsFireStorm(iSeat)
                                    || GameClient.Instance.getSkillSystem().IsEquipSkillTurrent(iSeat)
                                    || GameClient.Instance.getSkillSystem().IsViolent(iSeat)
                                    || GameClient.Instance.getSkillSystem().IsLock(iSeat)
                                    || GameClient.Instance.getSkillSystem().IsWheel(iSeat)
                                    || GameClient.Instance.getSkillSystem().IsThunder(iSeat)
                                    || GameClient.Instance.getSkillSystem().IsThunderTwo(iSeat);

                    if (bCannotUseSkill)
                    {
                        var color = m_ChildButtons[i].GetComponent<Image>().color;
                        color.a = 0.5f;
                        m_ChildButtons[i].GetComponent<Image>().color = color;
                        m_ChildButtons[i].interactable = false;

                        m_ChildButtons[i].transform.GetChild(0).GetComponent<Image>().fillAmount = 1;
                    }
                    else // 一般情況
                    {
                        // Alpha goes back to 1 only when enabling; disabling just turns off
                        // interactable and clears the fill.
                        if(bIsEnable == true)
                        {
                            var color = m_ChildButtons[i].GetComponent<Image>().color;
                            color.a = 1;
                            m_ChildButtons[i].GetComponent<Image>().color = color;
                        }

                        m_ChildButtons[i].interactable = bIsEnable;

                        m_ChildButtons[i].transform.GetChild(0).GetComponent<Image>().fillAmount = 0;
                    }
                }
                else
                {
                    m_ChildButtons[i].interactable = bIsEnable;
                }
            }
        }
    }

    void OnDestroy()
    {
        // InputController is checked for null because it may already be destroyed; the two static
        // events are removed without a check.
        if (InputController.Instance != null)
        {
            InputController.Instance.MouseLeftBtnDown -= OnMouseDown;
        }
        BuyCtrl.OnGetSaleInfo -= OnSaleSwitchCB;
        FH_CachaponWindow.CachaponSwitchEvent -= OnGachaponSwitch;
	}

    /// <summary>
    /// Flips this panel and its ToggleAlpha together, as OnClickTrigger and DelaySwitchState do, so
    /// the two stay in step.
    /// </summary>
    private void OpenWhenEnterGame()
    {
        TriggerToggle();
        m_ToggleAlpha.TriggerToggle();
    }

    public void OnClickTrigger()
	{
        // A click is dropped if Global refuses clicks or if the last toggle's animation has not
        // finished.
        if (!Global.Instance.IsCanClick())
            return;

        if (m_bIsClickEnabled == false)
            return;

        TriggerToggle();
        m_ToggleAlpha.TriggerToggle();
    }

    public void TriggerToggle()
    {
        TriggerToggle(!State);
    }

    /// <summary>
    /// Sets the state directly. Unlike the parameterless callers, it does not flip ToggleAlpha;
    /// OnClickBackGround relies only on this.
    /// </summary>
    public void TriggerToggle(bool bTo)
    {
        // Cancels any pending close first, so an old timer cannot flip the new state.
        if (m_InitStateCoroutine != null)
        {
            StopCoroutine(m_InitStateCoroutine);
        }
        if (AudioManager.Instance != null)             //操作音效
            AudioManager.Instance.PlayOneShot("02_betswitch", 1);
        State = bTo;

        // Buttons stay disabled until the show or end clip fires its animation event.
        SetChildButtonsEnable(false);

        if (bTo)
        {
            m_Animator.Play("UI_Tool_Show");
            BackGroundBtn.SetActive(true);

            // The timer starts with the default 5 seconds: opened at t=0 with the pointer outside,
            // the panel closes at about t=5.
            if(m_bAutoChangeToInitState && !m_MouseEnter)
            {
                m_InitStateCoroutine = StartCoroutine(DelaySwitchState());
            }

			if (m_ActivityMission != null)
			{
				// Opening this panel asks the activity mission panel to close.
				m_ActivityMission.TriggerToggle(false, true);
			}
        }
        else
        {
            m_Animator.Play("UI_Tool_End");
            BackGroundBtn.SetActive(false);
        }
    }

    public void OnClickBackGround()
    {
        if (State)
        {
            TriggerToggle(false);
        }
    }

    /// <summary>
    /// Flips the state after the delay rather than setting it to closed, so it counts on every
    /// toggle stopping this coroutine first.
    /// </summary>
    IEnumerator DelaySwitchState(float delay = 5)
    {
        yield return new WaitForSeconds(delay);
        TriggerToggle();
        m_ToggleAlpha.TriggerToggle();
    }

	/// <summary>
	/// On leaving the panel while it is open, any longer timer is replaced with a 0.5 second close.
	/// This happens even when m_bAutoChangeToInitState is false.
	/// </summary>
	public void OnPointerExit(PointerEventData eventData)
	{
        m_MouseEnter = false;

		if(State)
        {
            if (m_InitStateCoroutine != null)
            {
                StopCoroutine(m_InitStateCoroutine);
            }

            m_InitStateCoroutine = StartCoroutine(DelaySwitchState(0.5f));
        }
	}

	/// <summary>
	/// On entering the panel, any pending close is cancelled; leaving it again starts a new one.
	/// </summary>
	public void OnPointerEnter(PointerEventData eventData)
	{
        m_MouseEnter = true;

        if (m_InitStateCoroutine != null)
        {
            StopCoroutine(m_InitStateCoroutine);
        }
	}

    /// <summary>
    /// The arrow dot is shown when any of these is true: the gachapon pref is 0 or 2, the weapon
    /// shop pref is 0, the fish boat pref is 0, or the fish boat dot is currently at full scale.
    /// </summary>
    public void CheckArrowRedDot()
    {
        int weaponChange = PlayerPrefs.GetInt("WeaponShopChange", 0);
        int gachaponChange = PlayerPrefs.GetInt("GachaponChange", 0);
        int fishBoatChange = PlayerPrefs.GetInt("FishBoatChange", 0);

        bool isGachaponRedDotOn = gachaponChange == 0 || gachaponChange == 2;
        bool isWeaponShopRedDotOn = weaponChange == 0;
        bool isFishBoatRedDotOn = fishBoatChange == 0 || FishBoatBtnRedDot.transform.localScale == Vector3.one;
        
        if (ArrowRedDot != null)
        {
            if (isGachaponRedDotOn || isWeaponShopRedDotOn || isFishBoatRedDotOn)
            {
                ArrowRedDot.transform.localScale = Vector3.one;
            }
            else
            {
                ArrowRedDot.transform.localScale = Vector3.zero;
            }
        }
    }
	/// <summary>
	/// Any left click outside the panel while it is open closes it on the next frame, because the
	/// delay is 0. Clicks over the panel leave it open so its own buttons can act.
	/// </summary>
	private void OnMouseDown()
	{
        if(State && !m_MouseEnter)
        {
            if (m_InitStateCoroutine != null)
            {
                StopCoroutine(m_InitStateCoroutine);
            }

            m_InitStateCoroutine = StartCoroutine(DelaySwitchState(0));
        }
	}

	}
}
