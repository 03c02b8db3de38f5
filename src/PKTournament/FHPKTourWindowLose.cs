/*
 * Shows a PK tournament loss result from a server JSON payload and runs the retry countdown and
 * the buttons. SetData decides from main_player_position which side shows the user, then fills in
 * scores, round, prize and retry costs. BtnShowCtrl picks the button layout, and CountDownTimer
 * enables retry, ticks once a second and disables it at zero. The click handlers compare the
 * cached ticket count with the cost: if it is short they open the product list, otherwise they ask
 * FHPKTourCtrl to retry and lock every button until ResetCanPress. m_bCanShowBtnEffect lets only
 * one button glow per press cycle.
 */
using UnityEngine;
using System.Collections;

namespace PKTournament
{
	public class FHPKTourWindowLose : PKTourResultWindow
	{
		/// <summary>
		/// Chooses which single button showButton makes visible: collect prize, or back to lobby.
		/// </summary>
		private enum BtnDisplayType
		{
			BACK_TO_LOBBY,
			GET_PRIZE
		}
		
#region Prefab变量
	#region 上方状态显示
		[Tooltip("自己的得分字")]
		public UILabel m_MyScoreUI = null;
		
		[Tooltip("自己的名子")]
		public UILabel m_MyNameUI = null;
		
		[Tooltip("自己的头像")]
		public UserFBPic m_MyFBPic = null;
		
		[Tooltip("自己勝利時放置的Obj")]
		public GameObject m_LeftWinnerObj = null;
	#endregion
	#region 下方状态显示
		[Tooltip("对手的得分字")]
		public UILabel m_OppoScoreUI = null;
		
		[Tooltip("对手的名子")]
		public UILabel m_OppoNameUI = null;
		
		[Tooltip("对手的头像")]
		public UserFBPic m_OppoFBPic = null;
		
		[Tooltip("自己勝利時放置的Obj")]
		public GameObject m_RightWinnerObj = null;
		
		[Tooltip("目前所在关卡")]
		public UILabel m_RoundUI = null;
		
		[Tooltip("累计可领得的奖卷")]
		public UILabel m_AccuPrizeUI = null;
		
		[Tooltip("要花多少场票才能Retry目前的轮次")]
		public UILabel m_RetryTicketUI = null;
		
		[Tooltip("要花多少场票才能Retry目下一轮的轮次")]
		public UILabel m_RetryDownTicketUI = null;
		
		[Tooltip("剩餘Retry时间")]
		public UILabel m_RetryLeftTimeUI = null;
		
		[Tooltip("WINNER文字")]
		public GameObject m_WinnerTextLabel = null;
		
		[Tooltip("Retry按键")]
		public UIButton m_RetryBtn = null;
		
		[Tooltip("Retry按键上的LABEL")]
		public UILabel[] m_RetryBtnTextLabel = null;
		
		[Tooltip("Retry按键上的次数")]
		public UILabel[] m_RetryRoundNumAry = null;
		
		[Tooltip("Retry Down按键")]
		public UIButton m_RetryDownBtn = null;
		
		[Tooltip("Retry Down按键上的LABEL")]
		public UILabel[] m_RetryDownTextLabel = null;
		
		[Tooltip("Retry Down按键上的次数")]
		public UILabel[] m_RetryDownRoundNumAry = null;
		
		[Tooltip("返回大厅按键")]
		public UIButton m_LobbyBtn = null;
		
		[Tooltip("领取奖卷按键")]
		public UIButton m_GetPrizeBtn = null;
		
		[Tooltip("领取按钮发光特效")]
		public GameObject m_GetPrizeBtnEffect = null;
		
		[Tooltip("回大厅按钮发光特效")]
		public GameObject m_LobbyBtnEffect = null;

		[Tooltip("Retry按钮发光特效")]
		public GameObject m_RetryBtnEffect = null;

		[Tooltip("Retry Down按钮发光特效")]
		public GameObject m_RetryDBtnEffect = null;
	#endregion
	#region Retry Button控制
		[Tooltip(" RETRY BUTTON 控制 时间底色变红")]
		public int m_iHintLessThanSec;

		[Tooltip(" RETRY BUTTON Background UI")]
		public UISprite m_RetryBtnBG = null;

