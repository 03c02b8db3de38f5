/*
 * Holds one lucky-wheel offer: its wheel segments, the hit index, the product to buy and two
 * advertisement pictures. Server JSON comes in through SetRouletteInitData or
 * SetRouletteResultPiggyData, which move the step to INIT, or through SetRouletteResultData and
 * SetRouletteResultPiggyDataResoult, which move it to RESULT. Each of these parses the wheel map,
 * price, coins and VIP points into m_Product, then asks BuyCtrl for a stored local price. When an
 * ad_pic_url object is present, HandleADPic starts two Downloader jobs whose handlers share one
 * counter, and IsDownloadDone becomes true once both jobs have reported. HandleWheelMap appends
 * rather than replaces, so Reset is what empties the segment list between offers.
 */
using UnityEngine;
using System.Collections.Generic;

public class RouletteData
{
	/// <summary>
	/// IDLE is the starting state and the state after Reset; INIT follows offer setup data; RESULT
	/// follows a spin result.
	/// </summary>
	public enum STEP
	{
		INIT = 0,
		RESULT = 1,
		IDLE = 2
	}

	/// <summary>
	/// One RouletteArgs per wheel_map entry, in server order; HandleWheelMap adds to it and only
	/// Reset empties it.
	/// </summary>
	public List<RouletteArgs> m_ArgsList = new List<RouletteArgs>();
	public string m_sAdPrefacePicUrl = string.Empty;
	public string m_sPrefaceFileName = string.Empty;
	public string m_sAdResultPicUrl = string.Empty;
	public string m_sResultFileName = string.Empty;
	public int m_iHitIndex = 0;
	public float m_fMaxRate = 0;
	/// <summary>
	/// -1 means the last parsed response carried no wheel_layout key.
	/// </summary>
	public int m_iWheelLayout = -1;
	public Texture m_PrefaceTexture;
	public Texture m_ResultTexture;

	private Downloader m_PrefaceDownloader;
	private Downloader m_ResultDownloader;
	/// <summary>
	/// Filled only when a result response carries item_sum_up; Reset does not replace it.
	/// </summary>
	private ProductInfo m_BaseProduct = new ProductInfo();
	private ProductInfo m_Product = new ProductInfo();
	private STEP m_step = STEP.IDLE;
	/// <summary>
	/// Counts finished ad downloads, successful or not; reaching exactly 2 means both the preface
	/// and the result picture have reported.
	/// </summary>
	private int m_iDownloadDoneNum = 0;
	private bool m_bDownloadDone = false;


	public RouletteData ()
	{
	}

	public bool HasData()
	{
		// True once either kind of data has been parsed, and false again after Reset.
		return m_step == STEP.INIT || m_step == STEP.RESULT;
	}

	public bool IsInit()
	{
		return m_step == STEP.INIT;
	}

	public bool IsResult()
	{
		return m_step == STEP.RESULT;
	}

	public bool IsDownloadDone()
	{
		return m_bDownloadDone;
	}

	/// <summary>
	/// 得到base 带廣告用
	/// </summary>
	/// <returns>The product.</returns>
	public ProductInfo GetBaseProduct()
	{
		return m_BaseProduct;
	}

	public ProductInfo GetProduct()
	{
		return m_Product;
	}

	public override string ToString ()
	{
		return string.Format ("BaseProduct:{0} \nProduct:{1} \nstep:{2} \n", m_BaseProduct.ToString (), m_Product.ToString (), m_step);
	}

	public void Reset()
	{
		m_ArgsList.Clear();
		// Chained assignment clears the URL and the file name derived from it together.
		m_sAdPrefacePicUrl = m_sPrefaceFileName = string.Empty;
		m_sAdResultPicUrl = m_sResultFileName = string.Empty;
		m_iHitIndex = 0;
		m_iDownloadDoneNum = 0;
		m_fMaxRate = 0;
		m_iWheelLayout = -1;
		// A fresh ProductInfo keeps the previous offer's price and local currency from carrying
		// over.
		m_Product = new ProductInfo ();
		m_step = STEP.IDLE;
		m_bDownloadDone = false;
		m_PrefaceDownloader = m_ResultDownloader = null;
	}

