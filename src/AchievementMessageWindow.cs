/*
 * Drives an achievement popup with a collapsible left menu, a summary page of category bars and
 * recent icons, and a scrolling detail page. Awake connects the controller's home-page and
 * detail-page events to PageRoot and ShowDetailPage. Start asks the controller for summary data,
 * so both pages fill in only when the controller raises those events. Menu clicks go through
 * ClickMenuBtn and CheckCmd, which switch pages and request data for a command. Detail rows are
 * first laid out as a queue of positioned entries, then instantiated one per CreateDetailObj call:
 * the first at once, each later one when CreateNextDetailObj is called.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
public class AchievementMessageWindow : PopUpMessageBase
{
	/// <summary>
	/// Set in Awake and cleared in OnDestroy, so MonoRef returns null whenever no window is alive.
	/// </summary>
	private static AchievementMessageWindow s_monoRef = null;

	private AchievementMessageCtrl m_Ctrl = null;

	//上方Label
	[SerializeField]public UILabel m_AchievementPoint = null;

	//左方欄位
	[SerializeField]public UIPanel m_BtnPanel = null;
	[SerializeField]public Transform m_BtnRoot = null;
	[SerializeField]public UIGrid m_BtnRootGrid = null;
	/// <summary>
	/// The plain prefab is used for top-level entries and the content prefab for entries that have
	/// a parent.
	/// </summary>
	private  UnityEngine.Object      m_MenuBtnPrefab        = null;
    private UnityEngine.Object m_MenuContentBtnPrefab = null;
	/// <summary>
	/// Instantiated buttons in the order of the controller's list. ClickMenuBtn walks this list to
	/// toggle children, so CreatMenuBtn must build it before any click.
	/// </summary>
	private List<GameObject> m_MenuBtnList = null;

	//總覽與Icon欄位
	[SerializeField]public Transform m_SummeryRoot = null;
	[SerializeField]public UIGrid m_SummeryRootGrid = null;
	private  UnityEngine.Object m_SummeryPrefab = null;

	/// <summary>
	/// Holds only the icons whose instantiated prefab carried an AchievementLatestIcon component.
	/// </summary>
	private List<AchievementLatestIcon> m_SmallIconList = null;
	[SerializeField]public Transform m_SmallIconRoot = null;
	[SerializeField]public UIGrid m_SmallIconRootGrid = null;
	private  UnityEngine.Object m_SmallIconPrefab = null;
	
	//明細欄位
	[SerializeField]public GameObject m_DetailPageLoading = null;
	[SerializeField]public Transform m_DetailRoot = null;
	[SerializeField]public UIPanel m_DetailPanel = null;
	private  UnityEngine.Object m_DetailPrefab = null;
	private  UnityEngine.Object m_DetailTitlePrefab = null;
	[SerializeField]public UIScrollView m_DetailScrollView = null;
	/// <summary>
	/// Every title and detail object created for the current detail page; CleanDetail destroys them
	/// before the next page is built.
	/// </summary>
	private List<GameObject> m_DetailPageObj = null;

	//暫存預創建資料
	private List<DetailPreCreatData> m_DetailPreCreatDataList = null;
	/// <summary>
	/// One pending detail row: its data, its precomputed local y under the detail root, and whether
	/// a title bar goes above it.
	/// </summary>
	private class DetailPreCreatData
	{
		public AchievementDetailData m_Data = null;
		public int m_y = 0;
		public bool m_isNeedTitle=false;
	}

	/// <summary>
	/// Stays at -1 until CreatMenuBtn sets it from the longest child title.
	/// </summary>
	private int m_iEachFontSizeWidth = -1;

	/// <summary>
	/// Cleared once summary bars are built. After that, selecting Summary again only switches pages
	/// instead of requesting data again.
	/// </summary>
	private bool m_isFirstShow = true;

	//通用參數
	[SerializeField]public GameObject m_SummeryPage = null;
	[SerializeField]public GameObject m_DetailPage = null;
	[SerializeField]public UISprite[] m_UISprite = null;
	[SerializeField]public Transform m_DetailScrollBar = null;


	/// <summary>
	/// Vertical spacing in local units. ShowDetailPage uses both heights to compute each row's y,
	/// and CreateDetailObj offsets titles by the row height.
	/// </summary>
	public int m_iDetailObjCellHeight = 290;
	public int m_iTitleBarObjCellHeight = 50;

	/// <summary>
	/// Command of the page now shown; CheckCmd ignores a request for the same command.
	/// </summary>
	private string m_sNowPage = string.Empty;


	//========================================================

    public static AchievementMessageWindow MonoRef
    {
        get{ return s_monoRef;}
    }

	public int EachFontSizeWidth
	{
		get {return m_iEachFontSizeWidth;}
	}

	/// <summary>
	/// Prefabs are loaded here, so they already exist when a controller event asks for objects to
	/// be built.
	/// </summary>
	void Awake()
	{
		m_Ctrl = AchievementMessageCtrl.Instance;
		m_Ctrl.InitData();
		m_Ctrl.OnAchievementHomePage += PageRoot;
		m_Ctrl.OnAchievementDetailPage += ShowDetailPage;

		m_DetailScrollView.onDragStarted += DetailScollDrag;
		s_monoRef = this;

		//========================

		LoadBundlePrefab();
	}

	/// <summary>
	/// The loading cover stays on until a DisabledDetailPageLoading invoke turns it off after data
	/// arrives.
	/// </summary>
	void Start () 
	{
		SetCommonUISprite();

		//========================
		//初始化成就選單資料
		AchievementDataCenter.Instance.InitAchievementMenuData();

		//抓取首頁資料
		AchievementMessageCtrl.Instance.SendGetAchievementSummeryData();

		//====================
		//Init
		m_DetailPageLoading.SetActive(true);

		SetDetailScrollBar(false);

	}

	/// <summary>
	/// Removes the same handlers Awake added, so the controller stops calling into a destroyed
	/// window.
	/// </summary>
	void OnDestroy()
	{
		m_Ctrl.OnAchievementHomePage -=PageRoot;
		m_Ctrl.OnAchievementDetailPage -=ShowDetailPage;
		m_DetailScrollView.onDragStarted -= DetailScollDrag;
		s_monoRef = null;

		if(PrefabSingleton<CommSound>.Instance != null)
		{
			PrefabSingleton<CommSound>.Instance.StopSound(CommSound.SOUND_ID.COIN_BLING);
		}
	}

	//要求後端成就資料前先檢查Data是否有誤
	public void PageRoot()
	{
		// If either the menu data or the summary data is null or empty, logs which one and closes
		// the profile window if it is open, instead of building a partial page.
		if(m_Ctrl.m_MenuBtnList == null || m_Ctrl.m_MenuBtnList.Count == 0 || m_Ctrl.m_SummeryBarDataList == null || m_Ctrl.m_SummeryBarDataList.Count == 0)
		{
			Debug.LogError("Achievement Error");

			if(m_Ctrl.m_MenuBtnList == null)
			{
				Debug.LogError("m_Ctrl.m_MenuBtnList == null");
			}
			if(m_Ctrl.m_MenuBtnList != null && m_Ctrl.m_MenuBtnList.Count == 0)
			{
				Debug.LogError("m_Ctrl.m_MenuBtnList.Count == 0");
			}
			if(m_Ctrl.m_SummeryBarDataList == null)
			{
				Debug.LogError(" m_Ctrl.m_SummeryBarDataList == null");
			}
			if(m_Ctrl.m_SummeryBarDataList != null && m_Ctrl.m_SummeryBarDataList.Count == 0)
			{
				Debug.LogError("m_Ctrl.m_SummeryBarDataList.Count == 0");
			}
			


			if(ProfileMessageCtrl.Instance.m_ProfileMessageWindow != null)
			{
				ProfileMessageCtrl.Instance.m_ProfileMessageWindow.ClickCancelButton(null);
			}
			
			return;
		}

		CreatMenuBtn(m_Ctrl.m_MenuBtnList);
		//顯示首頁資訊
		ShowSummeryPage(m_Ctrl.m_SummeryBarDataList,m_Ctrl.m_LatestIconDataList);
		// Invoke finds the method by name, so the enum member's text must equal the method name.
		Invoke(InvokeFunctionName.DisabledDetailPageLoading.ToString(),0.25f);

		//=====================上分數
		m_AchievementPoint.text = ProfileMessageCtrl.Instance.iAchievementPoint.ToString();
	}

	/// <summary>
	/// Returns early for the command already shown, so repeated clicks send no request.
	/// </summary>
	private void CheckCmd(AchievementMenuBtnData _Data)
	{

		string tCmd = _Data.m_sCmd;

		if(m_sNowPage == tCmd)
		{
			return;
			
		}else
		{
			m_sNowPage = tCmd;
		}

		if(tCmd == "Summary")
		{
			
			if(m_DetailPage.activeInHierarchy)
			{
				m_DetailPage.SetActive(false);
			}
			if(m_SummeryPage.activeInHierarchy == false)
			{
				m_SummeryPage.SetActive(true);
			}

			//首次或者取得Menu陣列失敗時
			if(m_isFirstShow || m_MenuBtnList == null)
			{
		        // Summary data is requested again only while no summary bars exist yet or the menu
		        // list is missing; otherwise the existing summary page is reused.
		        m_DetailPageLoading.SetActive(true);
				m_Ctrl.SeneGetAchievementData(tCmd);


			}
			

		}else
		{
			if(m_SummeryPage.activeInHierarchy)
			{
				m_SummeryPage.SetActive(false);
			}
			// Any other command shows the detail page with the loading cover and asks the
			// controller for that command's data, which later arrives through ShowDetailPage.
			m_DetailPage.SetActive(true);

			m_DetailPageLoading.SetActive(true);
			m_Ctrl.SeneGetAchievementData(tCmd);
		}
	}

	private void SetDetailScrollBar(bool _isOn)
	{
		if(m_DetailScrollBar.gameObject.activeInHierarchy != _isOn)
		{
			m_DetailScrollBar.gameObject.SetActive(_isOn);
		}
	}

	private void SetCommonUISprite()
	{
		// Points every sprite in m_UISprite at the same shared atlas from the bundle.
		if(m_UISprite == null || m_UISprite.Length == 0)
		{
			return;
		}
		JSON jsonInfo = new JSON();

		for(int i = 0 ; i < m_UISprite.Length ; i++  )
		{
			UIAtlas m_UIAtlas = BundleCtrl.Instance.GetUIAtlas("Common_GUI02_Atlas");
			m_UISprite[i].atlas = m_UIAtlas;
		}
	}

	private void LoadBundlePrefab()
	{
		//預製物
		m_MenuBtnPrefab = BundleCtrl.Instance.GetResObject("AchievementMenuBtn_Prefab");
		m_MenuContentBtnPrefab   = BundleCtrl.Instance.GetResObject("AchievementMenuContentBtn_Prefab");
		m_SummeryPrefab = BundleCtrl.Instance.GetResObject("AchievementSummeryBar_Prefab");
		m_SmallIconPrefab = BundleCtrl.Instance.GetResObject("AchievementLatestIcon_Prefab");
		m_DetailPrefab = BundleCtrl.Instance.GetResObject("AchievementDetailBar_Prefab");
		m_DetailTitlePrefab = BundleCtrl.Instance.GetResObject("AchievementDetailTitle_Prefab");
		
	}

	//===============================服務端接收到後的方法======================================

	public void CreatMenuBtn(List<AchievementMenuBtnData> _BtnDataList)
	{
		// Needs a non-empty list and both layout references; otherwise nothing is built and
		// m_MenuBtnList keeps its earlier value.
		if(_BtnDataList != null && _BtnDataList.Count > 0 && m_BtnRoot != null && m_BtnRootGrid != null)
		{
			//找父層最長的名稱
			int tLongest = 0;
			m_MenuBtnList = new List<GameObject>();
			for(int i = 0  ;  i<_BtnDataList.Count  ; i ++)
			{
				// Only child entries, those with a non-empty parent, count toward the longest
				// title.
				if(string.IsNullOrEmpty(_BtnDataList[i].m_sParent) == false)
				{
					int tLength = _BtnDataList[i].m_sTitle.Length;
					if(tLongest < tLength )
					{
						tLongest  =   tLength;
					}
				}
			}
			// Splits a 300-unit width across the longest child title: a longest title of 6
			// characters gives 300 / 6 = 50 per character, read through EachFontSizeWidth.
			m_iEachFontSizeWidth = (300 /tLongest);
			//===============

			for(int i = 0  ;  i<_BtnDataList.Count  ; i ++)
			{
				
				//=========生成物件=============================================
				UnityEngine.Object m_Prefab = string.IsNullOrEmpty(_BtnDataList[i].m_sParent) == true? m_MenuBtnPrefab : m_MenuContentBtnPrefab;
				GameObject go = Instantiate(m_Prefab) as GameObject;
				if(go != null)
				{
					//生成並設定
					go.transform.parent = m_BtnRoot;
					go.transform.localScale = new Vector3(1,1,1);
					// Each button gets a small y offset in list order; the grid's Reposition call
					// below does the final layout.
					go.transform.localPosition = new Vector3(0 , (i * -1) , 0);
					
					go.name = _BtnDataList[i].m_sTitle;

					//設定資訊
					AchievementMenuBtn thisBtn = go.GetComponent<AchievementMenuBtn>();
					thisBtn.InitData(_BtnDataList[i]);

					//物件顯示與否
					go.SetActive(string.IsNullOrEmpty(_BtnDataList[i].m_sParent) == true);


					// Child buttons start hidden. A button shows the expand tag only when the next
					// entry names it as parent, so children must directly follow their parent in
					// the list.
					if(i+1 <_BtnDataList.Count )
					{
						bool isHasChildren = _BtnDataList[i].m_sTitle == _BtnDataList[i+1].m_sParent;
				
						thisBtn.ShowTag(isHasChildren);
						thisBtn.SetTag(isHasChildren);

					}else
					{
						thisBtn.ShowTag(false);
					}

					//New Page check
                   
					for (int j = 0; j < m_Ctrl.m_HasNewPageList.Count; j++)
					{
						// A button is flagged new when either its command or its title appears in
						// the controller's new-page list.
						if (_BtnDataList[i].m_sCmd == m_Ctrl.m_HasNewPageList[j] ||
							_BtnDataList[i].m_sTitle == m_Ctrl.m_HasNewPageList[j])
						{
							thisBtn.ShowNewTag(true);
						}
					}

					// The Summary button starts highlighted as the default page.
					if(thisBtn.m_Data.m_sCmd == "Summary")
					{
						thisBtn.SetMenuSelectEffect(true);
					}

					m_MenuBtnList.Add(go);
				}
			}
			m_BtnRootGrid.Reposition();
		}
	}

	/// <summary>
	/// Every button loses its select effect. Children whose parent equals the clicked title flip
	/// visibility and move to the clicked button's position, so the grid places them under it. The
	/// select light follows the button with the matching command.
	/// </summary>
	public void ClickMenuBtn(AchievementMenuBtnData _Data , GameObject _BtnObj)
	{
		bool isClickParent = false;
		bool isChildOn = false;
		string tParentTitle = _Data.m_sTitle;

		//資料同時Close Child Menu
		for(int i =0 ; i< m_MenuBtnList.Count   ; i++ )
		{
			AchievementMenuBtn tMenuBtn = m_MenuBtnList[i].GetComponent<AchievementMenuBtn>();
			
			tMenuBtn.SetMenuSelectEffect(false);
			string tChildParentTitle = tMenuBtn.m_Data.m_sParent;
			if(tChildParentTitle == tParentTitle )
			{
				m_MenuBtnList[i].SetActive(! m_MenuBtnList[i].activeInHierarchy);
				m_MenuBtnList[i].transform.localPosition = _BtnObj.transform.localPosition;

				isClickParent = true;

				// With several children, this keeps the state of the last child toggled.
				isChildOn = m_MenuBtnList[i].activeInHierarchy;

			}

			tMenuBtn.SetSelectLightEnabled(_Data.m_sCmd == tMenuBtn.m_Data.m_sCmd);
		}

		//控制Grid
		m_BtnRootGrid.Reposition();

		// Expanding a parent runs its command. Collapsing it runs no command and only resets the
		// menu panel. In both cases the tag flips to the opposite of the children's new state.
		AchievementMenuBtn thisBtn = _BtnObj.GetComponent<AchievementMenuBtn>();

		//是否為Button完整顯示or隱藏
		if(isClickParent == true)
		{
			//有子類別出來時
			if(isChildOn == true)
			{
				//執行切換動作
				CheckCmd(_Data);

				if(thisBtn != null)
				{
					thisBtn.SetMenuSelectEffect(true);
				}

			}else
			{
				//無子類別出來時，滾正Panel
				m_BtnPanel.gameObject.transform.localPosition = new Vector3(0,8 , 0);
				// Panel position and clip offset get opposite values, so the visible window stays
				// put while its content returns to a fixed scroll.
				m_BtnPanel.clipOffset = new Vector2(0,-8);
			}

			//切換旗子
			thisBtn.SetTag(! isChildOn);

		}else
		{

			if(thisBtn != null)
			{
				thisBtn.SetMenuSelectEffect(true);
			}

			//執行切換動作
			CheckCmd(_Data);
		}

		// The new tag is cleared on any click of this button.
		thisBtn.ShowNewTag(false);
	}

	/// <summary>
	/// Each part is built only when its list is non-empty, so a missing icon list leaves the
	/// summary bars unaffected.
	/// </summary>
	public void ShowSummeryPage( List<AchievementSummeryBarData> _SummeryDataList ,  List<AchievementLatestIconData> _SmallIconDataList )
	{
		//顯示所有分類數據
		if(_SummeryDataList != null && _SummeryDataList.Count > 0)
		{
			CreatSummeryBar(_SummeryDataList);
		}

		//顯示最新的小圖Icon
		if(_SmallIconDataList != null && _SmallIconDataList.Count > 0)
		{
			CreatSmallIcon(_SmallIconDataList);
		}
	}

	//創建並傳入Summery總覽資料
	private void CreatSummeryBar( List<AchievementSummeryBarData> _SummeryDataList)
	{
		// Bars are placed at the origin and laid out by the grid's Reposition at the end.
		for(int i = 0 ; i <_SummeryDataList.Count ; i ++)
		{
			//創建
			GameObject go = Instantiate(m_SummeryPrefab) as GameObject;
			if(go != null)
			{
				go.transform.parent = m_SummeryRoot;
				go.transform.localScale = new Vector3(1,1,1);
				go.transform.localPosition = new Vector3(0,0,0);

				//設定資訊
				AchievementSummeryBar _SummeryBar = go.GetComponent<AchievementSummeryBar>();
				_SummeryBar.InitUI(_SummeryDataList[i]);
				
			}else
			{
				Debug.LogError(" _SummeryBar = null ");
			}
		}

		// Set even if some bars failed to instantiate, which stops CheckCmd from requesting
		// summary data again.
		m_isFirstShow = false;
		m_SummeryRootGrid.Reposition();
	}

	//創建並傳入Icon最近達成的資料
	private void CreatSmallIcon( List<AchievementLatestIconData> _SmallIconDataList )
	{
		// Replaced on every call, so AllIconShotUp reaches only the icons from the latest build.
		m_SmallIconList = new List<AchievementLatestIcon>();

		for(int i = 0 ; i < _SmallIconDataList.Count ; i ++)
		{
			GameObject _Obj = Instantiate(m_SmallIconPrefab) as GameObject;

			if(_Obj != null)
			{
				_Obj.transform.parent = m_SmallIconRoot;
				_Obj.transform.localScale = new Vector3(1,1,1);
				_Obj.transform.localPosition = new Vector3(0,0,0);

				//初始化
				//設定資訊
				AchievementLatestIcon _IconScript = _Obj.GetComponent<AchievementLatestIcon>();

				if(_IconScript != null)
				{
					_IconScript.InitUI(_SmallIconDataList[i]);
					m_SmallIconList.Add(_IconScript);
				}
			}
		}

		m_SmallIconRootGrid.Reposition();
	}


	/// <summary>
	/// Does nothing before CreatSmallIcon has run.
	/// </summary>
	public void AllIconShotUp(bool _isShotUp)
	{
		if(m_SmallIconList != null && m_SmallIconList.Count > 0)
		{
			for(int i = 0 ; i < m_SmallIconList.Count ; i ++)
			{
				m_SmallIconList[i].ShotUp(_isShotUp);
			}
		}
	}


	/// <summary>
	/// Clears pending rows first, so CreateNextDetailObj finds nothing left to build after the
	/// reset, then destroys every created object.
	/// </summary>
	public void CleanDetail()
	{
		if(m_DetailPreCreatDataList != null)
		{
			m_DetailPreCreatDataList.Clear();
		}

		if(m_DetailPageObj == null || m_DetailPageObj.Count <1)
		{
			return;
		}

		for(int i = m_DetailPageObj.Count -1  ; i >=0  ; i--)
		{
			Destroy(m_DetailPageObj[i]);
		}

		m_DetailPageObj.Clear();
	}

	//創建並傳入Item 物件存在的資訊
	public void ShowDetailPage( List<AchievementDetailData> _DetailDataList )
	{

		//清空原本的物件
		CleanDetail();

		m_DetailPageLoading.SetActive(true);

		//====================================
		//初始化
		m_DetailRoot.localPosition = new Vector3(0,314,0);
		m_DetailPanel.clipOffset = new Vector2(0,0);

		m_DetailPageObj = new List<GameObject>();

		//判斷Title是否已創建過
		string CheckRepeatTitle = string.Empty;
		// Starts one title height above zero so the first title's subtraction cancels it. With
		// heights 50 and 290, entries titled A, A, B get y values of -290, -580 and -920.
		int ihegiht = m_iTitleBarObjCellHeight;//一開始的Title要先往上一個空間
		
		m_DetailPreCreatDataList = new List<DetailPreCreatData>();
		//===================================

		m_DetailPreCreatDataList.Clear();
		DetailPreCreatData tData = new DetailPreCreatData();
		for(int i = 0 ; i < _DetailDataList.Count ; i ++)
		{

			//物件位置判定值
			bool isNewTitle = false;

			//是否創建過新的標題ToBar
			if(CheckRepeatTitle != _DetailDataList[i].m_sTitle)
			{
				// A title bar is added whenever the title differs from the previous entry's, so
				// entries must be grouped by title or the same title repeats.
				ihegiht += -m_iTitleBarObjCellHeight;
				isNewTitle = true;
				CheckRepeatTitle = _DetailDataList[i].m_sTitle ;
			}

			//========給定值
			ihegiht += -m_iDetailObjCellHeight;

			//暫存檔創建
			tData = new DetailPreCreatData();
			tData.m_Data = _DetailDataList[i];
			tData.m_isNeedTitle =isNewTitle;
			tData.m_y = ihegiht;
			//加入創建清單中
			m_DetailPreCreatDataList.Add(tData);
		}
		//=================================================
		if(m_DetailPreCreatDataList != null &&  m_DetailPreCreatDataList.Count > 0)
		{
			//開始創建第一個物件CreateDetailObj
			CreateDetailObj();

			// Only the first row is built here; the rest wait for CreateNextDetailObj. The cover
			// hides after half a second whether or not they are done. With an empty list the cover
			// stays on.
			Invoke(InvokeFunctionName.DisabledDetailPageLoading.ToString(),0.5f);

		}


		
	}



	//建立下一個Detail Item Obj
    public void CreateNextDetailObj()
    {
		CreateDetailObj();
    }


	//事件相關
	private enum InvokeFunctionName
	{
		/// <summary>
		/// The member names double as method names for Invoke, so renaming either side breaks the
		/// call.
		/// </summary>
		CreateDetailObj = 0 ,
		DisabledDetailPageLoading = 1
	}

	//創建 Detail Item Obj
	private void CreateDetailObj()
	{
		// Builds at most one row per call from the head of the queue; an empty or null queue makes
		// the call do nothing.
		if(m_DetailPreCreatDataList != null && m_DetailPreCreatDataList.Count > 0)	
		{
			DetailPreCreatData tData = m_DetailPreCreatDataList[0];


			//===== 物件 Title 

			//Title是否有創建過，紀錄確認
			if(tData.m_isNeedTitle == true)
			{
				
				//=============創建
				GameObject TitleObj = Instantiate(m_DetailTitlePrefab) as GameObject;

				if(TitleObj != null)
				{
					TitleObj.transform.parent = m_DetailRoot;
					TitleObj.transform.localScale = Vector3.one;
					// The title sits one row height above its row, at x -330; for a first row at
					// -290 that puts the title at 0.
					TitleObj.transform.localPosition = new Vector3(-330 , tData.m_y + m_iDetailObjCellHeight ,0);
					
					//================Set Value
					AchievementDetailTitle _Title = TitleObj.GetComponent<AchievementDetailTitle>();
					_Title.InitUI(tData.m_Data.m_sTitle);
					
					//==============
					m_DetailPageObj.Add(TitleObj);

				}
				
			}


			//===== 物件 Detail

			GameObject DetailObj = Instantiate(m_DetailPrefab) as GameObject;

			if(DetailObj != null)
			{
				DetailObj.transform.parent = m_DetailRoot;
				DetailObj.transform.localScale = Vector3.one;
				DetailObj.transform.localPosition = new Vector3(0 , tData.m_y ,0);

					//================Set Value
					AchievementDetail _DetailBar = DetailObj.GetComponent<AchievementDetail>();
					_DetailBar.InitUI(tData.m_Data);
				

				//==============
				m_DetailPageObj.Add(DetailObj);

			}

			// The entry is removed even if instantiation failed, so a failed row is skipped rather
			// than retried.
			m_DetailPreCreatDataList.RemoveAt(0);
			
		}
	}

	private void DisabledDetailPageLoading()
	{
		m_DetailPageLoading.SetActive(false);
	}

	//==============================================================


	//成就達成或收取時
	public void PlayAcCollectReward(string _sAcID )
	{
		// Only rows already instantiated can be found; a row still in the pending queue leads to
		// the error log.
		AchievementDetail _Ac = GetWitchAcCollect(_sAcID);
		if(_Ac != null)
		{
			_Ac.PlayRewardEffect();
		}else
		{
			Debug.LogError("What!?");
		}
	}



	private AchievementDetail GetWitchAcCollect(string _sAcID)
	{
		
		Debug.LogError("m_DetailPageObj.Count :: " + (m_DetailPageObj != null ? m_DetailPageObj.Count : 0));

		if(m_DetailPageObj == null || m_DetailPageObj.Count == 0)
		{
			return null;
		}

		// Objects without an AchievementDetail component are skipped, and the first row whose data
		// ID matches is returned.
		for(int i =0 ; i< m_DetailPageObj.Count ; i ++)
		{
			AchievementDetail _Ac = m_DetailPageObj[i].GetComponent<AchievementDetail>();
			if(_Ac != null)
			{
				if(_Ac.m_Data.m_sID == _sAcID)
				{
					return _Ac;
				}
			}
		}

		Debug.LogError("Get Achievement Error");
		return null;
	}

	/// <summary>
	/// Any drag on the detail scroll view resets every row's picture scale.
	/// </summary>
	private void DetailScollDrag()
	{
		Debug.Log("DetailScollDrag", Debug.PrintLevel.all);
		CancleAllPicFocus();
	}

	public void CancleAllPicFocus()
	{
		for(int i =0 ; i< m_DetailPageObj.Count ; i ++)
		{
			AchievementDetail _Ac = m_DetailPageObj[i].GetComponent<AchievementDetail>();
			if(_Ac != null )
			{
				_Ac.PicScale(false);
			}
		}
	}


	/// <summary>
	/// Shifts the y of every row not yet instantiated by the given amount; rows already created
	/// keep their positions.
	/// </summary>
	public void DetailCellHeightFloat(int _iFloatAmount)
	{
		if(m_DetailPreCreatDataList != null && m_DetailPreCreatDataList.Count > 0 )
		{
			for(int i = 0 ; i < m_DetailPreCreatDataList.Count ; i ++)
			{
				m_DetailPreCreatDataList[i].m_y += _iFloatAmount;
			}
		}
	}
}
