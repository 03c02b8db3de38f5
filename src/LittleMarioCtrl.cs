/*
 * Runs a 22-cell ring animation and its two server requests through one shared instance. Each
 * TableUpdate call moves the position one cell and reports it through OnMarioTabelChange. The
 * listener has to schedule the next call, so the loop runs only while someone keeps calling back.
 * Before a spin, the tempo list and SetStopNeedAmount fix how many cells the slow-down takes, and
 * CheckSlowSymbol works back from the target to the cell where slowing starts. The enter reply
 * fills m_RewardList, the start reply queues winning cells in m_iTargetSymbolList, and
 * ChangeTargetSymbol pops them one at a time after each hit.
 */
using Ark;
using System;
using System.Collections.Generic;

public class LittleMarioCtrl {

	/// <summary>
    /// 每次 Mario 換圖就會持續呼叫
    /// </summary>
	/// <param name="_iNowPosition">Mario 畫面停的位置</param>
	/// <param name="_isNextSpeed">Mario 會停在哪</param>
	/// <param name="_isHit">Mario 是否撞到中獎</param>
	/// <param name="_AllFin">Mario 中獎是否 All Finish</param>
	public delegate void MarioTableChange(int _iNowPosition,float _isNextSpeed,bool _isHit,bool _AllFin);
	/// <summary>
	/// Raised only from the start reply, with its sp_get_countdown value.
	/// </summary>
	public delegate void GetSpecialBonusCDTime(int _iCD);
	/// <summary>
	/// Raised by TableUpdate with sound ids 2, 3 and 4, which are passed through to the listener
	/// unchanged.
	/// </summary>
	public delegate void MarioPlaySound(int _iID);

	#region Event
	public GetSpecialBonusCDTime OnGetSpecialBonusCDTime;
	public MarioPlaySound OnMarioPlaySound;
	public MarioTableChange OnMarioTabelChange;
	#endregion

	/// <summary>
	/// Server 給的Bonus倍率 -> X倍 * BetAmount
	/// </summary>
	int m_iBonusAmount;

	/// <summary>
	/// 即將轉到的水果格子
	/// </summary>
	int m_iTargetSymbol;

	/// <summary>
	/// 會轉到此符號 需要轉動的次數多少
	/// </summary>
	public  int m_iStopNeedAmount;

	/// <summary>
	/// 水果格子的最大下標
	/// </summary>
	int m_iSymbolTotalAmount = 21;

	/// <summary>
	/// 轉動次數累計 統計量，有些地方會讓轉動提早停止就可以透過此統計量在適當時機轉換音效
	/// </summary>
	int m_iTotalMoveAmount;

	/// <summary>
	/// 播放提早停止的音效 在還剩幾格時 是在 SetStopNeedAmount 裡設定
	/// </summary>
	int m_iPlayPreStopAmount;
	/// <summary>
	/// Holds one entry per bonus_plus value from the enter reply, in server order. Non-negative
	/// values are multiplied by bonus_amount and negative ones are kept as they are, so an amount
	/// of 100 with [3, -1] gives [300, -1].
	/// </summary>
	public System.Collections.Generic.List<int> m_RewardList = new List<int>();
	/// <summary>
	/// Only its interval is used, while the ring is not slowing; TableUpdate never reads its step
	/// count.
	/// </summary>
	public LittleMarioTempo m_FullSpeedTempo = new LittleMarioTempo();
	/// <summary>
	/// Used after the first hit: its step count replaces the stop distance in CheckSlowSymbol, and
	/// its interval paces every later move.
	/// </summary>
	public LittleMarioTempo m_BonusTurnTempo = new LittleMarioTempo();
	/// <summary>
	/// Holds the ordered slow-down stages. m_iNowSpeed indexes this list and reaching its Count
	/// ends the slow-down, so the list must be filled before spinning.
	/// </summary>
	public System.Collections.Generic.List<LittleMarioTempo> m_TempoList = new List<LittleMarioTempo>();
	/// <summary>
	/// Queue of winning cells from the start reply, consumed from the front. TableUpdate treats an
	/// empty queue at a hit as the last hit.
	/// </summary>
	public System.Collections.Generic.List<int> m_iTargetSymbolList = new List<int>();

	/// <summary>
	/// Created once with the class, so every caller shares this state and InitAllData must run
	/// before a new game.
	/// </summary>
	private static LittleMarioCtrl _Instance = new LittleMarioCtrl();

