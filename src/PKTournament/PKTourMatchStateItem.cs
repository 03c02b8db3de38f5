/*
 * Fills one match-list row from a MatchStateData and keeps its result area and button in step with
 * the match state. UpdateMatchDisplay copies IDs and the round from the data, sets the opponent
 * picture, name, scores and room background, then passes state, result, countdown and reward to
 * ShowResult. ShowResult chooses the highlight, message and button mode for that state. When the
 * child result button's countdown ends, it reports back through OnChangeState, which calls
 * ShowResult again with no timer and no reward. Clicks become one of three static events keyed by
 * the stored battle ID, so a single subscriber hears every row.
 */
using UnityEngine;

namespace PKTournament
{
	/// <summary>
	/// One row of the match list, showing the opponent, the scores and a state-specific result area
	/// and button.
	/// </summary>
	public class PKTourMatchStateItem : MonoBehaviour
	{
		[Tooltip("回合(Round)的字樣")]
		public UILabel m_RoundTextLabel;
		[Tooltip("第幾回合的數字")]
		public UILabel m_RoundNumLabel;
		[Tooltip("對手的頭像顯示元件")]
		public UserFBPic m_OpponentPic;
		[Tooltip("對手的名字")]
		public UILabel m_OpponentNameLabel;
		[Tooltip("自己的分數(在左邊)")]
		public UILabel m_MyScoreLabel;
		[Tooltip("vs 的字樣")]
		public UILabel m_VSTextLabel;
		[Tooltip("對手的分數(在右邊)")]
		public UILabel m_OppoScoreLabel;
		[Tooltip("比賽結果字樣顯示，例如：晉級、落敗、等待結果...")]
		public UILabel m_ResultMsg;
		[Tooltip("比賽結果後已領取獎勵的獎項顯示")]
		public GameObject m_ResultRewardObj;
		[Tooltip("比賽結果後已領取獎勵的獎項顯示，獲得金幣數字")]
		public UILabel m_ResultCoinLabel;
		[Tooltip("結果按鈕元件")]
		public PKTourMatchResultBtn m_ResultBtn;
		[Tooltip("背景圖，切換正在進行或已經結束的背景樣式")]
		public UISprite m_BGSprite;
		[Tooltip("獎盃圖")]
		public GameObject m_CupObj;
		[Tooltip("鑽石館的閃亮星星標籤動畫")]
		public GameObject m_HighRoomAllStarGO;
		[Tooltip("館別背景圖")]
		public UISprite m_RoomTypeBGSprite;
		[Tooltip("館別背景圖名稱")]
		public string[] m_RoomTypeSpriteNameList;
		[Tooltip("玩家國旗")]
		public UISprite m_PlayerCountryFlag;

		/// <summary>
		/// Set by UpdateMatchDisplay and read later by OnIconClick to find the opponent ID.
		/// </summary>
		private MatchStateData m_StateData;
		private string m_strBattleID;
		private string m_strGameID;
		private string m_strGameName;
		/// <summary>
		/// Holds the previous opponent ID so that UpdateMatchDisplay can tell when an opponent
		/// first appears on this row.
		/// </summary>
		private string m_strUserID;
		private int m_iRoundNum;
		/// <summary>
		/// Decides which event OnClickButton raises; every ShowResult call updates it, including
		/// calls made when a countdown ends.
		/// </summary>
		private MatchState m_CurrentState;
		private ResultState m_CurrentResultState;

		public delegate void ClickResultBtnAction(string m_strMatchID);
		/// <summary>
		/// These events are static, so subscribers receive clicks from every row, each call
		/// carrying that row's battle ID.
		/// </summary>
		public static event ClickResultBtnAction OnClickResultBtnEvent;
		public delegate void ClickResumeBtnAction(string _strBattleID, string _strGameID , string _strGameName);
		public static event ClickResumeBtnAction OnClickResumeBtnEvent;
		public delegate void ClickRetryBtnAction(string m_strMatchID);
		public static event ClickRetryBtnAction OnClickRetryBtnEvent;

		public void Awake()
		{
			m_ResultRewardObj.SetActive(false);
		}

		public void Start()
		{
			RegisterDelegateEvent();
		}

		public void Destory()
		{
			UnRegisterStaticDelegateEvent();
		}

