/*
 * Runs a paid daily dice bonus popup. Launch, or Recovery for a saved result, builds the
 * controller and UI. A bet button sends an order through m_Ctrl, whose reply arrives in
 * PurchaseCallback. On success, SicboShakeResult plays the 3D roll, fills the 2D dice, total and
 * odd/even, picks Normal, Triple or Jackpot and then enables collect. Collecting flies coins and,
 * two seconds later, chains the gift, guess-reward and VIP-upgrade popups before closing. The dice
 * helpers share m_iReadyHandNumber, so IsReadyHand must run before Isleopard, ReadyHandDiceIndex
 * and SequenceiDiceArray.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class DailyBonusVer2GoldenMainWindow : PopUpMessageBaseData
{
	// m_UIPanelSortList 的順序: 主面板, 動畫面板
	enum UI_SORT { MAIN = 0, ANIMATION = 1 }

	// 歷史Replay時，呼叫的 GoldenSicbo Reson Ld file
	[SerializeField]
	public TextAsset m_TestInitData = null;

	// 歷史Replay時，呼叫的 GoldenSicbo Result Ld file
	[SerializeField]
	public TextAsset m_TestResultData = null;


	// 每日宮殿_進貢押骰_配置 Class_Initcallback
	DailyBonusVer2GoldenCtrl m_Ctrl = null;

	// 底框Prefeb
	GameObject m_BagItemGoTemp = null;

    DailyBonusVer2GoldenDefine.GoldenSicboInitData m_InitData;
	

    // 每日宮殿_進貢押骰_音效 ENUM
	public enum AUDIO_SEQUENCE : int
	{
		/// <summary>
		/// NOT is -1 and MOVE1 starts at 0, so every later entry is its position from MOVE1 and is
		/// cast to int as the sound index passed to m_AudioCtrlManager.
		/// </summary>
		NOT = -1,
		MOVE1 = 0,
		MOVE2,
		MOVE3,
		MOVEFLICKER1,
		MOVEFLICKER2,
		DICEBTNCLICK,
		ROLL,
		ROLLEND,
		READYHAND,
		PUSH,
		PUSH2,
		DICERULL,
		RESULT1,
		RESULT2,
		SUM,
		COUNT,
		COUNTEND1,
		COUNTEND2,
		COUNTEND3,
		COUNTEND4,
		WIN,
		BIGWIN,
		RESULT3,
		SHOWDICEBTN,
		FIREWORK,
		BONUS_COUNT,
		BONUS_FLY,
		BONUS_IN,
	};

	[SerializeField]
	AudioCtrlManager m_AudioCtrlManager = null;	// 音效撥放



    [SerializeField]
	Transform m_TempGoCreateTf = null;	// 底框生成指標


	[SerializeField]
	DailyBonusVer2GoldenSpecialOddsManager m_SpecialOddsManager = null;	// 繩 Jacktpot 贏家顯示物件生成管理元件


	[SerializeField]
	DailyBonusVer2GoldenBetManager m_BetManager = null;	// 賭金管理元件
	
	[SerializeField]
	DailyBonusVer2GoldenBottomBar m_BottonBar = null;	// 底框元件_UI顯示

	[SerializeField] DailyBonusVer2GoldenTopBar m_TopBar = null;	// 頂框元件_UI顯示
	[SerializeField] Transform m_TriplePointEffect = null;	// 中獎_特效超級
    [SerializeField] Transform m_XBtn = null;
	[SerializeField] Transform m_AboutBtnTf = null;
    [SerializeField] BezierCurve[] m_BonusFlyEffect = null;
    [SerializeField] GameObject m_BonusCardsEffect = null;
    [SerializeField] Animator m_BonusCardAnimation = null;    


    // 每日宮殿_進貢押骰_贏得回傳顯示資訊 Class
    DailyBonusVer2GoldenDefine.GoldenSicboResultData m_ResultData;
    /// <summary>
    /// Guards OnClickCollectBtn so the coin reward is added and the finish chain is scheduled at
    /// most once, even though OnDestroy calls it too.
    /// </summary>
    bool m_isCollectCoin;   // 是否有收取金額
    [SerializeField]
    Transform m_CoinFlyBeginTf = null;
    
    /// <summary>
    /// Holds gifts copied from Launch plus any extra bonus added in PurchaseCallback;
    /// PopupGiftWindow shows them after collecting.
    /// </summary>
    List<DailyBonusVer2MessageWindow.GiftData> m_GiftDataList = new List<DailyBonusVer2MessageWindow.GiftData>();
	/// <summary>
	/// Null when the result has no guess-game reward; PopupGuessRewardWindow then skips straight to
	/// the VIP step.
	/// </summary>
	RewardMessageWindow.RewardMessageData m_GuessRewardData = null;

	bool m_isTriple = false; //是否為豹子
	bool m_isReadyHand = false;   // 有無對子
	/// <summary>
	/// One-based position of the die that differs from the pair, or 0 when there is none; for a
	/// triple it is replaced by a random 1 to 3.
	/// </summary>
	int m_iReadyHandDiceIndex = 0; // 對子骰子index
	bool m_isPushAnimation = false;	// 是否為推骰

	[SerializeField]
	DailyBonusVer2Golden3DDiceManager m_3DDiceManager = null; // 3D骰表現控制


	/// <summary>
	/// Dice values as they are shown: the pair first and the odd die last when a pair exists,
	/// otherwise the raw server result.
	/// </summary>
	int[] m_iFixiDiceAry = null;
	/// <summary>
	/// Random.Range(1, 11) yields 1 to 10, so a value of 7 or less gives a 7 in 10 chance of the
	/// push animation on a triple.
	/// </summary>
	public const int c_iTripleIsPushAnimationWeight = 7;
	/// <summary>
	/// Set only by IsReadyHand when it finds two equal dice; the later dice helpers compare against
	/// it.
	/// </summary>
	int m_iReadyHandNumber = 0;

	void Start()
	{
		// Starts music track 1 looping and tells whichever lobby host exists that a window has its
		// own background music; OnDestroy undoes this.
		m_AudioCtrlManager.PlayMusic(1, true, 0.8f, 1.0f);
		if( LobbyHost.MonoRef != null )
		{
			LobbyHost.MonoRef.ElseBGMStartOnWindow(true);
		}
		if( RichLobbyHost.MonoRef != null )
		{
			RichLobbyHost.MonoRef.ElseBGMStartOnWindow(true);
		}
	}

    void OnDestroy()
	{
		// Teardown runs in this order: drop the controller callback, tell the daily bonus
		// controller with false, add any uncollected reward, restore lobby music, refresh the top
		// bar coins from UserData, then advance PurchaseManager.
		UnregisterAction();
		if( DailyBonusVer2Ctrl.Instance.OnGetDailySicboInitData != null )
		{
			DailyBonusVer2Ctrl.Instance.OnGetDailySicboInitData(false);
		}
		// Adds the reward even when the window closes before collect is pressed; m_isCollectCoin
		// stops a second addition.
		OnClickCollectBtn();


		if( LobbyHost.MonoRef != null )
		{
			LobbyHost.MonoRef.ElseBGMStartOnWindow(false);
		}
		if( RichLobbyHost.MonoRef != null )
		{
			RichLobbyHost.MonoRef.ElseBGMStartOnWindow(false);
		}

		if( TopBarMainRoot.MonoRef != null )
		{
			TopBarMainRoot.MonoRef.UpdateCoinBank(UserData.Instance.m_dCoinNum);
		}
		PurchaseManager.GoNextState();
	}


    // 初始化
	void Init()
	{
		// Must come before InitUI, which reads the ANIMATION panel depth from m_UIPanelSortList.
		SortPanelDepth();
		InitTempGo();
		m_Ctrl = new DailyBonusVer2GoldenCtrl();
		// The controller has to exist first, because RegisterAction assigns the purchase callback
		// onto it.
		RegisterAction();

		m_3DDiceManager.SetGODAnimatorTrigger(DailyBonusVer2Golden3DDiceManager.GOD_ANIMATION_STATE.Pray);
	}

	// 連結 UIManager、上層相關 UI call back
	void RegisterAction()
	{
		m_Ctrl.OnResaleCallback = PurchaseCallback;
	}

	// 取消 UIManager、上層相關 UI call back
	void UnregisterAction()
	{
		if( m_Ctrl != null )
		{
			m_Ctrl.OnResaleCallback = null;
		}
	}
    // 回復前一次紀錄
	public void Recovery(JSON _JsData)
	{
		// Restores a saved round: the init data comes from inside the result, and PurchaseCallback
		// is called directly as a successful status-0 reply, so the result animation replays
		// without a new order.
		Init();
		m_ResultData = new DailyBonusVer2GoldenDefine.GoldenSicboResultData(_JsData);
		InitUI(m_ResultData.m_InitData);
		PurchaseCallback(true, 0, m_ResultData);
	}


    // 初始化上層傳遞資訊
	public void Launch(JSON _JsData, List<DailyBonusVer2MessageWindow.GiftData> _GiftDataList)
	{
		// A null gift list is allowed; items are copied one by one, so later Adds do not touch the
		// caller's list.
		if( _GiftDataList != null )
		{
			for( int i = 0; i < _GiftDataList.Count; ++i )
			{
				m_GiftDataList.Add(_GiftDataList[i]);
			}
		}
		Init();
		m_InitData = new DailyBonusVer2GoldenDefine.GoldenSicboInitData(_JsData);
		InitUI(m_InitData);
		// Reports the flash sale popup for this sale id under the golden sicbo sale event kind.
		BuyCtrl.Instance.SendFlashSalePopUp(m_InitData.m_sFlashSaleID, 
			ProductInfo.EventKind.golden_sicbo_sale, 0);
	}

	// 初始化 Prefeb
	void InitTempGo()
	{
		// One template instance is built and reused; later calls return early.
		if( m_BagItemGoTemp != null )
		{
			return;
		}
		// If the bundle has no "Item" resource, neither the special odds manager nor the bottom
		// bar receives a template.
		GameObject itemPrefab = BundleCtrl.Instance.GetResObject("Item") as GameObject;
		if( itemPrefab != null )
		{
			m_BagItemGoTemp = GameObject.Instantiate(itemPrefab, m_TempGoCreateTf) as GameObject;
			m_BagItemGoTemp.transform.localPosition = Vector3.zero;
			m_BagItemGoTemp.transform.localScale = Vector3.one;

			m_SpecialOddsManager.SetItemTempObj(m_BagItemGoTemp);
			m_BottonBar.SetItemTempObj(m_BagItemGoTemp);

		}
	}

	// 初始化 UI 顯示
	void InitUI(DailyBonusVer2GoldenDefine.GoldenSicboInitData _Data)
	{
		// The About button is shown only when the URL for the current language is non-empty, the
		// same check OnClickAboutBtn makes.
		m_AboutBtnTf.gameObject.SetActive(!string.IsNullOrEmpty(ArgsCtrl.Instance.GetAboutDailyBonusUrl(LanguageCtrl.Instance._LanguageType.ToString())));
		m_TopBar.SetActiveBonusEnable(_Data.m_isActiveBonus);
		m_BottonBar.SetDiscountBonusEnable(_Data.m_isDiscountBonus);
		// The special odds manager draws on the ANIMATION panel depth, above the main panel.
		m_SpecialOddsManager.Init(_Data, m_UIPanelSortList[(int)UI_SORT.ANIMATION ].depth, _Data.m_isActiveBonus, m_AudioCtrlManager);
		m_BetManager.SetMultiplyValue(_Data.m_dGuessGameRewardValue);
		m_TopBar.InitUI(_Data);
		m_BottonBar.SetProductInfoUI(_Data.m_dPrice, _Data.m_iVipPoint);
		m_TopBar.SetTipEnable(true);
		// The close button stays hidden while the active-bonus fly effect plays;
		// BonusFlyEffectMotion turns it on at the end, otherwise it is shown at once.
		m_XBtn.gameObject.SetActive(false);
		if( _Data.m_isActiveBonus )
			StartCoroutine(BonusFlyEffectMotion());
        else
            m_XBtn.gameObject.SetActive(true);
	}


	void SetBetPanelEnable(bool _isEnable)
	{
		m_BottonBar.SetBetPanelEnable(_isEnable);
	}

	void SetBetBtnEnable(bool _isEnable)
	{
		m_BottonBar.SetBetBtnEnable(_isEnable);
	}

	void SetBottmBarEnable(bool _isEnable)
	{
		m_BottonBar.SetBottomBarEnable(_isEnable);
	}
    // 點擊活動說明btn
	public void OnClickAboutBtn()
	{
		string aboutUrl = ArgsCtrl.Instance.GetAboutDailyBonusUrl(LanguageCtrl.Instance._LanguageType.ToString());

		if (!string.IsNullOrEmpty(aboutUrl)) {
			GameObject dialogObj = PopUpMessageCtrl.ShowToolPanelPopUpMessage(PopUpMessageCtrl.ToolPanelType.NEWS_MESSAGE, null);
			dialogObj.GetComponentInChildren<NewsWeb>().OpenWebView(aboutUrl, false, NewsWeb.NEWS_WEB_STYLE.BIG_WINDOW);
		}
	}

	// 購買結果 callback
    public void PurchaseCallback(bool _isSuccess, int _iStatusID, DailyBonusVer2GoldenDefine.GoldenSicboResultData _ResultData)
	{
		// Clears the loading block that SendPurchase raised, in every outcome.
		ShowLoadingScreenBlock(false);
        m_ResultData = _ResultData;
		// Three outcomes: success with status 0 starts the result; failure with status 0 shows an
		// error and closes; any non-zero status only re-enables the bet button so the player can
		// try again.
		if( _isSuccess && _iStatusID == 0 )
		{
			m_BetManager.SetBet(_ResultData.m_iGuessGameChoose);
			m_BetManager.SetState(DailyBonusVer2GoldenBetManager.BetState.BET);
			m_BottonBar.SetCollectBtnEnable(false);
			SetBetPanelEnable(false);
			SetBottmBarEnable(true);
			m_BottonBar.ChangeUI("WishYouWin");
			m_TopBar.OpenGiftBox();
			StartCoroutine(SicboShakeResult());
			m_XBtn.gameObject.SetActive(false);
			m_TopBar.SetTipEnable(false);
            
            if (m_ResultData.m_iExtraBonusType != 0)
            {//額外獎勵
                DailyBonusVer2MessageWindow.GiftData _NewGiftData = new DailyBonusVer2MessageWindow.GiftData();
                // Extra bonus type 1 maps to gift type 0 and every other non-zero type maps to 1.
                _NewGiftData.m_Type = (DailyBonusVer2MessageWindow.GiftData.DailyBonusGiftType)(m_ResultData.m_iExtraBonusType == 1 ? 0 : 1);
                _NewGiftData.m_GiftDataJsAry = m_ResultData.m_ExtraBonusRewardJsAry;
                m_GiftDataList.Add(_NewGiftData);
            }

			if( _ResultData.m_GuessGameRewardJs != null )
			{
				m_GuessRewardData = ParserGuessRewardData(_ResultData.m_GuessGameRewardJs);
			}
			else
			{
				m_GuessRewardData = null;
			}
			m_BottonBar.SetDiscountBonusEnable(false);
		}
		else if( _isSuccess == false && _iStatusID == 0 )
		{
			PopUpMessageCtrl.ShowStringPopUpMessage(PopUpMessageCtrl.StringMessageType.STRING_MESSAGE, MultLang.GetText(Txt.ERROR_UNEXPECTED));
			CloseWindow();
		}
		else
		{
			SetBetBtnEnable(true);
		}
	}

	void SendPurchase(int _iBet)
	{
		ShowLoadingScreenBlock(true);
		// The bet button stays disabled until PurchaseCallback re-enables it on a non-zero status,
		// which blocks double orders.
		m_BottonBar.SetBetBtnEnable(false);
		m_Ctrl.SendMakeOrder(m_InitData.m_sFlashSaleID, 
			m_InitData.m_sPayID, 
			m_InitData.m_sProductID, 
			m_InitData.m_sCurrencyID, 
			m_InitData.m_dPrice,
			_iBet,
			0);
		m_SpecialOddsManager.ForceWinnerListEnable(false);
	}
	/// <summary>
	///  UI 傳送 伺服器 Btn
	/// </summary>
	public void OnClickDoubleBetBtn()
	{
		// Bet multiplier 2 is sent as the order's bet value; the single button sends 1.
		int _iBet = 2;
		Debug.Log("daily bonus__ OnClickDoubleBetBtn ");
        SendPurchase(_iBet);
	}

	public void OnClickSingleBetBtn()
	{
		int _iBet = 1;
		Debug.Log("daily bonus__ OnClickSingleBetBtn ");
        SendPurchase(_iBet);
    }
    // 領取btn
    public void OnClickCollectBtn()
    {
        if (m_isCollectCoin == true)
            return;

        m_isCollectCoin = true;
        if( m_ResultData != null )
		{
			// Coins fly and the top bar adds m_dTotalCoinReward only when a result exists; the
			// finish chain is scheduled either way.
			PlayCoinFly();
			Debug.Log("daily bonus__ OnClickCollectBtn user coin =  " + m_ResultData.m_dTotalCoinReward + " __ " + UserData.Instance.m_dCoinNum);
            if ( MonoSingleton<TopBarMainRoot>.Instance != null )
            {
				MonoSingleton<TopBarMainRoot>.Instance.UpdateCoinBankWithPlusValue(m_ResultData.m_dTotalCoinReward);
            }
		}
		
        // Two seconds leave time for the coin fly before the popups begin.
        Invoke("SicboFinishProcessRoot", 2.0f);
    }
    

    // 取得單雙點
	int GetResultSingleOrDouble(int[] _iResultAry)
	{
		// Returns 2 for an even sum, 1 for an odd sum and 0 for a null array; for example 3, 3, 5
		// sums to 11 and gives 1.
		if( _iResultAry == null )
		{
			return 0;
		}
		int Value = 0;
		int iTotle = 0;
		for( int i = 0; i < _iResultAry.Length; ++i )
		{
			iTotle += _iResultAry[i];
		}
		if( iTotle % 2 == 0 )
		{
			Value = 2;
		}
		else
		{
			Value = 1;
		}
		return Value;
	}

	int GetTotalResultPoint
	{
		get
		{
			// Sums the raw server dice, for example 3, 3, 5 gives 11; it is 0 before a result
			// exists.
			if( m_ResultData == null || m_ResultData.m_iSicboResultAry == null )
			{
				return 0;
			}

			int iTotalPoint = 0;
			for( int i = 0; i < m_ResultData.m_iSicboResultAry.Length; ++i )
			{
				iTotalPoint += m_ResultData.m_iSicboResultAry[i];
			}
			return iTotalPoint;
		}
	}



	/// <summary>
	/// Each call starts its own coroutine, so calls whose delays overlap would write the position
	/// at the same time.
	/// </summary>
	public void ShakeWindow(float _fValue, float _Time, float _DelayTime = 0.0f, float _fUpdateTime = 0.1f)
	{
		StartCoroutine(ShakeWindow_Sub(_fValue, _Time, _DelayTime, _fUpdateTime));
	}
	
	IEnumerator ShakeWindow_Sub(float _fValue, float _Time, float _DelayTime = 0.0f, float _fUpdateTime = 0.1f)
	{
		yield return new WaitForSeconds(_DelayTime);
		// After the delay the window jumps to a random offset within radius _fValue every
		// _fUpdateTime seconds until _Time has passed, then goes back to zero.
		float _fStartTimer = Time.time + _Time;
		WaitForSeconds _Wait = new WaitForSeconds(_fUpdateTime);
		Transform _Ts = transform;
		while(_fStartTimer > Time.time)
		{
			_Ts.localPosition = Random.insideUnitSphere * _fValue;
			yield return _Wait;
		}
		_Ts.localPosition = Vector3.zero;
	}

	void PopUpJackpotWin()
	{
		// If the jackpot popup cannot be created, the finish chain starts at once instead.
		GameObject Obj = PopUpMessageCtrl.ShowPopupMessageFromBundle(PopUpMessageCtrl.ToolPanelType.PURCHASE_GAME_JACKPOT_WIN_MESSAGE, null);
		if( Obj != null )
		{
			Obj.GetComponent<PurchaseJackpotWinMessage>().SetJackpotWinValue(m_ResultData.m_dTotalCoinReward);
            m_BottonBar.SetTotalPointParticleEnable(false);
        }
		else
		{
			SicboFinishProcessRoot();
		}
	}

	IEnumerator SicboShakeResult()
	{
		Debug.Log("Start result");

        m_3DDiceManager.SetDiceAndGODAnimatorTrigger(DailyBonusVer2Golden3DDiceManager.DICE_ANIMATIONE_STATE.SHAKE, DailyBonusVer2Golden3DDiceManager.GOD_ANIMATION_STATE.RunDice);

		// IsReadyHand must run first because Isleopard and ReadyHandDiceIndex read the pair value
		// it stores.
		m_isReadyHand = IsReadyHand(m_ResultData.m_iSicboResultAry);
		m_isTriple = Isleopard(m_ResultData.m_iSicboResultAry);
		m_iReadyHandDiceIndex = ReadyHandDiceIndex(m_ResultData.m_iSicboResultAry);

		m_AudioCtrlManager.PlaySound((int)AUDIO_SEQUENCE.ROLL, true);
		m_3DDiceManager.SetDiceTextureOffset(m_ResultData.m_iSicboResultAry);
		
		// The 3D dice shake for two seconds before the stop style is chosen.
		yield return new WaitForSeconds(2.0f);

		if(m_isReadyHand)
		{
			if(m_isTriple)
			{
				// Every die of a triple matches, so any position 1 to 3 can be the one animated as
				// different.
				m_iReadyHandDiceIndex = Random.Range(1, 4);
				m_isPushAnimation = Random.Range(1, 10+1) <= c_iTripleIsPushAnimationWeight? true : false;
			}
			else
			{
				m_isPushAnimation = Random.Range(0, 2) == 1? true : false;
			}
			m_isPushAnimation = false;
			m_3DDiceManager.SetDiceAnimatorIdPush(m_isPushAnimation);
	
			m_3DDiceManager.SetDiceAnimatorStopType(m_iReadyHandDiceIndex);

			// Reorders the dice so the two 2D slots shown first hold the pair and the third holds
			// the odd die.
			m_iFixiDiceAry = SequenceiDiceArray(m_ResultData.m_iSicboResultAry);
			m_3DDiceManager.ShowSicboReadyHandResult(m_isPushAnimation, m_iReadyHandDiceIndex);
		}
		else
		{
			m_3DDiceManager.SetDiceAnimatorStopType(0);
			m_3DDiceManager.SetDiceAndGODAnimatorTrigger(DailyBonusVer2Golden3DDiceManager.DICE_ANIMATIONE_STATE.RESULT, DailyBonusVer2Golden3DDiceManager.GOD_ANIMATION_STATE.RunDice);
			m_iFixiDiceAry = m_ResultData.m_iSicboResultAry;
		}

		// Polls every 0.1 seconds until the 3D dice leave the SHAKE state.
		while(m_3DDiceManager.IsDiceAnimatorState("SHAKE"))
		{
			yield return new WaitForSeconds(0.1f);
		}

		if(!m_isReadyHand)
		{
			m_AudioCtrlManager.PauseSound((int)AUDIO_SEQUENCE.ROLL);
			m_AudioCtrlManager.PlaySound((int)AUDIO_SEQUENCE.ROLLEND);
		}
		m_3DDiceManager.SetGODAnimatorTrigger(DailyBonusVer2Golden3DDiceManager.GOD_ANIMATION_STATE.RunIdle);
		
		// The 3D manager gives one delay per die for the chosen stop index and push flag, so each
		// 2D die appears as its 3D die settles.
		float[] _fSicboResultDelayTimeAry = m_3DDiceManager.SicboAnimationDealyTime(m_iReadyHandDiceIndex, m_isPushAnimation).m_fSicboUIResultDelayTimeAry;
		DelayToSet2DDicePoint(_fSicboResultDelayTimeAry, m_iFixiDiceAry);
		// Waits for the bottom bar to report that every 2D die has been set by the delayed
		// coroutines.
		while(!m_BottonBar.Is2DDiceAllSetFinish)
		{
			yield return new WaitForSeconds(0.1f);
		}

		yield return new WaitForSeconds(0.5f);

		// Total points and odd/even use the raw server order; only the 2D dice and the win type
		// use the reordered array.
		m_BottonBar.ShowAndSetTotalPoint(GetTotalResultPoint);
		yield return new WaitForSeconds(1.0f);
		m_BottonBar.SetResultIsSingleOrDouble(GetResultSingleOrDouble(m_ResultData.m_iSicboResultAry));
		if( m_ResultData.m_GuessGameRewardJs != null )
		{
			m_BetManager.SetWin();
		}
		if( m_isTriple )
		{
			m_TriplePointEffect.gameObject.SetActive(true);
		}
		if( m_isReadyHand )
		{
			m_AudioCtrlManager.PlaySound((int)AUDIO_SEQUENCE.RESULT2);
		}
		else
		{
			m_AudioCtrlManager.PlaySound((int)AUDIO_SEQUENCE.RESULT1);
		}
		yield return new WaitForSeconds(1.0f);
		string _WinType = GetWinType(m_iFixiDiceAry);
		m_BottonBar.ChangeUI(_WinType);
		// Normal counts the reward up and shakes three times: amplitudes 5, 10 and 15 at 1.0 to
		// 1.25, 1.75 to 2.1 and 2.5 to 3.0 seconds, so the shakes never overlap.
		if(_WinType == "Normal")
		{
			m_BottonBar.StartRewardCount(GetTotalResultPoint, m_ResultData.m_dBasicCoinReward, m_ResultData.m_dTotalCoinReward);
			ShakeWindow(5.0f, 0.25f, 1.0f, 0.005f);
			ShakeWindow(10.0f, 0.35f, 1.75f, 0.005f);
			ShakeWindow(15.0f, 0.5f, 2.5f, 0.005f);
		}
		else if(_WinType == "Triple")
		{
            m_BottonBar.SetTripleWin(m_ResultData.m_dTotalCoinReward, m_ResultData.m_TripleItemRewardData);
			ShakeWindow(15.0f, 0.5f, 2.0f, 0.005f);
		}
		else if(_WinType == "Jackpot")
		{
            m_SpecialOddsManager.SetJackpotValue(m_ResultData.m_dTotalCoinReward);
            yield return new WaitForSeconds(2.0f);
			// The coroutine still goes on afterwards and enables the collect button once its waits
			// end.
			PopUpJackpotWin();
		}

		yield return new WaitForSeconds(4.0f);

        yield return new WaitForSeconds(0.5f);
        m_3DDiceManager.SetGODAnimatorTrigger(DailyBonusVer2Golden3DDiceManager.GOD_ANIMATION_STATE.Happy);
        
        if(m_isTriple)
		{
			// Jackpot skips BIGWIN, but every triple, jackpot included, starts the looping
			// firework sound.
			if(GetWinType(m_iFixiDiceAry) != "Jackpot")
				m_AudioCtrlManager.PlaySound((int)AUDIO_SEQUENCE.BIGWIN);
			m_AudioCtrlManager.PlaySound((int)AUDIO_SEQUENCE.FIREWORK, true);
		}
		else
		{
			m_AudioCtrlManager.PlaySound((int)AUDIO_SEQUENCE.WIN);
		}

		m_BottonBar.SetCollectBtnEnable(true);

		Debug.Log("Fin result");
	}

	void DelayToSet2DDicePoint(float[] _fDelayTimeAry, int[] _iResultAry)
	{
		// The delay array must have at least as many entries as there are dice.
		for(int i=0; i<_iResultAry.Length; ++i)
		{
			StartCoroutine(DelayToSet2DDicePointCor(_fDelayTimeAry[i], _iResultAry[i]));
		}
	}

	IEnumerator DelayToSet2DDicePointCor(float _fDelayTime, int _iResult)
	{
		yield return new WaitForSeconds(_fDelayTime);
		m_BottonBar.Set2DDiceSymbol(_iResult);
	}

	//判斷有無相同骰子
	public bool IsReadyHand(int[] _iDiceAry)
	{
		// Stores the first equal pair found and returns true; for 5, 3, 3 the check of index 1
		// against index 2 matches and the stored value becomes 3.
		for(int i=0;i<_iDiceAry.Length; i++)
		{
			for(int j=i+1;j<_iDiceAry.Length; j++)
			{
				if(_iDiceAry[i] == _iDiceAry[j])
				{
					m_iReadyHandNumber = _iDiceAry[i];
					return true;
				}
			}
		}
		return false;
	}

	//判斷有3顆骰子相同
	bool Isleopard(int[] _iDiceAry)
	{
		// Returns true only when every die equals the stored pair value, so with 3, 3, 5 it is
		// false because 5 differs.
		for(int i=0;i<_iDiceAry.Length;i++)
		{
			if(_iDiceAry[i] != m_iReadyHandNumber)
				return false;
		}
		return true;
	}

	string GetWinType(int[] _iDiceAry)
	{
		string str = string.Empty;
		if(Isleopard (_iDiceAry))
		{
			// A triple of sixes is the jackpot; any other triple is Triple and anything else is
			// Normal.
			if(_iDiceAry[0] == 6)//判斷豹子中獎類型
				str = "Jackpot";
			else
				str = "Triple";
		}
		else
		{
			str = "Normal";
		}
		return str;
	}

	int ReadyHandDiceIndex(int[] _iDiceAry)
	{
		// For 5, 3, 3 with pair value 3, index 0 differs and 1 is returned; for a triple no die
		// differs and 0 is returned.
		if(m_iReadyHandNumber == 0)
		{
			return 0;
		}
		for(int i = 0; i < _iDiceAry.Length; i++)
		{
			if(_iDiceAry[i] != m_iReadyHandNumber)
			{
				return i + 1;
			}
		}
		return 0;
	}

	//骰子結果
	public int[] SequenceiDiceArray(int[] _iDiceAry)
	{
		int iReadyHandDiceNumber = 0;
		// Needs at least three dice, since slots 0 to 2 are written directly; for 5, 3, 3 the
		// result is 3, 3, 5.
		int[] iFixDiceAry = new int[_iDiceAry.Length];
		for(int i=0;i<_iDiceAry.Length;i++)
		{
			if(_iDiceAry[i] != m_iReadyHandNumber)
			{
				iReadyHandDiceNumber = _iDiceAry[i];
				break;
			}
		}
		iFixDiceAry[0] = iFixDiceAry[1]  = m_iReadyHandNumber;
		// For a triple no die differs, the odd value stays 0, and all three slots get the pair
		// value.
		if(iReadyHandDiceNumber != 0)
		{
			iFixDiceAry[2] = iReadyHandDiceNumber;
		}
		else
		{
			iFixDiceAry[2] = m_iReadyHandNumber;
		}
		return iFixDiceAry;
	}

	void PlayCoinFly()
	{
		if( m_CoinFlyBeginTf == null )
		{
			return;
		}

		if( MonoSingleton<TopBarMainRoot>.Instance != null )
		{
			// Coins start at m_CoinFlyBeginTf, pause 0.03 units above it and end at the top bar
			// coin symbol; the coin count is derived from the total reward.
			Vector2 _BeginPos = new Vector2(m_CoinFlyBeginTf.transform.position.x, m_CoinFlyBeginTf.transform.position.y);
            Vector2 _StopPos = new Vector2(m_CoinFlyBeginTf.transform.position.x, m_CoinFlyBeginTf.transform.position.y+0.03f);			
            Vector2 _EndPos = new Vector2(MonoSingleton<TopBarMainRoot>.Instance.GetCoinSymbolTransform().position.x, MonoSingleton<TopBarMainRoot>.Instance.GetCoinSymbolTransform().position.y);
            CoinFly.Begin(DragonCtrl.GetFlyCoinNumByReward(m_ResultData.m_dTotalCoinReward), _BeginPos, _StopPos, _EndPos, null);
		}
	}

    // 前次勝利領獎加分動畫播完所引導的下一段遊戲Root
    public void SicboFinishProcessRoot()
    {
        // Hides the UI and starts the popup chain of gift, guess reward and VIP upgrade. Each step
        // moves to the next when it has nothing to show, and the last step closes the window.
        ShowUIRoot(false);

        PopupGiftWindow();
    }

    void PopupGiftWindow()
    {
        if( m_GiftDataList != null && m_GiftDataList.Count > 0 )
        {
            GameObject giftWindow = PopUpMessageCtrl.ShowPopupMessageFromBundle(PopUpMessageCtrl.ToolPanelType.DAILY_BONUS_GIFT_WINDOW, null);
            giftWindow.transform.localScale = Vector3.zero;
            // CloseGiftWindow is handed over as the close callback, so the guess reward step runs
            // once the gift window is done.
            giftWindow.GetComponent<DailyBonusVer2GiftWindow>().InitUI(m_GiftDataList, CloseGiftWindow);
            m_BottonBar.SetTotalPointParticleEnable(false);
        }
        else
        {
            PopupGuessRewardWindow();
        }
    }

    void CloseGiftWindow()
    {
		PopupGuessRewardWindow();
    }

	void PopupGuessRewardWindow()
	{
		if( m_GuessRewardData != null )
		{
			GameObject rewardWindow = PopUpMessageCtrl.ShowRewardMessage(PopUpMessageCtrl.RewardMessageType.REWARD_MESSAGE);
			if( rewardWindow != null )
			{
				// The reward data carries CloseGuessRewardWindow as its callback, set in
				// ParserGuessRewardData, which continues to the VIP step.
				rewardWindow.GetComponent<RewardMessageWindow>().Init(m_GuessRewardData);
			}
			else
			{
				PopupVipUpgradeWindow();
			}
		}
		else
		{
			PopupVipUpgradeWindow();
		}
	}

	void CloseGuessRewardWindow()
	{
		PopupVipUpgradeWindow();
	}

    // vipUp寫入callback
    void PopupVipUpgradeWindow()
    {
        if (m_ResultData != null && m_ResultData.m_isVipLevelUp)
        {
            // The handler is static, so CloseVipUpgradeWindow removes itself before closing; the
            // popup gets the current and next VIP info in that order.
            VipUpgradeMessageWindow.s_VIPUpFinishCallback += CloseVipUpgradeWindow;
            VIPInfo[] info = new VIPInfo[2];
            info[0] = m_ResultData.m_NowVipInfo;
            info[1] = m_ResultData.m_NextVipInfo;
            VipUpgradeMessageWindow.TYPE iTyoe = VipUpgradeMessageWindow.TYPE.REWARD;
            PopUpMessageCtrl.ShowVIPUpMessage(PopUpMessageCtrl.ToolPanelType.VIP_UPGRADE_MESSAGE, info, iTyoe);
        }
        else
        {
            CloseWindow();
        }
    }

    void CloseVipUpgradeWindow(int _Index)
    {
        VipUpgradeMessageWindow.s_VIPUpFinishCallback -= CloseVipUpgradeWindow;
        CloseWindow();
    }

    void CloseWindow()
    {
        base.ClickXButton(null);
    }


    IEnumerator BonusFlyEffectMotion()
    {
		// Timing: 1.1 seconds, the bonus-in sound, another 1.1 seconds, then each fly effect 0.1
		// seconds apart, with extra pauses of 0.5 seconds after the first and 0.8 seconds after
		// the sixth.
		yield return new WaitForSeconds(1.1f);
		m_AudioCtrlManager.PlaySound((int)AUDIO_SEQUENCE.BONUS_IN);
		yield return new WaitForSeconds(1.1f);
		WaitForSeconds _wfs = new WaitForSeconds(0.1f);
        for (int i=0; i<m_BonusFlyEffect.Length; i++)
        {
			yield return _wfs;
			if(m_BonusFlyEffect[i] != null)
			{
				m_BonusFlyEffect[i].Play(false);
				m_AudioCtrlManager.PlaySound((int)AUDIO_SEQUENCE.BONUS_FLY);
			}
            if (i == 0)
                yield return new WaitForSeconds(0.5f);
            else if (i == 5)
                yield return new WaitForSeconds(0.8f);
        }
        m_BonusCardAnimation.SetTrigger("PlayEffect");
        yield return new WaitForSeconds(0.5f);
        m_BonusCardsEffect.SetActive(true);
		m_AudioCtrlManager.PlaySound((int)AUDIO_SEQUENCE.BONUS_FLY);
		// The close button appears only at this point of the active-bonus intro.
		m_XBtn.gameObject.SetActive(true);
		yield return new WaitForSeconds(1.0f);
		for (int i = 0; i < m_BonusFlyEffect.Length; i++)
		{
			m_BonusFlyEffect[i].gameObject.SetActive(false);
		}
	}

	// 解析獎勵文字顯示
	RewardMessageWindow.RewardMessageData ParserGuessRewardData(JSON _JS)
	{
		if( _JS == null )
		{
			return null;
		}
		RewardMessageWindow.RewardMessageData _Data = new RewardMessageWindow.RewardMessageData();
		// Wraps the single reward JSON in a list, sets the title, content and button text for the
		// current language, with English for any language not listed.
		_Data.m_RewardJsList = new List<JSON>();
		_Data.m_RewardJsList.Add(_JS);
		
		switch(LanguageCtrl.Instance._LanguageType)
		{
		case LanguageCtrl.LanguageType.ENGLISH:
			_Data.m_sTitleMsg = "GREAT! YOU WON";
			_Data.m_sContentMsg = "Odd / Even Reward!";
			_Data.m_sBtnMsg = "Collect";
			break;
		case LanguageCtrl.LanguageType.CHINESE_T:
			_Data.m_sTitleMsg = "太棒了! 你獲得";
			_Data.m_sContentMsg = "猜單/雙獎勵";
			_Data.m_sBtnMsg = "領取";
			break;
		case LanguageCtrl.LanguageType.CHINESE_S:
			_Data.m_sTitleMsg = "太棒了! 你获得";
			_Data.m_sContentMsg = "猜单/双奖励";
			_Data.m_sBtnMsg = "领取";
			break;
		case LanguageCtrl.LanguageType.JP:
			_Data.m_sTitleMsg = "素晴らしい！";
			_Data.m_sContentMsg = "丁半当てボーナス";
			_Data.m_sBtnMsg = "受け取る";
			break;
		case LanguageCtrl.LanguageType.TH:
			_Data.m_sTitleMsg = "เก่งมาก!คุณได้รับ";
			_Data.m_sContentMsg = "เดารางวัลเดี่ยว / คู่";
			_Data.m_sBtnMsg = "เก็บ";
			break;
		case LanguageCtrl.LanguageType.ID:
			_Data.m_sTitleMsg = "Selamat! Kamu mendapatkan";
			_Data.m_sContentMsg = "Hadiah tebak genap/ganjil";
			_Data.m_sBtnMsg = "Ambil";
			break;
		case LanguageCtrl.LanguageType.VN:
			_Data.m_sTitleMsg = "Quá đỉnh! Bạn nhận được";
			_Data.m_sContentMsg = "Đoán phần thưởng lẻ, chẵn";
			_Data.m_sBtnMsg = "Nhận";
			break;
		default:
			_Data.m_sTitleMsg = "GREAT! YOU WON";
			_Data.m_sContentMsg = "Odd / Even Reward!";
			_Data.m_sBtnMsg = "Collect";
			break;
		}
        _Data.m_Callback = CloseGuessRewardWindow;
		return _Data;
	}
}
