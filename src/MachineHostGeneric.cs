/*
 * Bridges a generic slot game and the platform by subscribing in Awake to GenericGDK events and
 * answering them with platform work: server commands, top bar updates, pop-ups and award effects.
 * A session starts with SendStartGame, whose callback stores the start payload; the
 * Event_SceneStartEnd handler (Initialize) later parses that payload into user data, the bet list
 * and auto-play settings. Each spin goes through SendSpin and its callback, which deducts the bet
 * and records the round's social data and flags. When the game reports the round finished,
 * FinishRoundProcess shows the jackpot, level-up, share and review pop-ups in a fixed order,
 * waiting on ContinueProcess after each, then resets the per-round state. In-game jackpot status
 * is polled in a request, callback, timer loop.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 通用機台與平台之間的溝通橋樑
/// </summary>
public class MachineHostGeneric : MonoBehaviour
{
	/// <summary>
	/// Set in Awake to the newest instance and read through Instance and IsMachineGeneric.
	/// </summary>
	private static MachineHostGeneric _instance;
	/// <summary>
	/// Invoked after a fresh jackpot winner list has been stored in m_WinnerInfoList.
	/// </summary>
	public static System.Action m_GetJPWinnerListCallBack;

	/// <summary>
	/// Prepended to every key by SetPlayerData and LoadPlayerData, so a game key "score" is stored
	/// as "GAME_DATA_score" and cannot collide with other local keys.
	/// </summary>
	private static string SAVE_GAME_DATA_PREFIX = "GAME_DATA_";

	/// <summary>
	/// Set as the last step of Initialize; until then UserCoinChange drops coin updates instead of
	/// forwarding them to the game.
	/// </summary>
	private bool m_bIsInitial;
	/// <summary>
	/// The "data" object of the start-game response, stored by SendStartGameCallback and consumed
	/// by Initialize.
	/// </summary>
	private JSON m_StartGameJsonData;
	private System.Action m_StartGameCallbackFunc;
	private SlotAwardManager m_SlotAwardManager;
	/// <summary>
	/// Balance snapshot taken in SendSpin before the bet is deducted; TacoShow compares it with the
	/// balance after the round.
	/// </summary>
	private double m_dBalanceBeforeThisRound;
	/// <summary>
	/// Bet of the current spin, copied from the command's "total_bet"; if a command lacks that key,
	/// the previous spin's value is reused for the affordability check, the deduction and the
	/// achievement bet.
	/// </summary>
	private double m_dThisSubRoundBet;
	private GenericGDK.DownBarPosSet m_DownbarPosSet;
	private bool m_bIsAutoPlay;
	/// <summary>
	/// Raw bet_info entries kept so RefreshBetList can filter them again after the player's level
	/// changes.
	/// </summary>
	private JSON[] m_BetInfoAry;
	/// <summary>
	/// True when at least one level-unlocked entry is hidden because the VIP level is too low;
	/// drives the VIP tip in MaxBetAndClickAdd.
	/// </summary>
	private bool m_bIsVipNotEnoughToMaxBet;
	/// <summary>
	/// Highest total_bet over all bet entries, locked ones included.
	/// </summary>
	private double m_dMaxTotalBet;
	/// <summary>
	/// Social data of the last spin; read by the FinishRoundProcess steps and set back to null by
	/// ResetStatus.
	/// </summary>
	private JSON m_SocialJsonData;
	/// <summary>
	/// This flag and the three below are raised only in ParserSpinGameDataForPlatform
	/// (m_bIsJackpotShare in JackpotWinShow) and cleared together in ResetStatus.
	/// </summary>
	private bool m_bIsLevelUp;
	private bool m_bIsBigWinShare;
	private bool m_bIsJackpotWin;
	private bool m_bIsJackpotShare;
	private Coroutine ShowAwardCoroutine;
	private Coroutine SkipAwardCoroutine;
	private Coroutine FinishRoundCoroutine;
	private Coroutine JPWinnerListCoroutine;
	/// <summary>
	/// Raised by WaitForEventCall and lowered by ContinueProcess; it holds FinishRoundProcess
	/// between pop-ups.
	/// </summary>
	private bool m_bIsWaiting;
	public int JPWinnerListIndex;
	/// <summary>
	/// Win label animation time from CallAwardShow; AfterAwardProcess waits this plus 2 seconds,
	/// and SetWinData passes it on.
	/// </summary>
	private float m_fAwardShowIntervalTime;
	private double m_dAwardShowWinScore;
	private Coroutine m_NetworkUnstableCoroutine;
	/// <summary>
	/// Raised when spin data carries "single_win"; AchievementCalculator consumes it once and
	/// clears it.
	/// </summary>
	private bool m_isAchievementThisSpin;
	private double m_dAchievementWin;
	private double m_dAchievementBet;
	/// <summary>
	/// Social data that held "big_win_info", kept until AchievementCalculator reads the big win
	/// type and clears it.
	/// </summary>
	private JSON m_BigWinJson;
	/// <summary>
	/// Set by SendStartGame; SendSpin refuses to send while it is null or empty.
	/// </summary>
	private string m_CurrentMachineID = string.Empty;
	/// <summary>
	/// -1 means no accumulated bet was reported; ResetStatus returns it to -1 after each round.
	/// </summary>
	private double m_dAccTotalBet = -1d;
	/// <summary>
	/// -1 means the spin response had no "balance"; UpdateUserCoinOnTopbar then keeps the locally
	/// deducted balance.
	/// </summary>
	private double m_dUserBalanceAfterSpin = -1d;
	/// <summary>
	/// Suggested total bet chosen by SetBetListData; it stays -1 if no bet entry passed the
	/// filters.
	/// </summary>
	private double m_dCurrentTotalBet = -1d;
	/// <summary>
	/// Seconds between jackpot status polls; the receive event is given this plus 2 seconds, 12
	/// with the default.
	/// </summary>
	private float m_fSendJPCmdTime = 10f;

	public static MachineHostGeneric Instance
	{
		get
		{
			return _instance;
		}
	}

	/// <summary>
	/// Replaced with a new list on each successful poll; it always holds one inner list of winners.
	/// </summary>
	public List<List<ALLAVEX.InGameJackpotWinnerBoxCtrl.JPWinnerInfo>> m_WinnerInfoList { get; private set; }

	/// <summary>
	/// Handlers are registered here so that Event_SceneStartEnd can reach Initialize; the language
	/// code is pushed to the GDK at the same time.
	/// </summary>
	private void Awake()
	{
		_instance = this;
		DelegateFunctionRegister();
		GenericGDK.Instance.SetMultLang(LangTypeToString(MultLang.NowLangType));
	}

	private void OnDestroy()
	{
		DelegateFunctionUnregister();
	}

	/// <summary>
	/// Runs once the game scene reports it has started, and relies on m_StartGameJsonData already
	/// set by SendStartGameCallback. A null payload makes SetBetListData, SetAutoPlayData and
	/// ParserStartGameDataForPlatform log and return early, but CheckItemStatus reads it without a
	/// null check.
	/// </summary>
	private void Initialize(GameObject _platformUIClonerObject)
	{
		string eventName = "Slot_" + DragonCtrl.s_sNowMachineID;
		LogCtrl.Instance.SendEventToPartner(eventName, string.Empty, 0f, false);
		LogCtrl.Instance.LogPlayerEvent(LogCtrl.EVENT_ID.ENTER_SLOT_MACHINE, eventName, string.Empty, true);
		Application.targetFrameRate = 60;
		if (InGameCommunity.InGameRoomSystem.Instance != null && InGameCommunityCtrl.Instance.InGameCommunitySwitch)
		{
			InGameCommunity.InGameRoomSystem.Instance.RestartInGameTimer();
		}
		CreateMainGameUICloner(_platformUIClonerObject);
		// Must run before SetBetListData, because it writes the level and VIP level from
		// "user_info" that the bet filter reads.
		ParserStartGameDataForPlatform(m_StartGameJsonData);
		CheckItemStatus(m_StartGameJsonData);
		if (SoundCtrl.Instance.SoundSwitch)
		{
			SetSoundMute(false);
		}
		else
		{
			SetSoundMute(true);
		}
		SetTopBarButtonEnable(true);
		SetBetListData(m_StartGameJsonData);
		SetAutoPlayData(m_StartGameJsonData);
		SetStartGameData(m_StartGameJsonData);
		JackpotNumberCount.MonoRef.SetRepeatGetJackPotInfo();
		SetJackpotSill();
		// Uses m_dCurrentTotalBet as just chosen by SetBetListData, so the jackpot threshold is
		// checked against the suggested bet.
		CheckJackpotSill(DragonCtrl.s_sNowMachineID, m_dCurrentTotalBet);
		m_bIsInitial = true;
	}

	/// <summary>
	/// Builds the selectable bet list from "bet_info". Entries missing "line_bet" or "total_bet"
	/// are ignored. An entry whose unlock_level exceeds the player level is dropped without
	/// touching the VIP flag, and one whose unlock_vip_level exceeds the VIP level is dropped but
	/// raises the flag. Example: entries 100 (level 1), 500 (level 10), 1000 (VIP 3) for a level 5,
	/// VIP 1 player give the list [100], a maximum of 1000 and the VIP flag set.
	/// </summary>
	private bool SetBetListData(JSON _startGameJsonData)
	{
		if (_startGameJsonData == null)
		{
			Debug.LogError("[MachineHostGeneric] SetBetListData : jsonData is null.");
			return false;
		}
		if (!_startGameJsonData.fields.ContainsKey("bet_info"))
		{
			Debug.LogError("[MachineHostGeneric] SetBetListData : jsonData does not contain 'bet_info' key.");
			return false;
		}
		List<GenericGDK.BetListData> betListDatas = new List<GenericGDK.BetListData>();
		GenericGDK.BetListData betListData = new GenericGDK.BetListData();
		m_BetInfoAry = _startGameJsonData.ToArray<JSON>("bet_info");
		betListData.MaxLine = _startGameJsonData.ToInt("max_costs");
		// The bet chosen earlier is the default suggestion; a "sug_bet_id" in the payload
		// overrides it.
		int sugBetID = DragonCtrl.s_iChooseBetID;
		if (_startGameJsonData.fields.ContainsKey("sug_bet_id"))
		{
			sugBetID = _startGameJsonData.ToInt("sug_bet_id");
		}
		betListData.LineBetList = new List<double>();
		betListData.TotalBetList = new List<double>();
		int vipLevel = UserData.Instance.m_iVIPLv;
		int level = UserData.Instance.m_iLv;
		m_bIsVipNotEnoughToMaxBet = false;
		m_dMaxTotalBet = 0d;
		int sugBetIndex = 0;
		for (int i = 0; i < m_BetInfoAry.Length; i++)
		{
			JSON betInfo = m_BetInfoAry[i];
			if (betInfo.fields.ContainsKey("line_bet") && betInfo.fields.ContainsKey("total_bet"))
			{
				int unlockVipLevel = betInfo.ToInt("unlock_vip_level");
				int unlockLevel = betInfo.ToInt("unlock_level");
				double lineBet = betInfo.ToDouble("line_bet");
				double totalBet = betInfo.ToDouble("total_bet");
				// The maximum is taken before the unlock checks, so locked entries count toward
				// it.
				if (totalBet > m_dMaxTotalBet)
				{
					m_dMaxTotalBet = totalBet;
				}
				// The level check comes first, so entries still locked by level never raise the
				// VIP flag.
				if (level < unlockLevel)
				{
					continue;
				}
				if (vipLevel < unlockVipLevel)
				{
					m_bIsVipNotEnoughToMaxBet = true;
				}
				else
				{
					if (betInfo.fields.ContainsKey("bet_id") && sugBetID == betInfo.ToInt("bet_id"))
					{
						// Index into the filtered list, recorded before the Add, so it points at
						// this entry once the entry is added.
						sugBetIndex = betListData.TotalBetList.Count;
					}
					betListData.LineBetList.Add(lineBet);
					betListData.TotalBetList.Add(totalBet);
				}
			}
		}
		betListData.SugBetIndex = sugBetIndex;
		betListDatas.Add(betListData);
		// Picks the suggested entry by its index in TotalBetList, which omits entries skipped for
		// level or VIP. With no match, index 0 is used. If no entry passed the filters, the
		// current bet stays as it is.
		if (betListDatas[0].TotalBetList.Count > 0)
		{
			m_dCurrentTotalBet = betListDatas[0].TotalBetList[sugBetIndex];
		}
		if (GenericGDK.Instance.Event_SetBetList != null)
		{
			GenericGDK.Instance.Event_SetBetList.Invoke(betListDatas);
		}
		return true;
	}

	private bool SetAutoPlayData(JSON _startGameJsonData)
	{
		if (_startGameJsonData == null)
		{
			Debug.LogError("[MachineHostGeneric] SetAutoPlayData : jsonData is null.");
			return false;
		}
		if (!_startGameJsonData.fields.ContainsKey("auto_spin_info"))
		{
			Debug.LogError("[MachineHostGeneric] SetAutoPlayData : jsonData does not contain 'auto_spin_info' key.");
			return false;
		}
		// The four values are copied as parsed into the auto-play settings; no lengths or ranges
		// are checked here.
		JSON autoSpinInfo = _startGameJsonData.ToJSON("auto_spin_info");
		GenericGDK.AutoPlayData autoPlayData = new GenericGDK.AutoPlayData();
		autoPlayData.UnlockVip = autoSpinInfo.ToInt("unlocked_vip");
		autoPlayData.TimesAry = autoSpinInfo.ToArray<int>("count_type");
		autoPlayData.UnlockLvAry = autoSpinInfo.ToArray<int>("level");
		autoPlayData.EnableAry = autoSpinInfo.ToArray<bool>("unlocked");
		if (GenericGDK.Instance.Event_SetAutoPlayData != null)
		{
			GenericGDK.Instance.Event_SetAutoPlayData.Invoke(autoPlayData);
		}
		return true;
	}

	private void SetStartGameData(JSON _startGameJsonData)
	{
		if (GenericGDK.Instance.Event_SetStartGameJson != null)
		{
			GenericGDK.Instance.Event_SetStartGameJson.Invoke(_startGameJsonData);
		}
	}

	private bool IsBetAvailableByUserBalance(double _totalBet)
	{
		// True when the bet does not exceed the current coins according to BaseFunc.CompareDouble
		// with 3 as its last argument; the jackpot threshold is also checked against this
		// candidate bet.
		bool isAvailable = BaseFunc.CompareDouble(_totalBet, UserData.Instance.m_dCoinNum, 3) <= 0;
		CheckJackpotSill(DragonCtrl.s_sNowMachineID, _totalBet);
		return isAvailable;
	}

	/// <summary>
	/// Outside the rich lobby, the VIP tip is shown only below VIP 6, and the high roller bar is
	/// shown only when no VIP limit applies and the bet equals the highest total bet. In the rich
	/// lobby, the VIP tip is shown at any VIP level whenever the flag is set.
	/// </summary>
	private void MaxBetAndClickAdd(double _currentBet)
	{
		bool isShown = false;
		if (DragonCtrl.MachineState != DragonCtrl.DragonState.RICH_LOBBY)
		{
			if (m_bIsVipNotEnoughToMaxBet)
			{
				if (UserData.Instance.m_iVIPLv < 6)
				{
					CallDownbarVIPBetTipShow(UserData.Instance.m_iVIPLv, true);
				}
			}
			else if (_currentBet == m_dMaxTotalBet)
			{
				isShown = CallDownbarShow(GenericGDK.DownBarShowType.HightRollerTipBar, true);
			}
		}
		else if (m_bIsVipNotEnoughToMaxBet)
		{
			CallDownbarVIPBetTipShow(UserData.Instance.m_iVIPLv, true);
		}
	}

	/// <summary>
	/// Returns false without sending when the machine ID is missing or the bet exceeds the coins;
	/// in the second case the coin purchase is opened unless a Taco process is running. Coins are
	/// not deducted here; SendSpinGameCallback deducts them once the server answers with status 0.
	/// </summary>
	private bool SendSpin(JSON _commandData)
	{
		if (string.IsNullOrEmpty(m_CurrentMachineID))
		{
			Debug.LogError("[MachineHostGeneric] Machine ID is null or empty.");
			return false;
		}
		if (_commandData.fields.ContainsKey("total_bet"))
		{
			m_dThisSubRoundBet = _commandData.ToDouble("total_bet");
		}
		// Snapshot taken before the affordability check and deduction, so TacoShow sees the
		// balance as it was at the start of the round.
		m_dBalanceBeforeThisRound = UserData.Instance.m_dCoinNum;
		if (m_dThisSubRoundBet > UserData.Instance.m_dCoinNum)
		{
			if (!TacoCtrl.Instance.m_bIsTacoProcess)
			{
				TopBarMainRoot.MonoRef.TriggerBuyCoin();
			}
			return false;
		}
		StartNetworkUnstableTimer();
		// Top bar buttons stay disabled for the whole round; FinishRoundAndBackToGame enables them
		// again.
		SetTopBarButtonEnable(false);
		// Writes into the caller's command object, which the game passed in.
		_commandData["game_type"] = ALLAVEX.GameData.Instance.GetGameTypeFromMachineId(m_CurrentMachineID);
		NetCnct.Instance.SendCmd(CMD.GG_PROCESS, _commandData, SendSpinGameCallback, CmdData.LEVEL.NOMRAL, 0f);
		return true;
	}

	/// <summary>
	/// Any error status makes IsStatusErrorAndShowErrorMsg show the error, and this method returns
	/// without deducting coins or notifying the game. On success, the bet is deducted locally, the
	/// spin's social data is parsed into round flags, and only then is the full response forwarded
	/// to the game.
	/// </summary>
	private void SendSpinGameCallback(string sArkType, Ark.ArkClient.ResultStatus status, JSON cmdData, string sSN, Ark.ArkConnModule www, JSON extraLocalData)
	{
		if (IsStatusErrorAndShowErrorMsg(cmdData, www, extraLocalData))
		{
			return;
		}
		StopNetworkUnstableTimer();
		// Provisional deduction: coins 1000 and bet 50 show 950 now; if the spin reports a
		// balance, UpdateUserCoinOnTopbar later replaces it with that value.
		UserData.Instance.m_dCoinNum -= m_dThisSubRoundBet;
		MonoSingleton<TopBarMainRoot>.Instance.UpdateCoinBank(UserData.Instance.m_dCoinNum, false);
		if (cmdData.fields.ContainsKey("data"))
		{
			JSON data = cmdData.ToJSON("data");
			ParserSpinGameDataForPlatform(data);
		}
		if (ALLAVEX.GameData.Instance.OnCheckNewMainGameHostEx(DragonCtrl.s_sNowMachineID) != ALLAVEX.GameData.ModuleType.NonSlot)
		{
			LogCtrl.Instance.AddErrorLog(ErrorType.SLOTGAME_GENERIC, 234, ErrorCode.ErrorScene.ToString(), m_CurrentMachineID);
		}
		if (InGameCommunity.InGameRoomSystem.Instance != null && InGameCommunityCtrl.Instance.InGameCommunitySwitch)
		{
			InGameCommunity.InGameRoomSystem.Instance.RestartInGameTimer();
		}
		if (GenericGDK.Instance.Event_GameProcessJsonBack != null)
		{
			GenericGDK.Instance.Event_GameProcessJsonBack.Invoke(cmdData);
		}
	}

	/// <summary>
	/// Any earlier award timer is stopped first. With m_OnlyBigWinUp set and a win type ordered
	/// below BigWin, the award end is signalled at once, with no mask, and 0 is returned. Otherwise
	/// the mask goes up, the effect plays, and AfterAwardProcess ends the award after the returned
	/// time plus 2 seconds.
	/// </summary>
	private float ShowAward(GenericGDK.PlatformAwardData _awardData)
	{
		if (ShowAwardCoroutine != null)
		{
			StopCoroutine(ShowAwardCoroutine);
		}
		if (_awardData.m_OnlyBigWinUp && _awardData.m_WinType < GenericGDK.WinType.BigWin)
		{
			if (GenericGDK.Instance.Event_PlatformAwardEnd != null)
			{
				GenericGDK.Instance.Event_PlatformAwardEnd.Invoke();
			}
			return 0f;
		}
		ShowDarkMask(true);
		float showTime = CallAwardShow(_awardData);
		ShowAwardCoroutine = StartCoroutine(AfterAwardProcess(_awardData));
		return showTime;
	}

	/// <summary>
	/// With no listener, both the mask removal and the notification are skipped.
	/// </summary>
	private void ShowAwardEnd()
	{
		if (GenericGDK.Instance.Event_PlatformAwardEnd != null)
		{
			ShowDarkMask(false);
			GenericGDK.Instance.Event_PlatformAwardEnd.Invoke();
		}
	}

	/// <summary>
	/// Forwards the win amount and animation time stored by the most recent CallAwardShow.
	/// </summary>
	private void SetWinData()
	{
		if (GenericGDK.Instance.Event_PlayWinNumberAnima != null)
		{
			GenericGDK.Instance.Event_PlayWinNumberAnima.Invoke(m_dAwardShowWinScore, m_fAwardShowIntervalTime);
		}
	}

	/// <summary>
	/// The time type argument is not used; each call restarts the round-finishing sequence from the
	/// beginning.
	/// </summary>
	private void FinishRound(GenericGDK.PlatformTimeType _data)
	{
		if (FinishRoundCoroutine != null)
		{
			StopCoroutine(FinishRoundCoroutine);
		}
		FinishRoundCoroutine = StartCoroutine(FinishRoundProcess());
	}

	/// <summary>
	/// A null or empty value is not written, so an empty string cannot overwrite a saved entry.
	/// </summary>
	private void SetPlayerData(string _key, string _value)
	{
		if (string.IsNullOrEmpty(_value))
		{
			return;
		}
		string saveKey = SAVE_GAME_DATA_PREFIX + _key;
		Local.SetString(saveKey, _value);
	}

	/// <summary>
	/// A missing key, or a null from Local.GetString, comes back as an empty string.
	/// </summary>
	private string LoadPlayerData(string _key)
	{
		string saveKey = SAVE_GAME_DATA_PREFIX + _key;
		string value = Local.GetString(saveKey);
		value = value == null ? string.Empty : value;
		return value;
	}

	private void SkipAward()
	{
		if (SkipAwardCoroutine != null)
		{
			StopCoroutine(SkipAwardCoroutine);
		}
		SkipAwardCoroutine = StartCoroutine(SkipAwardProcess());
	}

	private void GetDownbarPosition(GenericGDK.DownBarPosSet _downbarPosSet)
	{
		m_DownbarPosSet = _downbarPosSet;
	}

	/// <summary>
	/// Returns false when no listener is attached; IsLeagueHintShow logs that result as a missing
	/// hint.
	/// </summary>
	private bool CallDownbarShow(GenericGDK.DownBarShowType _type, bool _isActive)
	{
		if (GenericGDK.Instance.Event_DownBarShow != null)
		{
			return GenericGDK.Instance.Event_DownBarShow.Invoke(_type, _isActive);
		}
		return false;
	}

	private void CallDownbarVIPBetTipShow(int _vip, bool _isActive)
	{
		if (GenericGDK.Instance.Event_VIPBetTipShow != null)
		{
			GenericGDK.Instance.Event_VIPBetTipShow.Invoke(_vip, _isActive);
		}
	}

	/// <summary>
	/// Filters m_BetInfoAry again after a level change and needs SetBetListData to have stored it
	/// first. Here the VIP check comes before the level check and both simply skip the entry, so
	/// this method leaves the maximum bet, the VIP flag, the suggested index and the current bet
	/// unchanged.
	/// </summary>
	public void RefreshBetList()
	{
		List<double> lineBetList = new List<double>();
		List<double> totalBetList = new List<double>();
		int vipLevel = UserData.Instance.m_iVIPLv;
		int level = UserData.Instance.m_iLv;
		for (int i = 0; i < m_BetInfoAry.Length; i++)
		{
			JSON betInfo = m_BetInfoAry[i];
			if (betInfo.fields.ContainsKey("line_bet") && betInfo.fields.ContainsKey("total_bet"))
			{
				int unlockVipLevel = betInfo.ToInt("unlock_vip_level");
				int unlockLevel = betInfo.ToInt("unlock_level");
				if (vipLevel < unlockVipLevel)
				{
					continue;
				}
				if (level < unlockLevel)
				{
					continue;
				}
				double lineBet = betInfo.ToDouble("line_bet");
				double totalBet = betInfo.ToDouble("total_bet");
				lineBetList.Add(lineBet);
				totalBetList.Add(totalBet);
			}
		}
		if (GenericGDK.Instance.Event_RefreshBetList != null)
		{
			GenericGDK.Instance.Event_RefreshBetList.Invoke(lineBetList, totalBetList);
		}
	}

	/// <summary>
	/// Top bar buttons stay disabled while auto play runs, so the player cannot open shops between
	/// automatic spins.
	/// </summary>
	private void FinishRoundAndBackToGame()
	{
		if (m_bIsAutoPlay)
		{
			SetTopBarButtonEnable(false);
		}
		else
		{
			SetTopBarButtonEnable(true);
		}
		if (GenericGDK.Instance.Event_PlatformBackToGame != null)
		{
			GenericGDK.Instance.Event_PlatformBackToGame.Invoke(GenericGDK.PlatformTimeType.OneCycleFinish);
		}
	}

	private void OpenBag()
	{
		OnClickBagButton();
	}

	private void NotifyGameOfOpeningIngoPage()
	{
		if (GenericGDK.Instance.Event_ClickInfoPage != null)
		{
			GenericGDK.Instance.Event_ClickInfoPage.Invoke();
		}
	}

	private void ShowDarkMask(bool _bIsActive)
	{
		if (GenericGDK.Instance.Event_ActiveAwardMask != null)
		{
			GenericGDK.Instance.Event_ActiveAwardMask.Invoke(_bIsActive);
		}
	}

	/// <summary>
	/// Only entering a special game changes anything; the buttons come back at the end of the
	/// round.
	/// </summary>
	private void SpecialGameEnterOrLeave(bool _bIsEnter)
	{
		if (_bIsEnter)
		{
			SetTopBarButtonEnable(false);
		}
	}

	private void StopAutoPlay()
	{
		if (GenericGDK.Instance.StopAutoSpin != null)
		{
			GenericGDK.Instance.StopAutoSpin.Invoke();
		}
	}

	/// <summary>
	/// The bag opens only in the regular or rich lobby state, and never on an iPhone that ArgsCtrl
	/// marks as low-end.
	/// </summary>
	private void OnClickBagButton()
	{
		if (DragonCtrl.MachineState != DragonCtrl.DragonState.LOBBY && DragonCtrl.MachineState != DragonCtrl.DragonState.RICH_LOBBY)
		{
			return;
		}
		if (Application.platform == RuntimePlatform.IPhonePlayer && ArgsCtrl.Instance.IsLowEndDevice)
		{
			return;
		}
		JSON bagData = new JSON();
		PopUpMessageCtrl.ShowMessage(PopUpMessageCtrl.SocialPanelMessageType.BAG_WINDOW, bagData, true, true, false);
	}

	private void ShowPopUp(bool _bIsActive)
	{
		if (GenericGDK.Instance.Event_ShowPopUp != null)
		{
			GenericGDK.Instance.Event_ShowPopUp.Invoke(_bIsActive);
		}
	}

	private void GoToUpgradeVip()
	{
		if (TopBarMainRoot.MonoRef != null)
		{
			TopBarMainRoot.MonoRef.ClickCoinButton(false, "coin");
		}
	}

	/// <summary>
	/// Pushes the current coin count to the game, but only once Initialize has completed.
	/// </summary>
	private void UserCoinChange()
	{
		if (!m_bIsInitial)
		{
			return;
		}
		double coinNum = UserData.Instance.m_dCoinNum;
		if (GenericGDK.Instance.Event_UserCoinChange != null)
		{
			GenericGDK.Instance.Event_UserCoinChange.Invoke(coinNum);
		}
	}

	private void AutoPlayActive(bool _bIsActive)
	{
		m_bIsAutoPlay = _bIsActive;
	}

	/// <summary>
	/// Any pending poll timer is stopped before the request, so a new request never leaves a second
	/// poll chain running. The callback schedules the next request after m_fSendJPCmdTime seconds.
	/// </summary>
	private void SendGetInGameJpData()
	{
		if (JPWinnerListCoroutine != null)
		{
			StopCoroutine(JPWinnerListCoroutine);
		}
		JSON cmd = new JSON();
		cmd["game_id"] = DragonCtrl.s_sNowMachineID;
		NetCnct.Instance.SendCmd(CMD.GET_IN_GAME_JP_STATUS, cmd, SendGetInGameJpDataCallback, CmdData.LEVEL.IGNORE_BUT_RETRY, 0f);
	}

	/// <summary>
	/// A failed status or a null response returns before rescheduling, so polling stops until
	/// Event_InGameJpRequest fires again. Exceptions while parsing are logged, and the next poll is
	/// still scheduled after them.
	/// </summary>
	private void SendGetInGameJpDataCallback(string sArkType, Ark.ArkClient.ResultStatus status, JSON cmdData, string sSN, Ark.ArkConnModule www, JSON extraLocalData)
	{
		if (status != Ark.ArkClient.ResultStatus.SUCCESS)
		{
			Debug.LogError("GetInGameJPStatusCallBack: arkType=" + sArkType + " arkStatus=" + status.ToString() + " error=" + www.error);
			return;
		}
		if (cmdData == null)
		{
			Debug.LogError("[ GetInGameJPStatusCallBack ] sArkType=" + sArkType + " arkStatus=" + status.ToString() + " arkData=null  sn=" + sSN);
			return;
		}
		try
		{
			if (GenericGDK.Instance.Event_InGameJpRecieve != null)
			{
				GenericGDK.Instance.Event_InGameJpRecieve.Invoke(cmdData, m_fSendJPCmdTime + 2f);
			}
			JSON data = cmdData.ToJSON("data");
			if (data.fields.ContainsKey("jp_winners"))
			{
				JSON[] winners = data.ToArray<JSON>("jp_winners");
				List<ALLAVEX.InGameJackpotWinnerBoxCtrl.JPWinnerInfo> winnerInfos = new List<ALLAVEX.InGameJackpotWinnerBoxCtrl.JPWinnerInfo>();
				for (int i = 0; i < winners.Length; i++)
				{
					winnerInfos.Add(ALLAVEX.InGameJackpotWinnerBoxCtrl.AnalyzeWinnerDataJson(winners[i]));
				}
				m_WinnerInfoList = new List<List<ALLAVEX.InGameJackpotWinnerBoxCtrl.JPWinnerInfo>>();
				m_WinnerInfoList.Clear();
				m_WinnerInfoList.Add(winnerInfos);
				if (m_GetJPWinnerListCallBack != null)
				{
					m_GetJPWinnerListCallBack.Invoke();
				}
			}
		}
		catch (System.Exception e)
		{
			Debug.LogError(e.ToString());
		}
		JPWinnerListCoroutine = StartCoroutine(JackpotWinnerListUpdate());
	}

	/// <summary>
	/// Stores the requested index for later readers and returns the winner list prefab picked by
	/// machine name; Resources.Load returns null for a missing resource, and the as-cast gives null
	/// for a non-GameObject.
	/// </summary>
	private GameObject SendAndGetJackpotList(int Index, bool IsNGUI)
	{
		JPWinnerListIndex = Index;
		GameObject prefab = Resources.Load(GetJpWinnerListPrefabName()) as GameObject;
		return prefab;
	}

	public void SetSoundMute(bool _bIsMute)
	{
		if (GenericGDK.Instance.Event_SetSoundSwitch != null)
		{
			GenericGDK.Instance.Event_SetSoundSwitch.Invoke(_bIsMute);
		}
	}

	private void ShowErrorMessage(int _iErrorCode)
	{
		PopUpMessageCtrl.ShowErrorMessage(PopUpMessageCtrl.ErrorMessageType.ERROR_STRING_MESSAGE, new ErrorInfo(ErrorType.SLOTGAME_GENERIC, _iErrorCode, null, CMD.DEFAULT), true);
	}

	/// <summary>
	/// -1 signals that no listener is attached; TacoShow skips its check for any non-positive bet.
	/// </summary>
	private double GetCurrentTotalBet()
	{
		if (GenericGDK.Instance.Event_GetCurrentTotalBet != null)
		{
			return GenericGDK.Instance.Event_GetCurrentTotalBet.Invoke();
		}
		return -1d;
	}

	private void SetTopbarButtonActive(bool _bIsActive)
	{
		SetTopBarButtonEnable(_bIsActive);
	}

	/// <summary>
	/// Uses Unity's overloaded null comparison, so a destroyed instance also reads as not generic.
	/// </summary>
	public bool IsMachineGeneric()
	{
		return _instance != null;
	}

	public void CallSelfDestroy()
	{
		Destroy(gameObject);
	}

	public void OpenIngoPage()
	{
		NotifyGameOfOpeningIngoPage();
	}

	/// <summary>
	/// Blocks input by raising the same mask used for award display.
	/// </summary>
	public void BlockGameOperation(bool _bIsActive)
	{
		ShowDarkMask(_bIsActive);
	}

	/// <summary>
	/// A null manager is ignored and the previous one is kept; CallAwardShow and SkipAwardProcess
	/// use this manager.
	/// </summary>
	public void SetAwardManager(SlotAwardManager _awardMgr)
	{
		if (_awardMgr != null)
		{
			m_SlotAwardManager = _awardMgr;
		}
	}

	/// <summary>
	/// m_fAwardShowIntervalTime is read when the coroutine starts, right after CallAwardShow set
	/// it.
	/// </summary>
	private IEnumerator AfterAwardProcess(GenericGDK.PlatformAwardData _awardData)
	{
		yield return new WaitForSeconds(m_fAwardShowIntervalTime + 2f);
		ShowAwardEnd();
	}

	/// <summary>
	/// Maps the GDK win type member by member to the award controller's win type; an unknown value
	/// is logged and played as NoWin. The award is always marked as outside any special game with a
	/// total win of 0. The returned time is awardData.m_fWinLabelAniTime read after PlayEffect, and
	/// it is kept with the win amount for AfterAwardProcess and SetWinData.
	/// </summary>
	private float CallAwardShow(GenericGDK.PlatformAwardData _awardData)
	{
		QUAVATO.AwardControllerEx.AwardData awardData = new QUAVATO.AwardControllerEx.AwardData();
		QUAVATO.SlotGameEx.WinType winType = QUAVATO.SlotGameEx.WinType.NoWin;
		switch (_awardData.m_WinType)
		{
			case GenericGDK.WinType.NoWin:
				winType = QUAVATO.SlotGameEx.WinType.NoWin;
				break;
			case GenericGDK.WinType.NormalWin:
				winType = QUAVATO.SlotGameEx.WinType.NormalWin;
				break;
			case GenericGDK.WinType.LightWin:
				winType = QUAVATO.SlotGameEx.WinType.LightWin;
				break;
			case GenericGDK.WinType.SmallWin:
				winType = QUAVATO.SlotGameEx.WinType.SmallWin;
				break;
			case GenericGDK.WinType.BigWin:
				winType = QUAVATO.SlotGameEx.WinType.BigWin;
				break;
			case GenericGDK.WinType.MegaWin:
				winType = QUAVATO.SlotGameEx.WinType.MegaWin;
				break;
			case GenericGDK.WinType.SuperWin:
				winType = QUAVATO.SlotGameEx.WinType.SuperWin;
				break;
			case GenericGDK.WinType.GoldenWin:
				winType = QUAVATO.SlotGameEx.WinType.GoldenWin;
				break;
			default:
				Debug.LogError("[MachineHostGeneric] WinType does not match : " + _awardData.m_WinType.ToString());
				winType = QUAVATO.SlotGameEx.WinType.NoWin;
				break;
		}
		awardData.m_bIsSpecialGame = false;
		awardData.m_bIsEnterSpecialGame = false;
		awardData.m_bHaveSpSymobolWin = false;
		awardData.m_dTotalWin = 0d;
		awardData.m_WinType = winType;
		awardData.m_dThisWin = _awardData.m_dWinNumber;
		awardData.m_fWinOdds = _awardData.m_fWinOdds;
		m_SlotAwardManager.PlayEffect(awardData);
		m_fAwardShowIntervalTime = awardData.m_fWinLabelAniTime;
		m_dAwardShowWinScore = awardData.m_dThisWin;
		return m_fAwardShowIntervalTime;
	}

	/// <summary>
	/// Waits one frame, then stops the pending AfterAwardProcess so the award end is not signalled
	/// twice. The manager skips its effect, and after a fixed 2 seconds the mask drops and the end
	/// is signalled.
	/// </summary>
	private IEnumerator SkipAwardProcess()
	{
		yield return new WaitForEndOfFrame();
		if (ShowAwardCoroutine != null)
		{
			StopCoroutine(ShowAwardCoroutine);
		}
		if (m_SlotAwardManager != null)
		{
			m_SlotAwardManager.OnSkipBtnClick();
		}
		yield return new WaitForSeconds(2f);
		if (GenericGDK.Instance.Event_PlatformAwardEnd != null)
		{
			ShowDarkMask(false);
			GenericGDK.Instance.Event_PlatformAwardEnd.Invoke();
		}
	}

	/// <summary>
	/// The order matters. The coin and exp bars update first; UpdateUserExpOnTopbar reads
	/// m_bIsLevelUp before LevelUpShow handles it. JackpotShareShow depends on the share flag set
	/// in JackpotWinShow, and GameReview reads both share flags before ResetStatus clears them.
	/// Each step that opens a pop-up returns true and holds the sequence until ContinueProcess.
	/// </summary>
	private IEnumerator FinishRoundProcess()
	{
		bool _isWaiting = false;
		UpdateUserCoinOnTopbar();
		UpdateUserExpOnTopbar();
		_isWaiting = JackpotWinShow();
		if (_isWaiting)
		{
			yield return WaitForEventCall();
		}
		_isWaiting = JackpotShareShow();
		if (_isWaiting)
		{
			yield return WaitForEventCall();
		}
		_isWaiting = LevelUpShow();
		if (_isWaiting)
		{
			yield return WaitForEventCall();
		}
		_isWaiting = BigWinShareShow();
		if (_isWaiting)
		{
			yield return WaitForEventCall();
		}
		_isWaiting = GameReview();
		if (_isWaiting)
		{
			yield return WaitForEventCall();
		}
		TacoShow();
		ResetStatus();
		FinishRoundAndBackToGame();
	}

	/// <summary>
	/// WaitForEventCall raises the flag when it starts, so a call made before the wait begins has
	/// no effect on that wait.
	/// </summary>
	public void ContinueProcess()
	{
		m_bIsWaiting = false;
	}

	/// <summary>
	/// Polls once per frame end; nothing here times out, so the sequence waits until
	/// ContinueProcess is called.
	/// </summary>
	private IEnumerator WaitForEventCall()
	{
		m_bIsWaiting = true;
		while (m_bIsWaiting)
		{
			yield return new WaitForEndOfFrame();
		}
	}

	/// <summary>
	/// A negative value is the "no balance reported" marker, and the local deduction then stands.
	/// </summary>
	private void UpdateUserCoinOnTopbar()
	{
		if (m_dUserBalanceAfterSpin >= 0d)
		{
			UserData.Instance.m_dCoinNum = m_dUserBalanceAfterSpin;
			MonoSingleton<TopBarMainRoot>.Instance.UpdateCoinBank(UserData.Instance.m_dCoinNum, true);
		}
	}

	private void UpdateUserExpOnTopbar()
	{
		// m_SocialJsonData is null before any spin data has arrived and after ResetStatus.
		if (m_SocialJsonData != null && m_SocialJsonData.fields.ContainsKey("user_status"))
		{
			JSON userStatus = m_SocialJsonData.ToJSON("user_status");
			if (userStatus.fields.ContainsKey("exp"))
			{
				double exp = userStatus.ToDouble("exp");
				UserData.Instance.m_dExpNum = exp;
				// On a level up the bar is redrawn in LevelUpShow with the new bounds, so the
				// continuous update is skipped here.
				if (!m_bIsLevelUp)
				{
					MonoSingleton<TopBarMainRoot>.Instance.UpdateExpBarExpContinue(UserData.Instance.m_dExpMin, exp, UserData.Instance.m_dExpMax);
				}
			}
		}
	}

	/// <summary>
	/// Freezes the top bar jackpot at the won amount. The jackpot type is the upper-cased "jp_type"
	/// parsed as a JackpotType, and Enum.Parse throws for a name that is not a member. With the
	/// "Mahjong_mini_game" key, no pop-up opens, false is returned, and the share flag is left
	/// unset. Otherwise a "coupon_id" in jackpot_win decides whether the share step runs next.
	/// </summary>
	private bool JackpotWinShow()
	{
		if (m_bIsJackpotWin)
		{
			if (m_SocialJsonData == null)
			{
				return false;
			}
			if (!m_SocialJsonData.fields.ContainsKey("jackpot_win"))
			{
				return false;
			}
			JSON jackpotWin = m_SocialJsonData.ToJSON("jackpot_win");
			double jpCoin = jackpotWin.ToDouble("jp_coin");
			JackpotType jpType = (JackpotType)System.Enum.Parse(typeof(JackpotType), jackpotWin.ToString("jp_type").ToUpper());
			TopbarJackpotScreen.MonoRef.FreezeJackpot(jpType, jpCoin);
			bool isMahjongMiniGame = jackpotWin.fields.ContainsKey("Mahjong_mini_game");
			if (!isMahjongMiniGame)
			{
				if (m_SocialJsonData != null)
				{
					PopUpMessageCtrl.ShowMachineEffectPopUpMessage(PopUpMessageCtrl.MachineEffectMessageType.JACKPOT_WIN_MESSAGE, m_SocialJsonData, true, true, null);
				}
			}
			else
			{
				return false;
			}
			m_bIsJackpotShare = jackpotWin.fields.ContainsKey("coupon_id");
			return true;
		}
		return false;
	}

	/// <summary>
	/// Builds a fresh share payload from jackpot_win: the parsed type written back in lower case,
	/// the coupon id and icon, and the won coins as "big_win".
	/// </summary>
	private bool JackpotShareShow()
	{
		if (m_bIsJackpotShare)
		{
			if (m_SocialJsonData == null)
			{
				return false;
			}
			JSON shareData = new JSON();
			JSON jackpotWin = m_SocialJsonData.ToJSON("jackpot_win");
			double jpCoin = jackpotWin.ToDouble("jp_coin");
			JackpotType jpType = (JackpotType)System.Enum.Parse(typeof(JackpotType), jackpotWin.ToString("jp_type").ToUpper());
			string couponID = jackpotWin.ToString("coupon_id");
			string couponIconUrl = jackpotWin.ToString("coupon_icon_url");
			JSON bigWinInfo = new JSON();
			bigWinInfo["type"] = jpType.ToString().ToLower();
			bigWinInfo["coupon_id"] = couponID;
			bigWinInfo["coupon_icon_url"] = couponIconUrl;
			bigWinInfo["big_win"] = jpCoin;
			shareData["big_win_info"] = bigWinInfo;
			PopUpMessageCtrl.ShowMachineEffectPopUpMessage(PopUpMessageCtrl.MachineEffectMessageType.SHARE_WIN_MESSAGE, shareData, true, true, null);
			return true;
		}
		return false;
	}

	/// <summary>
	/// Copies the new level and exp bounds into UserData before RefreshBetList, which reads the
	/// level, so bets unlocked by this level appear at once. The bar is drawn from the new minimum
	/// up to the current exp.
	/// </summary>
	private bool LevelUpShow()
	{
		if (m_bIsLevelUp)
		{
			if (m_SocialJsonData == null)
			{
				return false;
			}
			if (!m_SocialJsonData.fields.ContainsKey("game_level_info"))
			{
				return false;
			}
			JSON levelInfo = m_SocialJsonData.ToJSON("game_level_info");
			UserData.Instance.m_iLv = levelInfo.ToInt("game_level");
			UserData.Instance.m_dExpMin = levelInfo.ToDouble("need_exp");
			UserData.Instance.m_dExpMax = levelInfo.ToDouble("next_exp");
			PopUpMessageCtrl.ShowMachineEffectPopUpMessage(PopUpMessageCtrl.MachineEffectMessageType.LEVEL_UP_MESSAGE, m_SocialJsonData, true, true, null);
			MonoSingleton<TopBarMainRoot>.Instance.UpdateExpBarLevel(UserData.Instance.m_iLv);
			MonoSingleton<TopBarMainRoot>.Instance.UpdateExpBarExp(UserData.Instance.m_dExpMin, UserData.Instance.m_dExpMin, UserData.Instance.m_dExpNum, UserData.Instance.m_dExpMax);
			RefreshBetList();
			return true;
		}
		return false;
	}

	/// <summary>
	/// Passes the spin's whole social data to the share pop-up.
	/// </summary>
	private bool BigWinShareShow()
	{
		if (m_bIsBigWinShare)
		{
			if (m_SocialJsonData == null)
			{
				return false;
			}
			PopUpMessageCtrl.ShowMachineEffectPopUpMessage(PopUpMessageCtrl.MachineEffectMessageType.SHARE_WIN_MESSAGE, m_SocialJsonData, true, false, null);
			return true;
		}
		return false;
	}

	/// <summary>
	/// Offered only after a big win or jackpot share, above level 5, and only while GameReviewCtrl
	/// reports no existing review.
	/// </summary>
	private bool GameReview()
	{
		if (m_bIsBigWinShare || m_bIsJackpotShare)
		{
			if (UserData.Instance.m_iLv <= 5)
			{
				return false;
			}
			if (GameReviewCtrl.Instance.HasGameReview)
			{
				return false;
			}
			if (m_SocialJsonData == null)
			{
				return false;
			}
			PopUpMessageCtrl.ShowToolPanelPopUpMessage(PopUpMessageCtrl.ToolPanelType.GAME_REVIEW_MESSAGE, null, true);
			return true;
		}
		return false;
	}

	/// <summary>
	/// Skipped in the PK tournament and arena lobbies. If TacoCtrl decides to show its pop-up for
	/// the balance drop since the round began, auto play is stopped.
	/// </summary>
	private void TacoShow()
	{
		if (DragonCtrl.MachineState == DragonCtrl.DragonState.PK_TOURNAMENT_LOBBY || DragonCtrl.MachineState == DragonCtrl.DragonState.ARENA_LOBBY)
		{
			return;
		}
		double currentTotalBet = GetCurrentTotalBet();
		if (currentTotalBet > 0d && TacoCtrl.Instance.CheckTacoPopUp(m_dBalanceBeforeThisRound, UserData.Instance.m_dCoinNum, currentTotalBet))
		{
			StopAutoPlay();
		}
	}

	/// <summary>
	/// Only the per-round spin results are cleared; m_BigWinJson and the achievement values are
	/// cleared by AchievementCalculator instead.
	/// </summary>
	private void ResetStatus()
	{
		m_bIsLevelUp = false;
		m_bIsBigWinShare = false;
		m_bIsJackpotWin = false;
		m_bIsJackpotShare = false;
		m_dAccTotalBet = -1d;
		m_dUserBalanceAfterSpin = -1d;
		m_SocialJsonData = null;
	}

	/// <summary>
	/// Restarts the timer that shows the network status indicator when a spin response takes too
	/// long.
	/// </summary>
	private void StartNetworkUnstableTimer()
	{
		if (m_NetworkUnstableCoroutine != null)
		{
			StopCoroutine(m_NetworkUnstableCoroutine);
		}
		m_NetworkUnstableCoroutine = StartCoroutine(NetworkUnstableTimer());
	}

	/// <summary>
	/// Stops the pending timer and hides the indicator, whether or not it had been shown.
	/// </summary>
	private void StopNetworkUnstableTimer()
	{
		if (m_NetworkUnstableCoroutine != null)
		{
			StopCoroutine(m_NetworkUnstableCoroutine);
		}
		if (TopBarManager.MonoRef != null)
		{
			TopBarManager.MonoRef.ShowNetStatus(false);
		}
	}

	/// <summary>
	/// Uses real time, so the delay is not affected by Time.timeScale.
	/// </summary>
	private IEnumerator NetworkUnstableTimer()
	{
		yield return new WaitForSecondsRealtime(ArgsCtrl.Instance.m_fShowNetStatusDuring);
		if (TopBarManager.MonoRef != null)
		{
			TopBarManager.MonoRef.ShowNetStatus(true);
		}
	}

	/// <summary>
	/// Every subscription here has a matching removal in DelegateFunctionUnregister; adding a
	/// handler to one list without the other leaves it attached after this object is destroyed.
	/// </summary>
	private void DelegateFunctionRegister()
	{
		GenericGDK.Instance.Event_SceneStartEnd += Initialize;
		GenericGDK.Instance.Event_CheckUserCoinBiggerBet += IsBetAvailableByUserBalance;
		GenericGDK.Instance.Event_MaxBetClickAddBet += MaxBetAndClickAdd;
		GenericGDK.Instance.Event_SendGameProcessCmd += SendSpin;
		GenericGDK.Instance.Event_SavePlayerPrefs += SetPlayerData;
		GenericGDK.Instance.Event_GetPlayerPrefs += LoadPlayerData;
		GenericGDK.Instance.Event_PlatformAwardShow += ShowAward;
		GenericGDK.Instance.Event_SkipPlatformAward += SkipAward;
		GenericGDK.Instance.Event_PlatformTime += FinishRound;
		GenericGDK.Instance.Event_PassDownbarPosSet += GetDownbarPosition;
		GenericGDK.Instance.Event_InOrOutSpecialGame += SpecialGameEnterOrLeave;
		GenericGDK.Instance.Event_ClickBag += OnClickBagButton;
		GenericGDK.Instance.Event_GoToUpgradeVip += GoToUpgradeVip;
		GenericGDK.Instance.Event_AutoPlayActive += AutoPlayActive;
		GenericGDK.Instance.Event_ErrorMessageShow += ShowErrorMessage;
		GenericGDK.Instance.Event_InGameJpRequest += SendGetInGameJpData;
		GenericGDK.Instance.GetWinnerListGobj += SendAndGetJackpotList;
		PopUpMessageCtrl.s_OnPopupMessage += OnShowPopupMessage;
		UserData.Instance.OnUpdateCoinCallBack += UserCoinChange;
	}

	private void DelegateFunctionUnregister()
	{
		GenericGDK.Instance.Event_SceneStartEnd -= Initialize;
		GenericGDK.Instance.Event_CheckUserCoinBiggerBet -= IsBetAvailableByUserBalance;
		GenericGDK.Instance.Event_MaxBetClickAddBet -= MaxBetAndClickAdd;
		GenericGDK.Instance.Event_SendGameProcessCmd -= SendSpin;
		GenericGDK.Instance.Event_SavePlayerPrefs -= SetPlayerData;
		GenericGDK.Instance.Event_GetPlayerPrefs -= LoadPlayerData;
		GenericGDK.Instance.Event_PlatformAwardShow -= ShowAward;
		GenericGDK.Instance.Event_SkipPlatformAward -= SkipAward;
		GenericGDK.Instance.Event_PlatformTime -= FinishRound;
		GenericGDK.Instance.Event_PassDownbarPosSet -= GetDownbarPosition;
		GenericGDK.Instance.Event_InOrOutSpecialGame -= SpecialGameEnterOrLeave;
		GenericGDK.Instance.Event_ClickBag -= OnClickBagButton;
		GenericGDK.Instance.Event_GoToUpgradeVip -= GoToUpgradeVip;
		GenericGDK.Instance.Event_AutoPlayActive -= AutoPlayActive;
		GenericGDK.Instance.Event_ErrorMessageShow -= ShowErrorMessage;
		GenericGDK.Instance.Event_InGameJpRequest -= SendGetInGameJpData;
		GenericGDK.Instance.GetWinnerListGobj -= SendAndGetJackpotList;
		PopUpMessageCtrl.s_OnPopupMessage -= OnShowPopupMessage;
		UserData.Instance.OnUpdateCoinCallBack -= UserCoinChange;
	}

	/// <summary>
	/// Warns that items cannot be used in this game when social_data.extra_reward.enable is false.
	/// </summary>
	private void CheckItemStatus(JSON _startGameJsonData)
	{
		if (_startGameJsonData.fields.ContainsKey("is_item_trigger"))
		{
			bool isItemTrigger = _startGameJsonData.ToBoolean("is_item_trigger");
		}
		if (_startGameJsonData.fields.ContainsKey("social_data"))
		{
			JSON socialData = _startGameJsonData.ToJSON("social_data");
			if (socialData.fields.ContainsKey("extra_reward"))
			{
				JSON extraReward = socialData.ToJSON("extra_reward");
				bool isEnable = extraReward.ToBoolean("enable");
				if (!isEnable)
				{
					PopUpMessageCtrl.ShowStringPopUpMessage(PopUpMessageCtrl.StringMessageType.STRING_MESSAGE, MultLang.GetText(Txt.ITEM_CANT_USE_IN_THIS_GAME), null, string.Empty, false, true);
				}
			}
		}
	}

	/// <summary>
	/// Starts a session: stores the callback and machine ID used by later spins, and requests the
	/// start game data with the initial bet ID.
	/// </summary>
	public void SendStartGame(string _machineID, System.Action _callbackFunc = null)
	{
		m_StartGameCallbackFunc = _callbackFunc;
		m_CurrentMachineID = _machineID;
		JSON cmd = new JSON();
		cmd["game_id"] = _machineID;
		cmd["select_bet_id"] = DragonCtrl.s_iInitBetID;
		cmd["game_type"] = ALLAVEX.GameData.Instance.GetGameTypeFromMachineId(_machineID);
		NetCnct.Instance.SendCmd(CMD.GG_START_GAME, cmd, SendStartGameCallback, CmdData.LEVEL.NOMRAL, 0f);
	}

	/// <summary>
	/// On success, stores the response's "data" object for Initialize and then runs the caller's
	/// callback; on an error status the callback is not run.
	/// </summary>
	private void SendStartGameCallback(string sArkType, Ark.ArkClient.ResultStatus status, JSON cmdData, string sSN, Ark.ArkConnModule www, JSON extraLocalData)
	{
		if (IsStatusErrorAndShowErrorMsg(cmdData, www, extraLocalData))
		{
			return;
		}
		if (ALLAVEX.GameData.Instance.OnCheckNewMainGameHostEx(DragonCtrl.s_sNowMachineID) != ALLAVEX.GameData.ModuleType.NonSlot)
		{
			LogCtrl.Instance.AddErrorLog(ErrorType.SLOTGAME_GENERIC, 233, ErrorCode.ErrorScene.ToString(), m_CurrentMachineID);
		}
		m_StartGameJsonData = cmdData.ToJSON("data");
		if (m_StartGameCallbackFunc != null)
		{
			m_StartGameCallbackFunc.Invoke();
		}
	}

	/// <summary>
	/// The object is deactivated while the component is added and configured, so the component's
	/// Awake and OnEnable run only on reactivation, after both creation flags are already false.
	/// </summary>
	private void CreateMainGameUICloner(GameObject _platformUIClonerObject)
	{
		_platformUIClonerObject.SetActive(false);
		ALLAVEX.MainGameUICloner uiCloner = _platformUIClonerObject.AddComponent<ALLAVEX.MainGameUICloner>();
		uiCloner.m_bIsCreateLowerBar = false;
		uiCloner.m_IsCreateMachineHost = false;
		_platformUIClonerObject.SetActive(true);
	}

	/// <summary>
	/// Overwrites the local level, exp, VIP level and coins with the server's "user_info", and
	/// passes the league hint and achievement data along.
	/// </summary>
	private void ParserStartGameDataForPlatform(JSON _startGameJsonData)
	{
		if (_startGameJsonData == null)
		{
			Debug.LogError("[MachineHostGeneric] ParserStartGameDataForPlatform : jsonData is null.");
			return;
		}
		if (!_startGameJsonData.fields.ContainsKey("social_data"))
		{
			Debug.LogError("[MachineHostGeneric] SetBetListData : jsonData does not contain 'social_data' key.");
			return;
		}
		JSON socialData = _startGameJsonData.ToJSON("social_data");
		IsLeagueHintShow(socialData);
		if (socialData.fields.ContainsKey("achievement_info"))
		{
			SlotAchievementCalculator.Instance.ResolveSlotAchievementData(socialData);
		}
		if (socialData.fields.ContainsKey("user_info"))
		{
			JSON userInfo = socialData.ToJSON("user_info");
			UserData.Instance.m_iLv = userInfo.ToInt("game_level");
			UserData.Instance.m_dExpNum = userInfo.ToDouble("exp");
			UserData.Instance.m_iVIPLv = userInfo.ToInt("vip_level");
			UserData.Instance.m_dCoinNum = userInfo.ToDouble("coin");
		}
	}

	/// <summary>
	/// The round flags are only raised here, never lowered; they stay up until ResetStatus runs at
	/// the end of the round. A missing "balance" sets the -1 marker so the local deduction is kept.
	/// </summary>
	private void ParserSpinGameDataForPlatform(JSON _spinGameJsonData)
	{
		if (_spinGameJsonData == null)
		{
			Debug.LogError("[MachineHostGeneric] ParserStartGameDataForPlatform : jsonData is null.");
			return;
		}
		if (!_spinGameJsonData.fields.ContainsKey("social_data"))
		{
			Debug.LogError("[MachineHostGeneric] SetBetListData : jsonData does not contain 'social_data' key.");
			return;
		}
		JSON socialData = _spinGameJsonData.ToJSON("social_data");
		m_SocialJsonData = socialData;
		if (socialData.fields.ContainsKey("balance"))
		{
			m_dUserBalanceAfterSpin = socialData.ToDouble("balance");
		}
		else
		{
			m_dUserBalanceAfterSpin = -1d;
		}
		if (socialData.fields.ContainsKey("game_level_info"))
		{
			m_bIsLevelUp = true;
		}
		if (socialData.fields.ContainsKey("big_win_info"))
		{
			m_bIsBigWinShare = true;
			m_BigWinJson = socialData;
		}
		if (socialData.fields.ContainsKey("jackpot_win"))
		{
			m_bIsJackpotWin = true;
		}
		if (socialData.fields.ContainsKey("acc_total_bet"))
		{
			m_dAccTotalBet = socialData.ToDouble("acc_total_bet");
		}
		// Example: acc_total_bet 300 on a 50 spin records 300 as the achievement bet; without that
		// key, and with the marker at -1, the 50 is used.
		if (m_dAccTotalBet > 0d)
		{
			SetAchievementBet(m_dAccTotalBet);
		}
		else
		{
			SetAchievementBet(m_dThisSubRoundBet);
		}
		// The achievement is computed only when the spin reports "single_win".
		if (socialData.fields.ContainsKey("single_win"))
		{
			GetAchievementValue(socialData);
			AchievementCalculator();
		}
		IsLeagueHintShow(socialData);
	}

	private void IsLeagueHintShow(JSON _socialData)
	{
		if (_socialData.fields.ContainsKey("league_hint_enable"))
		{
			bool isEnable = _socialData.ToBoolean("league_hint_enable");
			bool isShown = CallDownbarShow(GenericGDK.DownBarShowType.SpecialGameTipBar, isEnable);
			if (!isShown)
			{
				Debug.LogError("[MachineHostGeneric] Can not find the League Hint");
			}
		}
	}

	/// <summary>
	/// Returns true for every failure so callers abort. Null response or local data gives true, and
	/// status id 0 gives false. Ids 20 and 28 show the account-in-game error. Other ids are routed
	/// by status range and command code to the PK tournament or arena handler, or else shown as a
	/// command error. A missing status or an unknown command name throws and ends in the generic
	/// error with code 999.
	/// </summary>
	private bool IsStatusErrorAndShowErrorMsg(JSON allDataJS, Ark.ArkConnModule www, JSON extraLocalJS)
	{
		try
		{
			if (allDataJS == null || extraLocalJS == null)
			{
				Debug.LogError("[MachineHostGeneric] Command callback data is null.");
				return true;
			}
			int statusID = allDataJS.ToJSON("status").ToInt("id");
			if (statusID != 0)
			{
				string errorMsg = "[MachineHostGeneric] Command Error!\n";
				errorMsg += string.Format("Status ID : {0}\n", statusID);
				string cmdName = extraLocalJS.ToString("cmd");
				errorMsg += string.Format("Command : {0}\n", cmdName);
				CMD cmd = (CMD)System.Enum.Parse(typeof(CMD), cmdName);
				Debug.LogError(errorMsg);
				LogCtrl.Instance.AddErrorLog(ErrorType.SLOTGAME_GENERIC, (int)cmd, ErrorCode.ErrorScene.ToString() + ":" + UnityEngine.SceneManagement.SceneManager.GetActiveScene().name, DragonCtrl.s_sNowMachineID);
				switch (statusID)
				{
					case 20:
					case 28:
						NetCnct.Instance.ShowErrorMessage(ErrorType.ACCOUNT_ALREADY_IN_GAME, allDataJS, statusID, www, cmd);
						break;
					default:
						// A status from 800 to 899 takes this first branch outside the arena lobby;
						// in the arena lobby it reaches the arena branch below, as do arena command
						// codes 134 to 147.
						if (statusID >= 800 && statusID < 900 && DragonCtrl.MachineState != DragonCtrl.DragonState.ARENA_LOBBY || (int)cmd >= 101 && (int)cmd <= 124)
						{
							PKTournament.PKTourCtrl.Instance.HandleErrorStatus(statusID, null);
							return true;
						}
						if (statusID >= 800 && statusID < 900 || (int)cmd >= 134 && (int)cmd <= 147)
						{
							Arena.ArenaCtrl.s_monoRef.HandleErrorCode(statusID, cmd);
							return true;
						}
						NetCnct.Instance.ShowErrorMessage(ErrorType.CMD_ERROR, allDataJS, statusID, www, cmd);
						break;
				}
				return true;
			}
		}
		catch (System.Exception e)
		{
			Debug.LogError(e.ToString());
			NetCnct.Instance.ShowErrorMessage(ErrorType.CMD_ERROR, allDataJS, 999, www, CMD.DEFAULT);
			return true;
		}
		return false;
	}

	/// <summary>
	/// Language types not listed here map to string.Empty, which is passed to SetMultLang
	/// unchanged.
	/// </summary>
	private string LangTypeToString(MultLang.LangType m_LangType)
	{
		string lang = string.Empty;
		switch (m_LangType)
		{
			case MultLang.LangType.en:
				lang = "en";
				break;
			case MultLang.LangType.zh_Hans:
				lang = "zh_Hans";
				break;
			case MultLang.LangType.zh_Hant:
				lang = "zh_Hant";
				break;
			case MultLang.LangType.JA:
				lang = "ja";
				break;
			case MultLang.LangType.TH:
				lang = "th";
				break;
			case MultLang.LangType.ID:
				lang = "id";
				break;
			case MultLang.LangType.VN:
				lang = "vn";
				break;
		}
		return lang;
	}

	/// <summary>
	/// The six top bar buttons are always enabled or disabled together.
	/// </summary>
	private void SetTopBarButtonEnable(bool bEnable)
	{
		MonoSingleton<TopBarMainRoot>.Instance.SetButtonEnable(TopBarMainRoot.Button.COINSHOP_BUTTON, bEnable);
		MonoSingleton<TopBarMainRoot>.Instance.SetButtonEnable(TopBarMainRoot.Button.EVENT_BUTTON, bEnable);
		MonoSingleton<TopBarMainRoot>.Instance.SetButtonEnable(TopBarMainRoot.Button.TOOL_BUTTON, bEnable);
		MonoSingleton<TopBarMainRoot>.Instance.SetButtonEnable(TopBarMainRoot.Button.JACKPOT_SCREEN_BUTTON, bEnable);
		MonoSingleton<TopBarMainRoot>.Instance.SetButtonEnable(TopBarMainRoot.Button.INFO_BUTTON, bEnable);
		MonoSingleton<TopBarMainRoot>.Instance.SetButtonEnable(TopBarMainRoot.Button.FU_BAG_BUTTON, bEnable);
	}

	private void OnShowPopupMessage(bool _bIsActive)
	{
		ShowPopUp(_bIsActive);
	}

	/// <summary>
	/// Sets the jackpot threshold bet: in the lobby the machine's minimum bet, for JACKPOT machines
	/// only; in the rich lobby the top bar minimum for HRC_LAYER_A. In other states it is only
	/// created.
	/// </summary>
	private void SetJackpotSill()
	{
		if (TopbarJackpotScreen.MonoRef != null)
		{
			TopbarJackpotScreen.MonoRef.m_JackpotSill.CreatJackpotSill();
			if (DragonCtrl.MachineState == DragonCtrl.DragonState.LOBBY)
			{
				if (JackpotNumberCount.MonoRef.GetJackpotType(DragonCtrl.s_sNowMachineID) == JackpotType.JACKPOT)
				{
					double minBet = JackpotNumberCount.MonoRef.GetMinBet(DragonCtrl.s_sNowMachineID);
					TopbarJackpotScreen.MonoRef.m_JackpotSill.SillTotalBet = minBet;
				}
			}
			else if (DragonCtrl.MachineState == DragonCtrl.DragonState.RICH_LOBBY)
			{
				double topbarMinBet = JackpotNumberCount.MonoRef.GetTopbarMinBet(JackpotType.HRC_LAYER_A);
				TopbarJackpotScreen.MonoRef.m_JackpotSill.SillTotalBet = topbarMinBet;
			}
		}
	}

	/// <summary>
	/// In the lobby the check runs only for JACKPOT_1 machines; in every other state it always
	/// runs. A missing screen or sill is logged.
	/// </summary>
	private void CheckJackpotSill(string sMachineID, double dTotalBet)
	{
		if (TopbarJackpotScreen.MonoRef != null)
		{
			if (TopbarJackpotScreen.MonoRef.m_JackpotSill != null)
			{
				if (DragonCtrl.MachineState == DragonCtrl.DragonState.LOBBY)
				{
					if (JackpotNumberCount.MonoRef.GetJackpotNumType(sMachineID) == JACKPOT_NUM_TYPE.JACKPOT_1)
					{
						TopbarJackpotScreen.MonoRef.m_JackpotSill.CheckSill(dTotalBet);
					}
				}
				else
				{
					TopbarJackpotScreen.MonoRef.m_JackpotSill.CheckSill(dTotalBet);
				}
			}
			else
			{
				Debug.LogError("[MachineHostGeneric] CheckJackpotSill : TopbarJackpotScreen.MonoRef.m_JackpotSill is null");
			}
		}
		else
		{
			Debug.LogError("[MachineHostGeneric] CheckJackpotSill : TopbarJackpotScreen.MonoRef is null");
		}
	}

	/// <summary>
	/// Uses scaled time, so a paused time scale also pauses polling.
	/// </summary>
	private IEnumerator JackpotWinnerListUpdate()
	{
		yield return new WaitForSeconds(m_fSendJPCmdTime);
		SendGetInGameJpData();
	}

	/// <summary>
	/// Both Bingo machine names share one prefab; every other machine uses the default.
	/// </summary>
	private string GetJpWinnerListPrefabName()
	{
		switch (DragonCtrl.s_sNowMachineName)
		{
			case "BingoBingo":
			case "BingoBingo_high":
				return "UGUI_GGJPWinnerList_Bingo";
			default:
				return "UGUI_GGJPWinnerList";
		}
	}

	/// <summary>
	/// Runs at most once per spin: the flag and the stored win and bet are cleared before the
	/// calculation. A big win type other than bigwin, megawin or superwin leaves all three flags
	/// false, and Enum.Parse throws for a "type" that is not a BigWinType member.
	/// </summary>
	private void AchievementCalculator()
	{
		if (!m_isAchievementThisSpin)
		{
			return;
		}
		m_isAchievementThisSpin = false;
		SpinInfoForSlotAchievement spinInfo = new SpinInfoForSlotAchievement();
		spinInfo.m_dWin = m_dAchievementWin;
		spinInfo.m_dBet = m_dAchievementBet;
		m_dAchievementBet = 0d;
		m_dAchievementWin = 0d;
		if (m_BigWinJson != null)
		{
			BigWinType bigWinType = BigWinType.Default;
			JSON bigWinInfo = m_BigWinJson.ToJSON("big_win_info");
			bigWinType = (BigWinType)System.Enum.Parse(typeof(BigWinType), bigWinInfo.ToString("type"));
			switch (bigWinType)
			{
				case BigWinType.bigwin:
					spinInfo.m_isBigWin = true;
					break;
				case BigWinType.megawin:
					spinInfo.m_isMegaWin = true;
					break;
				case BigWinType.superwin:
					spinInfo.m_isSuperWin = true;
					break;
			}
			m_BigWinJson = null;
		}
		if (SlotAchievementCalculator.Instance != null)
		{
			SlotAchievementCalculator.Instance.CalculatorBySpinInfo(spinInfo);
		}
	}

	private void SetAchievementBet(double _Value)
	{
		m_dAchievementBet = _Value;
	}

	private void GetAchievementValue(JSON _JS)
	{
		m_dAchievementWin = GetAchievementWin(_JS);
		m_isAchievementThisSpin = GetIsAchievementThisSpin(_JS);
	}

	private double GetAchievementWin(JSON _JS)
	{
		double singleWin = _JS.ToDouble("single_win");
		return singleWin;
	}

	/// <summary>
	/// Always true where it is called, since ParserSpinGameDataForPlatform checks "single_win"
	/// first.
	/// </summary>
	private bool GetIsAchievementThisSpin(JSON _JS)
	{
		bool isAchievement = _JS.fields.ContainsKey("single_win");
		return isAchievement;
	}
}