		private void RegisterDelegateEvent()
		{
			// Routes the button's countdown-end transitions into this row's ShowResult.
			m_ResultBtn.OnChangeStateEvent += OnChangeState;
		}

		private void UnRegisterStaticDelegateEvent()
		{
			m_ResultBtn.OnChangeStateEvent -= OnChangeState;
		}

		public void UpdateMatchDisplay(MatchStateData _data, bool isNewCreate = true)
		{
			m_StateData = _data;

			m_strBattleID = m_StateData.m_strBattleID;
			// The resume game ID and name are kept for the resume event, and the round also
			// decides whether a Finished row shows the cup.
			m_strGameID = m_StateData.m_strResumeGameID;
			m_iRoundNum = m_StateData.m_iCurrentRound;
			m_strGameName = m_StateData.m_strResumeGameName;

			// The first time an opponent appears on a reused item, the picture and flag are
			// reloaded as if newly created.
			if (string.IsNullOrEmpty (m_strUserID) && !string.IsNullOrEmpty (m_StateData.m_sOpponentUserID) )
				isNewCreate = true;

			m_strUserID = m_StateData.m_sOpponentUserID;

			// A round of zero or below is shown as 0.
			m_RoundNumLabel.text = (m_iRoundNum <= 0) ? "0" : m_iRoundNum.ToString();

			NobodyPic NobodyObj = m_OpponentPic.GetComponent<NobodyPic>();
			// The picture and flag only load on creation or on first opponent, so refreshes do not
			// reload them.
			if(isNewCreate == true)
			{
				// NobodyPic, when present, switches to a placeholder image if there is no opponent
				// ID.
				if (NobodyObj != null) {
					if (string.IsNullOrEmpty (m_StateData.m_sOpponentUserID) == true) {
						NobodyObj.ChangePic (true);
					} else {
						NobodyObj.ChangePic (false);
					}
				}

				m_OpponentPic.SetUserPic(m_StateData.m_sOpponentPicID, m_StateData.m_OpponentThirdPartyType, m_StateData.m_sOpponentThirdPartyPicUrl, true, true);
				SetCountryFlag (m_StateData.m_sOpponentCountry);
			}
			// Without an opponent ID the name shows a dash.
			m_OpponentNameLabel.text = (string.IsNullOrEmpty(m_StateData.m_sOpponentUserID) == true) ? "-" : m_StateData.m_sOpponentName;

			// Scores of zero or below show as 0, and other scores go through ScoreAbbr, so 25000
			// shows as 25K.
			m_MyScoreLabel.text = 	(m_StateData.m_dMyScore <= 0) ? "0" : ScoreAbbr(m_StateData.m_dMyScore);
			m_OppoScoreLabel.text =	(m_StateData.m_dOpponentScore <= 0) ? "0" : ScoreAbbr(m_StateData.m_dOpponentScore);

			// The room type enum value indexes the sprite name array, so the array must hold one
			// entry per room type.
			m_RoomTypeBGSprite.spriteName = m_RoomTypeSpriteNameList [(int)m_StateData.m_RoomType];

			//temp modify for instant high room light
			if (m_StateData.m_RoomType == MatchRoomType.High)
				m_HighRoomAllStarGO.SetActive (true);
			else
				m_HighRoomAllStarGO.SetActive (false);

			// isNewCreate, possibly forced to true above, is passed on to the countdown button.
			ShowResult( m_StateData.m_state, m_StateData.m_ResultState, m_StateData.m_iCountDownTime ,m_StateData.m_dReward , isNewCreate );
		}

