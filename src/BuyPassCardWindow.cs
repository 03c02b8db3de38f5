/*
 * Drives a pass-card subscription purchase panel. Start hooks app-resume, pass-card-data and
 * purchase-result events, then calls InitUI, which fills the labels, VIP icons and layout from
 * PassCardCtrl in either its subscribed or its not-subscribed form. While subscribed, CountDown
 * runs once a second to decrement m_CountDown, and ComeBackAppCallBack also reduces it by the time
 * spent away from the app. OnClickBuyBtn raises PassCardCtrl's buying flag and requests an order;
 * PassCardCallBack and the failure path of BuyProductCallback later hide the loading block and
 * clear that flag. OnDestroy unhooks all three events and stops the timer.
 */
using System;
using System.Globalization;
using UnityEngine;

public class BuyPassCardWindow : MonoBehaviour
{
	/// <summary>
	/// Indices into m_LayoutGobjAry. The inspector array must hold its objects in exactly this
	/// order, because ChangeLayout casts these values to int.
	/// </summary>
	enum LAYOUT_GOBJ
	{
		PASS_CARD_IMG,
		VIP_ICON,
		SIGNIN_COLLECT_TIP,
		NOT_SUBSCRIBED_MSG_GROUP,
		SUBSCRIBED_MSG_ROUP,
		SIGNIN_COLLECT_TIP_COINS_DAY,
		SIGNIN_COLLECT_TIP_COINS,
		SIGNIN_COLLECT_TIP_GRID,
		FINISH_COLLECT_TEXT,
		COUNT_DOWN_TEXT,
	};
	/// <summary>
	/// Selects which branch of ChangeLayout runs.
	/// </summary>
	enum LAYOUT_TYPE
	{
		NOT_SUBSCRIBED,
		SUBSCRIBED,
	};
	/// <summary>
	/// Read once when the component is constructed, so this field keeps whatever
	/// LanguageCtrl.Instance returned at that moment.
	/// </summary>
	private LanguageCtrl m_LanguageCtrl = LanguageCtrl.Instance;

	public UILabel m_CoinUILabel;
	public MultLangBehaviour m_CountDownMulangB;
	public MultLangBehaviour m_TotalCoinAndVPMulangB;
	public UILabel m_PrePriceUILabel;
	public MultLangBehaviour m_NowPriceMulangB;
	public MultLangBehaviour m_UpPayTipMulangB;
	public MultLangBehaviour m_DownPayTipMulangB;

	/// <summary>
	/// Indexed by LAYOUT_GOBJ. ChangeLayout reaches index 9 (COUNT_DOWN_TEXT), so the array needs
	/// at least ten entries.
	/// </summary>
	public GameObject[] m_LayoutGobjAry;
	public UIWidgetGrid m_SigninCollectTipGrid;
	/// <summary>
	/// Each entry shows sprite index VIP level minus one, so level 3 selects sprite 2.
	/// </summary>
	public NGUISpriteChange[] m_VIPIconUISpriteChange;

	private PassCardCtrl m_PassCardCtrl;
	private PassCardCtrl.PassCardStatus m_PassCardStatus;
	/// <summary>
	/// Starts as an empty instance, so the subscribed branch still passes its null check when the
	/// product list is empty; its blank currency name then leads to the non-RMB price path.
	/// </summary>
	private ProductInfo m_PassCardProductInfo = new ProductInfo();
	/// <summary>
	/// Seconds left until the next collection. It is shown through BaseFunc.getTimeString_hms.
	/// </summary>
	private int m_CountDown = 0;
	/// <summary>
	/// Keeps a second InvokeRepeating of CountDown from starting when InitUI runs again for new
	/// data.
	/// </summary>
	private bool m_bIsCountDown = false;
	private const string c_VIPIconPreName = "UIVIP_Gem_";

	public BuyCoinWindow m_BuyCoinWindow;

	// Use this for initialization
	void Start()
	{
		// Each += here is paired with a -= in OnDestroy. Without that, these static events would
		// keep referencing this component after it is destroyed.
		AppActiveStatus.s_DurationCallback += ComeBackAppCallBack;
		PassCardCtrl.Instance.OnGetPassCardData += PassCardCallBack;
		BuyCtrl.s_BuyProductCallback += BuyProductCallback;

		// Cached before InitUI, which reads it throughout; OnDestroy also uses it.
		m_PassCardCtrl = PassCardCtrl.Instance;

		InitUI();
	}