		[Tooltip(" RETRY DOWN BUTTON Background UI")]
		public UISprite m_RetryDownBtnBG = null;

		[Tooltip(" RETRY BUTTON 图档名称")]
		public string m_RetryBtnSprite = null;

		[Tooltip(" RETRY DOWN BUTTON 图档名称")]
		public string m_RetryDownBtnSprite = null;

		[Tooltip(" RETRY BUTTON 不能按的时后图档名称")]
		public string m_RetryBtnDisactiveSprite = null;
	#endregion
	#region 战斗结果会让Retry Button上会改变呈现的图样
		[Tooltip(" RETRY BUTTON会出现的三种结果中的层的UI元素物件")]
		public PKTourRoundTower m_RoundTower = null;
	#endregion
	#region Retry扣场票特效
		[Tooltip("目前自己有多少场票")]
		public UILabel m_PlayerCurrentTicketsLabel = null;

		[Tooltip("Retry 按键的Particle效果")]
		public GameObject m_RetryBtnParticle;

		[Tooltip("Retry Down 按键的Particle效果")]
		public GameObject m_RetryDBtnParticle;

		[Tooltip("Retry Down 会减少场票的提示")]
		public GameObject m_RetryTips;
	#endregion
	#region 根据是否能Retry Down打开或关闭Retry Down Button
		[Header ("WindowsCtrlObject")]
		[Tooltip("两边时间物件和下面按键物件的父物件")]
		public GameObject m_LeftTimeObj;

		[Tooltip("返回大厅按键")]
		public GameObject m_LobbyBtnObj;

		[Tooltip("领取按钮")]
		public GameObject m_GetBtnObj;

		[Tooltip("Retry按键父物件")]
		public GameObject m_RetryBtnObj;

		[Tooltip("Retry Down按键父物件")]
		public GameObject m_RetryDownBtnObj;

		[Tooltip("第一轮结束没有领取奖金与没有Retry Down时，要显示跳过结果画面")]
		public GameObject m_RoundOneLoseObj;
	#endregion
#endregion

#region 战斗结果资讯	
		// 领取奖金的动作用
		private int m_iMainPlayerPosition = 0;		// 0 : player1   1 : player2
		/// <summary>
		/// Sent with the retry, retry-down and prize-collection requests.
		/// </summary>
		private string m_strBattleID;
		// 玩家分数相关
		private double m_MyScore;
		private string m_MyName;
		/// <summary>
		/// Cached ticket count that the retry clicks compare against. UpdateTicketNum changes it,
		/// but TicketAnimation only changes the label.
		/// </summary>
		private int m_iPlayerCurrentTickets;
		private string m_strMyThirdPartyID;
		private ThirdPartyType m_MyThirdPartyType;
		private string m_strMyThirdPartyPicUrl;
		
		private double m_OppoScore;
		private string m_OppoName;
		private string m_strOppoThirdPartyID;
		private ThirdPartyType m_OppoThirdPartyType;
		private string m_strOppoThirdPartyPicUrl;	

		private int m_round;
		private double m_AccuPrize;		//累计领取奖金
		private int m_RetryTicket;		//retry一轮需要的ticket
		/// <summary>
		/// CountDownTimer decrements this once a second, and the loop ends when it reaches zero.
		/// </summary>
		private int m_RetryLeftTime;	//retryLeft时间
		private double m_WinRoundPrize;	//每局赢得的奖金

		private bool m_bCanRetry;		//检查是否能够Retry
		private bool m_bCanRetryDown;	//检查是否能够Retry Down
		private int m_iRetryDownRound;	//ReTry Down会退到哪一轮
		/// <summary>
		/// Stays at -1, as does the round, unless can_retry, can_retry_down's key, retry_down_round
		/// and retry_down_ticket are all present.
		/// </summary>
		private int m_iRetryDownNeedTickets;	//ReTry Down需要多少场票
		/// <summary>
		/// Cost of the most recent retry or retry-down click, which ShowTicketAnimation later plays
		/// as the deduction.
		/// </summary>
		private int m_iTempNeedTickets;	//receive attachment时用来存放ticket的变数
		