	public void SetRouletteInitData(JSON dataJS)
	{
		if (dataJS == null) 
		{
			return;
		}

		// Only lucky_wheel and silver_lucky_wheel are accepted; any other event returns with the
		// state and step unchanged.
		if (! dataJS.ToString ("event").Equals ("lucky_wheel") && 
		        ! dataJS.ToString ("event").Equals (ProductInfo.EventKind.silver_lucky_wheel.ToString ())) {
			return;
		} 

		// Ad pictures are optional; without them the previous textures and download flag stay as
		// they were.
		if (dataJS.fields.ContainsKey ("ad_pic_url")) 
		{
			HandleADPic(dataJS.ToJSON ("ad_pic_url"));
		}
			
		HandleWheelMap (dataJS.ToArray<JSON> ("wheel_map"));
		m_fMaxRate = dataJS.ToFloat ("max_rate");

		if (dataJS.fields.ContainsKey ("wheel_layout")) 
		{
			m_iWheelLayout = dataJS.ToInt ("wheel_layout");
		} 
		else 
		{
			m_iWheelLayout = -1;
		}

		m_Product.m_sProductID = dataJS.ToString ("product_id");
		m_Product.m_sPayID = dataJS.ToString ("pay_id");
		m_Product.m_sFlashSaleID = dataJS.ToString ("flash_sale_id");
		m_Product.m_sCurrencyName = dataJS.ToString ("currency_id");
		m_Product.m_dPrice = dataJS.ToDouble ("price");
		m_Product.m_bIsLuckyWheel = true;
		m_Product.m_EventType = BuyCtrl.Instance.ParserEventType (dataJS.ToString ("event"));

		// The silver wheel takes coins and VIP points from total_item, and every other event takes
		// them from base_item.
		if (m_Product.m_EventType == ProductInfo.EventKind.silver_lucky_wheel)
		{
			JSON total_item_JS = dataJS.ToJSON ("total_item");
			m_Product.m_dBaseCoins = total_item_JS.ToDouble ("coin");
			m_Product.m_iBaseVP = total_item_JS.ToInt ("vip_point");
		} 
		else
		{
			JSON base_item_JS = dataJS.ToJSON ("base_item");
			m_Product.m_dBaseCoins = base_item_JS.ToDouble ("coin");
			m_Product.m_iBaseVP = base_item_JS.ToInt ("vip_point");
		}

		//db stroe local price
		JSON productInfo = BuyCtrl.Instance.GetLocalPriceProductInfo (m_Product.m_sPayID);

		// When a local price is stored for this pay id it fills the local amount and currency;
		// otherwise those fields keep their current values.
		if (productInfo != null)
		{
			m_Product.m_dLocalPrice = productInfo.ToDouble ("local_amount");
			m_Product.m_sLocalCurrencyName = productInfo.ToString ("local_currency");
		}

		Debug.LogError ("SetRouletteInitData m_Product: "+m_Product.ToString ());

		// The step is set last, after all product fields above have been filled.
		m_step = STEP.INIT;

		Debug.LogError ("SetRouletteInitData - end");
	}

	public bool SetRouletteResultPiggyData (JSON dataJS)
	{
		if (dataJS == null) {
			return false;
		}

		string event_ = dataJS.ToString ("event");
		// Only piggy_bank_wheel and activity_mission_wheel are handled; false tells the caller
		// that nothing was parsed.
		if (!event_.Equals ("piggy_bank_wheel") && !event_.Equals("activity_mission_wheel"))
		{
			return false;
		}

		if (dataJS.fields.ContainsKey ("ad_pic_url")) 
		{
			HandleADPic(dataJS.ToJSON ("ad_pic_url"));
		}

		JSON[] product_content = dataJS.ToArray<JSON> ("product_content");
		JSON content = new JSON ();

		// Only the first entry of product_content is used. An empty array logs an error and
		// parsing continues against an empty JSON object instead of returning false.
		if ( product_content.Length > 0 ) {
			content = product_content [0];
		} else {
			Debug.LogError ("SetRouletteResultPiggyData List Error");
		}

		HandleWheelMap (content.ToArray<JSON> ("wheel_map"));
		m_fMaxRate = content.ToFloat("max_rate");

		JSON base_item_JS = content.ToJSON ("base_item");
		m_Product.m_dBaseCoins = base_item_JS.ToDouble ("coin");

		m_Product.m_sProductID = content.ToString ("product_id");
		m_Product.m_sPayID = content.ToString ("pay_id");
		m_Product.m_sFlashSaleID = content.ToString ("flash_sale_id");
		m_Product.m_sCurrencyName = content.ToString ("currency_id");
		m_Product.m_dPrice = content.ToDouble ("price");
		// VIP points from this payload go to m_iTotalVP rather than m_iBaseVP.
		m_Product.m_iTotalVP = content.ToInt ("vip_point");
		m_Product.m_bIsLuckyWheel = true;

		// The event kind is set from the string directly, not through ParserEventType.
		if (event_.Equals ("piggy_bank_wheel")) {
			m_Product.m_EventType = ProductInfo.EventKind.piggy_bank_wheel;
		} else if (event_.Equals ("activity_mission_wheel")) {
			m_Product.m_EventType = ProductInfo.EventKind.activity_mission_wheel;
		}


		//db stroe local price
		JSON productInfo = BuyCtrl.Instance.GetLocalPriceProductInfo (m_Product.m_sPayID);

		if (productInfo != null)
		{
			m_Product.m_dLocalPrice = productInfo.ToDouble ("local_amount");
			m_Product.m_sLocalCurrencyName = productInfo.ToString ("local_currency");
		}

		m_step = STEP.INIT;
		return true;
	}