	/// <summary>
	/// Chooses a branch from _bIsSubScribed. It runs at start and again whenever pass-card data
	/// arrives, so each branch resets the labels, timer state and layout it owns.
	/// </summary>
	void InitUI()
	{
		if (m_PassCardCtrl._bIsSubScribed)
		{
			// Kept in a field so ChangeLayout can later read m_iLeftDays from it.
			m_PassCardStatus = m_PassCardCtrl.m_PassCardStatus;
			if (null != m_PassCardCtrl.m_PassCardProductInfoList && m_PassCardCtrl.m_PassCardProductInfoList.Count > 0)
			{
				m_PassCardProductInfo = m_PassCardCtrl.m_PassCardProductInfoList[0];
			}
			string sTempString = "";
			// For RMB, the local price fills the format string and every '$' in the result becomes
			// '¥'. Otherwise the status price is used unchanged.
			if (null != m_PassCardProductInfo && !String.IsNullOrEmpty(m_PassCardProductInfo.m_sLocalCurrencyName) && m_PassCardProductInfo.m_sLocalCurrencyName == "RMB")
			{
				sTempString = String.Format(MultLang.GetText(Txt.PASS_CARD_PAY_TIP_PRICE), m_PassCardProductInfo.m_dLocalPrice) + MultLang.GetText(Txt.PASS_CARD_PAY_TIP_MISS_COLLECT);
				sTempString = sTempString.Replace('$', '¥');
			}
			else
			{
			sTempString = String.Format(MultLang.GetText(Txt.PASS_CARD_PAY_TIP_PRICE), m_PassCardStatus.m_iprice) + MultLang.GetText(Txt.PASS_CARD_PAY_TIP_MISS_COLLECT);
			}


			m_UpPayTipMulangB.SetLabelString("up_pay_tip", sTempString);

			// m_iExpireTime is counted in Unix seconds; for example, 86400 gives 2 Jan 1970, which
			// prints as "Jan 2,1970" under an English UI culture.
			DateTime oDateTime = (new DateTime(1970, 1, 1)).AddSeconds(m_PassCardStatus.m_iExpireTime);
			string sDate = string.Format("{0} {1},{2}", CultureInfo.CurrentUICulture.DateTimeFormat.GetAbbreviatedMonthName(oDateTime.Month), oDateTime.Day, oDateTime.Year);
			sTempString = String.Format(MultLang.GetText(Txt.PASS_CARD_ANNOUNCEMENT_RENEW_DATE), sDate);
			m_DownPayTipMulangB.SetLabelString("down_pay_tip", sTempString);

			// The status countdown minus whatever SubtractReceiveCmdTime returns; for example,
			// 3600 with 10 returned gives 3590.
			m_CountDown = m_PassCardStatus.m_iCollectCountDownTime - m_PassCardCtrl.SubtractReceiveCmdTime();

			MultLang.SetLabel(m_CoinUILabel, m_PassCardStatus.m_iCoin.ToString("N0"));
			m_CountDownMulangB.SetLabelString("count_down_time", BaseFunc.getTimeString_hms(m_CountDown));

			for (int i = 0; i < m_VIPIconUISpriteChange.Length; i++)
			{
				// Skips any icon whose sprite count is below the VIP level. The index passed is
				// level minus one, so level 1 picks sprite 0.
				if (null != m_VIPIconUISpriteChange[i] && m_PassCardStatus.m_iVIPLv <= m_VIPIconUISpriteChange[i].SpriteTotalNum)
				{
					m_VIPIconUISpriteChange[i].ChangeSprite(m_PassCardStatus.m_iVIPLv - 1);
				}
			}

			//initiize count down obj 
			if (!m_bIsCountDown)
			{
				// First tick after one second, then one every second. Unity finds the method by
				// its string name, so renaming CountDown also silently breaks the CancelInvoke
				// calls.
				InvokeRepeating("CountDown", 1, 1);
				m_bIsCountDown = true;
			}

			ChangeLayout(LAYOUT_TYPE.SUBSCRIBED);
		}
		else
		{
			// The not-subscribed branch always shows the first product in the list.
			m_PassCardProductInfo = PassCardCtrl.Instance.m_PassCardProductInfoList[0];

			string sTempString = MultLang.GetText(Txt.PASS_CARD_PAY_TIP_COLLECT) + "." + MultLang.GetText(Txt.PASS_CARD_PAY_TIP_MISS_COLLECT);
			m_UpPayTipMulangB.SetLabelString("up_pay_tip", sTempString);

			string sPassDateString;
			if (!String.IsNullOrEmpty(m_PassCardProductInfo.m_sLocalCurrencyName) && m_PassCardProductInfo.m_sLocalCurrencyName == "RMB")
			{
				// RMB shows "RMB " plus the local price. Other currencies pass the dollar price to
				// their own format string.
				sPassDateString = String.Format(MultLang.GetText(Txt.PASS_CARD_PAY_TIP_DATE_NO_CURRENCY), "RMB " + m_PassCardProductInfo.m_dLocalPrice.ToString());
			}
			else
			{
				sPassDateString = String.Format(MultLang.GetText(Txt.PASS_CARD_PAY_TIP_DATE), m_PassCardProductInfo.m_dPrice);
			}

			m_DownPayTipMulangB.SetLabelString("down_pay_tip", sPassDateString);

			MultLang.SetLabel(m_CoinUILabel, m_PassCardProductInfo.m_dBaseCoins.ToString("N0"));
			m_TotalCoinAndVPMulangB.SetLabelStringFormat("total_coin_vp", m_PassCardProductInfo.m_dTotalCoins.ToString("N0"), m_PassCardProductInfo.m_iTotalVP.ToString());

			if (!String.IsNullOrEmpty(m_PassCardProductInfo.m_sLocalCurrencyName) && m_PassCardProductInfo.m_sLocalCurrencyName == "RMB")
			{
				// The RMB "was" price is the USD pre-price times m_iUSD_To_RMB, for example 9.99 ×
				// 7 = 69.93, with '$' then swapped for '¥'.
				m_NowPriceMulangB.SetLabelString("ori_price", String.Format(MultLang.GetText(Txt.PASS_CARD_WAS_PRICE), m_PassCardProductInfo.m_fPrePrice * ArgsCtrl.Instance.m_iUSD_To_RMB).Replace('$', '¥'));
				m_NowPriceMulangB.SetLabelString("now_price", "¥" + m_PassCardProductInfo.m_dLocalPrice.ToString());
			}
			else
			{
			m_NowPriceMulangB.SetLabelString("ori_price", String.Format(MultLang.GetText(Txt.PASS_CARD_WAS_PRICE), m_PassCardProductInfo.m_fPrePrice));
			m_NowPriceMulangB.SetLabelString("now_price", "$" + m_PassCardProductInfo.m_dPrice.ToString());
			}

			// The price text changes width, so every grid under the price object is sized again.
			UIWidgetGrid[] aUIWidgetGrid = m_NowPriceMulangB.GetComponentsInChildren<UIWidgetGrid>();
			if (aUIWidgetGrid != null)
			{
				for (int i = 0; i < aUIWidgetGrid.Length; i++)
				{
					aUIWidgetGrid[i].InitSize();
				}
			}

			for (int i = 0; i < m_VIPIconUISpriteChange.Length; i++)
			{
				if (UserData.Instance.m_iVIPLv <= m_VIPIconUISpriteChange[i].SpriteTotalNum)
				{
					m_VIPIconUISpriteChange[i].ChangeSprite(UserData.Instance.m_iVIPLv - 1);
				}
			}

			// The not-subscribed layout shows no timer, so any running countdown is stopped and
			// the guard reset.
			CancelInvoke("CountDown");
			m_bIsCountDown = false;

			ChangeLayout(LAYOUT_TYPE.NOT_SUBSCRIBED);
		}
	}