		public bool m_bIsAbleToGetPrize;
		/// <summary>
		/// Gate that lets the first ShowBtnEffect activation through. SetData and
		/// ResetButtonCheckEffect re-arm it.
		/// </summary>
		private bool m_bCanShowBtnEffect;
		private JSON m_data;
#endregion
		/// <summary>
		/// Handle kept so that a repeated SetData or OnDestroy can stop the running countdown.
		/// </summary>
		private Coroutine m_CountDownTimer;
		
		public override void InitData() 
		{
			m_type = "LoseResult";
		}
		
		public override void SetData(JSON _data) 
		{
			// Re-arms the button glow for each new result.
			m_bCanShowBtnEffect = true;
			
			// Both avatars start in the default-picture state before SetUserPic is asked to load
			// the real ones.
			m_MyFBPic.SetDefaultPictureVisible( true );
			m_MyFBPic.SetUserPictureVisible( false );
			m_OppoFBPic.SetDefaultPictureVisible( true );
			m_OppoFBPic.SetUserPictureVisible( false );
			
			m_data = _data;
			// Without this field the user is treated as position 0, shown on the left.
			if(m_data.fields.ContainsKey("main_player_position"))
			{
				// 用于判定是左方还是右方获胜
				m_iMainPlayerPosition = m_data.ToInt("main_player_position");
			}
			else // Server less code
			{
				m_iMainPlayerPosition = 0;
			}
			
			m_strBattleID = m_data.ToString("battle_id");
			// 读取运动员资讯档
			JSON playerInfo = m_data.ToJSON("user_info");
			JSON OppoInfo = m_data.ToJSON("opponent_user_info");
			
			// The ticket count always comes from user_info, whichever side the user is drawn on.
			m_iPlayerCurrentTickets = playerInfo.ToInt("ticket");
			m_PlayerCurrentTicketsLabel.text = m_iPlayerCurrentTickets.ToString("N0");
			
			// 左边与右边在W/L时的选取
			if(m_iMainPlayerPosition == 0) //作为左方玩家(IS Player1)
			{
				// At position 0, player_score is the user's and goes to the left labels.
				m_MyScore = m_data.ToDouble("player_score");
				m_OppoScore = m_data.ToDouble("opponent_score");
				
				// 左边是玩家
				SetLeftPlayerData(playerInfo);
				// 右边是对手
				SetRightPlayerData(OppoInfo);
				
				
				// In a loss the winner marker goes on the opponent's side, here the right.
				m_LeftWinnerObj.SetActive(false);
				m_RightWinnerObj.SetActive(true);
			}
			else//作为右方玩家(IS Player 2)
			{
				// 得分玩家配置
				m_MyScore = m_data.ToDouble("opponent_score");
				// At position 1 the sides swap: the m_My* fields and labels hold the left side,
				// which is now the opponent.
				m_OppoScore = m_data.ToDouble("player_score");
				
				// 左边是对手
				SetLeftPlayerData(OppoInfo);
				// 右边是玩家
				SetRightPlayerData(playerInfo);
				
				
				// The opponent is on the left, so the winner marker goes there.
				m_LeftWinnerObj.SetActive(true);
				m_RightWinnerObj.SetActive(false);
			}
			
			// 设定玩家战绩
			m_MyScoreUI.text = string.Format("{0:N0}", m_MyScore);
			// N0 adds group separators and drops decimals, so 12345.6 shows as "12,346" under a
			// culture that uses commas.
			m_OppoScoreUI.text = string.Format("{0:N0}", m_OppoScore);
			
			// 读取奖卷资讯
			m_round = m_data.ToInt("round_no");
			m_AccuPrize = m_data.ToDouble("pre_prize");
			m_RetryTicket = m_data.ToInt("retry_ticket");
			m_RetryLeftTime = m_data.ToInt("retry_left_time");
			m_WinRoundPrize = m_data.ToDouble("total_prize");
			
			// Reset first so retry-down values from an earlier SetData don't carry over when the
			// fields are missing.
			m_bCanRetryDown = false;
			m_iRetryDownNeedTickets = -1;
			m_iRetryDownRound = -1;
			// 取的是否能Retry和能不能Retry Down的状态
			m_bCanRetry = m_data.ToBoolean("can_retry");

			// Retry-down is only considered when a plain retry is allowed. The round and ticket
			// labels are updated only when both values are present; otherwise they keep their
			// earlier text.
			if(m_bCanRetry && m_data.fields.ContainsKey("can_retry_down"))
			{
				m_bCanRetryDown = m_data.ToBoolean("can_retry_down");

				if(m_data.fields.ContainsKey("retry_down_round") && m_data.fields.ContainsKey("retry_down_ticket"))
				{
					m_iRetryDownRound = m_data.ToInt("retry_down_round");
					m_iRetryDownNeedTickets = m_data.ToInt("retry_down_ticket");

					foreach(UILabel round in m_RetryDownRoundNumAry)
					{
						round.text = m_iRetryDownRound.ToString();
					}

					m_RetryDownTicketUI.text = m_iRetryDownNeedTickets.ToString();
				}
			}

			// A loss in round 1 without retry-down gets the skip layout, whatever can_retry says.
			BtnShowCtrl(m_bCanRetryDown, m_round == 1);
			m_RetryTips.SetActive(m_bCanRetryDown);
			// Unlocks buttons that a previous retry click may have locked.
			SetActiveAllBtn(true);

			//设定Retry条件
			m_RoundTower.SetRoundLayer(m_round);

			// 设定奖券显示
			m_RoundUI.text = m_round.ToString();
			m_AccuPrizeUI.text = string.Format("{0:N0}", m_AccuPrize);
			foreach(UILabel round in m_RetryRoundNumAry)
			{
				round.text = m_round.ToString();
			}
			
			m_RetryTicketUI.text = m_RetryTicket.ToString();
			// Initial countdown text, shown before the coroutine's first one-second tick.
			m_RetryLeftTimeUI.text = getTimeString(m_RetryLeftTime);

			m_bIsAbleToGetPrize = m_data.ToBoolean("can_get_prize");
			
			// 按键
			if(DragonCtrl.State == DragonCtrl.DragonState.FISH_HUNTER_PK_TOURNAMENT_LOBBY) // PK活动大厅打来的档
			{
				// The prize button appears only in the PK lobby state with can_get_prize set;
				// every other case shows back-to-lobby.
				if(m_bIsAbleToGetPrize)
				{
					showButton(FHPKTourWindowLose.BtnDisplayType.GET_PRIZE);
				}
				else
				{
					showButton(FHPKTourWindowLose.BtnDisplayType.BACK_TO_LOBBY);
				}
			}
			else
			{
				showButton(FHPKTourWindowLose.BtnDisplayType.BACK_TO_LOBBY);
			}
			
			// Stopping the old countdown keeps two coroutines from decrementing m_RetryLeftTime
			// together.
			if(m_CountDownTimer != null)
			{
				StopCoroutine(m_CountDownTimer);
			}
			
			m_CountDownTimer = StartCoroutine(CountDownTimer());
			
			
			// Untracked, because it finishes after one frame.
			StartCoroutine(ResetSizeOfWinnerText());
		}
		