	public static LittleMarioCtrl Instance
	{ 
		get{ 
				return _Instance;
		} 
	}

	private NetCnct m_NetCnct = NetCnct.Instance;

	/// <summary>
	/// 中獎的水果們 Symbol 的index
	/// </summary>
	/// <value>The target symbol list.</value>
	public List<int> TargetSymbolList
	{
		get { 
				return m_iTargetSymbolList;
		}
	}

	/// <summary>
	/// 當前正要轉到的水果 Symbol 的index
	/// </summary>
	/// <value>The target symbol.</value>
	public int TargetSymbol
	{
		get { 
				return m_iTargetSymbol;
		}
	}

	/// <summary>
	/// Advanced before any other check in TableUpdate and wraps from 21 back to 0, giving 22 cells
	/// in all.
	/// </summary>
	int m_iNowSymbol;//從 0 ~ 21
	/// <summary>
	/// Index into m_TempoList; a value at or past Count means the slow-down is over and the target
	/// can be hit.
	/// </summary>
	int m_iNowSpeed;// 速度的陣列下標
	int m_iMoveStep;// 紀錄走了幾步
	/// <summary>
	/// Computed by CheckSlowSymbol; slowing begins when m_iNowSymbol lands on this cell.
	/// </summary>
	int m_iStartToSlowSymbol;//哪個水果要開始降低速度
	bool m_isStartToSlow;//拉條子後開始
	bool m_isSlowNow;//開始慢下來了
	public int m_iTotalWin;
	public int m_iReward;//只有獲得的coin,不含倍率
	public int m_iExtraFriendReward;//獲得的extra by friend coin,不含倍率
	public int m_iExtraFBLikeReward;//獲得的extra by Fb coin,不含倍率
	public int m_iFriendAmount;//朋友數量
	/// <summary>
	/// Stays set until InitAllData, so every later OnMarioTabelChange reports all-finished.
	/// </summary>
	bool m_isFinAll;//停在了BONUS
	private bool m_isFinRound;//停在了中獎符號
	/// <summary>
	/// Set on the first hit and cleared only by InitAllData; while set, later moves use
	/// m_BonusTurnTempo.
	/// </summary>
	private bool m_isBonusTurn;//只要中獎後一定觸發 BonusTurn

	/// <summary>
	/// 初始化資料
	/// </summary>
	public void CleanData()
	{
		// Clears only the two queues; counters, flags and tempos stay as they are until
		// InitAllData resets them.
		m_TempoList.Clear ();
		m_iTargetSymbolList.Clear ();
	}

	public void InitAllData()
	{
		// Replaces the tempo objects with new ones, so tempo values must be set after this call.
		m_FullSpeedTempo = new LittleMarioTempo ();
		m_BonusTurnTempo = new LittleMarioTempo ();
		m_TempoList = new List<LittleMarioTempo> ();
		m_TempoList.Clear ();
		m_iTargetSymbolList = new List<int> ();
		m_iTargetSymbolList.Clear ();
		m_iTargetSymbol = 0;
		// Zeroed here because SetStopNeedAmount adds onto this field instead of assigning it.
		m_iStopNeedAmount = 0;
		m_iNowSymbol = 0;
		m_iNowSpeed = 0;
		m_iMoveStep = 0;
		m_iStartToSlowSymbol = 0;
		m_iTotalWin = 0;
		m_isStartToSlow = false;
		m_isSlowNow = false;
		m_isFinAll = false;
		m_isFinRound=false;
		m_isBonusTurn = false;
		m_iTotalMoveAmount = 0;
		m_iPlayPreStopAmount = 0;
	}

	/// <summary>
	/// 設定總共必須跑多少格才會結束動畫
	/// </summary>
	public void SetStopNeedAmount()
	{
		// Sums the steps of every stage. The window's tempos 30+8+1+1+1+1 give 42, which puts the
		// pre-stop mark at 40.
		for(int i = 0;i<m_TempoList.Count;i++)
		{
			m_iStopNeedAmount += m_TempoList[i].m_iStep;
		}
		// Sound 4 replaces sound 3 from the 40th counted slow step on, which covers the last three
		// of 42.
		m_iPlayPreStopAmount = m_iStopNeedAmount - 2;
	}