	/// <summary>
	/// The default argument is SUBSCRIBED.
	/// </summary>
	void ChangeLayout(LAYOUT_TYPE _STORE_LAYOUT_TYPE = LAYOUT_TYPE.SUBSCRIBED)
	{
		// With no layout array assigned, this returns before the sign-in grid is resized.
		if (m_LayoutGobjAry == null)
		{
			return;
		}
		switch (_STORE_LAYOUT_TYPE)
		{
			case LAYOUT_TYPE.NOT_SUBSCRIBED:
				// The sign-in tip sits at y 144 here and at y 94 in the subscribed layout.
				m_LayoutGobjAry[(int)LAYOUT_GOBJ.SIGNIN_COLLECT_TIP].transform.localPosition = new Vector3(160, 144, 0);
				m_LayoutGobjAry[(int)LAYOUT_GOBJ.NOT_SUBSCRIBED_MSG_GROUP].SetActive(true);
				m_LayoutGobjAry[(int)LAYOUT_GOBJ.SUBSCRIBED_MSG_ROUP].SetActive(false);
				m_LayoutGobjAry[(int)LAYOUT_GOBJ.SIGNIN_COLLECT_TIP_COINS_DAY].SetActive(true);
				m_LayoutGobjAry[(int)LAYOUT_GOBJ.SIGNIN_COLLECT_TIP_COINS].SetActive(false);

				// All three language branches set the same grid position, (0, -13, 0).
				if (m_LanguageCtrl._LanguageType == LanguageCtrl.LanguageType.CHINESE_S || m_LanguageCtrl._LanguageType == LanguageCtrl.LanguageType.CHINESE_T)
				{
				m_LayoutGobjAry[(int)LAYOUT_GOBJ.SIGNIN_COLLECT_TIP_GRID].transform.localPosition = new Vector3(0, -13, 0);
				}
				else if (m_LanguageCtrl._LanguageType == LanguageCtrl.LanguageType.JP)
				{
					m_LayoutGobjAry[(int)LAYOUT_GOBJ.SIGNIN_COLLECT_TIP_GRID].transform.localPosition = new Vector3(0, -13, 0);
				}
				else
				{
					m_LayoutGobjAry[(int)LAYOUT_GOBJ.SIGNIN_COLLECT_TIP_GRID].transform.localPosition = new Vector3(0, -13, 0);
				}
				break;

			case LAYOUT_TYPE.SUBSCRIBED:
				m_LayoutGobjAry[(int)LAYOUT_GOBJ.SIGNIN_COLLECT_TIP].transform.localPosition = new Vector3(160, 94, 0);
				m_LayoutGobjAry[(int)LAYOUT_GOBJ.NOT_SUBSCRIBED_MSG_GROUP].SetActive(false);
				m_LayoutGobjAry[(int)LAYOUT_GOBJ.SUBSCRIBED_MSG_ROUP].SetActive(true);
				m_LayoutGobjAry[(int)LAYOUT_GOBJ.SIGNIN_COLLECT_TIP_COINS_DAY].SetActive(false);
				m_LayoutGobjAry[(int)LAYOUT_GOBJ.SIGNIN_COLLECT_TIP_COINS].SetActive(true);
				// When zero or fewer days are left, the finished text shows instead of the
				// countdown.
				if (m_PassCardStatus.m_iLeftDays > 0)
				{
					m_LayoutGobjAry[(int)LAYOUT_GOBJ.FINISH_COLLECT_TEXT].SetActive(false);
					m_LayoutGobjAry[(int)LAYOUT_GOBJ.COUNT_DOWN_TEXT].SetActive(true);
				}
				else
				{
					m_LayoutGobjAry[(int)LAYOUT_GOBJ.FINISH_COLLECT_TEXT].SetActive(true);
					m_LayoutGobjAry[(int)LAYOUT_GOBJ.COUNT_DOWN_TEXT].SetActive(false);
				}

				if (m_LanguageCtrl._LanguageType == LanguageCtrl.LanguageType.CHINESE_S || m_LanguageCtrl._LanguageType == LanguageCtrl.LanguageType.CHINESE_T)
				{
				m_LayoutGobjAry[(int)LAYOUT_GOBJ.SIGNIN_COLLECT_TIP_GRID].transform.localPosition = new Vector3(0, -13, 0);
				}
				else
				{
					m_LayoutGobjAry[(int)LAYOUT_GOBJ.SIGNIN_COLLECT_TIP_GRID].transform.localPosition = new Vector3(0, -13, 0);
				}
				break;
		}

		// Re-lays out the grid after its children were toggled.
		m_SigninCollectTipGrid.InitSize();
	}