		private void SetLeftPlayerData(JSON playerInfo)
		{
			JSON thirdPartyInfo = playerInfo.ToJSON("third_party_info");
			// 取得好友的三方平台资料
			BaseFunc.ThirdPartyDataParse( thirdPartyInfo,
				ref m_MyThirdPartyType, ref m_strMyThirdPartyID, ref m_strMyThirdPartyPicUrl);
			
			m_MyFBPic.SetUserPic( m_strMyThirdPartyID, m_MyThirdPartyType, m_strMyThirdPartyPicUrl, true, true );
			m_MyName = playerInfo.ToString( "nickname" );
			m_MyNameUI.text = m_MyName;
		}
		
		private void SetRightPlayerData(JSON playerInfo)
		{
			JSON thirdPartyInfo = playerInfo.ToJSON("third_party_info");
			// 取得好友的三方平台资料
			BaseFunc.ThirdPartyDataParse( thirdPartyInfo,
				ref m_OppoThirdPartyType, ref m_strOppoThirdPartyID, ref m_strOppoThirdPartyPicUrl);
			
			m_OppoFBPic.SetUserPic( m_strOppoThirdPartyID, m_OppoThirdPartyType, m_strOppoThirdPartyPicUrl, true, true );
			m_OppoName = playerInfo.ToString( "nickname" );
			m_OppoNameUI.text = m_OppoName;
		}
		
