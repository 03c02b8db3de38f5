/*
 * Drives the bottom bar of the slot UI through its states. Every state method first calls
 * ResetAllBtn, which hides and disables the buttons it manages, and then turns on only the buttons
 * that state needs, refreshing their GG_ButtonShowCtrl colours. A long press on the play button,
 * wired up in Init, either opens the auto-spin count menu or tells GG_AutoSpinHandler to stop. The
 * isOpenTimeMenu flag lets the first CheckAutoSpinMenu call after the menu opens leave it open.
 * Bet tips slide in and out through two coroutines, whose handles keep the two slides from
 * overlapping. m_dCurrentWinNum tracks the win counter's target so that further wins can be added
 * to it.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections.Generic;
using System.Collections;

namespace QUAVATO
{
    /// <summary>
    /// GS_BottomBar Ver 1 , Control by UGUI component
    /// </summary>
	public class GG_DownBarCtrlBase : MonoBehaviour 
	{
        #region - Attributes For Inspector -

        [Header("Buttons")]
		public Image SpinImage;
		public Button SpinButton;
		public Button StopButton;
		public Button StartButton;
		public Button AddBetButton;
		public Button DecBetButton;
		public Button StopAutoButton;
		public Button FastSpinButton;
		public Button SkipButton;
		public Button BagButton;
		public Button MaxBetButton;
        public Button InfoPageButton;
        public Button VipLevelUpButton;

        [Header("ButtonSubObjCtrl")]
        public GG_ButtonShowCtrl SpinShowCtrl;
		public GG_ButtonShowCtrl StopShowCtrl;
		public GG_ButtonShowCtrl StartShowCtrl;
		public GG_ButtonShowCtrl AddBetShowCtrl;
		public GG_ButtonShowCtrl DecBetShowCtrl;
		public GG_ButtonShowCtrl FastSpinShowCtrl;
		public GG_ButtonShowCtrl SkipShowCtrl;
		public GG_ButtonShowCtrl MaxBetShowCtrl;

		[Header("Output Object")]
		public Text BetLabelUI;
		public Text TotalBetLabelUI;
		public Text m_FreeGameBarLabel;
		public GameObject FreeGameBar;
        public GameObject m_FastSpinToogle;
		public NumberAnimation WinNumberCounter;

		[Header("Special Ctrl")]
		[SerializeField]
		private GG_AutoSpinHandler m_UGUIAutoSpinHandler;
		/// <summary>
		/// Its long-press callback is set in Init and cleared in OnDestroy.
		/// </summary>
		public GG_ButtonEvent m_PlayBtnEvent;
		public GameObject StartButtonTip;

		[Header("Platform Object")]
		public GameObject m_ItemBall;
		public GameObject m_PiggyBank;
		public Transform m_PiggyWinTransform;
		public Transform m_PiggyCoinTransform;
		public PiggyBankBtn m_PiggyBankBtn;
		public GameObject m_PlatformAwardMask;
		public GameObject m_InterativeMask;

		[Header("Tip Object")]
		public GameObject LeagueHinObj;
		/// <summary>
		/// 給金牌會員使用的hin
		/// </summary>
		public GameObject m_BetTip;
		/// <summary>
		/// 給銅牌會員使用的hin
		/// </summary>
		public GameObject m_BetTipBronze;
		public UGUISpriteChange[] m_VIPBetTipChange;

		/// <summary>
		/// Which bet tip, gold or bronze, was last shown. A hide request acts only when it matches
		/// this tip, so hiding one kind does not pull the other back.
		/// </summary>
		protected GameObject m_CurrentTipObj;
		/// <summary>
		/// A non-null handle means that slide is still running. ShowBetTip uses these handles to
		/// ignore repeated requests and to stop the opposite slide.
		/// </summary>
		protected Coroutine m_BetTipShow;
		protected Coroutine m_BetTipOut;
        #endregion - Attributes For Inspector -
        #region - Properties -
        /// <summary>
        /// The setter also shows or hides the fast-spin toggle object to match, when that object is
        /// assigned.
        /// </summary>
        public virtual bool IsFastPlay
        {
            get 
            {
                return m_bIsFastPlay;
            }
            set 
            { 
                m_bIsFastPlay = value; 
                if(m_FastSpinToogle!= null)
                    m_FastSpinToogle.SetActive(value);
            }
        }
        #endregion - Properties -

        #region - Unity Methods -
        protected virtual void Awake() {
            // m_UGUIAutoSpinHandler must be assigned in the inspector, or this throws a
            // NullReferenceException.
            m_UGUIAutoSpinHandler.HideTimesMenu();
            isOpenTimeMenu = false;//防止關閉次數選單
        }
		protected virtual void OnDestroy()
		{
			m_PlayBtnEvent.OnDownLongEvent = null;
			this.StopButton.onClick.RemoveAllListeners();
			this.StartButton.onClick.RemoveAllListeners();
			this.SkipButton.onClick.RemoveAllListeners();
			this.AddBetButton.onClick.RemoveAllListeners();
			this.DecBetButton.onClick.RemoveAllListeners();
			this.FastSpinButton.onClick.RemoveAllListeners();
			this.BagButton.onClick.RemoveAllListeners();
			this.MaxBetButton.onClick.RemoveAllListeners();
			this.StopAutoButton.onClick.RemoveAllListeners();
		}
        #endregion - Unity Methods -

        #region - Public -
        /// <summary>
        /// Must run before a long press can open the auto-play menu. FastSpinShowCtrl must be
        /// assigned whenever FastSpinButton is.
        /// </summary>
        public virtual void Init(bool _useFastBtn)
		{
			m_PlayBtnEvent.OnDownLongEvent = ShowAutoPlayMenu;
            if (FastSpinButton != null)
            {
                FastSpinButton.interactable = _useFastBtn;
                FastSpinShowCtrl.ChangeSubObjColor();
            }
            if (m_FastSpinToogle != null)
            {
                // The toggle reflects the current fast-play state only when the fast button is
                // allowed; otherwise it is always hidden.
                if (_useFastBtn)
                {
                    m_FastSpinToogle.SetActive(m_bIsFastPlay);
                }
                else
                    m_FastSpinToogle.SetActive(false);
            }
		}
		/// <summary>
		/// The idle state, in which spin, bet change, max bet and bag all accept input.
		/// </summary>
		public virtual void NormalStatus()
		{
			//將所有按鈕關閉
			ResetAllBtn ();
			//設定一般狀態需要顯示的按鈕 
			this.SpinButton.gameObject.SetActive(true);
			// The spin image's raycast target is switched together with the button, so the image
			// only catches touches while spin is usable.
			this.SpinImage.raycastTarget = true;
            this.SpinButton.interactable = true;
			this.AddBetButton.interactable = true;
			this.DecBetButton.interactable = true;
			MaxBetButton.interactable = true;
			BagButton.interactable = true;
			SpinShowCtrl.ChangeSubObjColor ();
			AddBetShowCtrl.ChangeSubObjColor ();
			DecBetShowCtrl.ChangeSubObjColor ();
			MaxBetShowCtrl.ChangeSubObjColor ();
			if(InfoPageButton!=null)
				InfoPageButton.interactable = true;
		}
		/// <summary>
		/// 一般的等待時間
		/// </summary>
		public virtual void DontTouchStatus()
		{
			ResetAllBtn ();
			//設定等待時間需要顯示的按鈕 
			this.SpinButton.gameObject.SetActive(true);
		}
		public virtual void ShowStopbtn()
		{
			ResetAllBtn ();
			// m_bCanUseStopBtn defaults to false, so unless it is set to true this shows a
			// greyed-out spin button instead of the stop button.
			if(m_bCanUseStopBtn)
			{
				this.StopButton.gameObject.SetActive(true);
				this.StopButton.interactable = true;
				this.StopShowCtrl.ChangeSubObjColor();
			}
			else
			{
				this.SpinButton.gameObject.SetActive(true);
				this.SpinButton.interactable = false;
				this.SpinImage.raycastTarget = false;
				this.SpinShowCtrl.ChangeSubObjColor();
			}
		}
		public virtual void ShowSkipBtn()
		{
			ResetAllBtn ();
			//設定裡面需要顯示的按鈕 
			this.SkipButton.gameObject.SetActive(true);
			this.SkipButton.interactable = true;
			this.SkipShowCtrl.ChangeSubObjColor ();
			this.BagButton.interactable = false;
		}
		/// <summary>
		/// No Skip
		/// </summary>
		public virtual void ShowAwardStatus()
		{
			//設定中獎狀態需要顯示的按鈕
			DontTouchStatus();
		}
		public virtual void ShowStartBtn()
		{
			ResetAllBtn ();
			// ResetAllBtn hides this tip again when the next state is entered.
			this.StartButtonTip.SetActive(true);
			this.StartButton.gameObject.SetActive(true);
			this.StartShowCtrl.ChangeSubObjColor ();
		}
		/// <summary>
		/// For Free Game
		/// </summary>
		public virtual void SpecialGameStatus()
		{
			ResetAllBtn ();
			FreeGameBar.SetActive(true);
		}
		public virtual void AutoPlayStatus(int Times)
		{
			// With Times 0, the spin button stays visible but disabled. Any other count, such as
			// 10, hides every button. In both cases the count is then passed on to the auto-spin
			// handler.
			if(Times==0)
				DontTouchStatus ();
			else
				ResetAllBtn ();
			m_UGUIAutoSpinHandler.ChangeAutoPlayStatus (Times);
		}

		/// <summary>
		/// Set to true when a long press opens the count menu; ResetAllBtn and CheckAutoSpinMenu
		/// set it back to false.
		/// </summary>
		protected bool isOpenTimeMenu;
		/// <summary>
		/// Returns true only when this call closed an open menu. The first call after a long press
		/// has opened the menu just clears the flag and returns false, leaving the menu open. The
		/// next call hides the menu and returns true. If the menu is inactive, it returns false.
		/// </summary>
		public bool CheckAutoSpinMenu()
		{
			// 確認Auto spin menu有沒有開啟
			if (m_UGUIAutoSpinHandler.GetAutoSpinMenuActive ()) {
				// 目前膜式
				if (isOpenTimeMenu) {
					// 切換回正常膜式
					isOpenTimeMenu = false;
					return false;
				}
				// Auto spin 中，關閉選單
				m_UGUIAutoSpinHandler.HideTimesMenu ();
				return true;
			}
			return false;
		}
        /// <summary>
        /// The common starting point of every state. Every referenced button and show controller
        /// must be assigned. It also passes 0 to the auto-spin handler and hides its menu.
        /// </summary>
        public virtual void ResetAllBtn()
        {
            //all of button close
            this.SpinButton.gameObject.SetActive(false);
            this.StopButton.gameObject.SetActive(false);
            this.SkipButton.gameObject.SetActive(false);
            this.StartButton.gameObject.SetActive(false);
            this.StartButtonTip.SetActive(false);
            this.FreeGameBar.SetActive(false);
            this.SpinImage.raycastTarget = false;
            this.SpinButton.interactable = false;
            this.StopButton.interactable = false;
            this.AddBetButton.interactable = false;
            this.DecBetButton.interactable = false;
            this.SkipButton.interactable = false;
            this.BagButton.interactable = false;
            this.MaxBetButton.interactable = false;

            this.SpinShowCtrl.ChangeSubObjColor();
            this.StopShowCtrl.ChangeSubObjColor();
            this.AddBetShowCtrl.ChangeSubObjColor();
            this.DecBetShowCtrl.ChangeSubObjColor();
            this.MaxBetShowCtrl.ChangeSubObjColor();
            this.SkipShowCtrl.ChangeSubObjColor();
			if(InfoPageButton!=null)
				InfoPageButton.interactable = false;
			m_UGUIAutoSpinHandler.ChangeAutoPlayStatus (0);
			m_UGUIAutoSpinHandler.HideTimesMenu ();
			isOpenTimeMenu = false;//防止關閉次數選單
		}

		/// <summary>
		/// Set first line ,第一行都永遠顯示
		/// </summary>
		/// <returns>The auto play data.</returns>
		public virtual List<GG_AutoPlayTimesItem> SetAutoPlayData ( GenericGDK.AutoPlayData AutoData)
		{
			// Forwards the data to the handler and returns the handler's list of item scripts.
			m_UGUIAutoSpinHandler.SetAutoSpinTimesData (AutoData);
			return m_UGUIAutoSpinHandler.GetItemScriptList;
		}
		public virtual void SetBetInfo (int _iLinesOrCost,double _dBetValue, double _dTotalBetValue, Color _BetTextColor)
		{
			// "N0" rounds to a whole number with group separators from the current culture. For
			// example, 12345.6 becomes "12,346" where the separator is a comma.
			TotalBetLabelUI.text = _dTotalBetValue.ToString ("N0");
			// For example, 25 lines at a bet of 40 shows "25 x 40".
			BetLabelUI.text = _iLinesOrCost + " x " + _dBetValue.ToString ("N0");
			TotalBetLabelUI.color = _BetTextColor;
		}
		public virtual void SetBetColor( Color _textColor )
		{
			TotalBetLabelUI.color = _textColor;
		}
		public virtual void SetFreeGameBarSpinTimes(int CurrentSpin , int TotalSpin)
		{  
			Debug.Log("[BottomBar][SetFreeGameBarSpinTimes] " + CurrentSpin + " / " + TotalSpin,Debug.PrintLevel.all);
			this.m_FreeGameBarLabel.text = CurrentSpin + " / " + TotalSpin;
		}
		public virtual void SetFreeGameBarSpinTimesByString (string Context)
		{
			Debug.Log("[BottomBar][SetFreeGameBarSpinTimes] " + Context,Debug.PrintLevel.all);
			this.m_FreeGameBarLabel.text = Context;
		}
		public void SetActiveLeagueHin( bool _active)
		{
			LeagueHinObj.SetActive (_active);
		}
		public virtual void BetTipActive(bool _active)
		{
			// Showing always marks the gold tip as current. Hiding acts only if the gold tip is
			// the one showing.
			if (_active) {
				m_CurrentTipObj = m_BetTip;
				ShowBetTip (m_CurrentTipObj,_active);
			} else {
				if (m_CurrentTipObj == m_BetTip) {
					ShowBetTip (m_CurrentTipObj,_active);
					m_CurrentTipObj = null;
				}
			}
		}
		public virtual void BetTipBronzeActive(bool _active , int _vip = 0)
		{
			if (_active) {
				m_CurrentTipObj = m_BetTipBronze;

				// Each sprite changer receives the VIP level before the bronze tip slides in.
				for (int i = 0; i < m_VIPBetTipChange.Length; i++) {
					m_VIPBetTipChange [i].ChangeSprite (_vip);
				}

				ShowBetTip (m_CurrentTipObj,_active);
			} else {
				if (m_CurrentTipObj == m_BetTipBronze) {
					ShowBetTip (m_CurrentTipObj,_active);
					m_CurrentTipObj = null;
				}
			}
		}

		/// <summary>
		/// A show request is ignored while a show slide is running; otherwise it stops any
		/// slide-out and starts sliding in. A hide request is ignored while a slide-out is running;
		/// otherwise it stops any show slide and starts sliding out. A request for a different tip
		/// while one is still showing is therefore ignored.
		/// </summary>
		protected virtual void ShowBetTip(GameObject _obj,bool _active)
		{
			// double click prevent
			if (_active) {
				if (m_BetTipShow != null) {
					return;
				}
				// interveen between TipOut
				if (m_BetTipOut != null) {
					StopCoroutine (m_BetTipOut);
					m_BetTipOut = null;
				}
				m_BetTipShow = StartCoroutine (ShowTip (_obj));
			} else {
				// double click prevent
				if (m_BetTipOut != null) {
					return;
				}
				if (m_BetTipShow != null) {
					StopCoroutine (m_BetTipShow);
					m_BetTipShow = null;
				}
				m_BetTipOut = StartCoroutine (TipOut (_obj));
			}
		}

		[Header("Parameter")]
		[SerializeField]
		protected float m_fTipShowY = 90f;
		[SerializeField]
		protected float m_fTipOutY = -30f;
		[SerializeField]
		protected float m_fTipSpeed = 4f;
		[SerializeField]
		protected float m_fTipShowTime = 3f;
		/// <summary>
		/// Raises the tip by m_fTipSpeed on each fixed update until it passes m_fTipShowY. Starting
		/// from -30 with speed 4, it stops at 94 after 31 steps. It then waits m_fTipShowTime and
		/// hides itself.
		/// </summary>
		private IEnumerator ShowTip(GameObject _obj)
		{
			_obj.SetActive (true);
			while (_obj.transform.localPosition.y <= m_fTipShowY) {

				Vector3 _vec = _obj.transform.localPosition;
				_vec.y += m_fTipSpeed;
				_obj.transform.localPosition = _vec;

				yield return new WaitForFixedUpdate ();
			}
			yield return new WaitForSeconds (m_fTipShowTime);
			// The handle is cleared first, so the hide call below does not try to stop this
			// running coroutine.
			m_BetTipShow = null;
			ShowBetTip (_obj, false);
		}

		/// <summary>
		/// Lowers the tip until it drops below m_fTipOutY, then deactivates it. From 94 with speed
		/// 4, it stops at -34.
		/// </summary>
		private IEnumerator TipOut(GameObject _obj)
		{
			while (_obj.transform.localPosition.y >= m_fTipOutY) {

				Vector3 _vec = _obj.transform.localPosition;
				_vec.y -= m_fTipSpeed;
				_obj.transform.localPosition = _vec;

				yield return new WaitForFixedUpdate ();
			}
			_obj.SetActive (false);
			m_BetTipOut = null;
		}

		/// <summary>
		/// The target of the last counter animation, which PlayWinNumAnime_Add adds to.
		/// </summary>
		protected double m_dCurrentWinNum;
		public void PlayWinNumAnime( double _win , float _time )
		{
			WinNumberCounter.totalAnimationTime = _time;
			WinNumberCounter.SetTargetNumberAnimation (_win, false);
			m_dCurrentWinNum = _win;
		}
		public void PlayWinNumAnime_Add( double _win , float _time )
		{
			// Adds to the previous target rather than the number currently displayed. For example,
			// after PlayWinNumAnime(100), adding 50 animates the counter toward 150.
			m_dCurrentWinNum += _win;
			WinNumberCounter.totalAnimationTime = _time;
			WinNumberCounter.SetTargetNumberAnimation (m_dCurrentWinNum, false);
		}
		public void SetWinNumber( double _win )
		{
			// Jumps to the value with no animation and resets the base used for later additions.
			WinNumberCounter.SetNumberNow( _win );
			m_dCurrentWinNum = _win;
		}
		#endregion - Public -
		#region - Protected -

		/// <summary>
		/// The long-press handler for the play button. It does nothing while spin is disabled.
		/// During auto play it passes 0 to the handler; otherwise it opens the count menu and sets
		/// isOpenTimeMenu so the next CheckAutoSpinMenu call leaves the menu open.
		/// </summary>
		private void ShowAutoPlayMenu()
		{
			if (!(SpinButton.interactable )) {
				return;
			}
			if (m_UGUIAutoSpinHandler.IsAutoPlaying) {
				m_UGUIAutoSpinHandler.ChangeAutoPlayStatus (0);
			} else {
				isOpenTimeMenu = true;
				m_UGUIAutoSpinHandler.ShowTimesMenu ();
			}
		}

		/// <summary>
		/// Read only by ShowStopbtn; it decides between showing the stop button and showing a
		/// disabled spin button.
		/// </summary>
		protected bool m_bCanUseStopBtn;
		protected bool m_bIsFastPlay;
		#endregion - Protected -

		#region - Other Interface -
		/// <summary>
		/// Both masks are optional; when one is not assigned, these calls do nothing.
		/// </summary>
		public void OnPlatformAwardMask_Event(bool isBool)
		{
			if (m_PlatformAwardMask != null) {
				m_PlatformAwardMask.SetActive (isBool);
			}
		}
		public void OnShowPopUp(bool _active)
		{
			if (m_InterativeMask != null) {
				m_InterativeMask.SetActive (_active);
			}
		}
		#endregion - Other Interface -
	}
}
