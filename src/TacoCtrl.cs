/*
 * Decides when to pop up a time-limited "Taco" sale or a buy-coin prompt after the player's coin
 * drops. There are two triggers: the balance falls below the total bet ("bet below"), or a bet
 * multiple the player could afford before the spin is no longer affordable ("bet multiple"). Each
 * trigger is throttled by its own DateTimer and appearance count, and both persist through Local.
 * Init must run first so saved counts and timers are restored. The sale data in
 * BuyCtrl.s_TacoSaleInfo is re-requested whenever any of several sale pages finishes, a level-up
 * starts or the buy window closes.
 */
using UnityEngine;

public class TacoCtrl
{
	#region instance
	static TacoCtrl s_Instance = new TacoCtrl();
	public static TacoCtrl Instance
	{
		get { return s_Instance; }
	}
	#endregion

	/// playerPrefs (local) ////////
	/// record the number of times Taco appearance. (key - SaveType.TACO_APPEAR_TIMES_BET_MULTIPLE)
	int m_iTacoAppearTimes_BetMultiple;
	
	/// record the number of times Taco appearance. (key - SaveType.TACO_APPEAR_TIMES_BET_BELOW)
	int m_iTacoAppearTimes_BetBelow;

    /// <summary>
    /// Set true whenever a Taco popup is created; this class never clears it.
    /// </summary>
    public bool m_bIsTacoProcess;
	
	/// <summary>
	/// One throttle timer per trigger; each is reset and saved only when its check passes.
	/// </summary>
	DateTimer m_DateTimer_BetMultiple = new DateTimer();
	DateTimer m_DateTimer_BetBelow = new DateTimer();

	/// <summary>
	/// Subscribes RefreshTacoSale to the static callbacks below, and BuyWindowOpen to the buy-coin
	/// window; the finalizer removes the same handlers.
	/// </summary>
	private TacoCtrl() 
	{
		FlashSalePage.s_FinishCallback += RefreshTacoSale;
        RouletteMono.s_FinishCallback += RefreshTacoSale;
		FishHunterFlashSalePage.s_FinishCallback += RefreshTacoSale;
		FishHunterItemFlashSalePage.s_FinishCallback += RefreshTacoSale;
		FishHunterTacoPage.s_FinishCallback += RefreshTacoSale;
		LvUpMessage.s_StartCallback += RefreshTacoSale;
		BuyCoinWindow.s_ShowCallback += BuyWindowOpen;
	}
	~TacoCtrl() 
	{
		FlashSalePage.s_FinishCallback -= RefreshTacoSale;
        RouletteMono.s_FinishCallback -= RefreshTacoSale;
		FishHunterFlashSalePage.s_FinishCallback -= RefreshTacoSale;
		FishHunterItemFlashSalePage.s_FinishCallback -= RefreshTacoSale;
		FishHunterTacoPage.s_FinishCallback -= RefreshTacoSale;
		LvUpMessage.s_StartCallback -= RefreshTacoSale;
		BuyCoinWindow.s_ShowCallback -= BuyWindowOpen;
	}
	
	/// <summary>
	/// Returns -1 until sale data has arrived, and 0 if this popup has never appeared. Otherwise it
	/// returns the configured wait minus the timer's GetTime value, e.g. a wait of 3600 and GetTime
	/// of 1000 gives 2600.
	/// </summary>
	public double GetBetMultipleTimer()
	{
		if( BuyCtrl.s_TacoSaleInfo.m_isGetData == false )
			return -1;

		if( m_iTacoAppearTimes_BetMultiple == 0 )
			return 0;

		return ArgsCtrl.Instance.m_fTacoBetMultipleWaitTime - m_DateTimer_BetMultiple.GetTime();
	}
	
	public double GetBetBelowTimer()
	{
		if( BuyCtrl.s_TacoSaleInfo.m_isGetData == false )
			return -1;
		
		if( m_iTacoAppearTimes_BetBelow == 0 )
			return 0;
		
		return ArgsCtrl.Instance.m_fTacoBetBelowWaitTime - m_DateTimer_BetBelow.GetTime();
	}

