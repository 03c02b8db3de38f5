using UnityEngine;
using UnityEngine.Networking;
using System.Collections;
using System.Collections.Generic;

namespace ScratchLottory
{
	/// <summary>
	/// One past card issue: shows price, launch date, sold count and artwork, and on click loads
	/// and lists that winners.
	/// </summary>
	public class SLLuckyWinnersWindow : MonoBehaviour
	{
		public MultLangBehaviour m_MultLang;
		public UIScrollView m_LuckyListScrollView;
		public UIGrid 		m_LuckyListGrid;
		public GameObject	m_OwnItemGobj;
		public GameObject	m_OtherItemGobj;
		public UISprite     m_BackgroundSprite;
		public UILabel		m_CardIDLabel;
		public NGUISpriteChange[] m_MutLanCoinSpriteAry;

		[Header ("ItemScrollView")]
		public UIPanel m_ItemScrollViewPanel;
		public UIScrollView m_itemScrollView;

		[Header ("Load圖Texture")]
		public UITexture m_NameTexture;
		public UITexture m_CoverTexture;
		public UITexture m_BackgroundTexture;


		private bool m_bListIsLoad = false;

		private HonorWindowItem[] m_LuckyWindowItem = new HonorWindowItem[0];
		private SLLuckyWinnersWindowCtrl m_LuckyWindowCtrl;

		private WindowItemScrollViewParameter m_ItemScrollViewParameter = new WindowItemScrollViewParameter();

		/// <summary>
		/// Remembers the item panel's position, clip offset and scroll enable state from the first
		/// open so later opens can restore them.
		/// </summary>
		public class WindowItemScrollViewParameter
		{
			private Vector2 m_OffsetV2 = Vector2.zero;
			private Vector3 m_TransformV3 = Vector3.zero;
			private bool m_bInitial = false;
			private bool m_bEnable = false;

			public Vector2 Offsetv2
			{
				get{ return m_OffsetV2;}
				set{ m_OffsetV2 = value;}
			}

			public Vector3 Trasnformv3
			{
				get{ return m_TransformV3;}
				set{ m_TransformV3 = value;}
			}

			public bool ScrollViewEnable
			{
				get{ return m_bEnable;}
				set{ m_bEnable = value;}
			}

			public bool Init
			{
				get{ return m_bInitial;}
				set{ m_bInitial = value;}
			}
		}

		private Coroutine m_CreateWinnersCo = null;
		private const double c_OneM = 1000000;
		private const double c_OneK = 1000;
		#region grand card
		//整個官方都是用String去塞json，沒辦法，只好配合
		private string m_strCardID = string.Empty;
		#endregion
		#region public functions

		public void SetData(JSON JsonWindowData, SLLuckyWinnersWindowCtrl _LuckyWindowCtrl)
		{
			m_LuckyWindowCtrl = _LuckyWindowCtrl;

			// Grand prize goes through the shared coin-unit formatter; gem prices below are shown
			// as plain grouped numbers instead.
			m_MultLang.SetLabelStringFormat("grand_coin", new string[]{BaseFunc.TransformCoinUnit(JsonWindowData.ToDouble("grand_coin"))});
				
			JSON PriceJson = JsonWindowData.ToJSON("price");
			// A positive coin price wins; otherwise the price is shown in gems and the currency
			// sprite switches to gems.
			if (PriceJson.ToDouble("coin") > 0)
			{
				m_MultLang.SetLabelStringFormat("card_price", new string[]{BaseFunc.TransformCoinUnit(PriceJson.ToDouble("coin"))});
				ChangeCoinSprite((int)Currency_Type.Coins);
			}
			else
			{
				m_MultLang.SetLabelStringFormat("card_price", new string[]{PriceJson.ToDouble("gem").ToString("N0")});
				ChangeCoinSprite((int)Currency_Type.GEMs);
			}

			// The launch time arrives as a Unix timestamp and is shown as yyyy/MM/dd.
			double TimeStamp = JsonWindowData.ToDouble("lunched_time");
			System.DateTime lunchedTime = BaseFunc.UnixTimeStampToDateTime (TimeStamp);
			m_MultLang.SetLabelStringFormat("date", new string[]{string.Format("{0:yyyy/MM/dd}", lunchedTime)});
				
			m_MultLang.SetLabelStringFormat("sold_num", new string[]{JsonWindowData.ToDouble("lunched_card_num").ToString("N0")});
			#region grand card
			m_strCardID = JsonWindowData.ToString("card_id");
			m_CardIDLabel.text = m_strCardID;
			#endregion
			ChangeTexture(JsonWindowData);

		}

