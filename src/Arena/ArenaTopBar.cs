/*
 * Drives the arena match's top bar: a looping slide-in/slide-out carousel for the total prize, a
 * countdown to the match end, the ranking lists and a randomly chosen background track. Once
 * SetInitData stores the room and seat, it requests live info. Replies arrive through the static
 * ArenaCtrl.s_ReceiveLiveInfo event. Each reply waits until the displayed score has caught up with
 * the pushed score, then feeds the rank lists and may schedule the next request from the server's
 * reload interval. SetRoomData, called separately, sets up the timer, prize labels, prize list and
 * tutorial, while the button handlers toggle the prize panel and rank tab or hand control to
 * ArenaCtrl.
 */
using UnityEngine;
using System.Collections;
using System;

namespace Arena
{
	public class ArenaTopBar : MonoBehaviour
	{
		/// <summary>
		/// Panels whose depths SetPanelDetph reassigns in consecutive order, following array order.
		/// </summary>
		[SerializeField] private UIPanel[]			m_UIPanelAry;
		//top bar left
		[HeaderAttribute("獎金列表")]
		[SerializeField] private UILabel			m_PrizeValueLabel;
		[SerializeField] private UILabel[]			m_PrizeTipLabelAry;

		/// <summary>
		/// Toggled by ClickPrizeBtn; it decides whether the next click plays the prize tweens
		/// forward or in reverse.
		/// </summary>
		private bool		m_isShowPrizePanelNow = false;
		[SerializeField] private UITweener[]		m_PrizePanelTweenAry;
		[SerializeField] private TweenPosition		m_PrizeValueTween;
		[SerializeField] private TweenPosition		m_PrizeTipTween;
		/// <summary>
		/// Local offsets for the carousel: a label enters from 55 units above (m_InV3), rests at
		/// zero and leaves to 55 units below (m_OutV3).
		/// </summary>
		private Vector3		m_OutV3 = new Vector3(0, -55);
		private Vector3		m_ShowV3 = Vector3.zero;
		private Vector3		m_InV3 = new Vector3(0, 55);
		private Coroutine	m_PrizeCarouselCor;

		[SerializeField] private MultLangBehaviour	m_RewardCount;

		/// <summary>
		/// True while the current-rank list is shown; ClickPlayerDisplayTabBtn flips it to swap to
		/// the top list and back.
		/// </summary>
		private bool m_isShowCurrentPlayerNow = true;

		public UIWidgetGrid     m_TotalPrizeObj;
		public UIPanel[]			m_TutorialDarkPanel;

		/// <summary>
		/// Both must be non-empty before ReqArenaLiveInfo will send a request.
		/// </summary>
		private string			m_strRoomID = string.Empty;
		private string			m_strSeatSN = string.Empty;
	        
		//top bar right
		[HeaderAttribute("【Object Reference】")]
		public ArenaPrizeListWindow			m_ArenaPrizeListWindow;
		public CountDownTimer				m_CountdownTimer;
		public TabButtonManager				m_PlayerDisplayTabManager;
		public RankCurrentListCtrl			m_RankCurrentListCtrl;
		public RankTopListCtrl				m_RankTopListCtrl;
		public ArenaInGameTutorial			m_ArenaTutorial;
		public GameObject					m_LoadingCircle;

		[SpaceAttribute(10)]
		public UISprite						m_ClockIcon;

		[SpaceAttribute(10)]
		public UIAnchor						m_TopLeftButtonAnchor;

		[HeaderAttribute("Parameter Settings")]
		public float						m_fTopYPosition;
		/// <summary>
		/// Seconds left at which the timer starts flashing; SetRoomData also uses it to choose the
		/// clock's starting colour.
		/// </summary>
		public float						m_fTurnRedLeftTime;
		/// <summary>
		/// Seconds between checks while a pushed score waits for the on-screen score to catch up.
		/// </summary>
		public float						m_fPendingTime;

		private Coroutine					m_ColorChamgeCoroutine;
		[HeaderAttribute("BGM Settings")]
		public AudioClip[]					m_BGMList;

		void Awake()
		{
			// Subscribing in Awake lets replies arrive even before Start runs; the loading circle
			// stays up until the first good reply hides it.
			RegisterDelegateEvent();
            SetLoadingActive(true);
		}

		void OnDestroy()
		{
			// The event is static, so without this removal it would keep a reference to this
			// component and call it after destruction.
			UnRegisterStaticDelegateEvent();
		}

