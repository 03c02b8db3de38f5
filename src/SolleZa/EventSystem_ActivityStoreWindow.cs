/*
 * Drives the activity store event page. Root or ResetUI hand server JSON to an
 * EventSystem_ActivityStoreCtrl, which parses it. A SetUI coroutine then fills the coin counter,
 * banner, countdown timers and product list, one frame apart. Product entries are instantiated
 * from a template one at a time, and each sends its buy and explanation clicks back here. A
 * purchase is first checked against the player's VIP level, then sent through the controller, and
 * its reply arrives in OnBuyProductCallback, which updates balances, plays fly effects and
 * notifies the waiting entry. Timer expiry, a VIP upgrade or some pop-ups call RefreshAll, whose
 * data lands in OnGetStorePageData and reruns SetUI.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;


namespace SolleZa
{
	public class EventSystem_ActivityStoreWindow : EventSystemPageBase
	{
        /// <summary>
        /// Created in Init during Root; registration and every later callback use it, so Root has
        /// to run before ResetUI or any timer or buy path.
        /// </summary>
        private EventSystem_ActivityStoreCtrl	m_Ctrl	= null;

        /// <summary>
        /// Shared yield instructions, reused so each yield does not allocate a new object.
        /// </summary>
        private WaitForEndOfFrame               m_Wait  = new WaitForEndOfFrame();											
        /// <summary>
        /// Spacing between product entries as they are created; with 10 products the list takes
        /// about 0.5 seconds to fill.
        /// </summary>
        private WaitForSeconds                  m_WaitS = new WaitForSeconds( 0.05f );

        [SerializeField] private UILabel        m_TotalTimeDebugLabel;

        /// <summary>
        /// Parent for the copy of the bag item template made in InitTempGo.
        /// </summary>
        [SerializeField] private Transform				m_TempGoCreateTf;

        /// <summary>
        /// Loading overlay, shown while a store or buy request is pending and toggled only through
        /// SetLoadingEnable.
        /// </summary>
        [SerializeField] private Transform				m_LoadingTf;

        [SerializeField] private CountDownTimer			m_RefreshCountDownTimer;
        [SerializeField] private CountDownTimer			m_TotalCountDownTimer;
        /// <summary>
        /// Downloaded banner; it and the default banner are swapped so exactly one is enabled.
        /// </summary>
        [SerializeField] private UITexture				m_BannerTexutre;
        [SerializeField] private UITexture				m_DefaultBannerTexutre;
        [SerializeField ] private Transform				m_ProductItemTemp;
        [SerializeField] private Transform				m_ProductItemCreateRoot;
        [SerializeField] private UIScrollView			m_RootScrollView;
		[SerializeField] private UIGrid					m_ItemGrid;

        [SerializeField] private UISprite                                       m_ActivityStoreCoinSprite;
        [SerializeField] private NumberAnimationCurve			                m_ActivityStoreCoin;
        [SerializeField] private TweenScale		                                m_ActivityStoreCoinTweenScale;
        [SerializeField] private UISpriteAnimation		                        m_ActivityStoreCoinSpriteAnimation;
        [SerializeField] private EventSystem_ActivityStoreProductInfoMsg		m_ProductInfoMsg;

        /// <summary>
        /// Coroutine handles are kept so each can be stopped before it is restarted and in Clean.
        /// </summary>
        private Coroutine								m_BannerCor				= null;
        private Coroutine								m_CreateProductItemCor	= null;
        private Coroutine								m_SetUICor = null;

		/// <summary>
		/// One slot per StoreItemDataAry element, filled progressively by SetProductItemCor, so
		/// slots not yet created are null and every loop checks for that.
		/// </summary>
		private EventSystem_ActivityStoreProductItem[]	m_ActivityStoreItemAry	= null;

        /// <summary>
        /// Instance of the "Item" resource, passed to every product entry in InitData; it stays
        /// null if the resource is not found.
        /// </summary>
        private	GameObject								m_BagItemGoTemp			= null;

		/// <summary>
		/// Callback of the entry whose purchase is in flight. It is set in BuyProduct and cleared
		/// after the reply or whenever the list or data is refreshed, so a reply after a rebuild
		/// has no entry to notify.
		/// </summary>
		private Action<EventSystem_ActivityStoreCtrl.BuyProductResultData>		OnBuyProductCallbackToItem;

        public override void Start()
        {
            base.Start();

            // The debug label for total time is hidden at start.
            m_TotalTimeDebugLabel.enabled = false;
        }

        void OnDestroy()
        {
            // Drops controller, timer, VIP and animation handlers so nothing calls into a
            // destroyed window.
            UnregisterAction();
        }

        public override void Clean()
        {
            base.Clean();

            // The banner texture comes from a download, so it is destroyed here and not left
            // behind when the page is cleaned.
            if( m_BannerTexutre.mainTexture != null )
            {
                UnityEngine.Object.Destroy( m_BannerTexutre.mainTexture);
            }

            m_RootScrollView.ResetPosition();

            m_DefaultBannerTexutre.enabled	= true;
            m_BannerTexutre.enabled			= false;

            // Stops any running banner, product and SetUI coroutines so none of them writes to the
            // page after Clean.
            if( m_BannerCor != null )					{ StopCoroutine( m_BannerCor );			m_BannerCor				= null; }
            if( m_CreateProductItemCor != null )		{ StopCoroutine( m_CreateProductItemCor );	m_CreateProductItemCor	= null; }
            if( m_SetUICor != null )		            { StopCoroutine( m_SetUICor );              m_SetUICor	            = null; }
        }

        /// <summary>
        /// Init creates the controller and hooks callbacks, InitTempGo prepares the item template,
        /// then Launch parses and starts SetUI. m_OnSetUIFinish fires right after the coroutine
        /// starts, not after it finishes.
        /// </summary>
        public override void Root(JSON _JsData, EventSystemMessageWindow _EventSystemMessageWindow)
        {
			base.Root( _JsData, _EventSystemMessageWindow );

			Init();
            InitTempGo();
            Launch(_JsData);

            if( m_OnSetUIFinish != null ) { m_OnSetUIFinish(); }
        }

        /// <summary>
        /// Reuses the controller and callbacks made in Root; only the data is reparsed and the UI
        /// rebuilt.
        /// </summary>
        public override void ResetUI(JSON _JsData)
        {
            base.ResetUI(_JsData);

            Launch(_JsData);

            if( m_OnSetUIFinish != null ) { m_OnSetUIFinish(); }
        }

        public override void OnExtraMessage(JSON _JsData)
        {
            base.OnExtraMessage(_JsData);
        }

        private void Init()
        {
			m_Ctrl	= new EventSystem_ActivityStoreCtrl();
            RegisterAction();
        }

        private void InitTempGo()
        {
            GameObject goTemp = BundleCtrl.Instance.GetResObject( "Item" ) as GameObject;
            if( goTemp != null )
            {
                m_BagItemGoTemp	= UnityEngine.Object.Instantiate( goTemp, m_TempGoCreateTf );
            }
        }

        private void RegisterAction()
        {
			// Assigned with = rather than +=, so this window is the only receiver of these
			// controller callbacks.
			m_Ctrl.OnGetStoreItemData				= OnGetStorePageData;
			m_Ctrl.OnBuyProductCallBack				= OnBuyProductCallback;

            // Static event; the matching removal in UnregisterAction keeps it from holding this
            // window after destruction.
            VipUpgradeMessageWindow.s_VIPUpFinishCallback += VipUpGradeCallback;

            m_ActivityStoreCoinSpriteAnimation.m_OnFinish += OnActivityStoreAnimationFinish;
        }

        private void UnregisterAction()
        {
			m_Ctrl.OnGetStoreItemData				= null;
			m_Ctrl.OnBuyProductCallBack				= null;

			// Removes the same handlers SetTimer registers.
			m_RefreshCountDownTimer.CleanCallback( OnRefreshCountDownOverCallback );
			m_TotalCountDownTimer.CleanCallback( OnTotalCountDownOverCallback );

            VipUpgradeMessageWindow.s_VIPUpFinishCallback -= VipUpGradeCallback;
            m_ActivityStoreCoinSpriteAnimation.m_OnFinish -= OnActivityStoreAnimationFinish;
            OnBuyProductCallbackToItem				= null;
        }

		private void SetLoadingEnable( bool _isEnable )
		{
            // Calls SetActive only when the state actually changes.
            if( m_LoadingTf.gameObject.activeInHierarchy != _isEnable )
            {
                m_LoadingTf.gameObject.SetActive( _isEnable );
            }
		}

		private void Launch( JSON _JsData )
		{
			// Parsing comes first so the SetUI run started next reads the new controller fields.
			m_Ctrl.ParserStorePageData( _JsData );


            // Stops an earlier SetUI run so two passes never build the list at the same time.
            if( m_SetUICor != null ) { StopCoroutine( m_SetUICor ); m_SetUICor = null; }

            m_SetUICor = StartCoroutine( SetUI() );

			LogCtrl.Instance.LogPlayerEvent( LogCtrl.EVENT_ID.EVENTPAGE_SHOW_ACTIVITY_STORE_PAGE );
		}

        IEnumerator SetUI()
        {
            SetLoadingEnable( false );

            // A negative total activity time means the event is over; the page and list are
            // cleared and no further steps run.
            if( m_Ctrl.dTotalActivityTime < 0d )
            {
                Clean();
                CleanProductItemList();

                yield break;
            }

            SetActivityStoreCoin( m_Ctrl.dActivityStoreCoin );
            // Each step is followed by a frame wait to spread the work across frames.
            yield return m_Wait;

            SetBanner();
            yield return m_Wait;

            SetTimer();
            yield return m_Wait;

            SetProductItem();
        }

        private void SetTimer()
        {
			// The old handler is removed before the new one is set so repeated SetUI runs do not
			// stack handlers.
			m_RefreshCountDownTimer.CleanCallback( OnRefreshCountDownOverCallback );
            m_RefreshCountDownTimer.SetCountDownTime( m_Ctrl.dRefreshCountdownTime, OnRefreshCountDownOverCallback );
            m_RefreshCountDownTimer.StartCounting();

			m_TotalCountDownTimer.CleanCallback( OnTotalCountDownOverCallback );
            m_TotalCountDownTimer.SetCountDownTime( m_Ctrl.dTotalActivityTime, OnTotalCountDownOverCallback );
            m_TotalCountDownTimer.StartCounting();
        }

        private void SetActivityStoreCoin( double _dValue )
        {
            // Counts the number up to the value and replays the scale tween from the start
            // alongside the sprite animation.
            m_ActivityStoreCoin.Play( _dValue );
            m_ActivityStoreCoinTweenScale.ResetToBeginning( true );
            m_ActivityStoreCoinTweenScale.PlayForward();
            m_ActivityStoreCoinSpriteAnimation.Play();
        }

        private void OnActivityStoreAnimationFinish()
        {
            // Puts the static coin sprite back once the sprite animation ends.
            m_ActivityStoreCoinSprite.spriteName = "ActivityStore_Coin";
        }

        private void RefreshAll()
        {
            // Drops any pending entry callback because the list will be rebuilt from the new data.
            OnBuyProductCallbackToItem = null;
            m_Ctrl.SendGetStroeItemData();
            SetLoadingEnable( true );
        }

        public void ClickAboutBtn()
        {
            string sUrl = ArgsCtrl.Instance.GetAboutActivityStoreUrl( LanguageCtrl.Instance._LanguageType.ToString() );
            GameObject goMessage = PopUpMessageCtrl.ShowToolPanelPopUpMessage( PopUpMessageCtrl.ToolPanelType.NEWS_MESSAGE, null, true );
            goMessage.GetComponentInChildren<NewsWeb>().OpenWebView( sUrl, false );
        }

		private void SetBanner()
		{
            // Stops an earlier download so an older banner cannot overwrite a newer one.
            if( m_BannerCor != null ) { StopCoroutine( m_BannerCor ); m_BannerCor = null; }

			// An empty URL leaves the default banner showing.
			if( !string.IsNullOrEmpty( m_Ctrl.sBannerUrl ) )
			{
				m_BannerCor	= StartCoroutine( SetBannerTexture( m_Ctrl.sBannerUrl ) );
			}
		}

		private IEnumerator SetBannerTexture( string _sUrl )
		{
			WWW _www = new WWW( _sUrl );
			yield return _www;

			// On a download error the default banner stays enabled; in both cases the request is
			// disposed afterward.
			if( _www.error != null )
			{
                Debug.Log( "[event] mystery store " + _www.error );
			}
			else
			{
				m_BannerTexutre.mainTexture = _www.texture;

				m_BannerTexutre.enabled			= true;
				m_DefaultBannerTexutre.enabled	= false;
			}

			_www.Dispose();
			_www = null;
		}

		private void SetProductItem()
		{
			// Stops a partly finished build, then destroys the old entries before starting a new
			// build.
			if( m_CreateProductItemCor != null ) { StopCoroutine( m_CreateProductItemCor ); m_CreateProductItemCor = null; }

			CleanProductItemList();

			m_CreateProductItemCor	= StartCoroutine( SetProductItemCor() );
		}

		private IEnumerator SetProductItemCor()
		{
            // Destroy runs at the end of the frame, so this wait lets the old entries disappear
            // before new ones are added to the grid.
            yield return m_Wait;

            m_ActivityStoreItemAry	= null;

			if( m_Ctrl.StoreItemDataAry != null )
			{
				m_ActivityStoreItemAry	= new EventSystem_ActivityStoreProductItem[ m_Ctrl.StoreItemDataAry.Length ];

				// Buying is allowed only while the refresh countdown is above zero; a value of 0
				// creates every entry with its buy button disabled.
				bool _isProductCanBuy	= m_Ctrl.dRefreshCountdownTime > 0;

				for( int i = 0 ; i < m_Ctrl.StoreItemDataAry.Length ; i++ )
				{
					EventSystem_ActivityStoreProductItem _Item = Instantiate( m_ProductItemTemp.gameObject, m_ProductItemCreateRoot ).GetComponent<EventSystem_ActivityStoreProductItem>();
					_Item.InitData( m_Ctrl.StoreItemDataAry[ i ], m_BagItemGoTemp );
					_Item.SetBuyBtnEnableBecauseTime( _isProductCanBuy );
					_Item.SetPlayerActivityCoinValue( m_Ctrl.dActivityStoreCoin );
					_Item.OnBuyAction		= BuyProduct;
					_Item.OnExplanationAction = OpenExplanationWindow;

					m_ActivityStoreItemAry[ i ]	= _Item;

					// The grid is repositioned after each entry so the list grows visibly while it
					// is built.
					m_ItemGrid.Reposition();
			        yield return m_WaitS;
				}
			}

			// Clearing the handle marks the build as finished for the checks in SetProductItem and
			// CleanProductItemList.
			m_CreateProductItemCor	= null;
		}

        /// <summary>
        /// Enables or disables buy buttons on every entry created so far; used when either timer
        /// runs out.
        /// </summary>
        private void SetAllProductEnable( bool _isEnable )
		{
			if( m_ActivityStoreItemAry != null )
			{
				for( int i = 0 ; i < m_ActivityStoreItemAry.Length ; i++ )
				{
					if( m_ActivityStoreItemAry != null && m_ActivityStoreItemAry[ i ] != null )
					{
						m_ActivityStoreItemAry[ i ].SetBuyBtnEnable( _isEnable );
					}
				}
			}
		}

		/// <summary>
		/// Pushes the controller's current coin value to every entry so each one can compare its
		/// price with the new balance.
		/// </summary>
		private void SetPlayerActivityCoinToAllProduct()
		{
			if( m_ActivityStoreItemAry != null )
			{
				for( int i = 0 ; i < m_ActivityStoreItemAry.Length ; i++ )
				{
					if( m_ActivityStoreItemAry != null && m_ActivityStoreItemAry[ i ] != null )
					{
						m_ActivityStoreItemAry[ i ].SetPlayerActivityCoinValue( m_Ctrl.dActivityStoreCoin );
					}
				}
			}
		}

		private void CleanProductItemList()
		{
			OnBuyProductCallbackToItem = null;

			if( m_CreateProductItemCor != null )
			{
				StopCoroutine( m_CreateProductItemCor );
				m_CreateProductItemCor = null;
			}

			if( m_ActivityStoreItemAry != null )
			{
				for( int i = 0 ; i < m_ActivityStoreItemAry.Length ; i++ )
				{
					// The gameObject check uses Unity's null test, so entries already destroyed
					// elsewhere are skipped.
					if( m_ActivityStoreItemAry[ i ] != null && m_ActivityStoreItemAry[ i ].gameObject != null )
					{   Destroy( m_ActivityStoreItemAry[ i ].gameObject );						}
				}
			}

			m_ActivityStoreItemAry	= null;
		}

		/// <summary>
		/// If the product's VIP lock is above the player's level, a pop-up is shown and the entry
		/// gets null back at once. Otherwise the entry's callback is stored and the request is sent
		/// with the loading overlay shown.
		/// </summary>
		private void BuyProduct( ActivityStoreItemData _Data, Action<EventSystem_ActivityStoreCtrl.BuyProductResultData> _CallbackToProductItem )
		{
            if( _Data.iVipLock > UserData.Instance.m_iVIPLv )
            {
                string _sText = "VIP {0} Unlocked.";
                if( LanguageCtrl.Instance._LanguageType == LanguageCtrl.LanguageType.ENGLISH )
                {
                    _sText = "VIP {0} Unlocked";
                }
                else if( LanguageCtrl.Instance._LanguageType == LanguageCtrl.LanguageType.CHINESE_T )
                {
                    _sText = "VIP {0} 解鎖商品";
                }
                else if( LanguageCtrl.Instance._LanguageType == LanguageCtrl.LanguageType.CHINESE_S )
                {
                    _sText = "VIP {0}解锁商品";
                }
                else if( LanguageCtrl.Instance._LanguageType == LanguageCtrl.LanguageType.JP )
                {
                    _sText = "VIP {0}でアンロック";
                }
                else if( LanguageCtrl.Instance._LanguageType == LanguageCtrl.LanguageType.TH )
                {
                    _sText = "ปลดล็อกรายการ VIP {0}";
                }
                else if( LanguageCtrl.Instance._LanguageType == LanguageCtrl.LanguageType.ID )
                {
                    _sText = "Dibuka pada VIP {0}";
                }
                else
                {
                    _sText = "VIP {0} Unlocked.";
                }

                // The text index is a fixed base plus the lock level, for example lock 3 gives
                // index 45; that text fills {0} in the localized message.
                int i = 42 + _Data.iVipLock;
                PopUpVipUnlockMsg( string.Format( _sText, MultLang.GetText( MultLangSet.Comm,i))) ;
                _CallbackToProductItem.Invoke(null);
            }
            else
            {
                // Only one pending callback is held, so a second buy before the reply replaces the
                // first.
                OnBuyProductCallbackToItem = _CallbackToProductItem;

                SetLoadingEnable( true );
                m_Ctrl.SendBuyProduct( _Data );
            }
        }

		/// <summary>
		/// Runs after RefreshAll's request returns; it restarts SetUI with the freshly parsed data.
		/// </summary>
		private void OnGetStorePageData()
		{
            if( m_SetUICor != null ) { StopCoroutine( m_SetUICor ); m_SetUICor = null; }

            m_SetUICor = StartCoroutine( SetUI() );
		}

        private void OnRefreshCountDownOverCallback()
        {
			SetAllProductEnable( false );

			// A refresh is requested only if more than 10 remains on the total timer. For example,
			// with 8 remaining the buttons stay disabled and no refresh is requested.
			if( m_TotalCountDownTimer.CountDownTime - 10 > 0 )
			{
				RefreshAll();
			}
        }

		private void OnTotalCountDownOverCallback()
		{
			SetAllProductEnable( false );
		}

		private void OnBuyProductCallback( EventSystem_ActivityStoreCtrl.BuyProductResultData _ResultData )
		{
			SetLoadingEnable( false );


			// A null result only hides the loading overlay and drops the pending callback; the
			// entry is not notified.
			if( _ResultData != null )
			{
				// 兌換成功
				if( _ResultData.iStatue == 0 )
				{
					// A status of 0 means success: the activity coin counter is replayed with the
					// new balance.
					SetActivityStoreCoin( _ResultData.dActivityStoreCoin );


					// The bought entry's transform is the start point for the fly effects; if it
					// is not found, none of the balances below are updated.
					Transform tfProduct = FindProductTfByID( _ResultData.sProductID );
					if( tfProduct != null )
					{
						//  Coin
						if( _ResultData.dFinalCoin > 0D )
						{	
							// The final values are absolute totals that overwrite the user data,
							// and each is applied only when positive.
							UserData.Instance.m_dCoinNum = _ResultData.dFinalCoin;
							m_MainWindow.PlayFlyCoin( tfProduct, 0d, false );
							m_MainWindow.SetCoin( UserData.Instance.m_dCoinNum );
						}

						//  Gem
						if( _ResultData.dFinalGem > 0D )
						{
							UserData.Instance.m_dGemNum = _ResultData.dFinalGem;
							m_MainWindow.PlayFlyGem( tfProduct, 0d , false);
							m_MainWindow.SetGem( UserData.Instance.m_dGemNum );
						}

						//  Ticket
						if( _ResultData.dFinalTicket > 0D )
						{
							UserData.Instance.m_dTicket = _ResultData.dFinalTicket;
							m_MainWindow.PlayFlyTicket( tfProduct, 0d , false);
							m_MainWindow.SetTicket( UserData.Instance.m_dTicket );
						}

						//  Item
						if( _ResultData.iFinalBagItem > 0 )
						{
							m_MainWindow.PlayFlyItem( tfProduct );
						}
                    }
				}
				// 活動幣不足
				else if( _ResultData.iStatue == 1 )
				{
					PopUpCoinNotEnoughMsg();
				}
				// error
				else if( _ResultData.iStatue == 2 )
				{
					PopUpbuyErrorMsg();
				}	

				// 回復點擊狀態
				if( OnBuyProductCallbackToItem != null ) { OnBuyProductCallbackToItem( _ResultData ); }
				// Runs for every non-null result, whatever the status, after the entry has been
				// notified.
				SetPlayerActivityCoinToAllProduct();
			}

			OnBuyProductCallbackToItem = null;
		}

		/// <summary>
		/// Linear search that returns the first entry whose data ID matches, or null.
		/// </summary>
		private Transform FindProductTfByID( string _sID )
		{
			if( m_ActivityStoreItemAry != null )
			{
				for( int i = 0 ; i < m_ActivityStoreItemAry.Length ; i++ )
				{
					if( m_ActivityStoreItemAry[ i ] != null && m_ActivityStoreItemAry[ i ].GetData.sID.Equals( _sID ) )
					{
						return m_ActivityStoreItemAry[ i ].transform;
					}
				}
			}

			return null;
		}

		private void OpenExplanationWindow( ActivityStoreItemData _Data )
		{
			if( _Data != null )
			{
				// The explanation JSON supplies its "title" and "msg" keys to the info message.
				string _sTitle	= _Data.sExplanationTextJS.ToString( "title" );
				string _sMsg	= _Data.sExplanationTextJS.ToString( "msg" );
				m_ProductInfoMsg.Init( _sTitle, _sMsg );
			}
		}

		public void OpenSale()
		{
            // A flash sale pop-up takes priority; the top bar's coin button is used only when none
            // opened.
            bool _bOpen = BuyCtrl.FlashSalePopUp( true );
            if (_bOpen) { return; }
            if (TopBarMainRoot.Instance != null)
            {
                TopBarMainRoot.Instance.ClickCoinButton(false);
            }
		}

        public void VipUpGradeCallback(int _i)
        {
           // Any VIP upgrade re-requests the page so VIP lock states match the new level.
           RefreshAll();
        }

        #region ===== Pop Up =====
        private void PopUpCoinNotEnoughMsg()
		{
			string _sText = "Your Event Coin not enough";

			if( LanguageCtrl.Instance._LanguageType == LanguageCtrl.LanguageType.ENGLISH )
			{
				_sText = "Your Event Coin not enough";
			}
			else if( LanguageCtrl.Instance._LanguageType == LanguageCtrl.LanguageType.CHINESE_T )
			{
				_sText = "您的活動幣不足";
			}
			else if( LanguageCtrl.Instance._LanguageType == LanguageCtrl.LanguageType.CHINESE_S )
			{
				_sText = "您的活动币不足";
			}
			else if( LanguageCtrl.Instance._LanguageType == LanguageCtrl.LanguageType.JP )
			{
				_sText = "イベントメダルが足りません";
			}
			else if( LanguageCtrl.Instance._LanguageType == LanguageCtrl.LanguageType.TH )
			{
				_sText = "เหรียญของคุณไม่เพียงพอ";
			}
			else if( LanguageCtrl.Instance._LanguageType == LanguageCtrl.LanguageType.ID )
			{
				_sText = "Koin Event kamu tidak cukup";
			}
			else
			{
				_sText = "Your Event Coin not enough";
			}

            // Passes this object with the method name RefreshAll, tying the pop-up to a store
            // refresh.
            PopUpMessageCtrl.ShowStringPopUpMessage( PopUpMessageCtrl.StringMessageType.STRING_MESSAGE, _sText, gameObject, "RefreshAll", false, true);
		}

		private void PopUpVipUnlockMsg( string _sText )
		{
            // Ties the VIP lock pop-up to OpenSale on this object.
            PopUpMessageCtrl.ShowStringPopUpMessage(PopUpMessageCtrl.StringMessageType.STRING_MESSAGE, _sText, gameObject, "OpenSale", true, true);
        }

        
        private void PopUpbuyErrorMsg()
		{
            string _sText = "Product redemption failed";

            if( LanguageCtrl.Instance._LanguageType == LanguageCtrl.LanguageType.ENGLISH )
            {
                _sText = "Product redemption failed";
            }
            else if( LanguageCtrl.Instance._LanguageType == LanguageCtrl.LanguageType.CHINESE_T )
            {
                _sText = "商品兌換失敗";
            }
            else if( LanguageCtrl.Instance._LanguageType == LanguageCtrl.LanguageType.CHINESE_S )
            {
                _sText = "商品兑换失败";
            }
            else if( LanguageCtrl.Instance._LanguageType == LanguageCtrl.LanguageType.JP )
            {
                _sText = "商品交換失敗";
            }
            else if( LanguageCtrl.Instance._LanguageType == LanguageCtrl.LanguageType.TH )
            {
                _sText = "สินค้าโภคภัณฑ์ผิดพลาดล้มเหลว";
            }
            else if( LanguageCtrl.Instance._LanguageType == LanguageCtrl.LanguageType.ID )
            {
                _sText = "Penukaran gagal";
            }
            else
            {
                _sText = "Product redemption failed";
            }

            PopUpMessageCtrl.ShowStringPopUpMessage( PopUpMessageCtrl.StringMessageType.STRING_MESSAGE, _sText, gameObject, "RefreshAll", false, true );
		}
        #endregion
    }
}