	public void SetRouletteResultPiggyDataResoult(JSON dataJS)
	{
		if (dataJS == null) {
			return;
		}

		bool is_piggy = true;
		JSON game = dataJS.ToJSON ("game");
		// The result sits under game; the piggy-bank entry is tried first, and the
		// activity-mission entry is used when it is missing or empty, with is_piggy recording the
		// choice.
		JSON responseJS = game.ToJSON ("piggy_bank_wheel");

		if (responseJS == null || responseJS.fields.Count == 0)
		{
			responseJS = game.ToJSON ("activity_mission_wheel");
			is_piggy = false;
		}

		// Without hit_index the response is ignored and no field changes.
		if (!responseJS.fields.ContainsKey ("hit_index"))
		{
			return;
		}

		// Ad pictures are reloaded only when setup data has already moved the step out of IDLE.
		if (m_step != STEP.IDLE && responseJS.fields.ContainsKey ("ad_pic_url"))
		{
			HandleADPic(responseJS.ToJSON ("ad_pic_url"));
		}

		HandleWheelMap (responseJS.ToArray<JSON> ("wheel_map"));
		m_fMaxRate = responseJS.ToFloat("max_rate");
		m_iHitIndex = responseJS.ToInt("hit_index");

		// With item_sum_up, the summed totals go to m_Product and the top-level base_item goes to
		// m_BaseProduct; otherwise the response's own base_item fills m_Product.
		if (responseJS.fields.ContainsKey ("item_sum_up")) {
			JSON item_sum_up_JS = responseJS.ToJSON ("item_sum_up");
			m_Product.m_dBaseCoins = item_sum_up_JS.ToDouble ("coin");
			m_Product.m_iBaseVP = item_sum_up_JS.ToInt ("vip_point");

			JSON base_item_JS = dataJS.ToJSON ("base_item");
			m_BaseProduct.m_dBaseCoins = base_item_JS.ToDouble ("coin");
			m_BaseProduct.m_iBaseVP = base_item_JS.ToInt ("vip_point");
		} else {
			JSON base_item_JS = responseJS.ToJSON ("base_item");
			m_Product.m_dBaseCoins = base_item_JS.ToDouble ("coin");
			m_Product.m_iBaseVP = base_item_JS.ToInt ("vip_point");
		}

		// Product id, flash sale id and currency come from the top level, the pay id from
		// commit_data, and the price from the nested response.
		m_Product.m_sProductID = dataJS.ToString ("product_id");
		m_Product.m_sPayID = dataJS.ToJSON ("commit_data").ToString ("pay_id");
		m_Product.m_sFlashSaleID = dataJS.ToString ("flash_sale_id");
		m_Product.m_sCurrencyName = dataJS.ToString ("currency_id");
		m_Product.m_dPrice = responseJS.ToDouble ("price");
		m_Product.m_bIsLuckyWheel = true;
		m_Product.m_EventType = (is_piggy == true) ? 
			ProductInfo.EventKind.piggy_bank_wheel : ProductInfo.EventKind.activity_mission_wheel;

		//db stroe local price
		JSON productInfo = BuyCtrl.Instance.GetLocalPriceProductInfo (m_Product.m_sPayID);
		if (productInfo != null)
		{
			m_Product.m_dLocalPrice = productInfo.ToDouble ("local_amount");
			m_Product.m_sLocalCurrencyName = productInfo.ToString ("local_currency");
		}

		m_step = STEP.RESULT;
	}

