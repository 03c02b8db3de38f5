/*
 * Shows the high-roller jackpot pool and announces new winners. OnInit subscribes
 * PrepareToSetNewStatus to the network's jackpot status event, and the polling hook requests
 * high-roller status. Each matching entry becomes a NewJackpotStatusData for SetAndCheckStatus,
 * which animates the pool and, when the last winner changes, slides in a winner board and fetches
 * the winner list again. The board moves from Hide to Tweening to Show and back, and OnUpdate
 * starts the slide-out after three seconds in Show. The displayed pool is kept in GameData so a
 * new instance resumes from it.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using ALLAVEX;

namespace ALLAVEX
{
	public class JackpotHighRoller : JackpotBase
	{
		/// <summary>
		/// True until the first status arrives; that first status sets the counter without
		/// animating.
		/// </summary>
		private bool IsFirstRecieveData;
		public List<JackpotWinnerData> WinnerData_List;
		
		private JackpotWinnerData m_LastWinnerData;
		private JackpotWinnerItem m_NewWinnerBoard;

        protected TweenPosition WinnerTweener;
		protected JackpotWinnerBase.ShowStatus BoardShowStatus;

		protected Timer m_Timer;
		

        protected override void OnInit()
        {
            base.OnInit();

            m_Timer = new Timer();

			IsFirstRecieveData = true;

            // The subscription is removed again in OnExit.
            NetworkConnt.Instance.NewJpStatusCallbackEvent += PrepareToSetNewStatus;
        }

        protected override void OnUpdate()
		{
			base.OnUpdate();

			// m_Timer is reset whenever a slide finishes, so this measures time since the board
			// reached Show.
			if (BoardShowStatus == JackpotWinnerBase.ShowStatus.Show && m_Timer.IsAbove(3f, true))
			{
				_HideNewWinner();
			}
		}

        protected override void SendGetJpCmd()
        {
            NetworkConnt.Instance.SendGetNewJpStatus(JackPotType.highroller, -1);
        }

        private void PrepareToSetNewStatus(JSON[] jsonData)
		{
            // An empty status array only reveals the jackpot object and leaves the number
            // unchanged.
            if (jsonData.Length == 0)
            {
				TigerCtrl.ShowGameObject(m_JackpotGO, true, 10000);
                return;
            }

			foreach (JSON jsonCheckData  in jsonData)
			{
				string sType = jsonCheckData.ToString("type");
				if (sType == JackPotType.highroller.ToString())
				{
					NewJackpotStatusData jsonNewJackpotData = new NewJackpotStatusData();
					
					jsonNewJackpotData.JackpotType = jsonCheckData.ToString("type");
					jsonNewJackpotData.JackpotGameID = jsonCheckData.ToArray<int>("game_id");
					jsonNewJackpotData.JackpotPool = jsonCheckData.ToDouble("pool");
					jsonNewJackpotData.JackpotBabyFound = jsonCheckData.ToDouble("baby_found");
					jsonNewJackpotData.JackpotMinbet = jsonCheckData.ToInt("min_bet");
					jsonNewJackpotData.LastWinner = SetJackWinnerData(jsonCheckData.ToJSON("last_jp_winner"));
					
					SetAndCheckStatus(jsonNewJackpotData);
				}
			}

		}
		
		public void SetAndCheckStatus(NewJackpotStatusData ReceiveData)
		{
			// On the first status with no saved pool, the display starts 100 to 999 below the real
			// pool and then counts up to it in the call below. It falls back to the real pool when
			// that start would be zero or less, or at or below baby_found. Example: pool 50000 and
			// a random value of 300 show 49700, then count to 50000.
			if (IsFirstRecieveData)
			{
				if (GameData.Instance.m_HR_JpLastPool == 0)
				{
					double dJp = ReceiveData.JackpotPool - UnityEngine.Random.Range(100, 1000);

					// apply basic
					if (dJp <= 0 || dJp <= ReceiveData.JackpotBabyFound)
					{
						dJp = ReceiveData.JackpotPool;
					}

					GameData.Instance.m_HR_JpLastPool = dJp;
				}

				SetGrandJpNumberAnim(GameData.Instance.m_HR_JpLastPool, false);

				IsFirstRecieveData = false;
			}

			// Saves the number currently displayed, parsed from the label text with commas
			// removed, so the label must hold a plain number.
			UILabel milLabel = m_JackpotNumAnim.GetComponent<UILabel>();
			if (milLabel != null)
			{
				string sNow = milLabel.text.Replace(",", "");
				GameData.Instance.m_HR_JpLastPool = double.Parse(sNow);
			}
			
			// IsFirstRecieveData is already false at this point, so this always asks for the
			// counting animation, which runs only when the target is higher.
			SetGrandJpNumberAnim(ReceiveData.JackpotPool, !IsFirstRecieveData);


			if (ReceiveData.LastWinner != null)
			{
				// The first winner seen is only remembered. A board appears only when a later
				// status carries a different user id or reward amount.
				if (m_LastWinnerData == null)
				{
					m_LastWinnerData = ReceiveData.LastWinner;
				}
				else if (m_LastWinnerData.UserID != ReceiveData.LastWinner.UserID || m_LastWinnerData.RewardAmount != ReceiveData.LastWinner.RewardAmount)
				{
					// _ShowNewWinner updates m_LastWinnerData only when the board is hidden, so
					// while a board is tweening or shown, the same winner is detected again on the
					// next poll and the list is fetched again.
					_ShowNewWinner(ReceiveData.LastWinner);
					SendGetWinnerList();
				}
			}

		}

		/// <summary>
		/// Maps one winner JSON object to JackpotWinnerData; FBID is set only when the third-party
		/// type contains "facebook".
		/// </summary>
		private JackpotWinnerData SetJackWinnerData(JSON _JsonData)
        {
            JackpotWinnerData _WinnerData = new JackpotWinnerData();

            _WinnerData.UserID = _JsonData.ToString("user_id");
            _WinnerData.UserName = _JsonData.ToString("nickname");
            _WinnerData.RewardAmount = _JsonData.ToDouble("award");
            _WinnerData.JpType = _JsonData.ToString("jp_type");
            _WinnerData.Country = _JsonData.ToString("country");
            _WinnerData.Vip = _JsonData.ToInt("vip");
            _WinnerData.GameId = _JsonData.ToInt("game_id");
            _WinnerData.GameName = _JsonData.ToString("game_name");

            JSON jsonThirdParty = _JsonData.ToJSON("third_party_info");

            string sType = jsonThirdParty.ToString("type");

            if (sType.Contains("facebook"))
            {
                _WinnerData.FBID = jsonThirdParty.ToString("id");
            }

            return _WinnerData;
        }

		protected void _ShowNewWinner(JackpotWinnerData m_JackpotWinnerData)
		{

			if (m_NewWinnerBoard == null)
			{
				// The board is created once under the top bar from the NewJPWinner resource and
				// its parent is positioned; later calls reuse it.
				m_NewWinnerBoard = NGUITools.AddChild(BarManager.Instance.GetTopBarControl().gameObject, (Resources.Load("NewJPWinner") as GameObject)).GetComponentInChildren<JackpotWinnerItem>();
                m_NewWinnerBoard.transform.parent.transform.localPosition = new Vector3(288f, -190f, 0f);            
			}

			// A new winner that arrives while the board is tweening or shown does not replace the
			// current one.
			if (BoardShowStatus == JackpotWinnerBase.ShowStatus.Hide)
			{
				m_NewWinnerBoard.gameObject.SetActive(true);
			
				m_LastWinnerData = m_JackpotWinnerData;
				m_NewWinnerBoard.Init(m_JackpotWinnerData);
				m_NewWinnerBoard.ReloadUserPic();

				BoardShowStatus = JackpotWinnerBase.ShowStatus.Tweening;
				// Slides the board from y 350 down to 0.
				_DoTweening(m_NewWinnerBoard.gameObject, 350, 0, new EventDelegate(_OnBoardFinished), 2f);
			}
		}
		
		private void _OnBoardFinished()
		{
			if (WinnerTweener != null)
			{
				EventDelegate.Remove(WinnerTweener.onFinished, _OnBoardFinished);
			}
			WinnerTweener = null;

			// An end at y 0 means the slide-in finished. Any other end is the slide-out, which
			// resets the board and deactivates it.
			if (m_NewWinnerBoard.transform.localPosition.y == 0)
			{
				BoardShowStatus = JackpotWinnerBase.ShowStatus.Show;
			}
			else
			{
				BoardShowStatus = JackpotWinnerBase.ShowStatus.Hide;
				m_NewWinnerBoard.UnInit();
				m_NewWinnerBoard.gameObject.SetActive(false);
			}

			m_Timer.Reset();
		}
		
		private void _HideNewWinner()
		{
			// A slide already in progress is never interrupted.
			if (BoardShowStatus != JackpotWinnerBase.ShowStatus.Tweening)
			{
				BoardShowStatus = JackpotWinnerBase.ShowStatus.Tweening;
				_DoTweening(m_NewWinnerBoard.gameObject, 0, 350, new EventDelegate(_OnBoardFinished));
			}
		}
		
		/// <summary>
		/// Places Target at (0, StartY) and tweens it to (0, EndY) over 0.5 seconds with an ease-in
		/// cubic curve. The finish delegate is added as one-shot.
		/// </summary>
		private void _DoTweening(GameObject Target, float StartY, float EndY, EventDelegate FinishedEvent, float DelayTime = 0f)
		{
			WinnerTweener = null;
			Target.transform.localPosition = new Vector3(0, StartY, 0);
			WinnerTweener = TweenPosition.Begin(Target, 0.5f, new Vector3(0, EndY, 0));
			WinnerTweener.method = UITweener.Method.EaseInCubic;
			EventDelegate.Add(WinnerTweener.onFinished, FinishedEvent, true);	
		}

       protected override void SendGetWinnerList()
        {
            GetNewWinnerList(JackPotType.highroller, -1);
        }

		private void GetNewWinnerList(JackPotType Type, int GameId)
		{
			if (isExit) return;
			
			JSON jsonData = new JSON();

			jsonData["lang"] = LanguageCtrl.Instance.GetDeviceLangCodeForServer();
			jsonData["type"] = Type.ToString();
			jsonData["game_id"] = GameId;
			
			NetworkConnt.Instance.sendCmd(CMD.GET_NEW_JP_WINNER, jsonData, CmdData.LEVEL.IGNORE_BUT_RETRY, GetNewWinnerCallBack);
		}

		private void GetNewWinnerCallBack(
			 string sArkType,
			 Ark.ArkClient.ResultStatus status,
			 JSON cmdData,
			 string sSN,
			 Ark.ArkConnModule www,
			 JSON extraLocalData)
		{
			if (isExit) return;

			// On any failure, SendGetWinnerList is scheduled by name for a retry after 20 to 40
			// seconds.
			if (!CheckCallbackError(CMD.GET_NEW_JP_WINNER, sArkType, status, cmdData, sSN))
			{
				ReSend("SendGetWinnerList");
				return;
			}

			isResend = false;

            if (WinnerData_List == null)
            {
                WinnerData_List = new List<JackpotWinnerData>(); ;
            }
            else
            {
                WinnerData_List.Clear();
            }

			// iCount runs across every high-roller block, so only the very first winner gets
			// isLastWinner. A positive RedWinnerCountMax ends a block's loop once the running
			// count reaches it; for example, a maximum of 5 with 8 winners in one block keeps 5. A
			// value of zero or below keeps every winner.
			int iCount = 0;
			int iCHECK = RedWinnerCountMax;

			JSON[] jsonDataArray = cmdData.ToArray<JSON>("data");
			
			foreach (JSON jsonCheckData in jsonDataArray)
			{
				string sType = jsonCheckData.ToString("type");
				if (sType == JackPotType.highroller.ToString())
				{
					JSON[] jsonWinnersList = jsonCheckData.ToArray<JSON>("winner_list");

				    foreach(JSON jsonWinnerData in jsonWinnersList)
				    {
						JackpotWinnerData jsonData = SetJackWinnerData(jsonWinnerData);
						
						if (iCount == 0)
						{
							jsonData.isLastWinner = true;
						}
						else
						{
							jsonData.isLastWinner = false;
						}
						
						WinnerData_List.Add(jsonData);
						
						iCount++;
						
						if (RedWinnerCountMax > 0 && iCount >= iCHECK)
						{
							break;
						}
				    }
				}
			}			
		}

		public void OnClickWinnerList()
		{
			Debug.Log("Open Winner List", Debug.PrintLevel.all);

			// Opens the winner window and hands it this instance and the current WinnerData_List.
			JackpotWinnerControl _Control = UIManagerTool.s_UIManageTool.OnOpenUI
				(UIManager.UIList.JackpotWinners, 
 				UILayerType.Normal, 
				UIColliderType.WithBg, 
				UICloseType.DestroyThisWindow, 
				UIOtherType.DoNothing, 
				UITweenType.None, 
				null).GetComponent<JackpotWinnerControl>();

			_Control.m_JackpotHighRoller = this;
			_Control.OnInit(WinnerData_List);
		}

        public override void OnExit()
        {
            base.OnExit();

            // Clearing the remembered winner makes a later re-init treat the next winner it sees
            // as the first.
            m_LastWinnerData = null;

            UILabel milLabel = m_JackpotNumAnim.GetComponent<UILabel>();
            // Stores the displayed pool in GameData only when it is positive; the next instance's
            // first status starts from this value.
            double m_dLastJpPrize = double.Parse(milLabel.text.Replace(",", ""));
            if (m_dLastJpPrize > 0)
            {
                GameData.Instance.m_HR_JpLastPool = m_dLastJpPrize;
            }

            NetworkConnt.Instance.NewJpStatusCallbackEvent -= PrepareToSetNewStatus;
        }

    }

}