	/// <summary>
	/// 準備跑向目標水果
	/// </summary>
	/// <param name="_iTargetSymbol">指定目標水果</param>
	public void StartToSlow(int _iTargetSymbol)
	{
		// Only arms the slow-down. The window calls CheckSlowSymbol right after with the same
		// target, and TableUpdate starts slowing on reaching that cell.
		m_iTargetSymbol = _iTargetSymbol;
		m_isStartToSlow = true;
	}

	/// <summary>
	/// 依照目標符號和需移動格數計算從哪個水果符號開始減慢速度
	/// </summary>
	/// <param name="_iTargetSymbol">指定目標水果</param>
	public  void CheckSlowSymbol(int _iTargetSymbol)
	{
		// After the first hit, the stop distance becomes the bonus-turn step count (9 with the
		// window's tempos) and overwrites the summed value.
		if(m_isBonusTurn)
		{
			m_iStopNeedAmount = m_BonusTurnTempo.m_iStep;
		}
		// Reduces the distance modulo the 22-cell ring by repeated subtraction. Twenty passes
		// cover values up to 21 + 20*22; for example, 42 becomes 20.
		for(int i = 0;i < 20;i++)//防呆
		{
			if(m_iStopNeedAmount > m_iSymbolTotalAmount)
			{
				m_iStopNeedAmount -= (m_iSymbolTotalAmount+1);
			}
		}
		// Works back from the target by the reduced distance, wrapping past cell 0. With target 5
		// and distance 20: 5-20 < 0, the cycle is 15 and the start is 21-15+2 = 8. Counting 42
		// steps from cell 8 ends on (8+41) mod 22 = 5.
		if(_iTargetSymbol-m_iStopNeedAmount < 0)
		{
			int _iCycle = m_iStopNeedAmount - _iTargetSymbol;
			Debug.Log ("_iCycle :: " + _iCycle, Debug.PrintLevel.all);
			m_iStartToSlowSymbol = m_iSymbolTotalAmount - _iCycle +2;
		}
		else
		{
			// Without a wrap, target 20 with distance 20 starts at cell 1, and 42 steps from 1 end
			// on cell 20. The +1 counts the start cell itself as a step.
			m_iStartToSlowSymbol = _iTargetSymbol-m_iStopNeedAmount +1;
		}
		Debug.Log ("m_StartToSlowSymbol :: " + m_iStartToSlowSymbol, Debug.PrintLevel.all);
		// Either branch can yield 22 (distance 0 with target 21, or a cycle of 1), which is one
		// past the last cell, so it wraps to 0.
		if(m_iStartToSlowSymbol == m_iSymbolTotalAmount+1)
		{
			m_iStartToSlowSymbol = 0;
		}
	}

	/// <summary>
	/// 中獎水果動畫停止時若 TargetSymbolList 表中還有值 就把值指定給 TargetSymbol 並且移除
	/// 	強制讓 Mario UI 繼續轉
	/// </summary>
	public void ChangeTargetSymbol()
	{
		// With an empty queue, the target and m_isFinRound are left unchanged.
		if(m_iTargetSymbolList.Count > 0)
		{
			m_iTargetSymbol = m_iTargetSymbolList [0];
			m_iTargetSymbolList.RemoveRange (0, 1);
			// Clearing the round flag lets TableUpdate count moves again for the new target.
			m_isFinRound = false;
		}
	}