	/// initialize information reading from Local file.
	public void Init() {
		m_iTacoAppearTimes_BetMultiple = Local.GetInt(SaveType.TACO_APPEAR_TIMES_BET_MULTIPLE);
		m_iTacoAppearTimes_BetBelow = Local.GetInt(SaveType.TACO_APPEAR_TIMES_BET_BELOW);


		/// set last time of Taco and visible.
		if( m_iTacoAppearTimes_BetMultiple > 0 )
		{
			// A timer is restored only when the popup has appeared before and a non-empty saved
			// time exists; otherwise it keeps its fresh state.
			string lastTimeStr = Local.GetString(SaveType.TIMER_BET_MULTIPLE);

			if( string.IsNullOrEmpty(lastTimeStr) == false )
			{
				m_DateTimer_BetMultiple.SetLastTime(lastTimeStr);
			}
		}

		if( m_iTacoAppearTimes_BetBelow > 0 )
		{
			string lastTimeStr = Local.GetString(SaveType.TIMER_BET_BELOW);

			if( string.IsNullOrEmpty(lastTimeStr) == false )
			{
				m_DateTimer_BetBelow.SetLastTime(lastTimeStr);
			}
		}

	}
    
	/// <summary>
	/// Replaces the sale info with a new one of the kind matching the current scene, then requests
	/// data for it. Slot machine scenes get Taco_Now and fish hunter scenes get Fish_Hunter_Taco;
	/// any other state leaves the info untouched.
	/// </summary>
	private void RefreshTacoSale()
	{
        if(DragonCtrl.State == DragonCtrl.DragonState.MACHINE)
        {
            Debug.Log("RefreshTacoSale", Debug.PrintLevel.all);
			BuyCtrl.s_TacoSaleInfo = new FlashSaleInfo(ProductInfo.EventKind.Taco_Now);
            BuyCtrl.Instance.SendGetTacoSale();
        }
		else if(DragonCtrl.State == DragonCtrl.DragonState.FISH_HUNTER_LOBBY || DragonCtrl.State == DragonCtrl.DragonState.FISH_HUNTER)
		{
			Debug.Log("RefreshFishTacoSale", Debug.PrintLevel.all);
			BuyCtrl.s_TacoSaleInfo = new FlashSaleInfo(ProductInfo.EventKind.Fish_Hunter_Taco);
			BuyCtrl.Instance.SendGetFishTacoSale();
		}
	}
	/// <summary>
	/// Refreshes only when the window closes, not when it opens.
	/// </summary>
	private void BuyWindowOpen(bool bIsOpen)
	{
		if(!bIsOpen) RefreshTacoSale();
	}

	/// <summary>
	/// Passing has a side effect: the timer is reset and its new last time saved, so calling this
	/// starts a new wait. The first check passes at once while the appearance count is still 0.
	/// </summary>
	private bool IsTacoBetMultipleTimerAbove(double dDuring)
	{
		if( BuyCtrl.s_TacoSaleInfo.m_isGetData == false )
			return false;

		bool isResult = false;
		if( m_iTacoAppearTimes_BetMultiple == 0 ) {
			isResult = true;
		}
		else {
			isResult = m_DateTimer_BetMultiple.IsAbove(dDuring, false);
		}


		if( isResult )
		{
			m_DateTimer_BetMultiple.Reset();

			string lastTimeStr = m_DateTimer_BetMultiple.GetLastTime();
			Local.SetString(SaveType.TIMER_BET_MULTIPLE, lastTimeStr);
		}

		return isResult;
	}


	/// <summary>
	/// Same rules as the bet-multiple check, using the bet-below timer and saved key.
	/// </summary>
	private bool IsTacoBetBelowTimerAbove(double dDuring)
	{
		if( BuyCtrl.s_TacoSaleInfo.m_isGetData == false )
			return false;

		bool isResult = false;
		if( m_iTacoAppearTimes_BetBelow == 0 ) {
			isResult = true;
		}
		else {
			isResult = m_DateTimer_BetBelow.IsAbove(dDuring, false);
		}

		
		if( isResult )
		{
			m_DateTimer_BetBelow.Reset();
			
			string lastTimeStr = m_DateTimer_BetBelow.GetLastTime();
			Local.SetString(SaveType.TIMER_BET_BELOW, lastTimeStr);
		}

		return isResult;
	}
	
	/// <summary>
	/// If sale data is enabled but its first product is not a Taco package, shows the
	/// first-purchase Taco offer. Otherwise it opens the coin shop through the top bar when one
	/// exists. Reading index 0 assumes product_content is non-empty.
	/// </summary>
	private void PopUpBuyCoin() {
		//有Taco資料, 且未玩過第一次儲值
		if(BuyCtrl.s_TacoSaleInfo.enable && !BuyCtrl.s_TacoSaleInfo.product_content[0].m_bIsTacoPackage){
			Debug.LogError("PopUpBuyCoin LOG 1");
			CreateTacoPopMessage(ProductInfo.EventKind.Taco_Now_First_Purchase);
		}
		else{
			Debug.LogError("PopUpBuyCoin LOG 2");
			if(TopBarMainRoot.Instance!=null)
			{
				Debug.LogError("PopUpBuyCoin LOG 3");
				TopBarMainRoot.Instance.ClickCoinButton(true,"coin");
			}
		}
	}
	