	/// <summary>
	/// Runs once a second via InvokeRepeating. Starting from 3, it shows 2, 1 and 0; on the next
	/// tick it cancels itself. A negative value set by ComeBackAppCallBack is clamped to 0 on the
	/// next tick, without the label being updated.
	/// </summary>
	void CountDown()
	{
		if (m_CountDown > 0)
		{
			m_CountDown--;
			m_CountDownMulangB.SetLabelString("count_down_time", BaseFunc.getTimeString_hms(m_CountDown));
		}
		else
		{
			m_CountDown = 0;
			CancelInvoke("CountDown");
			m_bIsCountDown = false;
		}
	}

	private void ComeBackAppCallBack(float _fDurationTimer)
	{
		// Truncates the time away to whole seconds: 120.7 s away takes 3590 down to 3470. The
		// label catches up on the next CountDown tick.
		m_CountDown = m_CountDown - (int)_fDurationTimer;
	}

	/// <summary>
	/// Returns at once unless PassCardCtrl's buying flag is set, so purchase results arriving while
	/// no pass-card purchase is pending are ignored.
	/// </summary>
	public void BuyProductCallback(string sArkType, Ark.ArkClient.ResultStatus status, JSON cmdData, string sSN, Ark.ArkConnModule www, JSON extraLocalData)
	{
		if (!PassCardCtrl.Instance.m_bIsBuying)
		{
			return;
		}

		try
		{
			// A non-OK status or an empty "data" object counts as failure. Success leaves the
			// loading block and flag for PassCardCallBack to clear, and any exception thrown while
			// reading cmdData is caught with the state unchanged.
			if ((Ark.ArkClient.ResultStatus.Ok != status) || cmdData.ToJSON("data").fields.Count == 0)
			{
				m_BuyCoinWindow.ShowLoadingScreenBlock(false);
				
				PassCardCtrl.Instance.m_bIsBuying = false;
				return;
			}
		}
		catch (System.Exception)
		{
		}
	}