	/// <summary>
	/// Update mario UI
	/// 及時更改或檢查資料
	/// </summary>
	public void TableUpdate()
	{
		// Moves first, so every call advances exactly one cell whatever else happens.
		if(m_iNowSymbol < m_iSymbolTotalAmount) m_iNowSymbol ++;
		else m_iNowSymbol = 0;

		// This default interval covers calls before the slow cell and the call that finishes the
		// last stage.
		float _fInterval = m_FullSpeedTempo.m_fInterval;
		bool _isHit = false;
		int _iStepInterval = 0;
		if(m_isStartToSlow)
		{
			// Fires once per game; later targets find m_isSlowNow already set, so their slow cell
			// is not checked here.
			if(!m_isSlowNow && m_iNowSymbol == m_iStartToSlowSymbol)
			{
				m_isSlowNow = true;
				if(OnMarioPlaySound != null)
				{
					OnMarioPlaySound (2);
				}
			}
			if(m_isSlowNow && !m_isFinRound)
			{
				//更新轉速
				if(m_iNowSpeed < m_TempoList.Count)
				{
					// Step count of the current stage. Past the end of the list during bonus
					// turns, it is the bonus step count.
					_iStepInterval = m_TempoList [m_iNowSpeed].m_iStep;
				}
				else if(m_isBonusTurn)//轉到BonusTrun速度
				{
					_iStepInterval = m_BonusTurnTempo.m_iStep;
				}
				m_iMoveStep ++;
				m_iTotalMoveAmount ++;
				// Finishing a stage moves on to the next, and landing exactly on Count ends the
				// round. In bonus turns m_iNowSpeed is already at or past Count, so it never
				// equals Count here again and only the hit ends the turn.
				if(m_iMoveStep >= _iStepInterval)
				{
					m_iNowSpeed ++;
					m_iMoveStep = 0;
					if(m_iNowSpeed == m_TempoList.Count)
					{
						m_isFinRound = true;
					}
				}

				//更新播放速度
				if(m_isBonusTurn)
				{
					// Bonus turns use the bonus interval; otherwise the new stage's interval
					// applies, or the full-speed default once all stages are done.
					_fInterval = m_BonusTurnTempo.m_fInterval;
				}
				else if(m_iNowSpeed < m_TempoList.Count)
				{
					_fInterval = m_TempoList [m_iNowSpeed].m_fInterval;
				}
				// Outside bonus turns, a sound is raised on every slow step: 4 from the pre-stop
				// mark on, 3 before it.
				if(m_iTotalMoveAmount >= m_iPlayPreStopAmount && !m_isBonusTurn && OnMarioPlaySound != null)
				{
					OnMarioPlaySound (4);
				}
				else if( !m_isBonusTurn && OnMarioPlaySound != null)
				{
					OnMarioPlaySound (3);
				}
			}
		}
		else
		{
			_fInterval = m_FullSpeedTempo.m_fInterval;
		}

		// A hit needs the slow-down finished and the position on the target. The first hit
		// switches all later moves to bonus turns, and a hit with an empty queue marks the whole
		// game finished.
		if(m_iNowSpeed >= m_TempoList.Count && m_iNowSymbol == m_iTargetSymbol)
		{
			_isHit = true;
			m_isBonusTurn = true;
			if(m_iTargetSymbolList.Count <= 0)
			{
				m_isFinAll = true;
			}
		}
		if (OnMarioTabelChange != null) {
			OnMarioTabelChange (m_iNowSymbol, _fInterval,_isHit,m_isFinAll);
		}
	}
			
	// 啟動 Mario 遊戲前準備
	public void SendEntermarioGame()
	{
		// Sends an empty payload; the reply arrives in EnterMarioGameCallback.
		JSON _json = new JSON();
		m_NetCnct.SendCmd (CMD.ENTER_MARIO_GAME,_json,EnterMarioGameCallback, CmdData.LEVEL.NOMRAL, 0);
	}
	public void EnterMarioGameCallback(string sArkType, ArkClient.ResultStatus status, JSON cmdData, string sSN, ArkConnModule www, JSON extraLocalData)
	{
		// A failure is only logged: no popup is shown and s_EnterMarioGameCallback is not raised.
		if (status != ArkClient.ResultStatus.SUCCESS) {
			ArkDebug.LogError ("EnterMarioGameCallback callback: sArkType=" + sArkType + " arkStatus=" + status.ToString () + " error=" + www.error);
			return;
		}
		try {
			JSON _data = (JSON)cmdData["data"];
			if (_data != null && _data.fields.Count > 0)
			{
				// Cleared so that a repeated enter replaces the rewards instead of appending to
				// them.
				m_RewardList.Clear ();
				//收到符號獎賞的array字串表，然後轉換使用
				m_iBonusAmount =Convert.ToInt32(_data["bonus_amount"]);
				int[] _iArray = _data.ToArray<int>("bonus_plus");
				for(int i = 0;i < _iArray.Length;i++)
				{
                    int _iResult;
                    if (Convert.ToInt32(_iArray[i]) < 0)
                    {
                        _iResult = Convert.ToInt32(_iArray[i]);
                    }
                    else
                    {
                        _iResult = Convert.ToInt32(_iArray[i]) * m_iBonusAmount;
                    }
					m_RewardList.Add (_iResult);
				}
				//Invoke call back
				if (s_EnterMarioGameCallback != null) {
					s_EnterMarioGameCallback (sArkType, status, cmdData, sSN, www, extraLocalData);
				}
			}
			else
			{//送封包有錯
				PopUpMessageCtrl.DestroyAllPopUpMessage ();
				PopUpMessageCtrl.ShowStringPopUpMessage (PopUpMessageCtrl.StringMessageType.STRING_MESSAGE, MultLang.GetText (Txt.ERROR_UNEXPECTED));
			}
		}
		catch (Exception) {
			PopUpMessageCtrl.DestroyAllPopUpMessage ();
			PopUpMessageCtrl.ShowStringPopUpMessage (PopUpMessageCtrl.StringMessageType.STRING_MESSAGE, MultLang.GetText (Txt.ERROR_UNEXPECTED));
		}
	}

