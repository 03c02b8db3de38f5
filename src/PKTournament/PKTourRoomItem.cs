/*
 * Shows one tournament room card and runs its free-pass countdown. UpdateRoomDisplay copies a
 * RoomData into the labels, outline colours, background and buttons. It also sets the countdown
 * deadline and then activates the card, which Awake had hidden. Update checks the deadline each
 * frame; once it passes, Update stops counting and asks PKTourCtrl for the free-pass reward. The
 * join and prize buttons raise static events that carry the room's string ID, so a single listener
 * serves every card.
 */
using PKTournament;
using System;
using UnityEngine;

namespace PKTournament {
	public class PKTourRoomItem : MonoBehaviour {
		private string m_strRoomID;
		private int m_iRoomID;

		public Color[] m_RoomNameOutlineColor;

		public UILabel m_RoomName;
		public UILabel m_NeedTicketText;
		public UILabel m_NeedTicketNum;
		public UILabel m_MaxPrizeCoinNum;
		public UISprite m_RoomBG;
		public string[] m_RoomBGSpriteNameAry;
		public GameObject[] m_HighRoomStarAry;
		public GameObject m_FreePass;
		public GameObject m_JoinNowBtnGO;
		public GameObject m_FreePassBtnGO;

		public GameObject m_FPLeftTimeGO;
		public MultLangBehaviour m_MultLangBehaviour;
		private int m_iFPLeftTime;
		/// <summary>
		/// Absolute deadline, set from the reported seconds plus one when data arrives, so Update
		/// can count down against the clock.
		/// </summary>
		private DateTime m_FPLeftTimeDt;
		private Timer m_FreePassUpdataTimer;
		private double m_dFreePassFinalDate;
		private bool m_bCanCountdown = false;

		public delegate void ClickJoinRoomBtnAction(string _sRoomID);
		public static event ClickJoinRoomBtnAction OnClickJoinRoomBtnEvent;

		public delegate void ClickPrizeInfoBtnAction(string _sRoomID);
		public static event ClickPrizeInfoBtnAction OnClickPrizeInfoBtnEvent;

		private string m_sOriNeedTicketText;
		private bool m_bIsOriNeedTicketText = true;
		public GameObject m_GetFreePassTip;

		public void Awake() {
			gameObject.SetActive(false);
			m_FreePassUpdataTimer = new Timer();
		}

		void Update() {
			if (m_bCanCountdown) {
				var st = string.Empty;

				if (MultLang.IsEnglish())
				{
					st = "in ";
				}

				// Remaining time is recomputed from the wall clock each frame; a deadline 90.6
				// seconds away passes 90 to getTimeString because the cast truncates.
				TimeSpan timeSpan = m_FPLeftTimeDt.Subtract(DateTime.Now);
				if(timeSpan.TotalSeconds > 0){
					m_MultLangBehaviour.SetLabelString("m_FPLeftTimeLabel", st + BaseFunc.getTimeString((Int32)timeSpan.TotalSeconds));
				}else{
					m_MultLangBehaviour.SetLabelString("m_FPLeftTimeLabel", st + BaseFunc.getTimeString(0));
					 // Clearing the flag stops Update from requesting the reward again on later
					 // frames.
					 m_bCanCountdown = false;
					PKTourCtrl.Instance.ReqGetFreePassReward();

				}
			}

		}