	public void SetRouletteResultData(JSON dataJS)
	{
		if (dataJS == null) 
		{
			return;
		}

		// A payload without hit_index is treated as having no result and leaves everything
		// unchanged.
		if (!dataJS.fields.ContainsKey ("hit_index"))
		{
			return;
		}

		if (m_step != STEP.IDLE && dataJS.fields.ContainsKey ("ad_pic_url"))
		{
			HandleADPic(dataJS.ToJSON ("ad_pic_url"));
		}

		HandleWheelMap (dataJS.ToArray<JSON> ("wheel_map"));
		m_fMaxRate = dataJS.ToFloat("max_rate");
		m_iHitIndex = dataJS.ToInt("hit_index");

		if (dataJS.fields.ContainsKey ("wheel_layout")) 
		{
			m_iWheelLayout = dataJS.ToInt ("wheel_layout");
		} 
		else 
		{
			m_iWheelLayout = -1;
		}

		// In this payload both base_item and item_sum_up are read from the same top-level object.
		if (dataJS.fields.ContainsKey ("item_sum_up")) {
			JSON base_item_JS = dataJS.ToJSON ("base_item");
			JSON item_sum_up_JS = dataJS.ToJSON ("item_sum_up");
			m_Product.m_dBaseCoins = item_sum_up_JS.ToDouble ("coin");
			m_Product.m_iBaseVP = item_sum_up_JS.ToInt ("vip_point");

			m_BaseProduct.m_dBaseCoins = base_item_JS.ToDouble ("coin");
			m_BaseProduct.m_iBaseVP = base_item_JS.ToInt ("vip_point");
		} else {
			JSON base_item_JS = dataJS.ToJSON ("base_item");
			m_Product.m_dBaseCoins = base_item_JS.ToDouble ("coin");
			m_Product.m_iBaseVP = base_item_JS.ToInt ("vip_point");
		}

		m_Product.m_sProductID = dataJS.ToString ("product_id");
		m_Product.m_sPayID = dataJS.ToString ("pay_id");
		m_Product.m_sFlashSaleID = dataJS.ToString ("flash_sale_id");
		m_Product.m_sCurrencyName = dataJS.ToString ("currency_id");
		m_Product.m_dPrice = dataJS.ToDouble ("price");
		m_Product.m_bIsLuckyWheel = true;
		m_Product.m_EventType = BuyCtrl.Instance.ParserEventType (dataJS.ToString ("event"));

		//db stroe local price
		JSON productInfo = BuyCtrl.Instance.GetLocalPriceProductInfo (m_Product.m_sPayID);

		if (productInfo != null)
		{
			m_Product.m_dLocalPrice = productInfo.ToDouble ("local_amount");
			m_Product.m_sLocalCurrencyName = productInfo.ToString ("local_currency");
		}
			
		m_step = STEP.RESULT;
	}

	private void HandleWheelMap (JSON[] wheelJS)
	{
		// Each entry adds its rate and color; existing entries are kept, so a second call without
		// Reset doubles the list.
		for (int i = 0; i < wheelJS.Length; i++) 
		{
			float rate = wheelJS [i].ToFloat ("rate");
			string color = wheelJS [i].ToString ("color");

			m_ArgsList.Add (new RouletteArgs(rate, color));
		}
	}

	private void HandleADPic(JSON adPicJS)
	{
		// Both preface and result keys are required; if either is missing, the earlier URLs,
		// textures and download state are kept.
		if (adPicJS == null || !adPicJS.fields.ContainsKey("preface") || !adPicJS.fields.ContainsKey("result")) 
		{
			return;
		}

		// Zeroing the counter before starting both jobs makes the pair count again from 0 toward
		// 2.
		m_iDownloadDoneNum = 0;
		m_sAdPrefacePicUrl = adPicJS.ToString("preface");
		// The file name is the text after the last slash, so "a/b/c.png" gives "c.png"; with no
		// slash, LastIndexOf returns -1 and the whole URL is kept.
		m_sPrefaceFileName = m_sAdPrefacePicUrl.Substring(m_sAdPrefacePicUrl.LastIndexOf("/")+1);
		Debug.LogError ("m_sPrefaceFileName: "+m_sPrefaceFileName);

		m_sAdResultPicUrl = adPicJS.ToString("result");
		m_sResultFileName = m_sAdResultPicUrl.Substring(m_sAdResultPicUrl.LastIndexOf("/")+1);
		Debug.LogError ("m_sResultFileName: "+m_sResultFileName);

		DownloadADPrefacePic (m_sAdPrefacePicUrl, m_sPrefaceFileName);
		DownloadADResultPic (m_sAdResultPicUrl, m_sResultFileName);

	}