	/// <summary>
	/// The threshold is the total bet times m_fTacoMultiple; e.g. a bet of 100 with multiple 10
	/// gives 1000.
	/// </summary>
	public bool CheckTacoPopUp(double dUserPreCoin, double dUserCoin, double dTotalBet) {
		//贏錢以後可以下注的錢
		double dBetMultiple = dTotalBet * ArgsCtrl.Instance.m_fTacoMultiple;
		
		// The player cannot cover another bet. This branch always returns true, whether it shows
		// the Taco_Now sale or the buy-coin prompt.
		if (dUserCoin < dTotalBet) {
			//appear_win 是玩過第一次儲值
			if(BuyCtrl.s_TacoSaleInfo.enable && BuyCtrl.s_TacoSaleInfo.product_content[0].m_bIsTacoPackage){

				// The timer is consumed only when the sale is enabled and the package flag is set.
				if (IsTacoBetBelowTimerAbove(ArgsCtrl.Instance.m_fTacoBetBelowWaitTime)) {
					CreateTacoPopMessage(ProductInfo.EventKind.Taco_Now);
					return true;
				}
				PopUpBuyCoin();
			}
            else
            {
			    PopUpBuyCoin();//未玩過第一次儲值,不跳Taco Sale
            }
			
			return true;
		}
		else if (dUserCoin < dBetMultiple && dBetMultiple <= dUserPreCoin && BuyCtrl.s_TacoSaleInfo.enable) {
			// Fires when the balance crossed the threshold on this spin. For example, with bet 100
			// and threshold 1000, a pre-spin 1200 and current 900 qualify, while a pre-spin 950
			// does not. The package flag then picks the regular or first-purchase variant.
			if (IsTacoBetMultipleTimerAbove(ArgsCtrl.Instance.m_fTacoBetMultipleWaitTime)) {
				if(BuyCtrl.s_TacoSaleInfo.product_content[0].m_bIsTacoPackage)
				{
					CreateTacoPopMessage(ProductInfo.EventKind.Taco_Pre);
				}
				else{
					CreateTacoPopMessage(ProductInfo.EventKind.Taco_Pre_First_Purchase);
				}

				return true;
			}
		}
		
		return false;
	}
	
	/// <summary>
	/// Priority order: an already open message blocks everything and counts as handled, then the
	/// fish hunter first-purchase sale, then the bet-below Taco, then a general flash sale. False
	/// means nothing was shown.
	/// </summary>
	public bool CheckFishHunterTacoPopUp() {
		//魚機的Flash sale 獨立
		// Fish Hunter First Purchase
		if(PopUpMessageCtrl.IsNowShowMessage()) return true;

		if(BuyCtrl.Instance.IsFHFlashSaleAvailable())
		{
			BuyCtrl.Instance.ShowFHFlashSalePage(true);
			// 纪录疯狂购买日志
			LogCtrl.Instance.LogPlayerEvent(LogCtrl.EVENT_ID.FISHHUNTER_FIRSTPURCHASE_POPUP, "TacoCall", string.Empty, false);
			return true;
		}
		/// Taco Package
		// Bet below taco sale
		if(BuyCtrl.s_TacoSaleInfo.enable && BuyCtrl.s_TacoSaleInfo.product_content[0].m_bIsTacoPackage && IsTacoBetBelowTimerAbove(ArgsCtrl.Instance.m_fTacoBetBelowWaitTime)){
			// Because the conditions short-circuit, the bet-below timer is reset only when the
			// sale is enabled and the package flag is set.
			CreateTacoPopMessage(ProductInfo.EventKind.Fish_Hunter_Taco);
			return true;
		}
		FlashSaleInfo fsInfo = BuyCtrl.s_FlashSaleInfo;

		bool isEnabled = ((fsInfo != null) && fsInfo.enable);

		if(isEnabled && FlashSaleRoot.Instance != null && FlashSaleRoot.Instance.FlashSaleButtonCtrl != null)// flashsale
		{
			GameObject panel = PopUpMessageCtrl.ShowFlashSalePopUpMessage(PopUpMessageCtrl.ToolPanelType.FLASH_SALE_MESSAGE, fsInfo, true, true);
			FlashSalePage fsPage = panel.GetComponent<FlashSalePage> ();
			if(fsPage != null){
				// A positive total_number takes precedence; otherwise the remaining left_number is
				// used as the buyable count.
				if(fsInfo.total_number > 0){
					fsPage.ResetCanBuyNumber(fsInfo.total_number);
				}else{
					fsPage.ResetCanBuyNumber(fsInfo.left_number);
				}
				fsPage.ResetCountDownTime(fsInfo.left_time);
				if(fsInfo.product_content != null){
					fsPage.Layout = BuyCtrl.GetFlashSaleLayoutType(fsInfo);
				}
				return true; // showFS
			}
		}
		return false;
	}