		/// <summary>
		/// Waits until the end of the current frame, so the 0.4 scale is written after that frame's
		/// updates have run.
		/// </summary>
		IEnumerator ResetSizeOfWinnerText()
		{
			yield return new WaitForEndOfFrame();
			m_WinnerTextLabel.transform.localScale = new Vector3(0.4f, 0.4f, 1f);
		}
		
		/// <summary>
		/// Each case shows exactly one of the two buttons and hides the other.
		/// </summary>
		private void showButton(BtnDisplayType _type)
		{			
			switch(_type)
			{
				case BtnDisplayType.BACK_TO_LOBBY:
				{
					m_GetPrizeBtn.gameObject.SetActive(false);
					m_LobbyBtn.gameObject.SetActive(true);
				}
				break;
				
				case BtnDisplayType.GET_PRIZE:
				{
					m_GetPrizeBtn.gameObject.SetActive(true);
					m_LobbyBtn.gameObject.SetActive(false);
				}
				break;
			}
			
		}
		
		// 依秒数取得时间字串
		private string getTimeString(int iTime)
		{
			// Negative input clamps to 0. Minutes wrap at 60 and hours are dropped: 125 gives 2
			// minutes 5 seconds, "02:05", and 3725 also gives "02:05".
			if(iTime < 0)
			{
				iTime = 0;
			}
			
			int second = iTime % 60;
			int minute = (iTime / 60) % 60;
			
			return string.Format("{0:00}:{1:00}", minute, second);
		}
		
		/// <summary>
		/// If m_RetryLeftTime is already 0 or less, the loop is skipped and retry is disabled right
		/// after being enabled.
		/// </summary>
		IEnumerator CountDownTimer()
		{
			EnableRetry();
			
			while(m_RetryLeftTime > 0)
			{
				yield return new WaitForSeconds(1f);
				--m_RetryLeftTime;
				
				m_RetryLeftTimeUI.text = getTimeString(m_RetryLeftTime);
				
				// With m_iHintLessThanSec at 10, the label turns red from 9 seconds left and stays
				// green at 10 or more.
				if(m_RetryLeftTime < m_iHintLessThanSec)
				{
					m_RetryLeftTimeUI.color = new Color(1f, 0, 0);
				}
				else
				{
					m_RetryLeftTimeUI.color = new Color(0f, 1f, 0);
				}
			}
			
			DisableRetry();
		}

		/// <summary>
		/// Three layouts, all at y -177.5. With retry-down: prize/lobby at x -55, retry at 107,
		/// retry-down at 270. With retry only: prize/lobby at 18, retry at 196. With neither:
		/// prize/lobby centred at 107.5.
		/// </summary>
		private void BtnShowCtrl(bool _bCanRetryDown, bool _bRoundOneLose)
		{
			if(_bCanRetryDown) //如果可以Retry Down
			{				
				m_LeftTimeObj.SetActive(true);

				m_RetryDownBtnObj.SetActive(true);
				m_RetryDownBtnObj.transform.localPosition = new Vector3(270f, -177.5f);

				m_RetryBtnObj.SetActive(true);
				m_RoundOneLoseObj.SetActive(false);
				m_RetryBtnObj.transform.localPosition = new Vector3(107f, -177.5f);

				m_GetBtnObj.transform.localPosition = new Vector3(-55f, -177.5f);
				m_LobbyBtnObj.transform.localPosition = new Vector3(-55f, -177.5f);
			}
			else
			{
				if(_bRoundOneLose)
				{
					// The round-one layout hides the timer and both retry buttons and shows the
					// skip object. Only the lobby button is moved; the prize button keeps its
					// earlier position.
					m_LeftTimeObj.SetActive(false);

					m_RetryDownBtnObj.SetActive(false);

					m_RetryBtnObj.SetActive(false);
					m_RoundOneLoseObj.SetActive(true);

					m_LobbyBtnObj.transform.localPosition = new Vector3(-55f, -177.5f);
				}
				else
				{
					if(!m_bCanRetry)
					{
						// 不可Retry所以什么按键都不打开，只开启领取奖品与返回大厅按钮，并且调整位置
						m_LeftTimeObj.SetActive(false);

						m_RetryDownBtnObj.SetActive(false);
						m_RetryBtnObj.SetActive(false);

						m_RoundOneLoseObj.SetActive(false);

						m_GetBtnObj.transform.localPosition = new Vector3(107.5f, -177.5f);
						m_LobbyBtnObj.transform.localPosition = new Vector3(107.5f, -177.5f);						
					}
					else
					{
						// 不可Retry Down，所以只能开启Retry，并且调整位置
						m_LeftTimeObj.SetActive(true);

						m_RetryDownBtnObj.SetActive(false);
						m_RetryBtnObj.SetActive(true);

						m_RoundOneLoseObj.SetActive(false);

						m_RetryBtnObj.transform.localPosition = new Vector3(196f, -177.5f);

						m_GetBtnObj.transform.localPosition = new Vector3(18f, -177.5f);
						m_LobbyBtnObj.transform.localPosition = new Vector3(18f, -177.5f);
					}
				}				
			}
		}