		/// <summary>
		/// Starts three separate downloads, each with 3 as its last argument; they may finish in
		/// any order and each callback fills only its own texture.
		/// </summary>
		public void ChangeTexture(JSON PicJson)
		{
			DownloadTextureData.OnLoadTextureFinish FinishFunc = new DownloadTextureData.OnLoadTextureFinish(DownloadTextureCallBackFunc);

			string LogoPicURI = PicJson.ToString("logo_pic");
			string BgPicURI = PicJson.ToString("background_pic");
			string CoverPicURI = PicJson.ToString("cover_pic");

			DownloadTextureData DataLog = new DownloadTextureData(LogoPicURI, SLTextureType.LOGO, FinishFunc, 3);
			StartCoroutine(SLCtrl.Instance.LoadTextureByNetURL(DataLog));

			DataLog = new DownloadTextureData(BgPicURI, SLTextureType.BACKGROUND, FinishFunc, 3);
			StartCoroutine(SLCtrl.Instance.LoadTextureByNetURL(DataLog));

			DataLog = new DownloadTextureData(CoverPicURI, SLTextureType.COVER, FinishFunc, 3);
			StartCoroutine(SLCtrl.Instance.LoadTextureByNetURL(DataLog));
		}

		void DownloadTextureCallBackFunc(bool _isSuccess, DownloadTextureData _Data)
		{
			// On a failed download the texture keeps whatever it showed before.
			if (!_isSuccess)
				return;

			switch (_Data.m_TextureType)
			{
				case SLTextureType.BACKGROUND:
					// Uses the ready texture when present, otherwise reads it from the request's
					// texture download handler.
					m_BackgroundTexture.mainTexture = _Data.m_Texture != null? _Data.m_Texture : ((DownloadHandlerTexture)_Data.m_Req.downloadHandler).texture;
					break;
				case SLTextureType.COVER:
					m_CoverTexture.mainTexture = _Data.m_Texture != null? _Data.m_Texture : ((DownloadHandlerTexture)_Data.m_Req.downloadHandler).texture;
					break;
				case SLTextureType.LOGO:
					m_NameTexture.mainTexture = _Data.m_Texture != null? _Data.m_Texture : ((DownloadHandlerTexture)_Data.m_Req.downloadHandler).texture;
					break;
			}
		}

		#endregion

		#region BTN function

		public void LuckyWindowBtn()
		{
			// Deselects whichever window was open before, then subscribes this one so the next
			// click closes it.
			if (m_LuckyWindowCtrl.m_SelectWindowCallBack != null)
			{
				m_LuckyWindowCtrl.m_SelectWindowCallBack();
			}
			m_BackgroundSprite.spriteName = "SL_JPWinner_Bg_01_1";
			m_LuckyWindowCtrl.m_SelectWindowCallBack += ClickLuckyWindowCallBack;
			m_LuckyWindowCtrl.LoadingScreen(true);

			// Restores the saved panel position so a reopened list starts at the top instead of
			// where it was scrolled.
			if (m_ItemScrollViewParameter.Init)
			{
				ScrollViewReSet();
			}

			// The winner list is requested only once per window; later opens just reshow the items
			// already built.
			if (!m_bListIsLoad)
			{
				m_bListIsLoad = true;
				SLCtrl.Instance.OnGetSLCardWinnerListCallBack += LuckyWindowCallBack;
				SLCtrl.Instance.SendGetSLCardWinnerList(m_strCardID);

				// Saved here, before any scrolling, so these values are the list's starting
				// position.
				m_ItemScrollViewParameter.Init = true;
				m_ItemScrollViewParameter.Trasnformv3 = m_ItemScrollViewPanel.transform.localPosition;
				m_ItemScrollViewParameter.Offsetv2 = m_ItemScrollViewPanel.clipOffset;
			}
			else
			{
				OnOffWindowList(true);
				m_LuckyWindowCtrl.LoadingScreen(false);
			}

			
		}

		public void ClickLuckyWindowCallBack()
		{
			m_LuckyWindowCtrl.m_SelectWindowCallBack -= ClickLuckyWindowCallBack;
			// The SpringPanel must be turned off or it keeps pulling the panel toward centre after
			// close.
			SpringPanel m_itemSPanel = m_ItemScrollViewPanel.gameObject.GetComponent<SpringPanel> ();//必須要關掉彈簧 不然panel有圓底圖要置中
			if (m_itemSPanel != null) {
				m_itemSPanel.enabled = false;
			}

			m_BackgroundSprite.spriteName = "SL_JPWinner_Bg_01";
			OnOffWindowList(false);
		}

		public void LuckyWindowCallBack(JSON WinnerJson)
		{
			// Unsubscribes before building so a later response for another window does not rebuild
			// this one.
			SLCtrl.Instance.OnGetSLCardWinnerListCallBack -= LuckyWindowCallBack;
			CreateWinners(WinnerJson);
		}