		/// <summary>
		/// Defaults are used when the countdown ends: no timer and no reward.
		/// </summary>
		private void ShowResult( MatchState _state, ResultState _resultState = ResultState.Pending, int _countDown = -1, double _reward = -1, bool _isNewCreate = true)
		{
			m_CurrentState = _state;
			m_CurrentResultState = _resultState;
			// Each call first hides the cup and the reward box and clears the message, so each
			// state turns on only what it needs.
			m_CupObj.SetActive(false);
			m_ResultRewardObj.SetActive(false);
			m_ResultMsg.text = string.Empty;

			switch(m_CurrentState)
			{

			case MatchState.NotFinish:
				HighlightPanel();
				// Starts a countdown with the LEFT prefix; when it reaches zero the button raises
				// WaitingOpponent with Pending, which reruns ShowResult.
				m_ResultBtn.ShowCountDownResultBtn("RESUME","LEFT", _countDown, m_CurrentState , _isNewCreate );
				break;

			case MatchState.WaitingOpponent:
				HighlightPanel();
				m_ResultRewardObj.SetActive(false);
				m_ResultBtn.CloseAllBtn();
				m_ResultMsg.text = MultLang.GetText(MultLangSet.Comm , Txt.PK_HISTORY_RESULT_WAIT_TXT);
				// The wait message moves to x 140, while the result states use x 77; y and z are
				// kept.
				m_ResultMsg.transform.localPosition = new Vector3 (140f, m_ResultMsg.transform.localPosition.y, m_ResultMsg.transform.localPosition.z);
				break;

			case MatchState.WaitConfirm:
				if(_resultState == ResultState.Win)
				{
					HighlightPanel();
					m_ResultMsg.text = MultLang.GetText(MultLangSet.Comm , Txt.PK_HISTORY_RESULT_WIN_TXT);
					// ShowNormalResultBtn does not use its text argument and only stores the
					// state.
					m_ResultBtn.ShowNormalResultBtn("RESULT", m_CurrentState);
				}
				else if(_resultState == ResultState.Lose)
				{
					HighlightPanel();
					m_ResultMsg.text = MultLang.GetText(MultLangSet.Comm , Txt.PK_HISTORY_RESULT_LOSE_TXT);
					m_ResultMsg.color = new Color(0.8f, 0.8f, 0.8f);
					m_ResultBtn.ShowNormalResultBtn("RESULT", m_CurrentState);
				}
				else
				{
					HighlightPanel();
					m_ResultMsg.text = MultLang.GetText(MultLangSet.Comm , Txt.PK_HISTORY_RESULT_TIE_TXT);
					m_ResultBtn.ShowNormalResultBtn("RESULT", m_CurrentState);
				}
				m_ResultMsg.transform.localPosition = new Vector3 (77f, m_ResultMsg.transform.localPosition.y, m_ResultMsg.transform.localPosition.z);
				break;

			case MatchState.Retry:
				HighlightPanel();
				m_ResultMsg.text = MultLang.GetText(MultLangSet.Comm , Txt.PK_HISTORY_RESULT_LOSE_TXT);
				m_ResultMsg.color = new Color(0.8f, 0.8f, 0.8f);
				// When this RETRY countdown ends, the button raises WaitConfirm with Lose, which
				// reruns ShowResult into the lose branch.
				m_ResultBtn.ShowCountDownResultBtn("RESULT","RETRY",_countDown ,m_CurrentState , _isNewCreate);
				m_ResultMsg.transform.localPosition = new Vector3 (77f, m_ResultMsg.transform.localPosition.y, m_ResultMsg.transform.localPosition.z);
				break;

			case MatchState.Finished:
				UnhighlightPanel();
				m_ResultBtn.CloseAllBtn();
				// Both calls hide the normal button and the countdown button.
				m_ResultBtn.FinishBtn();
				m_ResultRewardObj.SetActive(true);
				// The reward is formatted with group separators and no decimals in the current
				// culture, so 1500 shows as 1,500.
				m_ResultCoinLabel.text = string.Format("{0:N0}", _reward);

				// The cup only shows for a win in round 10, the last round of the tower.
				if (m_iRoundNum == 10 && _resultState == ResultState.Win)
					m_CupObj.SetActive (true);
				break;
			}
		}


		void HighlightPanel()
		{
			// Active rows use this background with white text; UnhighlightPanel swaps to the other
			// sprite and dims the text to grey 0.47.
			m_BGSprite.spriteName = "BT_O_bg_08";
			m_OpponentNameLabel.color = new Color(1f,1f,1f);
			m_MyScoreLabel.color = new Color(1f,1f,1f);
			m_VSTextLabel.color = new Color(1f,1f,1f);
			m_OppoScoreLabel.color = new Color(1f,1f,1f);
		}