		private void RegisterDelegateEvent()
		{
			ArenaCtrl.s_ReceiveLiveInfo += ReqArenaLiveInfoCallback;
		}

		private void UnRegisterStaticDelegateEvent()
		{
			ArenaCtrl.s_ReceiveLiveInfo -= ReqArenaLiveInfoCallback;
		}

		// Use this for initialization
		private void Start()
		{
			m_TopLeftButtonAnchor.enabled = true;
			StartPrizeCarousel();
			// A start depth of 2000 gives the panels depths 2000, 2001, 2002 and so on, in array
			// order.
			SetPanelDetph(2000);
			m_RankTopListCtrl.SetVisible(false);
			m_RankCurrentListCtrl.SetVisible(true);

			Vector3 LocalScale = this.transform.localPosition;
			LocalScale.y = m_fTopYPosition;
			this.transform.localPosition = LocalScale;
			// Called by method name after half a second, so renaming ChoiceBGM would silently stop
			// the music.
			Invoke("ChoiceBGM", 0.5f);
		}

		private void ChoiceBGM()
		{
			if (m_BGMList.Length <= 0) {
				return;
			}

			// The integer Range excludes its upper bound, so with three clips the index is 0, 1 or
			// 2.
			int randomNum = UnityEngine.Random.Range(0, m_BGMList.Length);
			if (m_BGMList [randomNum] == null) {
				Debug.LogError ("BGM is missing!");
				return;
			}

			// The audio object is parented to the bar so it is destroyed with it; playback is left
			// to MachineHost when one exists.
			GameObject bgm = new GameObject ("BattleBGM");
			bgm.transform.parent = this.transform;

			AudioSource source = bgm.AddComponent<AudioSource> ();
			source.clip = m_BGMList [randomNum];

			//播放背景音樂
			if (MachineHost.MonoRef != null) {
				MachineHost.MonoRef.ChangeSequenceSpinAudio (source);
			}
		}

		public void SetInitData(string _sRoomID, string _sSeatSn)
		{
			m_strRoomID = _sRoomID;
			m_strSeatSN = _sSeatSn;
			ReqArenaLiveInfo();
		}

		private void ReqArenaLiveInfo()
		{
			// This guard makes the Invoke-scheduled reload do nothing until SetInitData has
			// supplied both identifiers.
			if (m_strRoomID == string.Empty || m_strSeatSN == string.Empty) {
				return;
			}

			ArenaCtrl.s_monoRef.GetArenaLiveInfo();
		}

		#region 請求成功的 Callback
		public void ReqArenaLiveInfoCallback (JSON _jsonData)
		{
			// A non-zero error code goes to ArenaCtrl for handling; the rank lists are left
			// unchanged and the loading circle is not hidden.
			int iErrorCode = ArenaCtrl.s_monoRef.GetErrorCode (_jsonData);
			if (iErrorCode != 0) {
				ArenaCtrl.s_monoRef.HandleErrorCode (iErrorCode, CMD.GET_ARENA_LIVE_INFO);
				return;
			}

			if (_jsonData == null) {
				Debug.LogError ("ReqArenaLiveInfoCallback 資料錯誤，請處理錯誤");
				return;
			}

			SetLoadingActive (false);

			JSON jsonRankData = _jsonData.ToJSON ("data");
			StartCoroutine (UpdateRankDataWithPendingCheck (jsonRankData));
		}

		private IEnumerator UpdateRankDataWithPendingCheck(JSON _rankData)
		{
			JSON jsonPlayerData = _rankData.ToJSON ("user");
			double dPlayerScorePush = jsonPlayerData.ToDouble ("score");

			// Holds the rank update back while the server's score is ahead of the score shown in
			// the UI. For example, with 1500 pushed and 1200 shown, it keeps waiting
			// m_fPendingTime steps until the UI reaches 1500.
			while (dPlayerScorePush > ArenaCtrl.s_monoRef.GetUIScore ()) {
				yield return new WaitForSeconds (m_fPendingTime);
			}

			SetRankData (_rankData);

			// The next request is scheduled only when the server sends reload_interval; without
			// it, polling stops after this update.
			if (_rankData.fields.ContainsKey ("reload_interval")) {
				double dReloadInterval = _rankData.ToDouble ("reload_interval");
				Invoke ("ReqArenaLiveInfo", (float)dReloadInterval);
			}
		}
		#endregion
		public void SetPanelDetph(int _iStartDepth)
		{
			for (int i = 0; i < m_UIPanelAry.Length; ++i) {
				m_UIPanelAry [i].depth = _iStartDepth + i;
			}
		}