		/// <summary>
		/// Both retry backgrounds get the same disabled sprite, and all their labels turn grey.
		/// </summary>
		private void DisableRetry()
		{
			m_RetryBtn.isEnabled = false;
			m_RetryDownBtn.isEnabled = false;
			m_RetryBtnParticle.SetActive(false);
			m_RetryDBtnParticle.SetActive(false);
			
			m_RetryBtnBG.spriteName = m_RetryBtnDisactiveSprite;
			m_RetryDownBtnBG.spriteName = m_RetryBtnDisactiveSprite;
			
			for(int i = 0; i < m_RetryBtnTextLabel.Length; ++i)
			{
				m_RetryBtnTextLabel[i].color = new Color(0.5f, 0.5f, 0.5f);
			}
			
			for(int i = 0; i < m_RetryDownTextLabel.Length; ++i)
			{
				m_RetryDownTextLabel[i].color = new Color(0.5f, 0.5f, 0.5f);
			}
			
			foreach(UILabel round in m_RetryRoundNumAry)
			{
				round.color = new Color(0.5f, 0.5f, 0.5f);
			}
			
			foreach(UILabel round in m_RetryDownRoundNumAry)
			{
				round.color = new Color(0.5f, 0.5f, 0.5f);
			}
			
		}
		
		/// <summary>
		/// Restores white button text, green round numbers and timer, and the normal sprites.
		/// OnDisable also calls it, so a reused window starts enabled.
		/// </summary>
		private void EnableRetry()
		{
			m_RetryBtn.isEnabled = true;
			m_RetryDownBtn.isEnabled = true;
			m_RetryBtnParticle.SetActive(true);
			m_RetryDBtnParticle.SetActive(true);
			
			for(int i = 0; i < m_RetryBtnTextLabel.Length; ++i)
			{
				m_RetryBtnTextLabel[i].color = new Color(1f, 1f, 1f);
			}
			
			for(int i = 0; i < m_RetryDownTextLabel.Length; ++i)
			{
				m_RetryDownTextLabel[i].color = new Color(1f, 1f, 1f);
			}
			
			m_RetryLeftTimeUI.color = new Color(0f, 1f, 0);
			
			foreach(UILabel round in m_RetryRoundNumAry)
			{
				round.color = new Color(0f, 1f, 0);
			}
			
			foreach(UILabel round in m_RetryDownRoundNumAry)
			{
				round.color = new Color(0f, 1f, 0);
			}
			
			m_RetryBtnBG.spriteName = m_RetryBtnSprite;
			m_RetryDownBtnBG.spriteName = m_RetryDownBtnSprite;
		}
		
		/// <summary>
		/// From the FISH_HUNTER state this goes through the controller to the PK lobby; otherwise
		/// it closes this window and reloads the battle list.
		/// </summary>
		public void ClickBackToLobbyBtn()
		{
			PlayButtonClickSound();
			ShowBtnEffect(m_LobbyBtnEffect, true);
			
			if(DragonCtrl.State == DragonCtrl.DragonState.FISH_HUNTER) //是不是从Fish hunter那边进来的
			{
				FHPKTourCtrl.Instance.BackToPKLobby();
			}
			else
			{
				OnClickCloseWindow();
				FHPKTourCtrl.Instance.ReloadUserBattleList();
			}
			Debug.LogWarning("ClickBackToLobbyBtn");
		}
		