	/// <summary>
	/// Handler for OnGetPassCardData.
	/// </summary>
	public void PassCardCallBack()
	{
		InitUI();

		m_BuyCoinWindow.ShowLoadingScreenBlock(false);

		PassCardCtrl.Instance.m_bIsBuying = false;
	}

	public void OnClickBuyBtn()
	{
		// Set first so that BuyProductCallback accepts the coming result.
		PassCardCtrl.Instance.m_bIsBuying = true;

		if (!BuyCtrl.Instance.IsStoreInited)
		{
			PopUpMessageCtrl.ShowStringPopUpMessage(PopUpMessageCtrl.StringMessageType.STRING_MESSAGE, Txt.ERROR_CHECK_PAYMENT, Txt.OK, null, null, false, true);
			return;
		}

		// With an empty product list, nothing is sent and no loading block appears.
		if (PassCardCtrl.Instance.m_PassCardProductInfoList.Count > 0)
		{
			m_BuyCoinWindow.ShowLoadingScreenBlock(true);
			BuyCtrl.Instance.SendMakeOrder(m_PassCardCtrl.m_PassCardProductInfoList[0], false);
		}
	}

	public void OnClickTellMeMoreBtn()
	{
		string sWebUrl = string.Empty;

		// m_sSubscriptionRuleUrl is a format string whose {0} receives "GooglePlay_" plus the
		// language enum's name.
		sWebUrl = String.Format(ArgsCtrl.Instance.m_sSubscriptionRuleUrl, "GooglePlay_" + m_LanguageCtrl._LanguageType);

		GameObject oWebView = PopUpMessageCtrl.ShowToolPanelPopUpMessage(PopUpMessageCtrl.ToolPanelType.NEWS_MESSAGE, null, true);

		oWebView.GetComponentInChildren<NewsWeb>().OpenWebView(sWebUrl, false, NewsWeb.NEWS_WEB_STYLE.BIG_WINDOW);
	}

	void OnDestroy()
	{
		AppActiveStatus.s_DurationCallback -= ComeBackAppCallBack;
		PassCardCtrl.Instance.OnGetPassCardData -= PassCardCallBack;
		BuyCtrl.s_BuyProductCallback -= BuyProductCallback;

		CancelInvoke("CountDown");
		m_bIsCountDown = false;

		// Runs PassCardCtrl's lobby continuation only when the lobby-process flag is set and the
		// delegate is assigned.
		if (null != m_PassCardCtrl && m_PassCardCtrl.m_bIsLobbyProcess && null != m_PassCardCtrl.OnLobbyCheckPassCardProcess)
		{
			m_PassCardCtrl.OnLobbyCheckPassCardProcess();
		}
	}
}