	private void DownloadADPrefacePic(string sAdPicUrl, string sFileName)
	{
		// Cleared here so that IsDownloadDone stays false until the new pair has reported.
		m_bDownloadDone = false;

		string sLocalPath = Downloader.GetLocalPath (Downloader.FileType.ADPic, sFileName);

		// If the picture is already saved at the local path, the download is pointed at the local
		// URL so it loads from disk.
		if (System.IO.File.Exists (sLocalPath)) 
		{
			sAdPicUrl = Downloader.GetLocalURL (Downloader.FileType.ADPic, sFileName);
		}
			
		Debug.LogError ("sAdPicUrl: "+sAdPicUrl);

		// Cleared so readers do not show the previous offer's picture while the new one loads.
		m_PrefaceTexture =null;
		m_PrefaceDownloader = new Downloader(sAdPicUrl,
			this.PrefaceTextureHandler, Downloader.FileType.ADPic, sFileName, 
			this.TextureFailHandler,string.Empty, 1);
		m_PrefaceDownloader.Start(0);
	}

	private void DownloadADResultPic(string sAdPicUrl, string sFileName)
	{
		m_bDownloadDone = false;

		string sLocalPath = Downloader.GetLocalPath (Downloader.FileType.ADPic, sFileName);

		if (System.IO.File.Exists (sLocalPath)) 
		{
			sAdPicUrl = Downloader.GetLocalURL (Downloader.FileType.ADPic, sFileName);
		}
			
		Debug.LogError ("sAdPicUrl: "+sAdPicUrl);

		m_ResultTexture = null;
		m_ResultDownloader = new Downloader(sAdPicUrl,
			this.ResultTextureHandler, Downloader.FileType.ADPic, sFileName, 
			this.TextureFailHandler, string.Empty, 1);
		m_ResultDownloader.Start(0);
	}

	private bool PrefaceTextureHandler(WWW www, string sTag = "", Downloader.BoolDataHandlerDelegate downloadFialFun = null)
	{
		Debug.LogError ("PrefaceTextureHandler");
		if (www.texture != null) 
		{
			// Saving under the file name lets the next call to DownloadADPrefacePic find the
			// picture locally.
			DragonCtrl.SavePicData (www, m_sAdPrefacePicUrl, m_sPrefaceFileName);

			m_PrefaceTexture = www.texture;
			// The counter advances on both the success and the null-texture branch, so a bad
			// picture still lets m_bDownloadDone become true.
			m_iDownloadDoneNum++;
			if (m_iDownloadDoneNum == 2) {
				m_bDownloadDone = true;
			}
			return true;
		} else {
			m_PrefaceTexture = null;
			m_iDownloadDoneNum++;
			if (m_iDownloadDoneNum == 2) {
				m_bDownloadDone = true;
			}
			return false;
		}
	}

	/// <summary>
	/// Same as the preface handler, but it saves and stores the result picture.
	/// </summary>
	private bool ResultTextureHandler(WWW www, string sTag = "", Downloader.BoolDataHandlerDelegate downloadFialFun = null)
	{
		Debug.LogError ("TextureHandler");
		if (www.texture != null) 
		{
			DragonCtrl.SavePicData (www, m_sAdResultPicUrl, m_sResultFileName);

			m_ResultTexture = www.texture;
			m_iDownloadDoneNum++;
			if (m_iDownloadDoneNum == 2) {
				m_bDownloadDone = true;
			}
			return true;
		} else {
			m_ResultTexture = null;
			m_iDownloadDoneNum++;
			if (m_iDownloadDoneNum == 2) {
				m_bDownloadDone = true;
			}
			return false;
		}
	}

	/// <summary>
	/// Shared by both downloads; each failure counts toward the same total of 2 as a finished
	/// texture.
	/// </summary>
	private bool TextureFailHandler()
	{
		Debug.LogError ("TextureFailHandler");
		m_iDownloadDoneNum++;
		if (m_iDownloadDoneNum == 2) {
			m_bDownloadDone = true;
		}
		return false;
	}

}