    /// <summary>
    /// Records the appearance, tags the sale info and each of its products with the event kind, and
    /// opens the matching page. Fish hunter pages get only the buyable count; slot pages also get
    /// the countdown and layout.
    /// </summary>
    private void CreateTacoPopMessage(ProductInfo.EventKind type) {

		m_bIsTacoProcess = true;
		
		//set taco appear times
		if (type == ProductInfo.EventKind.Taco_Pre || type == ProductInfo.EventKind.Taco_Pre_First_Purchase) {
			// Taco_Pre variants count toward the bet-multiple trigger, and Taco_Now and
			// Fish_Hunter_Taco toward bet-below. Taco_Now_First_Purchase increments neither, yet
			// both counts are saved on every call.
			m_iTacoAppearTimes_BetMultiple ++;
		}
		else if(type == ProductInfo.EventKind.Taco_Now)
		{
			m_iTacoAppearTimes_BetBelow ++;
		}
		else if(type == ProductInfo.EventKind.Fish_Hunter_Taco)
		{
			m_iTacoAppearTimes_BetBelow ++;
		}
		Local.SetInt(SaveType.TACO_APPEAR_TIMES_BET_MULTIPLE, m_iTacoAppearTimes_BetMultiple);
		Local.SetInt(SaveType.TACO_APPEAR_TIMES_BET_BELOW, m_iTacoAppearTimes_BetBelow);

		// The event kind is written before the page is created, so the page sees it on the shared
		// sale info.
		BuyCtrl.s_TacoSaleInfo.m_EventType = type;
		FlashSaleInfo FSInfo = BuyCtrl.s_TacoSaleInfo;
		if(type == ProductInfo.EventKind.Fish_Hunter_Taco)
		{
			GameObject panw = PopUpMessageCtrl.ShowFishHunterTacoPopUpMessage(PopUpMessageCtrl.ToolPanelType.FH_TACO_SALE_MESSAGE, FSInfo, true);
			FishHunterTacoPage tacoSalePageCtrl = panw.GetComponent<FishHunterTacoPage> ();
			if(FSInfo != null){
				for(int i=0; i<FSInfo.product_content.Length; i++){
					Debug.Log("product_content[" + i + "].m_TacoType: " + type.ToString(), Debug.PrintLevel.all);
					FSInfo.product_content[i].m_EventType = type;
				}

                if (tacoSalePageCtrl != null)
                {
                    if (FSInfo.total_number > 0)
                    {
                        tacoSalePageCtrl.ResetCanBuyNumber(FSInfo.total_number);
                    }
                    else
                    {
                        tacoSalePageCtrl.ResetCanBuyNumber(FSInfo.left_number);
                    }
                }
			}

			// 纪录获得Taco日志
			LogCtrl.Instance.LogPlayerEvent(LogCtrl.EVENT_ID.FISHHUNTER_TACO_POPUP, string.Empty, string.Empty, false);
		}
		else// 显示Taco
		{
			// The page is looked up on the returned panel before FSInfo is checked, and its
			// buyable count uses the same total_number then left_number rule as above.
			GameObject panel = PopUpMessageCtrl.ShowFlashSalePopUpMessage(PopUpMessageCtrl.ToolPanelType.FLASH_SALE_MESSAGE, FSInfo, true, true);
			FlashSalePage tacoSalePageCtrl = panel.GetComponent<FlashSalePage> ();
			if(FSInfo != null){
				for(int i=0; i<FSInfo.product_content.Length; i++){
					Debug.Log("product_content[" + i + "].m_TacoType: " + type.ToString(), Debug.PrintLevel.all);
					FSInfo.product_content[i].m_EventType = type;
				}
                  
                if (FSInfo.total_number > 0){
					tacoSalePageCtrl.ResetCanBuyNumber(FSInfo.total_number);
				}else{
					tacoSalePageCtrl.ResetCanBuyNumber(FSInfo.left_number);
				}
                  
                tacoSalePageCtrl.ResetCountDownTime(FSInfo.left_time);
                
                if (FSInfo.product_content != null)
                {
                    tacoSalePageCtrl.Layout = BuyCtrl.GetFlashSaleLayoutType(FSInfo);
                }
            }
			else {
				Debug.LogError("[CreateFlashSalePage]  tacoSalePageCtrl is null");
			}
		}
	}
}