		public void SetRoomData(JSON _data)
		{
			double dEndTime = _data.ToDouble ("play_end_time");
			// ShowTimeUp fires at the end timestamp, and SetTimeToRedHint fires once
			// m_fTurnRedLeftTime seconds remain.
			m_CountdownTimer.SetTargetTimestamp (dEndTime, ShowTimeUp);
			m_CountdownTimer.SetTriggerEventCallback (m_fTurnRedLeftTime, SetTimeToRedHint);

			double dEndCountDownTime = m_CountdownTimer.CountDownTime;
			// If less than the warning time is already left, the clock starts white instead of
			// green.
			if (dEndCountDownTime < m_fTurnRedLeftTime)
            {
				m_ClockIcon.color = new Color (1f,1f,1f);
				m_CountdownTimer.m_TimerLabel.color = new Color (1f, 1f, 1f);
			}
           else
            {
				m_ClockIcon.color = new Color(0f, 1f, 0f);
				m_CountdownTimer.m_TimerLabel.color = new Color(0f, 1f, 0f);
			}
			m_CountdownTimer.StartCounting();

			int iWinnerCount = _data.ToInt("winner_count");
			m_RewardCount.SetLabelStringFormat("RewardCount", new string[1]{iWinnerCount.ToString()});
            
			JSON jsonTotalPrize = _data.ToJSON ("total_prize");
			double dPrizeValue = jsonTotalPrize.ToDouble ("coin");
			// N0 formatting adds group separators and rounds away decimals, so 1234567.8 shows as
			// 1,234,568.
			m_PrizeValueLabel.text = string.Format ("{0:N0}", dPrizeValue);

			if (m_TotalPrizeObj != null)
			{
				m_TotalPrizeObj.InitSize();
			}

			JSON[] arAwardsJson = _data.ToArray<JSON>("prize_list");
			m_ArenaPrizeListWindow.SetPrizeListData (arAwardsJson);

			// Panels are dimmed to 0.15 while the tutorial runs; TutorialEndCallabck restores them
			// to full alpha.
			for(int i = 0; i < m_TutorialDarkPanel.Length; i ++)
				m_TutorialDarkPanel[i].alpha = 0.15f;

			m_ArenaTutorial.ShowStep(TutorialEndCallabck);
		}

		public void TutorialEndCallabck()
		{
			for(int i = 0; i < m_TutorialDarkPanel.Length; i ++)
				m_TutorialDarkPanel[i].alpha = 1f;
		}

		public void SetRankData(JSON _data)
		{
			JSON[] arRankTopData = _data.ToArray<JSON> ("top");
			m_RankTopListCtrl.SetRankData (arRankTopData);
			// "top" is stripped from the caller's JSON before the rest goes to the current-rank
			// list, which reads the user and neighbor entries.
			_data.fields.Remove ("top");
			m_RankCurrentListCtrl.SetRankData (_data);
		}

		private void SetTimeToRedHint ()
		{
			m_ColorChamgeCoroutine = StartCoroutine(FlashTimeLabelHint());
		}

		private IEnumerator FlashTimeLabelHint()
		{
			bool isWhite = true;
			double leftTime = 0;
			while (true) {
				// The colour toggles each time the whole-second part of the remaining time
				// changes. Because leftTime starts at 0, the first frame with one or more seconds
				// left turns the clock orange.
				if (Mathf.Floor ((float)m_CountdownTimer.CountDownTime) != Mathf.Floor ((float)leftTime)) {
					if (isWhite)
                    {
						m_ClockIcon.color = new Color (1, 0.513f, 0);
						m_CountdownTimer.m_TimerLabel.color = new Color (1, 0.513f, 0);
						isWhite = false;
					}
                    else
                    {
						m_ClockIcon.color = new Color (1, 1, 1);
						m_CountdownTimer.m_TimerLabel.color = new Color (1, 1, 1);
						isWhite = true;
					}
					leftTime = m_CountdownTimer.CountDownTime;
				}
				yield return new WaitForEndOfFrame();
			}
		}