	public static event ArkClient.ArkCallback s_EnterMarioGameCallback = null;

	// 開始 Mario 遊戲
	public void SendStartMarioGame()
	{
		JSON _json = new JSON();
		// The reply is handled by StartMarioGameeCallback.
		m_NetCnct.SendCmd (CMD.START_MARIO_GAME,_json,StartMarioGameeCallback, CmdData.LEVEL.NOMRAL, 0);
	}
	public void StartMarioGameeCallback(string sArkType, ArkClient.ResultStatus status, JSON cmdData, string sSN, ArkConnModule www, JSON extraLocalData)
	{
		// On failure the popups are cleared but no target is queued, so the window's loop keeps
		// turning at full speed.
		if (status != ArkClient.ResultStatus.SUCCESS) {
			ArkDebug.LogError ("StartMarioGameeCallback callback: sArkType=" + sArkType + " arkStatus=" + status.ToString () + " error=" + www.error);
			PopUpMessageCtrl.DestroyAllPopUpMessage ();
			return;
		}
		try {
			JSON _data = (JSON)cmdData["data"];
			if (_data != null && _data.fields.Count > 0)
			{//要在data中獲取資料
				//收到中獎字串表，然後轉換使用
				int[] _iArray = _data.ToArray<int>("win_symbol_idx");
				// An empty win list returns here without raising any event, so no target is set.
				if (_iArray == null || _iArray.Length <= 0) {//防呆
					PopUpMessageCtrl.DestroyAllPopUpMessage ();
					return;
				}
				// The countdown goes to AppActiveStatus now and to OnGetSpecialBonusCDTime after
				// the start event.
				int _r = Convert.ToInt32(_data["sp_get_countdown"]);
				//刷新剛領取超級獎勵的時間
				if (AppActiveStatus.MonoRef != null)
				{
					AppActiveStatus.MonoRef.SetBonusTime (_r);
				}
				m_iReward = Convert.ToInt32(_data["win_amount"]);
				m_iTotalWin = Convert.ToInt32(_data["total_win_amount"]);
				m_iExtraFriendReward = Convert.ToInt32(_data["extra_by_friends"]);
				m_iExtraFBLikeReward =Convert.ToInt32(_data ["extra_by_fb_like"]);
				m_iFriendAmount =Convert.ToInt32(_data ["friend_count"]);
				// Appends to anything still queued; only ChangeTargetSymbol, CleanData and
				// InitAllData empty the queue.
				for(int i = 0 ;i < _iArray.Length; i++)
				{
					m_iTargetSymbolList.Add (_iArray [i]);
				}
				//Invoke call back
				if (s_StartMarioGameCallback != null) {
					s_StartMarioGameCallback (sArkType, status, cmdData, sSN, www, extraLocalData);
				}
				if (OnGetSpecialBonusCDTime != null)
				{
					OnGetSpecialBonusCDTime (_r);
				}
				if (SpecialBonusWindow.MonoRef != null)
				{
					SpecialBonusWindow.MonoRef.CheckSpecialBonusBtn ();
				}
			}
			else
			{//送封包有錯
				PopUpMessageCtrl.DestroyAllPopUpMessage ();
				PopUpMessageCtrl.ShowStringPopUpMessage (PopUpMessageCtrl.StringMessageType.STRING_MESSAGE, MultLang.GetText (Txt.ERROR_UNEXPECTED));
			}
		}
		catch (Exception e) {
			PopUpMessageCtrl.DestroyAllPopUpMessage ();
			PopUpMessageCtrl.ShowStringPopUpMessage (PopUpMessageCtrl.StringMessageType.STRING_MESSAGE, MultLang.GetText (Txt.ERROR_UNEXPECTED));
			Debug.LogError (e.ToString ());
		}
	}
	public static event ArkClient.ArkCallback s_StartMarioGameCallback = null;
}