		public void UpdateRoomDisplay(RoomData _data) {
			m_iRoomID = _data.m_iRoomID;
			m_strRoomID = _data.m_sRoomID;
			m_RoomName.text = (string.IsNullOrEmpty(_data.m_sRoomName))? "-" : _data.m_sRoomName;
			// The room type is cast to an index into the colour and sprite arrays, so those arrays
			// need an entry for every type that arrives.
			m_RoomName.effectColor = m_RoomNameOutlineColor[(int)_data.m_matchRoomType];
			m_NeedTicketText.effectColor = m_RoomNameOutlineColor[(int)_data.m_matchRoomType];

			try {
				// The first call writes a "{0}" template and keeps it; later calls restore it
				// because the previous call replaced the label with a formatted number.
				if(m_bIsOriNeedTicketText)
				{
					m_NeedTicketNum.text = "{0}";
					m_sOriNeedTicketText = m_NeedTicketNum.text;
					m_bIsOriNeedTicketText = false;
				}
				else
					m_NeedTicketNum.text = m_sOriNeedTicketText;
				m_NeedTicketNum.text = (_data.m_iCombineTicket < 0) ? "-" : string.Format(m_NeedTicketNum.text, _data.m_iCombineTicket);
				m_NeedTicketNum.effectColor = m_RoomNameOutlineColor[(int)_data.m_matchRoomType];

			}

			catch {
				m_NeedTicketNum.text = "-";
				Debug.LogError("Format Exception");
			}
			// N0 adds group separators and drops decimals, so 1234567.8 shows as 1,234,568; a
			// negative pool, such as RoomData's -1 default, shows "-".
			m_MaxPrizeCoinNum.text = (_data.m_dPrizePool < 0.0d) ? "-" : string.Format("{0:N0}", _data.m_dPrizePool);

			m_RoomBG.spriteName = m_RoomBGSpriteNameAry[(int)_data.m_matchRoomType];

			// One second is added to the reported time. The -1 default therefore becomes 0 and a
			// reported 0 becomes 1, and both fail the > 1 test below and hide the countdown.
			m_iFPLeftTime = _data.m_iFreePassLeftTime + 1;
			m_FPLeftTimeDt = DateTime.Now.AddSeconds(m_iFPLeftTime);
			m_dFreePassFinalDate = _data.m_dFreePassFinalDate;

			if(_data.m_iGetTicketInterval != -1 && PKTutorialCtrl.Instance != null){
				PKTutorialCtrl.Instance.iGetFreeTicketInterval = _data.m_iGetTicketInterval;
				PKTutorialCtrl.Instance.iFreePassMaxLimit = _data.m_iFreePassMaxLimit;
				PKTutorialCtrl.Instance.iGetFreeTicketLeftTime = _data.m_iFreePassLeftTime;
				PKTutorialCtrl.Instance.dFinalDate = _data.m_dFreePassFinalDate;
			}

			if(m_iFPLeftTime > 1){
				m_bCanCountdown = true;
				m_FPLeftTimeGO.SetActive(true);
			}
			else{
				m_FPLeftTimeGO.SetActive(false);
				m_bCanCountdown = false;
			}

			if(_data.m_bFreePassRunOut && (int)_data.m_matchRoomType == 0){
				m_GetFreePassTip.SetActive(true);
			}
			else{
				m_GetFreePassTip.SetActive(false);
			}


			// Stars are only switched on here; this method has no path that hides them again.
			if (_data.m_matchRoomType == MatchRoomType.High) {
				foreach (var star in m_HighRoomStarAry){
					star.SetActive(true);
				}
			}


			// With free passes available, the free-pass button replaces Join Now only when the
			// combined ticket count is 0 or less.
			if(_data.m_iCombineFreePass > 0){
				m_FreePass.SetActive(true);

				if(_data.m_iCombineTicket>0){
					m_JoinNowBtnGO.SetActive(true);
					m_FreePassBtnGO.SetActive(false);
				}else{
					m_JoinNowBtnGO.SetActive(false);
					m_FreePassBtnGO.SetActive(true);
				}
			}else{
				m_FreePass.SetActive(false);
				m_JoinNowBtnGO.SetActive(true);
				m_FreePassBtnGO.SetActive(false);
			}

			gameObject.SetActive(true);
		}

		public void ClickJoinRoomBtn() {
			if (OnClickJoinRoomBtnEvent != null) {
				OnClickJoinRoomBtnEvent(m_strRoomID);
			}
		}

		public void ClickPrizeInfoBtn() {
			if (OnClickPrizeInfoBtnEvent != null) {
				OnClickPrizeInfoBtnEvent(m_strRoomID);
			}
		}

		public void OnClickFreePassLeftTime(){
			if(m_dFreePassFinalDate <= 0){
				return;
			}

			PKTutorialCtrl.Instance.isClickShow = true;
			// Tutorial steps for this hint are offset by 10 from the numeric room ID, so room 2
			// goes to step 12.
			PKTutorialCtrl.Instance.GoToStep(m_iRoomID+10);
		}

		public void OnClickGetFreePassTip(){
			PopUpMessageCtrl.ShowRewardPopUpMessage(PopUpMessageCtrl.RewardMessageType.PK_FREEPASS_RUNOUT_MESSAGE, null, true);
		}

		void OnDestroy() {
		}
	}
}