		/// <summary>
		/// The window closes itself only outside the FISH_HUNTER state, but the CollectPrize
		/// message opens in every case with the battle ID, round and accumulated prize.
		/// </summary>
		public void ClickGetPrize()
		{
			if(DragonCtrl.State != DragonCtrl.DragonState.FISH_HUNTER) //不是从Fish hunter那边进来的档
			{
				ShowBtnEffect(m_GetPrizeBtnEffect, true);
				OnClickCloseWindow();
				// 关掉自己
			}
			
			// 先拿到奖金
			JSON data = new JSON();
			data["battle_id"] = m_strBattleID;
			data["round"] = m_round;
			data["prize"] = m_AccuPrize;
			FHPKTourWindowHandler.Instance.OpenMsg("CollectPrize", data, null);
			
			Debug.LogWarning("ClickGetPrize");
		}
		
		/// <summary>
		/// The cost is stored before the check, so a later ShowTicketAnimation knows what was
		/// spent. If tickets are short, the buttons stay active and the product list opens.
		/// </summary>
		public void ClickRetryBtn()
		{
			m_iTempNeedTickets = m_RetryTicket;
			
			if(m_iPlayerCurrentTickets < m_RetryTicket)
			{
				//开启游标 显示买票讯息
				OpenBuyTicketWindow();
			}
			else
			{
				PlayButtonClickSound();
				FHPKTourCtrl.Instance.RetryRound(m_strBattleID, m_RetryTicket);
				
				// Locks every button until ResetCanPress is called.
				SetActiveAllBtn(false);
				ShowBtnEffect(m_RetryBtnEffect, true);
			}
			
			Debug.LogWarning("ClickRetryBtn");
		}

		/// <summary>
		/// Same flow as ClickRetryBtn, but with the retry-down cost and the RetryDownRound request.
		/// </summary>
		public void ClickRetryDownBtn()
		{
			m_iTempNeedTickets = m_iRetryDownNeedTickets;
			
			if(m_iPlayerCurrentTickets < m_iRetryDownNeedTickets)
			{
				//开启游标 显示买票讯息
				OpenBuyTicketWindow();
			}
			else
			{
				PlayButtonClickSound();
				FHPKTourCtrl.Instance.RetryDownRound(m_strBattleID, m_iRetryDownNeedTickets);
				
				SetActiveAllBtn(false);
				ShowBtnEffect(m_RetryDBtnEffect, true);
			}
			
			Debug.LogWarning("ClickRetryDownBtn");
		}

		/// <summary>
		/// Turns off both the UIButton component and the BoxCollider on each button's parent
		/// object. Each of those four objects must carry a BoxCollider.
		/// </summary>
		private void SetActiveAllBtn ( bool _active )
		{
			m_RetryDownBtn.enabled = _active;
			m_RetryBtn.enabled = _active;
			m_GetPrizeBtn.enabled = _active;
			m_LobbyBtn.enabled = _active;
			m_RetryDownBtnObj.GetComponent<BoxCollider>().enabled = _active;
			m_RetryBtnObj.GetComponent<BoxCollider>().enabled = _active;
			m_GetBtnObj.GetComponent<BoxCollider>().enabled = _active;
			m_LobbyBtnObj.GetComponent<BoxCollider>().enabled = _active;
		}

		private void PlayButtonClickSound()
		{
			FHPKTourCtrl.Instance.PlaySound( PKTourDefine.SOUND.BUTTON_CLICK, false );
		}

		public void OpenBuyTicketWindow()
		{
			PlayButtonClickSound();
			PKTourCtrl.Instance.GetPkProductList();
		}

		/// <summary>
		/// Uses the cost of the last retry click; before any click it is 0, which shows nothing.
		/// </summary>
		public void ShowTicketAnimation()
		{
			StartCoroutine(TicketAnimation(m_iTempNeedTickets));
		}

