/*
 * Keeps the single app-wide record of the pass-card reply: the offer list, the subscription status
 * and the raw "data" object. SendGetPassCardDataCmd resets the shown flag and status, then sends
 * the request. GetPassCardDataCallBack records the reply time, parses offers and buy_status, and
 * opens the announcement or collect popup when a product_item is present. Those windows read
 * m_PassCardStatus and _DataJSon from this instance, so both must be filled before a popup opens.
 * After a VIP upgrade that the pass started, CheckLevelUpFinish opens the collect popup.
 * OnLobbyCheckPassCardProcess fires after every Ok reply, even one whose parsing throws.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// Singleton that holds pass offers and the current subscription status, and decides which pass
/// popup to open after each server reply.
/// </summary>
public class PassCardCtrl
{
	public delegate void GetPassCardData();
	/// <summary>
	/// Signature of the hook run at the end of every Ok reply; the collect window's OnDestroy also
	/// invokes it once while m_bIsLobbyProcess is set.
	/// </summary>
	public delegate void LobbyCheckPassCardProcess();

	public LobbyCheckPassCardProcess OnLobbyCheckPassCardProcess;
	/// <summary>
	/// Raised only from inside the try block, so a reply whose parsing throws skips it, while the
	/// lobby hook still runs.
	/// </summary>
	public GetPassCardData OnGetPassCardData;

	public int 											m_iDebugTriggerTime;
	public int 											m_iDebugTriggerPackage;
	public float 										m_fTriggerPrice;

	/// <summary>
	/// Plain holder filled from buy_status. Coin, VP and countdown can then be overwritten from
	/// product_item. The empty constructor leaves every number 0 and the countdown at -1; that is
	/// the object each new request installs.
	/// </summary>
	public class PassCardStatus
	{
		/// <summary>
		/// Read with ToFloat, so a price such as 1.99 keeps its fraction.
		/// </summary>
		public float 									m_iprice;
		public int 										m_iCoin;
		public int 										m_iVIPLv;
		/// <summary>
		/// The nine-argument constructor never sets this field, so it stays 0 unless a product_item
		/// supplies vip_point.
		/// </summary>
		public int 										m_iVP;
		/// <summary>
		/// -1 means no countdown has been received yet.
		/// </summary>
		public int 										m_iCollectCountDownTime = -1;
		/// <summary>
		/// Unix seconds; the announcement window turns this into a month, day and year.
		/// </summary>
		public int 										m_iExpireTime;
		/// <summary>
		/// The collect window runs its countdown only when this is above 0 and the user is
		/// subscribed.
		/// </summary>
		public int 										m_iLeftDays;
		public int 										m_TotalDays;
		public int 										m_CollectDays;
		/// <summary>
		/// Filled from the push_settle_count key of buy_status.
		/// </summary>
		public int 										m_iNotifiSettleDays;
		public PassCardStatus(){
		}
		/// <summary>
		/// Argument order must match the call in GetPassCardDataCallBack: price, coin, VIP level,
		/// countdown, expire time, then the three day counts and the settle count.
		/// </summary>
		public PassCardStatus(float _iprice, int _iCoin, int _iVIPLv, int _iCollectCountDownTime, int _iExpireTime, int _iLeftDays, int _TotalDays, int _CollectDays, int _iNotifiSettleDays){
			m_iprice = _iprice;
			m_iCoin = _iCoin;
			m_iVIPLv = _iVIPLv;
			m_iCollectCountDownTime = _iCollectCountDownTime;
			m_iExpireTime = _iExpireTime;
			m_iLeftDays = _iLeftDays;
			m_TotalDays = _TotalDays;
			m_CollectDays = _CollectDays;
			m_iNotifiSettleDays = _iNotifiSettleDays;
		}
	}

	/// <summary>
	/// Created eagerly, so the constructor's VIP upgrade subscription exists from first access and
	/// lasts for the life of the app.
	/// </summary>
	private static PassCardCtrl 						_Instance = new PassCardCtrl();
	/// <summary>
	/// Replaced with a new object rather than edited in place on each request or buy_status. Every
	/// assignment in this class is a new instance, so it is never null here.
	/// </summary>
	public PassCardStatus                               m_PassCardStatus = new PassCardStatus();
	public bool 										m_bIsBuying = false;
	/// <summary>
	/// Rebuilt in full whenever an enabled reply carries "products"; entries keep the array order.
	/// </summary>
	public List<ProductInfo>							m_PassCardProductInfoList = new List<ProductInfo>();

	/// <summary>
	/// Becomes true only when a reply has both collect_count_down_time and buy_status. It becomes
	/// false when the countdown key is present without buy_status.
	/// </summary>
	private bool 										m_bIsSubScribed = false; 
	public bool 										_bIsSubScribed
	{
		get {
			return m_bIsSubScribed;
		}
	}

	/// <summary>
	/// True only after a reply with enable set to true; each new request clears it first.
	/// </summary>
	private bool 										m_bShowPassCard = false; 
	public bool 										_bShowPassCard
	{
		get {
			return m_bShowPassCard;
		}
	}
	/// <summary>
	/// Starts true; the collect window clears it when destroyed. Within this class nothing sets it
	/// back, so that window's lobby hook call happens once.
	/// </summary>
	public bool											m_bIsLobbyProcess = true;

	/// <summary>
	/// Stays 0 until the first reply. It is set for every reply, failed ones included, because it
	/// is written before the status check.
	/// </summary>
	private int 										m_iReceiveCmdDateTime;
	public int 											_iReceiveCmdDateTime
	{
		get {
			return m_iReceiveCmdDateTime;
		}
	}

	/// <summary>
	/// Starts as an empty object rather than null. The announcement window's null check therefore
	/// passes before any reply. A reply replaces it with the inner "data" object only while the
	/// event is running.
	/// </summary>
	private JSON 										m_DataJSon = new JSON();
	public JSON 										_DataJSon
	{
		get {
			return m_DataJSon;
		}
	}

	private bool 										m_bIsLoginShowInfo = false;

	NetCnct m_NetCnct = NetCnct.Instance;

	/// <summary>
	/// Selects which canned reply TestSendPassCardData uses; values outside 0 to 6 leave
	/// _DataJSon's contents unchanged.
	/// </summary>
	public int testBuyState = 0;

	private PassCardCtrl ()
	{
		// Subscribing here means every VIP upgrade finish reaches CheckLevelUpFinish, which then
		// filters by type.
		VipUpgradeMessageWindow.s_VIPUpFinishCallback += CheckLevelUpFinish;
	}

	public static PassCardCtrl Instance {
		get {
			return _Instance;
		}
	}

	public void SendGetPassCardDataCmd()
	{
		// Clears the shown flag and status before the request, so a failed reply leaves the pass
		// hidden rather than showing stale data.
		m_bShowPassCard = false;
		m_PassCardStatus = new PassCardStatus ();
		JSON jSent = new JSON ();
		// The same pay_type value is sent on every request.
		jSent ["pay_type"] = "GooglePlay";
		m_NetCnct.SendCmd (CMD.PASS_CARD, jSent, GetPassCardDataCallBack, global::CmdData.LEVEL.NOMRAL);
	}

	/// <summary>
	/// Feeds canned replies chosen by testBuyState through the real callback, so each popup path
	/// can be tried without a server.
	/// </summary>
	public void TestSendPassCardData(string test)
	{
		if (testBuyState == 0)
		{
			// Offers and enable only. The countdown key is present but buy_status is not, so
			// m_bIsSubScribed turns false and no popup opens.
			_DataJSon.serialized =
				"{\"data\":{\"enable\":true,\n" +
				"\"collect_count_down_time\":-1,\n" +
				"\"products\":[\n" +
				"{\"pass_card_id\":\"rara\",\n" +
				"\"product_id\":\"coin02\",\n" +
				"\"pay_id\":\"dragon.coin02\",\n" +
				"\"currency_id\":\"USD\",\n" +
				"\"pre_price\":40,\n" +
				"\"price\":4.99,\n" +
				"\"coin\":546456,\n" +
				"\"vip_point\":4,\n" +
				"\"total_coin\": 12000,\n" +
				"\"total_vip_point\": 4},\n" +
				"{\"pass_card_id\":\"bababa\",\n" +
				"\"product_id\":\"test\",\n" +
				"\"pay_id\":\"dragon.test\",\n" +
				"\"currency_id\":\"tttt\",\n" +
				"\"pre_price\":11,\n" +
				"\"price\":4.99,\n" +
				"\"coin\":9999,\n" +
				"\"vip_point\":10,\n" +
				"\"total_coin\": 12000,\n" +
				"\"total_vip_point\": 4}]\n" +
				"}}";
		}
		else if (testBuyState == 1)
		{
			// Adds buy_status without product_item. The user becomes subscribed with a stored
			// status, but no popup opens.
			_DataJSon.serialized = "{\n" +
				"\"data\":{\n" +
				"\"enable\":true,\n" +
				"\"collect_count_down_time\":9453,\n" +
				"\"products\":[\n" +
				"{\n" +
				"\"pass_card_id\":\"rara\",\n" +
				"\"product_id\":\"coin02\",\n" +
				"\"pay_id\":\"dragon.coin02\",\n" +
				"\"currency_id\":\"USD\",\n" +
				"\"pre_price\":40,\n" +
				"\"price\":4.99,\n" +
				"\"coin\":123456,\n" +
				"\"vip_point\":4,\n" +
				"\"total_coin\":12000,\n" +
				"\"total_vip_point\":4\n" +
				"},\n" +
				"{\n" +
				"\"pass_card_id\":\"bababa\",\n" +
				"\"product_id\":\"test\",\n" +
				"\"pay_id\":\"dragon.test\",\n" +
				"\"currency_id\":\"tttt\",\n" +
				"\"pre_price\":11,\n" +
				"\"price\":4.99,\n" +
				"\"coin\":9999,\n" +
				"\"vip_point\":10,\n" +
				"\"total_coin\":12000,\n" +
				"\"total_vip_point\":4\n" +
				"}\n" +
				"],\n" +
				"\"buy_status\":{\n" +
				"\"price\":40,\n" +
				"\"coin\":123456,\n" +
				"\"expire_time\":1321321,\n" +
				"\"vip_level\":4,\n" +
				"\"left_days\":28,\n" +
				"\"total_days\":30,\n" +
				"\"collect_days\":2\n" +
				"}\n" +
				"}\n" +
				"}";
		}
		else if (testBuyState == 2)
		{
			// Enable is false, so offers are skipped and m_bShowPassCard becomes false. With no
			// buy_status, the product_item coin and VP are written into whichever status object is
			// current.
			_DataJSon.serialized = "{\n" +
				"\"data\":{\n" +
				"\"enable\":false,\n" +
				"\"collect_count_down_time\":9453,\n" +
				"\"products\":[\n" +
				"{\n" +
				"\"pass_card_id\":\"rara\",\n" +
				"\"product_id\":\"coin02\",\n" +
				"\"pay_id\":\"dragon.coin02\",\n" +
				"\"currency_id\":\"USD\",\n" +
				"\"pre_price\":40,\n" +
				"\"price\":4.99,\n" +
				"\"coin\":123456,\n" +
				"\"vip_point\":4,\n" +
				"\"total_coin\":12000,\n" +
				"\"total_vip_point\":4\n" +
				"},\n" +
				"{\n" +
				"\"pass_card_id\":\"bababa\",\n" +
				"\"product_id\":\"test\",\n" +
				"\"pay_id\":\"dragon.test\",\n" +
				"\"currency_id\":\"tttt\",\n" +
				"\"pre_price\":11,\n" +
				"\"price\":4.99,\n" +
				"\"coin\":9999,\n" +
				"\"vip_point\":10,\n" +
				"\"total_coin\":12000,\n" +
				"\"total_vip_point\":4\n" +
				"}\n" +
				"],\n" +
				"\"product_item\":{\n" +
				"\"coin\":12000,\n" +
				"\"vip_point\":10\n" +
				"}}\n" +
				"}";
		}
		else if (testBuyState == 3)
		{
			// Same body as the previous case except enable is true, so the offer list is rebuilt
			// as well.
			_DataJSon.serialized = "{\n" +
				"\"data\":{\n" +
				"\"enable\":true,\n" +
				"\"collect_count_down_time\":9453,\n" +
				"\"products\":[\n" +
				"{\n" +
				"\"pass_card_id\":\"rara\",\n" +
				"\"product_id\":\"coin02\",\n" +
				"\"pay_id\":\"dragon.coin02\",\n" +
				"\"currency_id\":\"USD\",\n" +
				"\"pre_price\":40,\n" +
				"\"price\":4.99,\n" +
				"\"coin\":123456,\n" +
				"\"vip_point\":4,\n" +
				"\"total_coin\":12000,\n" +
				"\"total_vip_point\":4\n" +
				"},\n" +
				"{\n" +
				"\"pass_card_id\":\"bababa\",\n" +
				"\"product_id\":\"test\",\n" +
				"\"pay_id\":\"dragon.test\",\n" +
				"\"currency_id\":\"tttt\",\n" +
				"\"pre_price\":11,\n" +
				"\"price\":4.99,\n" +
				"\"coin\":9999,\n" +
				"\"vip_point\":10,\n" +
				"\"total_coin\":12000,\n" +
				"\"total_vip_point\":4\n" +
				"}\n" +
				"],\n" +
				"\"product_item\":{\n" +
				"\"coin\":12000,\n" +
				"\"vip_point\":10\n" +
				"}}\n" +
				"}";
		}
		else if (testBuyState == 4)
		{
			// Carries buy_status, a product_item with announcement true, vip_level_up true and
			// both VIP info objects. The announcement window reparses these when it closes.
			_DataJSon.serialized = "{\n" +
				"\"data\":{\n" +
				"\"enable\":true,\n" +
				"\"collect_count_down_time\":9453,\n" +
				"\"products\":[\n" +
				"{\n" +
				"\"pass_card_id\":\"rara\",\n" +
				"\"product_id\":\"coin02\",\n" +
				"\"pay_id\":\"dragon.coin02\",\n" +
				"\"currency_id\":\"USD\",\n" +
				"\"pre_price\":40,\n" +
				"\"price\":4.99,\n" +
				"\"coin\":123456,\n" +
				"\"vip_point\":4,\n" +
				"\"total_coin\":12000,\n" +
				"\"total_vip_point\":4\n" +
				"},\n" +
				"{\n" +
				"\"pass_card_id\":\"bababa\",\n" +
				"\"product_id\":\"test\",\n" +
				"\"pay_id\":\"dragon.test\",\n" +
				"\"currency_id\":\"tttt\",\n" +
				"\"pre_price\":11,\n" +
				"\"price\":4.99,\n" +
				"\"coin\":9999,\n" +
				"\"vip_point\":10,\n" +
				"\"total_coin\":12000,\n" +
				"\"total_vip_point\":4\n" +
				"}\n" +
				"],\n" +
				"\"buy_status\":{\n" +
				"\"price\":40,\n" +
				"\"coin\":123456,\n" +
				"\"expire_time\":1321321,\n" +
				"\"vip_level\":4,\n" +
				"\"left_days\":28,\n" +
				"\"total_days\":30,\n" +
				"\"collect_days\":1\n" +
				"},\n" +
				"\"product_item\":{\n" +
				"\"coin\":12000,\n" +
				"\"vip_point\":10,\n" +
				"\"announcement\":true\n" +
				"},\n" +
				"\"vip_level_up\":true,\n" +
				"\"vip_level_info\":{\n" +
				"\"vip_level\":1,\n" +
				"\"name\":\"\",\n" +
				"\"need_vip_point\":10,\n" +
				"\"next_vip_point\":20,\n" +
				"\"buy_coin_odds\":10,\n" +
				"\"daily_sicbo_odds\":10,\n" +
				"\"add_point_odds\":10,\n" +
				"\"share_post_odds\":10,\n" +
				"\"daily_sicbo_odds\":10\n" +
				"},\n" +
				"\"after_vip_level_info\":{\n" +
				"\"vip_level\":2,\n" +
				"\"name\":\"\",\n" +
				"\"need_vip_point\":20,\n" +
				"\"next_vip_point\":30,\n" +
				"\"add_point_odds\":20,\n" +
				"\"buy_coin_odds\":20,\n" +
				"\"share_post_odds\":20,\n" +
				"\"daily_sicbo_odds\":20\n" +
				"}\n" +
				"}\n" +
				"}";
		}
		else if (testBuyState == 5)
		{
			// Same as the previous case, but vip_level_up is false and there are no VIP info
			// objects.
			_DataJSon.serialized = "{\"data\":{\"enable\":true,\"collect_count_down_time\":9453,\"products\":[{\"pass_card_id\":\"rara\",\"product_id\":\"coin02\",\"pay_id\":\"dragon.coin02\",\"currency_id\":\"USD\",\"pre_price\":40,\"price\":4.99,\"coin\":123456,\"vip_point\":4,\"total_coin\":12000,\"total_vip_point\":4},{\"pass_card_id\":\"bababa\",\"product_id\":\"test\",\"pay_id\":\"dragon.test\",\"currency_id\":\"tttt\",\"pre_price\":11,\"price\":4.99,\"coin\":9999,\"vip_point\":10,\"total_coin\":12000,\"total_vip_point\":4}],\"buy_status\":{\"price\":40,\"coin\":123456,\"expire_time\":1321321,\"vip_level\":4,\"left_days\":28,\"total_days\":30,\"collect_days\":1},\"product_item\":{\"coin\":12000,\"vip_point\":10,\"announcement\": true},\"vip_level_up\": false}}";
		}
		else if (testBuyState == 6)
		{
			// Has buy_status with left_days 0 and a product_item without announcement. The collect
			// popup therefore opens, showing the finished message instead of a countdown.
			_DataJSon.serialized = "{\n" + 
				"\t\"status\" : {\n" + 
				"\t\t\"msg\" : \"OK\",\n" + 
				"\t\t\"id\" : 0\n" + 
				"\t},\n" + 
				"\t\"data\" : {\n" + 
				"\t\t\"enable\" : true,\n" + 
				"\t\t\"product_item\" : {\n" + 
				"\t\t\t\"announcement\" : false,\n" + 
				"\t\t\t\"coin\" : 20000,\n" + 
				"\t\t\t\"vip_point\" : 0\n" + 
				"\t\t},\n" + 
				"\t\t\"vip_level_up\" : false,\n" + 
				"\t\t\"collect_count_down_time\" : 38832,\n" + 
				"\t\t\"buy_status\" : {\n" + 
				"\t\t\t\"price\" : 1.99,\n" + 
				"\t\t\t\"collect_days\" : 2,\n" + 
				"\t\t\t\"left_days\" : 0,\n" + 
				"\t\t\t\"total_days\" : 32,\n" + 
				"\t\t\t\"vip_level\" : 2,\n" + 
				"\t\t\t\"expire_time\" : 1486789937,\n" + 
				"\t\t\t\"coin\" : 20000\n" + 
				"\t\t},\n" + 
				"\t\t\"after_user_data\" : {\n" + 
				"\t\t\t\"coin\" : 7721069097784,\n" + 
				"\t\t\t\"user_id\" : \"11008529\",\n" + 
				"\t\t\t\"vip_point\" : 670,\n" + 
				"\t\t\t\"vip_level\" : 2\n" + 
				"\t\t}\n" + 
				"\t}\n" + 
				"}\n";
		}

		// The whole canned reply, including its "data" key, goes in as cmdData. The callback then
		// points m_DataJSon at the inner object, so a later test call writes its text into that
		// object.
		GetPassCardDataCallBack("", global::Ark.ArkClient.ResultStatus.Ok, _DataJSon, "", new Ark.ArkConnModule(""), new JSON());
	}

	private void GetPassCardDataCallBack(string sArkType, global::Ark.ArkClient.ResultStatus status,
		JSON cmdData, string sSN, Ark.ArkConnModule www, JSON extraLocalData)
	{
		// Time of the reply in Unix seconds; the collect window uses it to age the server
		// countdown.
		m_iReceiveCmdDateTime = (int)((DateTime.UtcNow - new DateTime(1970, 1, 1, 0, 0, 0)).TotalSeconds);
		if (status != global::Ark.ArkClient.ResultStatus.Ok)
		{
			//network request fail
			Ark.ArkDebug.LogError("GetPassCardDataCallBack callback: sArkType=" + sArkType 
				+ " arkStatus=" + status.ToString()
				+ " error=" + www.error);
			// On a network error neither callback fires, so the lobby check flow waits for another
			// request.
			return;
		}

		// An exception anywhere in parsing abandons the rest, including OnGetPassCardData, but
		// control still reaches the lobby hook below.
		try
		{
			// While the event is not running, the data is ignored but both callbacks still fire so
			// waiting screens can continue.
			if (ArgsCtrl.Instance.m_isEventStart == false) {
				if (OnGetPassCardData != null) {
					OnGetPassCardData ();
				}

				if (OnLobbyCheckPassCardProcess != null) {
					OnLobbyCheckPassCardProcess ();
				}
				return;
			}

			JSON _jData = (JSON) cmdData["data"];
			// Kept so the announcement window can rebuild the product and VIP data from it when
			// closed.
			m_DataJSon = _jData;
			// A missing enable key leaves m_bShowPassCard as it was; after SendGetPassCardDataCmd
			// that is false.
			if (_jData.fields.ContainsKey ("enable")) {
				if (_jData.ToBoolean ("enable") == true) {
					m_bShowPassCard = true;

					if (_jData.fields.ContainsKey ("products")) {

						// The list is replaced only when "products" is present; otherwise the
						// previous list remains.
						m_PassCardProductInfoList = new List<ProductInfo> ();
						// One ProductInfo is built for each array entry, so an empty array leaves
						// an empty list.
						JSON[] p = _jData.ToArray<JSON> ("products");

						ProductInfo _ProductInfo;
						JSON _ProductJSONCache = new JSON();

						for (int i = 0; i < p.Length; i++) {

							_ProductJSONCache = p [i];

							// Prices and coin amounts are read as doubles and VIP points as ints,
							// in the order the ProductInfo constructor takes them.
							_ProductInfo = new ProductInfo(_ProductJSONCache.ToString ("pass_card_id"),
								_ProductJSONCache.ToString ("pay_id"),
								_ProductJSONCache.ToString ("product_id"),
								_ProductJSONCache.ToString ("currency_id"),
								_ProductJSONCache.ToDouble ("pre_price"),
								_ProductJSONCache.ToDouble ("price"),
								_ProductJSONCache.ToDouble ("coin"),
								_ProductJSONCache.ToDouble ("total_coin"),
								_ProductJSONCache.ToInt ("vip_point"),
								_ProductJSONCache.ToInt ("total_vip_point"));

							_ProductInfo.m_EventType = ProductInfo.EventKind.Pass_Card;

							// Uses the store's local price and currency when the pay id has one;
							// otherwise only the server price in currency_id is set.
							JSON _LocalPriceProductInfo = BuyCtrl.Instance.GetLocalPriceProductInfo (_ProductInfo.m_sPayID);
							if (_LocalPriceProductInfo != null) {
								_ProductInfo.m_dLocalPrice = _LocalPriceProductInfo.ToDouble ("local_amount");
								_ProductInfo.m_sLocalCurrencyName = _LocalPriceProductInfo.ToString ("local_currency");
							}

							m_PassCardProductInfoList.Add (_ProductInfo);
						}
					}

					// Runs only for enabled replies, whether or not "products" was present.
					AppActiveStatus.MonoRef.SetPassCardNotification (false);
				} else {
					m_bShowPassCard = false;
				}
			}

			// Subscription status is read only if the countdown key is present; without it,
			// m_bIsSubScribed keeps its previous value.
			if (_jData.fields.ContainsKey ("collect_count_down_time")) {

				int iCountDownTime = _jData.ToInt ("collect_count_down_time");

				if (_jData.fields.ContainsKey ("buy_status")) {
					m_bIsSubScribed = true;
					JSON _jBuyStatus = _jData.ToJSON ("buy_status");
					// push_settle_count is read even though none of the shown replies contain it.
					m_PassCardStatus = 
						new PassCardStatus (
							_jBuyStatus.ToFloat ("price"), 
							_jBuyStatus.ToInt ("coin"), 
							_jBuyStatus.ToInt ("vip_level"),
							iCountDownTime,
							_jBuyStatus.ToInt ("expire_time"),
							_jBuyStatus.ToInt("left_days"),
							_jBuyStatus.ToInt("total_days"),
							_jBuyStatus.ToInt("collect_days"),
							_jBuyStatus.ToInt("push_settle_count"));

				} else {
					m_bIsSubScribed = false;
				}

				// A product_item means a payout is due now: an announcement goes first, and
				// otherwise the collect popup opens straight away.
				if (_jData.fields.ContainsKey ("product_item")) {
					m_bIsLoginShowInfo = true;
					JSON _jProductIteam = _jData.ToJSON ("product_item");
					// These reward values overwrite the buy_status coin, so the popup shows what
					// this collection pays.
					m_PassCardStatus.m_iCoin = _jProductIteam.ToInt ("coin");
					m_PassCardStatus.m_iVP = _jProductIteam.ToInt ("vip_point");
					// Needed when buy_status is absent: the status is then the default from the
					// request, whose countdown is -1. This line gives the collect window the
					// reply's value instead.
					m_PassCardStatus.m_iCollectCountDownTime = iCountDownTime;

					if ( _jProductIteam.ToBoolean ("announcement"))
					{
						// Passes the data object to the popup; the announcement window also takes
						// _DataJSon from this instance on Start.
						PopUpMessageCtrl.ShowToolPanelPopUpMessage (PopUpMessageCtrl.ToolPanelType.PASS_CARD_ANNOUNCEMENT_MESSAGE, _jData, true);
					} else {
						CreatCollectPassCardWindow ();
					}
				}
			}
			if (OnGetPassCardData != null) {
				OnGetPassCardData ();
			}
		}

		catch (System.Exception )
		{
			// The failure is swallowed here; the only trace is this flag.
			m_bIsLoginShowInfo = false;
		}

		// Runs after both success and a caught exception, so lobby flows waiting on it continue
		// either way.
		if (OnLobbyCheckPassCardProcess != null) {
			OnLobbyCheckPassCardProcess ();
		}
	}

	/// <summary>
	/// Sends an empty body; the reply handler fetches fresh pass data whatever the result.
	/// </summary>
	public void SendRevokePassCardCmd()
	{
		JSON jSent = new JSON();
		m_NetCnct.SendCmd (CMD.TEST_REVOKE_PASS_CARD, jSent, RevokePassCardCallBack, global::CmdData.LEVEL.NOMRAL);
	}

	private void RevokePassCardCallBack(string sArkType, global::Ark.ArkClient.ResultStatus status,
		JSON cmdData, string sSN, Ark.ArkConnModule www, JSON extraLocalData)
	{
		// Status is not checked, so a failed revoke still triggers a refetch that resets
		// m_PassCardStatus and m_bShowPassCard.
		SendGetPassCardDataCmd ();
	}

	/// <summary>
	/// The event field is always the literal "pass_card"; only the card id and the trigger number
	/// vary.
	/// </summary>
	public void SendPassCardPopUpLogCmd(string _sPassCardId, int _iEvent)
	{
		JSON jSent = new JSON();
		jSent["pass_card_id"]	= _sPassCardId;
		jSent["event"]			= "pass_card";
		jSent["trigger"]		= _iEvent;
		m_NetCnct.SendCmd (CMD.PASS_CARD_POP_UP, jSent, PassCardPopUpLogCallBack, global::CmdData.LEVEL.NOMRAL);
	}

	/// <summary>
	/// The reply is ignored whatever its status.
	/// </summary>
	private void PassCardPopUpLogCallBack(string sArkType, global::Ark.ArkClient.ResultStatus status,
		JSON cmdData, string sSN, Ark.ArkConnModule www, JSON extraLocalData)
	{
	}

	/// <summary>
	/// Returns seconds since the last reply, or 0 if no reply has arrived, so the server countdown
	/// is used unchanged.
	/// </summary>
	public int SubtractReceiveCmdTime()
	{
		// 0 means no reply has been recorded yet.
		if (_iReceiveCmdDateTime == 0) {
			return 0;
		} else {
			// For example, a reply stored at 1000 read at 1030 returns 30, turning a countdown of
			// 9453 into 9423. A device clock moved backwards gives a negative result, which
			// lengthens the countdown.
			return (int)((DateTime.UtcNow - new DateTime(1970, 1, 1, 0, 0, 0)).TotalSeconds) - _iReceiveCmdDateTime;
		}
	}

	private void CheckLevelUpFinish(int _iTpye)
	{
		// Only a VIP upgrade started by the pass opens the collect popup next, which links
		// announcement, upgrade, then collect.
		if (_iTpye == (int)VipUpgradeMessageWindow.TYPE.PASSCARD) {
			// Any other upgrade type is ignored here.
			CreatCollectPassCardWindow ();
		}
	}

	private void CreatCollectPassCardWindow()
	{
		// No payload is passed; the collect window reads coin, VP and countdown from this
		// instance.
		PopUpMessageCtrl.ShowToolPanelPopUpMessage (PopUpMessageCtrl.ToolPanelType.COLLECT_PASS_CARD_MESSAGE, null, true);
	}

	/// <summary>
	/// The static _Instance field keeps the only instance reachable, so this cleanup does not run
	/// while that field holds it.
	/// </summary>
	~PassCardCtrl()
	{
		OnLobbyCheckPassCardProcess = null;
		VipUpgradeMessageWindow.s_VIPUpFinishCallback -= CheckLevelUpFinish;
	}
}
