/*
 * Runs the ring game screen on top of the shared LittleMarioCtrl instance. Start resets the
 * controller, requests entry and loads the tempo table. The entry reply fills the reward blocks
 * and enables the spin button, which is also pressed automatically after ten seconds. Each
 * OnMarioTabelChange moves the highlight and, unless it is a hit, schedules the next TableUpdate
 * after the reported interval, so the animation is a chain of one-shot coroutines. A hit either
 * pops the next target and continues as a bonus turn, or ends the game with the result board;
 * coins are credited on collect, or else in OnDisable.
 */
using DG.Tweening;
using Ark;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class LittleMarioWindow : PopUpMessageBase
{
	public delegate void GetLittleMarioBGMStart(bool _isOn);

	/// <summary>
	/// Raised with true on start, and with false on collect and on disable.
	/// </summary>
	public static GetLittleMarioBGMStart OnGetLittleMarioBGMStart;

	public TabButtonManager m_symbolManager;
	public UIButton m_SpinButton;
	public GameObject m_MarioBoard;
	public GameObject m_ResaultBoard;
	public UILabel m_FriendCount;
	public UILabel m_TotalReward;
	public NumberAnimationPlus m_TotalRewardAni;
	public UILabel m_Reward;
	public NumberAnimation m_RewardAni;
	public UILabel m_ExtraFriendReward;
	public NumberAnimation m_FriendRewardAni;
	public UILabel m_FriendTxt;
	public UIButton m_CollectButton;
	/// <summary>
	/// Block i shows m_RewardList[i], so the reward list needs at least as many entries.
	/// UpdateMarioUI also indexes these blocks by ring position 0..21.
	/// </summary>
	public List<LittleMarioBlock> m_LittleMarioBlocList = new List<LittleMarioBlock>();
	LittleMarioCtrl m_Ctrl = LittleMarioCtrl.Instance;
	public UILabel m_ResaultBonusText;
	public AudioCtrlManager m_AudioCtrlManager;

	/// <summary>
	/// Set once collect has credited the coins; OnDisable checks it before crediting again.
	/// </summary>
	bool m_isUpdateCoin;

	// Use this for initialization
	void Start()
	{
		SortPanelDepth();
        ShowBlackScreenBlock(true);
        ShowLoadingScreenBlock(true);
        ShowUIRoot(true);
        StartSound();
		//strat Game
		m_Ctrl.InitAllData ();
		m_Ctrl.SendEntermarioGame ();
		InitTempoData ();
		// Stays off until the entry reply reaches InitAwardUI.
		m_SpinButton.isEnabled = false;
		if(OnGetLittleMarioBGMStart != null)
		{
			OnGetLittleMarioBGMStart (true);
		}
		m_AudioCtrlManager.PlayMusic (0, true,true);
	}

	void OffLoadingScreen()
	{
		// Cancels any other pending call to itself before hiding the loading block.
		CancelInvoke ("OffLoadingScreen");
        ShowLoadingScreenBlock(false);
	}

	/// <summary>
	/// UI 等進入遊戲的封包回傳後執行
	/// </summary>
	/// <param name="sArkType">S ark type.</param>
	/// <param name="status">Status.</param>
	/// <param name="cmdData">Cmd data.</param>
	/// <param name="sSN">S SN.</param>
	/// <param name="www">Www.</param>
	/// <param name="extraLocalData">Extra local data.</param>
	public void InitAwardUI(/*delegate*/ string sArkType, /*delegate*/ ArkClient.ResultStatus status, /*delegate*/ JSON cmdData, /*delegate*/ string sSN, /*delegate*/ ArkConnModule www, /*delegate*/ JSON extraLocalData)
	{
		for(int i = 0;i<m_LittleMarioBlocList.Count;i++)
		{
			m_LittleMarioBlocList [i].InitUI (m_Ctrl.m_RewardList[i]);
		}
		// Highlights cell 0, which matches m_iNowSymbol after InitAllData.
		m_symbolManager.GoIndex (0, false, true);
		m_SpinButton.isEnabled = true;
		Invoke ("OffLoadingScreen", 0.5f);
		// Auto-spins after ten seconds; ClickSpinButton cancels this if the player presses first.
		Invoke("ClickSpinButton",10.0f);
	}
	public void StartMarioGameCallback(/*delegate*/ string sArkType, /*delegate*/ ArkClient.ResultStatus status, /*delegate*/ JSON cmdData, /*delegate*/ string sSN, /*delegate*/ ArkConnModule www, /*delegate*/ JSON extraLocalData)
	{
		// Pops the first queued target and computes its slow-start cell. The ring is already
		// running from ClickSpinButton, so it starts slowing the next time it reaches that cell.
		m_Ctrl.ChangeTargetSymbol ();
		m_Ctrl.StartToSlow (m_Ctrl.TargetSymbol);
		m_Ctrl.CheckSlowSymbol (m_Ctrl.TargetSymbol);
	}
	public void ClickSpinButton()
	{
		CancelInvoke ("ClickSpinButton");
		// The first TableUpdate starts the full-speed loop before the start reply arrives. No hit
		// can happen yet, because m_iNowSpeed is still below the tempo count.
		m_Ctrl.TableUpdate ();
		m_Ctrl.SendStartMarioGame ();
		// Disabled so a second press cannot start another loop and request.
		m_SpinButton.isEnabled = false;
		m_AudioCtrlManager.PlayMusic (0, true,0.7f,1,true);
		m_AudioCtrlManager.PlaySound (0, true, false);
		m_AudioCtrlManager.PlaySound (1, true,true);

	}
	public void ClickCollectButton()
	{
        LogCtrl.Instance.LogPlayerEvent(LogCtrl.EVENT_ID.COLLECT_SUPER_BONUS, string.Empty, string.Empty, false);

        // m_isUpdateCoin is set right after crediting, so OnDisable will not add m_iTotalWin a
        // second time.
        UserData.Instance.m_dCoinNum += m_Ctrl.m_iTotalWin;
		
		m_isUpdateCoin = true;

		ClickCancelButton (null);

		if(OnGetLittleMarioBGMStart != null)
		{
			OnGetLittleMarioBGMStart (false);
		}

		SpecialBonusCtrl.Instance.ShowGetCoin (m_Ctrl.m_iTotalWin);
	}

	public void UpdateMarioUI(int _iNowPosition,float _NowSpeed,bool _isHit,bool _AllFin)
	{
		//immedatlly changr to position
		m_symbolManager.GoIndex (_iNowPosition,false,true);
		// Not a hit: wait the reported interval, then advance one more cell.
		if(!_isHit)
		{//if not hit
			StartCoroutine (GoTableUpdate (_NowSpeed));
		}
		else
		{//hit picture
			// The ring position doubles as the block index.
			m_LittleMarioBlocList [_iNowPosition].OpenHitObject ();
			//Hit All finish
			if(_AllFin)
			{
				Debug.Log ("ALL Finish", Debug.PrintLevel.all);
				// Plays sound 5 when the first hit already ends the game, and 6 when earlier hits
				// led here.
				if(!m_isFreeSpinFin)
				{
					m_AudioCtrlManager.PlaySound (5, true);
				}
				else
				{
					m_AudioCtrlManager.PlaySound (6, true);
				}
				StartCoroutine (ShowResaultBoard (3.0f));
			}
			else if(m_Ctrl.TargetSymbolList.Count > 0)
			{//hit and start next
				m_AudioCtrlManager.PlaySound (6, true);
				m_AudioCtrlManager.PlaySound (1, false);
				if(!m_AudioCtrlManager.IsSoundPlay(1))
				{
					m_AudioCtrlManager.PlayMusic (1,true,true);
				}
				// Repeats the first target's sequence, but m_isBonusTurn is now set. The distance
				// is therefore the bonus step count, the moves use the bonus interval, and a
				// two-second pause comes before the next move.
				m_Ctrl.ChangeTargetSymbol ();
				m_Ctrl.StartToSlow (m_Ctrl.TargetSymbol);
				m_Ctrl.CheckSlowSymbol (m_Ctrl.TargetSymbol);
				StartCoroutine (GoTableUpdate (2.0f));
				m_isFreeSpinFin = true;
			}
		}
	}
	public void PlaySound(int _iID)
	{
		m_AudioCtrlManager.PlaySound (_iID, true);
		m_AudioCtrlManager.PlaySound (1, false);
	}
	/// <summary>
	/// False until the first hit that does not end the game.
	/// </summary>
	bool m_isFreeSpinFin;
	IEnumerator GoTableUpdate(float _fDelay)
	{
		// The comparison is done in double: 0.1f widens to 0.100000001..., so a 0.1 stage waits
		// its interval, while 0.001 and 0.02 take the zero-second wait.
		if(_fDelay > 0.1)
		{
			yield return new WaitForSeconds (_fDelay);
		}
		else
		{
			yield return new WaitForSeconds (0);

		}
		m_Ctrl.TableUpdate ();
	}

	IEnumerator ShowResaultBoard(float _fDelay)
	{
		yield return new WaitForSeconds (_fDelay);
		if(LanguageCtrl.Instance._LanguageType == LanguageCtrl.LanguageType.TH)
		{
			m_ResaultBonusText.spacingX=-1;
		}
		m_CollectButton.isEnabled = false;
		// Uses the singular wording for fewer than two friends, including zero.
		if(m_Ctrl.m_iFriendAmount < 2)
		{
			MultLang.SetLabel (m_FriendTxt,MultLangSet.Comm,Txt.MARIO_ONE_FRIEND);
		}
		else
		{
			MultLang.SetLabel (m_FriendTxt,MultLangSet.Comm,Txt.MARIO_ABOVE_TWO_FRIEND);
		}
		m_FriendCount.text =m_Ctrl.m_iFriendAmount.ToString();
		m_ExtraFriendReward.text = "$ 0";
		// Both counters first show the base reward m_iReward.
		m_TotalRewardAni.SetTargetNumberWithAnumation (0, m_Ctrl.m_iReward);
		m_RewardAni.SetTargetNumberWithAnumation (0,m_Ctrl.m_iReward);
		m_MarioBoard.SetActive (false);
		m_ResaultBoard.SetActive (true);
		m_AudioCtrlManager.PlaySound (1, false);
		m_AudioCtrlManager.PlayMusic (2,true,true);
		m_AudioCtrlManager.PlaySound (7, true);
		// The count sound repeats every 0.2 s until PlayCountFinSound cancels it at 2 s.
		InvokeRepeating("PlayCountSound",0.01f,0.2f);
		Invoke("PlayCountFinSound",2.0f);
		Debug.Log ("First part", Debug.PrintLevel.all);
		yield return new WaitForSeconds (2.5f);
		// With a friend bonus, the total then climbs from m_iReward to m_iTotalWin; without one,
		// it stays at m_iReward.
		if(m_Ctrl.m_iExtraFriendReward != 0)
		{
			m_TotalRewardAni.SetTargetNumberWithAnumation (m_Ctrl.m_iReward,m_Ctrl.m_iTotalWin);
			m_FriendRewardAni.SetTargetNumberWithAnumation (0,m_Ctrl.m_iExtraFriendReward);
			InvokeRepeating("PlayCountSound",0.01f,0.25f);
			Invoke("PlayCountFinSound",2.0f);
		}
		else
		{
			Debug.Log ("Finish!!!", Debug.PrintLevel.all);
		}
		Debug.Log ("2nd part", Debug.PrintLevel.all);
		// Collect is enabled only after the 2.5 s first phase, whether or not a second count runs.
		m_CollectButton.isEnabled = true;
	}

	void PlayCountSound()
	{
		m_AudioCtrlManager.PlaySound (8, true);
	}

	void PlayCountFinSound()
	{
		m_AudioCtrlManager.PlaySound (9, true);
		// Stops the repeating count sound and any finish call still pending.
		CancelInvoke ("PlayCountSound");
		CancelInvoke ("PlayCountFinSound");
	}

	#region Init Data
	/// <summary>
	/// 初始化轉動的速度和步數
	/// </summary>
	void InitTempoData()
	{
		Debug.Log ("== InitTempoData ==", Debug.PrintLevel.all);
		// Full speed uses only its interval; the step value of 0 is never read.
		m_Ctrl.m_FullSpeedTempo.m_fInterval = 0.001f;
		m_Ctrl.m_FullSpeedTempo.m_iStep = 0;

		m_Ctrl.m_BonusTurnTempo.m_fInterval = 0.02f;
		// Bonus turns run over 9 cells at 0.02.
		m_Ctrl.m_BonusTurnTempo.m_iStep = 9;

		// Slow-down stages in order: 30 fast cells, 8 at 0.1, then four single cells with rising
		// intervals, 42 cells in all.
		CreatTempo (0.001f, 30);
		CreatTempo (0.1f, 8);
		CreatTempo (0.3f, 1);
		CreatTempo (0.5f, 1);
		CreatTempo (0.6f, 1);
		CreatTempo (0.75f, 1);

		// Must follow the CreatTempo calls, since it sums the list as it stands at that moment.
		m_Ctrl.SetStopNeedAmount ();
	}

	/// <summary>
	/// 創建一個 Tempo 速度表
	/// </summary>
	/// <param name="_fInterval">F interval.</param>
	/// <param name="_iStep">I step.</param>
	void CreatTempo(float _fInterval,int _iStep)
	{
		LittleMarioTempo _Temop = new LittleMarioTempo();
		_Temop = new LittleMarioTempo ();
		_Temop.m_fInterval = _fInterval;
		_Temop.m_iStep = _iStep;
		m_Ctrl.m_TempoList.Add (_Temop);
	}

	#endregion

	void OnEnable()
	{
		// Subscribed before Start sends the entry request, so its reply reaches this window.
		m_Ctrl.OnMarioTabelChange +=new LittleMarioCtrl.MarioTableChange(UpdateMarioUI);
		LittleMarioCtrl.s_EnterMarioGameCallback += InitAwardUI;
		LittleMarioCtrl.s_StartMarioGameCallback += StartMarioGameCallback;
		m_Ctrl.OnMarioPlaySound +=new LittleMarioCtrl.MarioPlaySound(PlaySound);
	}

	void OnDisable()
	{
		LittleMarioCtrl.s_EnterMarioGameCallback -= InitAwardUI;
		LittleMarioCtrl.s_StartMarioGameCallback -= StartMarioGameCallback;
		// Removing with a new delegate works because delegates with the same target and method
		// compare equal.
		m_Ctrl.OnMarioTabelChange -=new LittleMarioCtrl.MarioTableChange(UpdateMarioUI);
		m_Ctrl.OnMarioPlaySound -=new LittleMarioCtrl.MarioPlaySound(PlaySound);
		m_Ctrl.CleanData ();
		//如果金幣未領取 強制不管如何都要給付
		if(!m_isUpdateCoin && m_Ctrl.m_iTotalWin > 0)
		{
            LogCtrl.Instance.LogPlayerEvent(LogCtrl.EVENT_ID.COLLECT_SUPER_BONUS, string.Empty, string.Empty, false);
            UserData.Instance.m_dCoinNum += m_Ctrl.m_iTotalWin;
			SpecialBonusCtrl.Instance.ShowGetCoin (m_Ctrl.m_iTotalWin);
		}
		if(OnGetLittleMarioBGMStart != null)
		{
			OnGetLittleMarioBGMStart (false);
		}
		if (SpecialBonusWindow.MonoRef != null)
		{
			SpecialBonusWindow.MonoRef.CheckSpecialBonusBtn ();
		}
	}
}