		/// <summary>
		/// Updates both the label and the cached count that the retry checks use.
		/// </summary>
		public void UpdateTicketNum(int _ticketNum)
		{
			m_PlayerCurrentTicketsLabel.text = _ticketNum.ToString("N0");
			m_iPlayerCurrentTickets = _ticketNum;
		}

		private IEnumerator TicketAnimation(int _iNeedTicket)
		{
			// A cost of zero or less, such as the -1 retry-down default, plays nothing.
			if(_iNeedTicket > 0)
			{
				// A clone of the ticket label starts 25 units above the original, rises to 45 over
				// 1.3 s, and fades out over 1 s after a 1 s delay.
				UILabel effectLabel = Instantiate(m_PlayerCurrentTicketsLabel) as UILabel;
				effectLabel.transform.parent = m_PlayerCurrentTicketsLabel.transform.parent;

				Vector3 v3from = m_PlayerCurrentTicketsLabel.transform.localPosition;

				effectLabel.transform.localPosition = new Vector3(v3from.x, v3from.y + 25f, v3from.z);
				effectLabel.transform.localScale = m_PlayerCurrentTicketsLabel.transform.localScale;
				effectLabel.color = new Color(0.92f, 0.188f, 255f);
				effectLabel.text = "-" + _iNeedTicket.ToString();
				effectLabel.alignment = NGUIText.Alignment.Right;

				TweenPosition twp = TweenPosition.Begin(effectLabel.gameObject, 1.3f,
				                                        new Vector3(v3from.x,
				                                            v3from.y + 45f));
				TweenAlpha twa = TweenAlpha.Begin(effectLabel.gameObject, 1f, 0);
				twa.delay = 1f;

				// Reads the displayed text back with thousands separators: "1,200" with a cost of
				// 50 becomes "1,150". The cached m_iPlayerCurrentTickets is left alone.
				int currentTicket = int.Parse(m_PlayerCurrentTicketsLabel.text, System.Globalization.NumberStyles.AllowThousands);
				m_PlayerCurrentTicketsLabel.text = (currentTicket-_iNeedTicket).ToString("N0");

				// Pulses the label up to 1.5 scale and back to 1 after 0.2 s.
				TweenScale twc = TweenScale.Begin(m_PlayerCurrentTicketsLabel.gameObject,
				                                  0.3f, new Vector3(1.5f, 1.5f));
				yield return new WaitForSeconds(0.2f);

				TweenScale.Begin(m_PlayerCurrentTicketsLabel.gameObject,
				                 0.2f, new Vector3(1f, 1f));
				yield return new WaitForSeconds(1f);
			}
		}
		
		/// <summary>
		/// The first activation uses up the gate, and later activations are ignored until
		/// ResetButtonCheckEffect. Deactivation always applies.
		/// </summary>
		private void ShowBtnEffect(GameObject _object, bool _active)
		{
			if(m_bCanShowBtnEffect && _active)
			{
				_object.SetActive(_active);
				m_bCanShowBtnEffect = false;
			}
			else if(!_active)
			{
				_object.SetActive(false);
			}
		}
		
		/// <summary>
		/// Unlocks the buttons that a retry click locked and clears every glow effect.
		/// </summary>
		public void ResetCanPress()
		{
			SetActiveAllBtn(true);
			ResetButtonCheckEffect();
		}
		
		private void ResetButtonCheckEffect()
		{
			m_bCanShowBtnEffect = true;
			
			m_GetPrizeBtnEffect.SetActive(false);
			m_LobbyBtnEffect.SetActive(false);
			m_RetryBtnEffect.SetActive(false);
			m_RetryDBtnEffect.SetActive(false);
		}
		
		/// <summary>
		/// Leaves the window with no glow and retry shown as enabled for its next use.
		/// </summary>
		public void OnDisable()
		{
			ResetButtonCheckEffect();
			EnableRetry();
		}

		/// <summary>
		/// Stops the countdown so it does not keep running against a destroyed window.
		/// </summary>
		public void OnDestroy()
		{
			if(m_CountDownTimer != null)
			{
				StopCoroutine(m_CountDownTimer);
			}
		}
	}
}
