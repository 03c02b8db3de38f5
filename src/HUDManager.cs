/*
 * Queues notification HUD messages by priority and plays them through pooled HUD instances. HUD
 * prefabs are registered into m_HUDBaseList, and InitObjPool gives each one a HUDBaseObjectPool
 * keyed by its GameObject name, which has to match a HUD_MSG_GOBJ_NAME name. AddHUDMsg files
 * messages into per-priority lists. A once-a-second HUDUpdate tick calls LoopPlayHUD, which takes
 * the head of the most urgent non-empty list, pulls an instance from the matching pool and plays
 * it. When the last playing instance reports back through RotatePlayHUDCallBack, it returns to its
 * pool and the next message is tried after m_fPlaySpacingTime, with m_HUDIsPlaying blocking new
 * starts until then.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 管理所有子HUD的控制器，用來註冊子HUD，決定子HUD是否播放
/// </summary>
public class HUDManager : MonoBehaviour
{
    /// <summary>
    /// Set by the first Awake; any later manager finds it non-null and destroys its own GameObject.
    /// </summary>
    public static HUDManager Instance = null;
    /// <summary>
    /// True from the moment LoopPlayHUD picks a message until DelayShowLoopPlayHUD, PauseHUD or a
    /// forced-stop callback clears it; while it is true LoopPlayHUD starts nothing.
    /// </summary>
    private bool m_HUDIsPlaying;
    /// <summary>
    /// Awake replaces any assigned value with a UIAnchor added to this GameObject.
    /// </summary>
    public UIAnchor m_Anchor;                       //用來定位HUD的位置和大小    

	/// <summary>
	/// One queued request: which HUD to show, the JSON handed to it once it starts, and which
	/// priority list it goes into. m_HUDName can be rewritten in place while the message is queued,
	/// because LoopPlayHUD and the same-name scans swap achievement names to fit the current
	/// DragonCtrl state.
	/// </summary>
	[System.Serializable]
	public class HUDMsgInfo
	{   
		public HUD_MSG_GOBJ_NAME m_HUDName;             //要撥放的HUD名稱
		public JSON m_Data;                             //資訊資料
		public bool m_bInsertFirst;                     //是否插到第一個撥放
		public HUD_MSG_PRIORITY_SEQUENCE m_HUDPrioritySequence = HUD_MSG_PRIORITY_SEQUENCE.LOW;  //HUD撥放優先序，越上面越優先撥放

        public HUDMsgInfo() { }
        public HUDMsgInfo(HUD_MSG_GOBJ_NAME _HUDName, JSON _Data,HUD_MSG_PRIORITY_SEQUENCE _HUDSquence, bool _bInsertFirst = false)
        {
            m_HUDName = _HUDName;
            m_Data = _Data;
            m_HUDPrioritySequence = _HUDSquence;
            m_bInsertFirst = _bInsertFirst;
        }
	}

    /// <summary>
    /// Each name is both the GameObject name a HUD must have to be registered and the key of its
    /// pool. Only LOBBY_ACHIEVEMENT_HUD (501) is above MULTIPLE_SHOW, so only it starts the
    /// same-name multi-show loop in LoopPlayHUD; MACHINE_ACHIEVEMENT_HUD is 6, so machine
    /// achievements play one at a time.
    /// </summary>
    public enum HUD_MSG_GOBJ_NAME
    {
        NONE,
		JP_WINNER_HUD,                      // JP得主通知
		PK_TOUR_WINNER,						// PK Tournament 玩家獲勝通知
		PK_TOUR_FINISH,                      // PK Tournament 玩家結束通知
		LEAGUE_NOTIFY_HUD,
		LEAGUE_WINNER_HUD,
        MACHINE_ACHIEVEMENT_HUD,            // 老虎機成就通知
		PK_TOUR_FREEPASS,					// 獲得pk冠軍自動上榜的freepass
        ARENA_RESULT_HUD,                   // 鬥技場結果通知
        ARENA_WINNER_HUD,                   // 鬥技場比賽胜利
        FH_PK_TOUR_WINNER,                  // 捕魚PK Tournament 玩家獲勝通知
		FH_PK_TOUR_FINISH,                  // 捕魚PK Tournament 玩家結束通知
        OceanLeague_NOTIFY_HUD,             // 海洋聯盟老虎機程告知消息
        OceanLeague_WINNER_HUD,             // 海洋聯盟老虎機程勝利消息
        

        MULTIPLE_SHOW = 500,                //處理連續撥放HUD需求，特別營運打造，非系統必要顯示
        LOBBY_ACHIEVEMENT_HUD = 501,        //大廳、機台共用的成就通知HUD，特別營運需求，非系統必要顯示
    };

    /// <summary>
    /// GetValues returns these in ascending value order, so LEAGUE_WINNER (0) is scanned first and
    /// MAX last. A message in a lower-valued list always plays before any message in a
    /// higher-valued list, whenever each was added.
    /// </summary>
    public enum HUD_MSG_PRIORITY_SEQUENCE
    {
		LEAGUE_WINNER = 0,
		LEAGUE_NOTIFY,
        OceanLeague_WINER,
        OceanLeague_NOTIFY,
        ARENA,
		JP_WINNER,
		ACHIEVEMENT,
        HIGH,
        MID,
        LOW,
        MAX,
    };

	[SerializeField]                                                                                                //幫助顯示————所有子HUD的GameObject
	private List<HUDBase> m_HUDBaseList = new List<HUDBase>();                                                      //存取所有子HUD的陣列
	/// <summary>
	/// LoopPlayHUD overwrites this from ArgsCtrl each time it starts a HUD, so the inspector value
	/// only matters until the first play.
	/// </summary>
	public float m_fPlaySpacingTime = 0.5f;                                                                         //每個HUD之間的間隔撥放時間
	/// <summary>
	/// Holds instances taken from pools and not yet returned. The multi-show coroutine can add
	/// several, and the next queued message waits until this list is empty.
	/// </summary>
	private List<HUDBase> m_CurrentPlayHUDList = new List<HUDBase>();                                               //目前正在撥放的HUD存取
	/// <summary>
	/// Keyed by HUD GameObject name, e.g. "JP_WINNER_HUD". AddHUDMsg, ShowHUD and the callbacks
	/// look pools up with m_HUDName.ToString(), so the names must match exactly.
	/// </summary>
	private Dictionary<string, HUDBaseObjectPool> m_InstanceHUDGobPooljDic = new Dictionary<string, HUDBaseObjectPool>();        //Instance過後子HUD存放的GameObjectPool
	/// <summary>
	/// Set by StopHUDUpdate and cleared by StartHUDUpdate.
	/// </summary>
	private bool m_isForceStop = false;																				//如果被強制停止撥放，就不要在子HUD結束播放時再自動撥放

	/// <summary>
	/// One list per priority value, and index 0 of a list plays next within that priority. Every
	/// key must exist before AddHUDMsg or GetNextHUD indexes it, which InitObjPool ensures.
	/// </summary>
	[SerializeField]                                                                                                //幫助顯示————待撥放的所有HUD資訊，依優先序存放
	private Dictionary<HUD_MSG_PRIORITY_SEQUENCE, List<HUDMsgInfo>> m_HUDMsgDic = new Dictionary<HUD_MSG_PRIORITY_SEQUENCE, List<HUDMsgInfo>>();

    public bool HUDIsPlay { get { return m_HUDIsPlaying; } }

    private void Awake()
    {
        // A second manager destroys itself before it touches HUDCtrl or Instance, so the first
        // manager keeps its queue and pools.
        if(Instance != null)
        {
            Destroy(this.gameObject);
            return;
        }
        
        m_Anchor = this.gameObject.AddComponent<UIAnchor>();


        StartHUDUpdate();
        HUDCtrl.Instance._HUDManager = this;
        Instance = this;

        InitObjPool();
    }

    /// <summary>
    /// 將各個HUD建立Pool
    /// </summary>
    private void InitObjPool()
    {
        // Only missing priority lists are created, so messages already queued are kept when
        // AddHUDGobj registers a new HUD.
        foreach (HUD_MSG_PRIORITY_SEQUENCE PrioritySquence in System.Enum.GetValues(typeof(HUD_MSG_PRIORITY_SEQUENCE)))
        {
            if (!m_HUDMsgDic.ContainsKey(PrioritySquence)) m_HUDMsgDic[PrioritySquence] = new List<HUDMsgInfo>();
        }

        for (int i = 0; i < m_HUDBaseList.Count; i++)
        {
            // Null entries and names that already have a pool are skipped, so calling this after
            // each registration only adds the new pool; two HUDs with the same name share the
            // first one's pool.
            if (m_HUDBaseList[i] != null && !m_InstanceHUDGobPooljDic.ContainsKey(m_HUDBaseList[i].name))
            {
                // Each pool lives on a new GameObject parented to the manager, named for example
                // "JP_WINNER_HUD_ObjPool".
                HUDBaseObjectPool TempPool = new GameObject().AddComponent<HUDBaseObjectPool>();
                TempPool.Init(m_HUDBaseList[i].gameObject);
                TempPool.transform.SetParent(transform);
                TempPool.transform.localScale = Vector3.one;
                TempPool.name = m_HUDBaseList[i].name + "_ObjPool";
                m_InstanceHUDGobPooljDic.Add(m_HUDBaseList[i].name, TempPool);
            }
        }
    }

	/// <summary>
	/// 強制停止HUDUpdate，將不會撥放HUD
	/// </summary>
	public void StopHUDUpdate()
	{
		// Unlike PauseHUD, HUDs already playing keep playing; the flag only stops
		// RotatePlayHUDCallBack from starting the next one.
		m_isForceStop = true;
		CancelInvoke("HUDUpdate");
	}

    /// <summary>
    /// 強制啟動HUDUpdate，每秒偵測一次可否撥放HUD
    /// </summary>
    public void StartHUDUpdate()
	{
		m_isForceStop = false;
		CancelInvoke("HUDUpdate");
		// Polls LoopPlayHUD every second from now on; cancelling first keeps repeated calls from
		// stacking several schedules.
		InvokeRepeating("HUDUpdate", 0, 1);
	}

    #region HUD註冊相關
    /// <summary>
    /// 將HUD GameObject註冊到Manager
    /// </summary>
    /// <param name="_HUDGobj">子HUD的GameObject</param>
    public void AddHUDGobj(GameObject _HUDGobj)
    {
        HUDBase CurrentHUDBase = _HUDGobj.GetComponent<HUDBase>();

        // Rejected silently: objects without HUDBase, names that are not exactly a
        // HUD_MSG_GOBJ_NAME member (IsDefined on a string is case-sensitive), and HUDs already in
        // the list.
        if(CurrentHUDBase == null || !System.Enum.IsDefined(typeof(HUD_MSG_GOBJ_NAME), _HUDGobj.name) || m_HUDBaseList.Contains(CurrentHUDBase))
        {
            return;
        }

        m_HUDBaseList.Add(CurrentHUDBase);

        InitObjPool();
    }

    /// <summary>
    /// ShowHUD calls this on every play, so each pool's anchor is re-initialized whenever a HUD
    /// starts.
    /// </summary>
    public void AlignObjPoolAnchor()
    {
        foreach(KeyValuePair<string, HUDBaseObjectPool> kvp in m_InstanceHUDGobPooljDic)
        {
            kvp.Value.InitNUIAnchor();
        }
    }

    //---------------------------------------------------------------------------------------------------------------------
    #endregion
    #region 播放HUD相關
    /// <summary>
    /// 將需要撥放的一連串HUD資訊放入Manager
    /// </summary>
    /// <param name="_HUDMsgList">含有要撥放的一連串子HUD資訊</param>
    public void AddHUDMsgList(List<HUDMsgInfo> _HUDMsgList)
    {
        if(_HUDMsgList.Count == 0)
        {
            return;
        }

        for(int i = 0; i < _HUDMsgList.Count ; i++ )
        {
            // Each message is queued without trying to play; playback begins on the next HUDUpdate
            // tick or the next LoopPlayHUD call.
            AddHUDMsg(_HUDMsgList[i] , false);
        }
    }

    /// <summary>
    /// 將需要撥放的單一HUD資訊放入Manager
    /// </summary>
    /// <param name="_HUDMsgInfo">含有要撥放的子HUD資訊</param>
    /// <param name="_bIsLoopPlayHUD">是否需要立刻嘗試撥放HUD</param>
    public void AddHUDMsg(HUDMsgInfo _HUDMsgInfo, bool _bIsLoopPlayHUD = false)
    {
        string strHUDGobName = _HUDMsgInfo.m_HUDName.ToString();

        // Messages for a HUD with no pool are dropped here. The check uses the queued name, so an
        // achievement message needs a pool under that name even if LoopPlayHUD switches it later.
        if (!m_InstanceHUDGobPooljDic.ContainsKey(strHUDGobName))
        {
            return;
        }

        bool bInsertFirst = _HUDMsgInfo.m_bInsertFirst;
        HUD_MSG_PRIORITY_SEQUENCE CurrentPrioritySequence = _HUDMsgInfo.m_HUDPrioritySequence;

		// Insert-first only moves the message ahead within its own priority list; a message in a
		// lower-valued priority still plays before it.
		if(bInsertFirst)
		{
            m_HUDMsgDic[CurrentPrioritySequence].Insert(0, _HUDMsgInfo);
		}
		else
		{
            m_HUDMsgDic[CurrentPrioritySequence].Add(_HUDMsgInfo);
		}

        if (_bIsLoopPlayHUD)
        {
            LoopPlayHUD();
        }
    }

    /// <summary>
    /// 循環撥放HUD
    /// </summary>
    public void LoopPlayHUD()
    {
        // Returns when a HUD is already running or the game state allows no HUDs; the message
        // stays queued for a later tick.
        if (m_HUDIsPlaying || !IsCanShowHUD())
        {
            return;
        }

        HUDMsgInfo TempHUDMsg = GetNextHUD();

        if(TempHUDMsg == null)
        {
            return;
        }

        // The flag is set before the name switch, so a failed pool lookup below has to clear it
        // again. By then the message is already out of the queue and is not put back.
        m_HUDIsPlaying = true;

        //將成就HUD名稱轉換為顯示對應名稱，1：撥放大廳成就、2：撥放機台成就
        TempHUDMsg.m_HUDName = AchievementHUDNameShowSwitch(TempHUDMsg.m_HUDName);
        if (!m_InstanceHUDGobPooljDic.ContainsKey(TempHUDMsg.m_HUDName.ToString()))
        {
            m_HUDIsPlaying = false;
            return;
        }

        m_fPlaySpacingTime = ArgsCtrl.Instance.m_fLobbyAchievementHUDSpacingTime;

        // 連續撥放動畫
        if (TempHUDMsg.m_HUDName > HUD_MSG_GOBJ_NAME.MULTIPLE_SHOW)
        {
			// Any running multi-show loop restarts for this name. Stopping by string only affects
			// coroutines started by string, which is why both calls use the name form.
			StopCoroutine("DelayDoMultiShowLoopPlayHUD");
			StartCoroutine("DelayDoMultiShowLoopPlayHUD", TempHUDMsg.m_HUDName);
        }

        // 撥一次動畫
		ShowHUD(TempHUDMsg);
    }

	/// <summary>
    /// 成就HUD，轉換實際顯示名稱
	/// </summary>
	/// <param name="_HUD_MSG_GOBJ_NAME"></param>
	/// <returns></returns>
    private HUD_MSG_GOBJ_NAME AchievementHUDNameShowSwitch(HUD_MSG_GOBJ_NAME _HUD_MSG_GOBJ_NAME)
    {
        // Both achievement names map to the one that fits the current DragonCtrl state: MACHINE or
        // GAME_CENTER_MACHINE gives MACHINE_ACHIEVEMENT_HUD, and any other state gives
        // LOBBY_ACHIEVEMENT_HUD. All other names pass through unchanged.
        if(_HUD_MSG_GOBJ_NAME == HUD_MSG_GOBJ_NAME.LOBBY_ACHIEVEMENT_HUD ||_HUD_MSG_GOBJ_NAME == HUD_MSG_GOBJ_NAME.MACHINE_ACHIEVEMENT_HUD)
	    {
		    if (DragonCtrl.State == DragonCtrl.DragonState.MACHINE || DragonCtrl.State == DragonCtrl.DragonState.GAME_CENTER_MACHINE)
		    {
                _HUD_MSG_GOBJ_NAME = HUD_MSG_GOBJ_NAME.MACHINE_ACHIEVEMENT_HUD;
		    }
		    else
		    {
                _HUD_MSG_GOBJ_NAME = HUD_MSG_GOBJ_NAME.LOBBY_ACHIEVEMENT_HUD;
		    }
	    }

	    return _HUD_MSG_GOBJ_NAME;
    }

	/// <summary>
	/// DelayShowSameNameHUD播放
	/// </summary>
	/// <returns></returns>
	private IEnumerator DelayDoMultiShowLoopPlayHUD(HUD_MSG_GOBJ_NAME _HUDName)
	{
		//檢查每秒結束的時候需判斷佇列裡有沒有請求撥放HUDMsg
		HUDMsgInfo TempHUDMsgInfo = null;
		// The first extra HUD waits for the end of the frame plus the spacing time after the one
		// LoopPlayHUD just showed.
		yield return new WaitForEndOfFrame();
		yield return new WaitForSeconds(m_fPlaySpacingTime);

		// Each pass shows at most one more queued message of this name, from any priority,
		// alongside HUDs still playing, because ShowHUD does not check m_HUDIsPlaying. The loop
		// ends once no message of this name is queued or IsCanShowHUD fails, checked after each
		// wait.
		do
		{
			TempHUDMsgInfo = GetSameNameNextHUD(_HUDName);
			if (TempHUDMsgInfo != null)
			{
				ShowHUD(TempHUDMsgInfo);
			}

			yield return new WaitForEndOfFrame();
			yield return new WaitForSeconds(m_fPlaySpacingTime);

		}
		while (HaveHighPriorityHUDMsg(_HUDName) && IsCanShowHUD());
	}

	/// <summary>
	/// 實際去播放HUD
	/// </summary>
	/// <param name="_TempHUDMsg"></param>
	private void ShowHUD(HUDMsgInfo _TempHUDMsg)
	{
		// Throws if the name has no pool; callers rely on AddHUDMsg and LoopPlayHUD having
		// filtered that.
		HUDBase TempHUDBase = m_InstanceHUDGobPooljDic[_TempHUDMsg.m_HUDName.ToString()].UseGobj();
		// Tracked so the end callback knows when every started instance has finished, and so
		// PauseHUD can recover them.
		m_CurrentPlayHUDList.Add(TempHUDBase);

		AlignObjPoolAnchor();

		// Playback starts before ReceiveHUDMsg delivers the data, and RotatePlayHUDCallBack is
		// passed in as the end callback.
		TempHUDBase.PlayHUD(_TempHUDMsg.m_HUDName, RotatePlayHUDCallBack);
		TempHUDBase.ReceiveHUDMsg(_TempHUDMsg.m_Data);
	}
    

    /// <summary>
    /// 子HUD撥放結束後的Callback，回收Pool的子GameObject
    /// </summary>
    /// <param name="_HUDGobjName">子HUD名稱</param>
    /// <param name="_HUDBase">撥放結束的子HUD實例</param>
    private void RotatePlayHUDCallBack(HUD_MSG_GOBJ_NAME _HUDGobjName, HUDBase _HUDBase)
    {
        // The pool is found by the name passed back with the callback.
        m_InstanceHUDGobPooljDic[_HUDGobjName.ToString()].RecoverGobj(_HUDBase);
        m_CurrentPlayHUDList.Remove(_HUDBase);

		// After StopHUDUpdate, each finishing HUD releases the playing flag and schedules nothing
		// more.
		if(m_isForceStop)
		{
			m_HUDIsPlaying = false;
			return;
		}

        // With multi-show several instances overlap, and only the last one to finish schedules the
        // next message.
        if (m_CurrentPlayHUDList.Count == 0 && !m_isForceStop)
        {
            StartCoroutine(DelayShowLoopPlayHUD());
        }
    }

    /// <summary>
    /// DelayShowLoopPlayHUD播放
    /// </summary>
    /// <returns></returns>
    private IEnumerator DelayShowLoopPlayHUD()
    {
        // The flag is cleared only after this delay, so HUDUpdate ticks during the gap cannot
        // start a HUD early.
        yield return new WaitForEndOfFrame();
        yield return new WaitForSeconds(m_fPlaySpacingTime);

        m_HUDIsPlaying = false;

        LoopPlayHUD();
    }
    #endregion
    #region 暫停/結束HUD相關
    /// <summary>
    /// 暫停HUD，可選擇中斷某個正在撥放的子HUD
    /// </summary>
    /// <param name="_bDisableCurrentHUD"></param>
    public void PauseHUD(bool _bDisableCurrentHUD)
    {
		// Queued messages are kept and only the playing ones are cut off. StopAllCoroutines does
		// not cancel Invoke, so HUDUpdate keeps ticking and queued messages resume on its next
		// tick unless StopHUDUpdate was called.
		m_HUDIsPlaying = false;

		// Ends both the multi-show loop and any pending DelayShowLoopPlayHUD.
		StopAllCoroutines();

        if (_bDisableCurrentHUD)
        {
            //停用目前撥放中的HUD
            for (int i = 0; i < m_CurrentPlayHUDList.Count; i++)
            {
                m_InstanceHUDGobPooljDic[m_CurrentPlayHUDList[i].m_HUDGobjName.ToString()].RecoverGobj(m_CurrentPlayHUDList[i]);
                m_CurrentPlayHUDList[i].gameObject.SetActive(false);
                m_CurrentPlayHUDList[i].OnDisableCallBackFunction = null;
            }
        }
        else
        {
            for (int i = 0; i < m_CurrentPlayHUDList.Count; i++)
            {
                m_InstanceHUDGobPooljDic[m_CurrentPlayHUDList[i].m_HUDGobjName.ToString()].RecoverGobj(m_CurrentPlayHUDList[i]);
                m_CurrentPlayHUDList[i].OnDisableCallBackFunction = null;
            }
        }

        m_CurrentPlayHUDList.Clear();
    }
    #endregion
    #region 取得已註冊HUD相關
    /// <summary>
    /// 取得目前還有需要撥放的下一個HUD，依照優先序
    /// </summary>
    /// <returns>HUDMsgInfo資訊</returns>
    private HUDMsgInfo GetNextHUD()
    {
        HUDMsgInfo TempHUDmsg = new HUDMsgInfo();

        // Scans priorities from the lowest value up and removes the head of the first non-empty
        // list, or returns null when every list is empty. Example: with LEAGUE_NOTIFY holding [A,
        // B] and LOW holding [C], successive calls give A, B, then C.
        foreach (HUD_MSG_PRIORITY_SEQUENCE PrioritySquence in System.Enum.GetValues(typeof(HUD_MSG_PRIORITY_SEQUENCE)))
        {
            if(m_HUDMsgDic[PrioritySquence].Count > 0)
            {
                TempHUDmsg = m_HUDMsgDic[PrioritySquence][0];
                m_HUDMsgDic[PrioritySquence].RemoveAt(0);
                return TempHUDmsg;
            }
        }

        return null;
    }

	/// <summary>
	/// 用來一次全部撥放某一種HUD使用，不會撥放其它不同的HUD
	/// </summary>
	/// <param name="_HUDName"></param>
	/// <returns></returns>
	private HUDMsgInfo GetSameNameNextHUD(HUD_MSG_GOBJ_NAME _HUDName)
	{
        HUDMsgInfo TempHUDmsg = new HUDMsgInfo();

		// Walks priorities in value order and each list front to back. It normalizes each
		// message's achievement name in place before comparing, then removes and returns the first
		// match, or null when none matches.
		foreach (HUD_MSG_PRIORITY_SEQUENCE PrioritySquence in System.Enum.GetValues(typeof(HUD_MSG_PRIORITY_SEQUENCE)))
		{
			for (int i = 0; i < m_HUDMsgDic[PrioritySquence].Count; i++)
			{
                m_HUDMsgDic[PrioritySquence][i].m_HUDName = AchievementHUDNameShowSwitch(m_HUDMsgDic[PrioritySquence][i].m_HUDName);
                if (m_HUDMsgDic[PrioritySquence][i].m_HUDName == _HUDName)
				{
					TempHUDmsg = m_HUDMsgDic[PrioritySquence][i];
					m_HUDMsgDic[PrioritySquence].RemoveAt(i);
                    return TempHUDmsg;
				}
			}
		}

		return null;
	}

	/// <summary>
	/// 檢查是否低優先序裡面有與目前高優先序同類型一樣的HUD訊息
	/// </summary>
	/// <param name="_HUDName"></param>
	/// <returns></returns>
	private bool HaveHighPriorityHUDMsg(HUD_MSG_GOBJ_NAME _HUDName)
	{
		// Same scan as GetSameNameNextHUD but without removing anything: true if any queued
		// message in any priority has this name, which keeps the multi-show loop going.
		foreach (HUD_MSG_PRIORITY_SEQUENCE PrioritySquence in System.Enum.GetValues(typeof(HUD_MSG_PRIORITY_SEQUENCE)))
		{
			for (int i = 0; i < m_HUDMsgDic[PrioritySquence].Count; i++)
			{
                m_HUDMsgDic[PrioritySquence][i].m_HUDName = AchievementHUDNameShowSwitch(m_HUDMsgDic[PrioritySquence][i].m_HUDName);
				if (m_HUDMsgDic[PrioritySquence][i].m_HUDName == _HUDName)
				{
					return true;
				}
			}
		}

		return false;
	}
	//---------------------------------------------------------------------------------------------------------------------
	#endregion
	#region 其他功能設定
	private void OnDisable()
    {
        // Clearing all three leaves the pools empty; the priority lists are rebuilt empty right
        // away by InitObjPool.
        m_HUDBaseList.Clear();
        m_InstanceHUDGobPooljDic.Clear();
        // Queued messages are discarded. With no registered HUDs left, AddHUDMsg drops every
        // message until AddHUDGobj runs again.
        m_HUDMsgDic.Clear();
        InitObjPool();
    }

    /// <summary>
    /// Target of the InvokeRepeating in StartHUDUpdate; it is referenced by name there and in
    /// CancelInvoke.
    /// </summary>
    private void HUDUpdate()
    {
        LoopPlayHUD();
    }

    private bool IsCanShowHUD()
    {
        // No HUD shows while a pop-up message is up or a scene is loading.
        if(!PopUpMessageCtrl.IsNowShowMessage() && !LoadingHost.s_bIsLoadingScene)
        {
            // Allowed in the listed lobby states, and in MACHINE unless MachineState is
            // PK_TOURNAMENT_LOBBY or ARENA_LOBBY. Since && binds tighter than ||, the
            // FHPKTourLobby.Instance check applies only to FISH_HUNTER_PK_TOURNAMENT_LOBBY.
            if(DragonCtrl.State == DragonCtrl.DragonState.LOBBY || DragonCtrl.State == DragonCtrl.DragonState.RICH_LOBBY ||
                (DragonCtrl.State == DragonCtrl.DragonState.MACHINE &&
                    (DragonCtrl.MachineState != DragonCtrl.DragonState.PK_TOURNAMENT_LOBBY &&
                        DragonCtrl.MachineState != DragonCtrl.DragonState.ARENA_LOBBY)) ||
                (DragonCtrl.State == DragonCtrl.DragonState.FISH_HUNTER_LOBBY ||
                        DragonCtrl.State == DragonCtrl.DragonState.PK_TOURNAMENT_LOBBY ||
                        DragonCtrl.State == DragonCtrl.DragonState.ARENA_LOBBY ||
                        DragonCtrl.State == DragonCtrl.DragonState.CENTER_LOBBY ||
                        DragonCtrl.State == DragonCtrl.DragonState.GAME_CENTER ||
                        DragonCtrl.State == DragonCtrl.DragonState.GAME_CENTER_MACHINE ||
                        DragonCtrl.State == DragonCtrl.DragonState.SCRATCHLOTTERYLOBBY ||
                        DragonCtrl.State == DragonCtrl.DragonState.FISH_HUNTER_PK_TOURNAMENT_LOBBY &&
                        (PKTournament.FHPKTourLobby.Instance != null)))
            {
                return true;
            }
        }
        return false;
    }
	#endregion
}