		private void ShowTimeUp ()
		{
			// Stopping the flash first keeps it from overwriting the final orange colour.
			if (m_ColorChamgeCoroutine != null) {
				StopCoroutine(m_ColorChamgeCoroutine);
			}
			m_ClockIcon.color = new Color (1, 0.513f, 0);
			m_CountdownTimer.m_TimerLabel.color = new Color (1, 0.513f, 0);
			Debug.Log ("Time Up!",Debug.PrintLevel.all);
			ArenaCtrl.s_monoRef.TimesUp ();
		}

		#region ClickBtn
		public void ClickPrizeBtn()
		{
			Debug.Log ("[Arena] ClickPrizeBtn",Debug.PrintLevel.all);
			if (m_isShowPrizePanelNow == true)
			{
				m_ArenaPrizeListWindow.Off ();
				for (int i = 0; i < m_PrizePanelTweenAry.Length; ++i) {
					m_PrizePanelTweenAry [i].PlayReverse ();
				}
			}
			else
			{
				m_ArenaPrizeListWindow.On ();
				for (int i = 0; i < m_PrizePanelTweenAry.Length; ++i) {
					m_PrizePanelTweenAry [i].PlayForward ();
				}
			}
			m_isShowPrizePanelNow = !m_isShowPrizePanelNow;
		}


		public void ClickPlayerDisplayTabBtn(int _iTabIndex)
		{
			Debug.Log ("[Arena] ClickPlayerDisplayTabBtn",Debug.PrintLevel.all);
			if (m_isShowCurrentPlayerNow == true) 
			{
				// Index 1 is the top-list tab and index 0 the current-list tab, matching which
				// rank control is made visible.
				m_PlayerDisplayTabManager.GoIndex (1,false,false);
                m_RankTopListCtrl.SetVisible (true);
                m_RankCurrentListCtrl.SetVisible (false);
			} 
			else
			{
				m_PlayerDisplayTabManager.GoIndex (0,false,false);
                m_RankTopListCtrl.SetVisible (false);
                m_RankCurrentListCtrl.SetVisible (true);
			}
			m_isShowCurrentPlayerNow = !m_isShowCurrentPlayerNow;
		}

		public void ClickHomeBtn()
		{
			Debug.Log ("[Arena] ClickHomeBtn",Debug.PrintLevel.all);
			ArenaCtrl.s_monoRef.ToArenaLobby ();
		}

		public void ClickSettlementBtn()
		{
			Debug.Log ("[Arena] ClickSettlementBtn",Debug.PrintLevel.all);
			ArenaCtrl.s_monoRef.GiveUP ();
		}
		#endregion


		public void SetLoadingActive(bool _bIsActive)
		{
			m_LoadingCircle.SetActive (_bIsActive);
		}

		private void SetPrizeTipLabel(string _sText)
		{
			for (int i = 0; i < m_PrizeTipLabelAry.Length; ++i) {
				// The label's current text serves as the format string, with its {0} replaced by
				// the given text.
				m_PrizeTipLabelAry [i].text = string.Format(m_PrizeTipLabelAry[i].text, _sText);
			}
		}

		private void StartPrizeCarousel()
		{
			// Stopping any running carousel keeps two loops from driving the same tweens.
			if (m_PrizeCarouselCor != null) {
				StopCoroutine (m_PrizeCarouselCor);
			}

			m_PrizeCarouselCor = StartCoroutine (PrizeCarousel());
		}

		private IEnumerator PrizeCarousel()
		{
			while (true) {
				// In the first half the value slides in from above while the tip slides out below.
				// After four seconds they swap roles, so one full cycle lasts eight seconds.
				m_PrizeValueTween.ResetToBeginning (true);
				m_PrizeValueTween.from = m_InV3;
				m_PrizeValueTween.to = m_ShowV3;
				m_PrizeValueTween.Play ();

				m_PrizeTipTween.ResetToBeginning (true);
				m_PrizeTipTween.from = m_ShowV3;
				m_PrizeTipTween.to = m_OutV3;
				m_PrizeTipTween.Play ();

				yield return new WaitForSeconds (4f);

				m_PrizeTipTween.ResetToBeginning (true);
				m_PrizeTipTween.from = m_InV3;
				m_PrizeTipTween.to = m_ShowV3;
				m_PrizeTipTween.Play ();

				m_PrizeValueTween.ResetToBeginning (true);
				m_PrizeValueTween.from = m_ShowV3;
				m_PrizeValueTween.to = m_OutV3;
				m_PrizeValueTween.Play ();
                
				yield return new WaitForSeconds (4f);
			}
		}
	}
}