		#endregion

		#region create winner function

		private void CreateWinners(JSON WinnerJson)
		{
			JSON DataJson = WinnerJson.ToJSON ("data");
			// Stops an earlier build still running so two coroutines never fill the item array at
			// once.
			if (m_CreateWinnersCo != null)
			{
				StopCoroutine(m_CreateWinnersCo);
			}
			m_CreateWinnersCo = StartCoroutine (CreateWinnersCo (DataJson));
		}

		IEnumerator CreateWinnersCo(JSON _WinnerData)
		{
			JSON[] WinnerJsonAry = _WinnerData.ToArray<JSON>("winner_list");

			// Up to 9 winners fit without scrolling, so the scroll view is disabled for them.
			if (WinnerJsonAry.Length <= 9)
			{
				
				m_LuckyListScrollView.enabled = false;
				m_ItemScrollViewParameter.ScrollViewEnable = false;
			}
			else
			{
				m_LuckyListScrollView.enabled = true;
				m_ItemScrollViewParameter.ScrollViewEnable = true;
			}
				

			m_LuckyWindowItem = new HonorWindowItem[WinnerJsonAry.Length];
			List<int>iTopPlayerList = new List<int>();
			for(int i=0; i<WinnerJsonAry.Length; i++)
			{	
				GameObject TempGobj;
				// Rows whose user id matches the local player use the own-item prefab and are
				// remembered for moving to the top.
				if (WinnerJsonAry[i].ToString("user_id") == UserData.Instance.m_sArkID)
				{
					TempGobj = GameObject.Instantiate(m_OwnItemGobj);
					iTopPlayerList.Add (i);
				}
				else
					TempGobj = GameObject.Instantiate(m_OtherItemGobj);
				TempGobj.transform.parent = m_LuckyListScrollView.gameObject.transform;
				TempGobj.transform.localScale = Vector3.one;
				TempGobj.transform.localPosition = Vector3.zero;
				TempGobj.SetActive(true);
				m_LuckyWindowItem[i] = TempGobj.GetComponent<HonorWindowItem>();
				m_LuckyWindowItem[i].StartSet (WinnerJsonAry[i]);
				// Spreads creation over frames, one item each, to avoid a hitch on long lists.
				yield return new WaitForEndOfFrame ();
			}

			// Walking backwards while moving each to index 0 leaves the player's rows first in
			// their original order, e.g. indices 2 and 5 end as 2, 5.
			for(int i=iTopPlayerList.Count-1; i>=0; i--)
			{
				m_LuckyWindowItem [iTopPlayerList [i]].transform.SetSiblingIndex (0);
			}

			// Repositioning after the sibling moves makes the grid lay out the new order.
			m_LuckyListGrid.Reposition();
			m_LuckyWindowCtrl.LoadingScreen(false);

		}

		#endregion

		#region private function

		private void OnOffWindowList(bool bActive)
		{
			for(int i=0; i<m_LuckyWindowItem.Length; i++)
			{
				m_LuckyWindowItem[i].gameObject.SetActive(bActive);
			}
		}

		private void ScrollViewReSet()
		{
			m_ItemScrollViewPanel.transform.localPosition = m_ItemScrollViewParameter.Trasnformv3;
			m_ItemScrollViewPanel.clipOffset = m_ItemScrollViewParameter.Offsetv2;
			m_itemScrollView.enabled = m_ItemScrollViewParameter.ScrollViewEnable;
		}

		private void ChangeCoinSprite(int iSpriteIndex)
		{
			for(int i=0; i<m_MutLanCoinSpriteAry.Length; i++)
			{
				// Only active sprites are switched; inactive ones keep their current currency
				// icon.
				if (m_MutLanCoinSpriteAry[i].gameObject.activeInHierarchy)
				{
					m_MutLanCoinSpriteAry[i].ChangeSprite(iSpriteIndex);
				}
			}		
		}
		private void Clean()
		{
			for(int i=0; i<m_LuckyWindowItem.Length; i++)
			{
				GameObject.Destroy(m_LuckyWindowItem[i].gameObject);
			}
			m_LuckyWindowItem = new HonorWindowItem[0];
		}

		#endregion

		#region Destroy

		void OnDestroy()
		{
			if (m_CreateWinnersCo != null)
			{
				StopCoroutine (m_CreateWinnersCo);
				m_CreateWinnersCo = null;
			}
			m_LuckyWindowCtrl = null;
			Clean();
			SLCtrl.Instance.OnGetSLCardWinnerListCallBack -= LuckyWindowCallBack;
		}
		#endregion
	}
}