		void UnhighlightPanel()
		{
			m_BGSprite.spriteName = "BT_O_bg_07";
			m_OpponentNameLabel.color = new Color(0.47f,0.47f,0.47f);
			m_MyScoreLabel.color = new Color(0.47f,0.47f,0.47f);
			m_VSTextLabel.color = new Color(0.47f,0.47f,0.47f);
			m_OppoScoreLabel.color = new Color(0.47f,0.47f,0.47f);
		}

		private void OnChangeState(MatchState _state, ResultState _resultState)
		{
			// The defaults apply here, so the countdown and reward are -1 and isNewCreate is true.
			ShowResult(_state, _resultState);
		}

		/// <summary>
		/// The button meaning depends on the current state; Finished and WaitingOpponent raise
		/// nothing.
		/// </summary>
		public void OnClickButton()
		{
			if(m_CurrentState == MatchState.WaitConfirm)
			{
				OnClickResultBtnEvent(m_strBattleID);
			}
			else if (m_CurrentState == MatchState.Retry)
			{
				OnClickRetryBtnEvent(m_strBattleID);
			}
			else if (m_CurrentState == MatchState.NotFinish)
			{
				// Resume also passes the game ID and name copied from the data, not only the
				// battle ID.
				OnClickResumeBtnEvent(m_strBattleID, m_strGameID, m_strGameName);
			}
		}

		/// <summary>
		/// Exact thousands from 10,000 to under 10,000,000 become K, e.g. 25000 gives 25K;
		/// 10,000,000 and above are truncated to M, e.g. 12,345,678 gives 12M.
		/// </summary>
		private string ScoreAbbr(double dScore)
		{
			string strScoreAbbr = string.Empty;

			// Values in range that are not exact thousands use the plain format, so 12500 shows as
			// 12,500.
			if (dScore >= 10000 && dScore < 10000000 && dScore % 1000 == 0) {
				int iScore = (int)(dScore / 1000);
				strScoreAbbr = string.Format ("{0:N0}", iScore) + "K";
			} else
			if (dScore >= 10000000) {
				// The int cast truncates, so 19,999,999 gives 19M.
				int iScore = (int)(dScore / 1000000);
				strScoreAbbr = string.Format ("{0:N0}", iScore) + "M";
			}else{
				strScoreAbbr = string.Format("{0:N0}", dScore);
			}

			return strScoreAbbr;
		}

		/// <summary>
		/// Falls back to the unknown-flag sprite when the code has no file or the atlas lacks it,
		/// and hides the flag if even that is missing.
		/// </summary>
		void SetCountryFlag(string _flagCode)
		{
			if (m_PlayerCountryFlag != null) 
			{
				// The flag code is first mapped to a sprite file name, and an empty name falls
				// back to the unknown flag.
				string strFlagFileName = FlagCtrl.Instance.GetFlagFileNameBykey (_flagCode);
				if (string.IsNullOrEmpty(strFlagFileName) || ! BaseFunc.GetSpriteNameExist(m_PlayerCountryFlag.atlas , strFlagFileName) )
				{
					strFlagFileName = "Flag_of_Unknown";
					// The flag is hidden first, and the check below shows it again only if the
					// fallback sprite exists in the atlas.
					m_PlayerCountryFlag.gameObject.SetActive (false);
				}

				if (BaseFunc.GetSpriteNameExist(m_PlayerCountryFlag.atlas , strFlagFileName) ) 
				{
					m_PlayerCountryFlag.spriteName = strFlagFileName;
					m_PlayerCountryFlag.gameObject.SetActive (true);
				}
				else 
				{
					m_PlayerCountryFlag.gameObject.SetActive (false);
				}
			}
		}

		public void OnIconClick()
		{
			// Only opens a profile when a real opponent exists.
			if (PKTourWindowHandler.Instance != null && !string.IsNullOrEmpty(m_StateData.m_sOpponentUserID) ) 
			{
				// The profile popup receives a FriendData with only the friend code set to the
				// opponent's ID.
				FriendData tempFriend = new FriendData ();
				tempFriend.m_sFriendCode = m_StateData.m_sOpponentUserID;

				PopUpMessageCtrl.ShowSocialPanelMessage (PopUpMessageCtrl.SocialPanelMessageType.PROFILE_MESSAGE, tempFriend, true);
			}
		}
	}
}
