/*
 * Drives the jackpot winner history popup. It fades its panels in, fills a grid with one
 * JackpotWinnerHistoryItem per history entry, and shows the current jackpot amount and the
 * high-roller grand winner. On Close it fades out and destroys itself. Start reads the history
 * from LobbyMachineJackpotCtrl and starts timed item creation and fade-in with InvokeRepeating. It
 * then picks a view type from the available data and applies the fixed positions and clip regions
 * for that type. Update keeps the jackpot label current until no amount is available.
 */
using UnityEngine;

public class JackpotWinnerHistoryWindow : MonoBehaviour
{
    /// <summary>
    /// Static event shared by every instance. It is raised with true in Awake and false in Close,
    /// so listeners can track whether the popup is open.
    /// </summary>
    public static event VoidBoolCallBack s_ShowCallback;

    // 顯示用panel切分
    public UIPanel[] m_PanelAry;
    // 場次VIP等級限制
    [SerializeField]
    private Transform m_VipLimitObj;
    // 提示文字
    public GameObject m_NormalJPObj;
    public GameObject m_HrcJPObj;
    // 大赢家
    public Transform m_WinnerTitle;
    public Transform m_FloatObjTs;
    // HRC 顯示的 Grand Winner
    public JackpotWinnerHistoryItem m_HighRollerGrandWinner;
    // 上面JP值
    public UILabel m_NormalJPLabelAnimation;
    public UILabel m_HRCJPLabelAnimation;
    // Grid
    public UIGrid m_Grid;
    // JackpotWinnerHistortItemPrefab;
    public GameObject m_JackpotWinnerHistortItemPrefab;
    // 赢家历史 rootUI ;
    public Transform m_ItemRoot;
    // HRC 来宾大厅进入按钮
    public Transform m_HRCJPTitleTf;
    // JPWinnerHistoryData datas;
    private JPWinnerHistoryData[] m_JPWinnerHistoryDataAry;
    // HRC来宾大厅按钮
    public BoxCollider m_JackpotCoinButtonScale;
    private Transform _ts;
    // item list Panel
    private UIPanel m_ListPanel;
    /// <summary>
    /// View mode (0 to 3) set by GetViewType and compared against JPWindowViewType values in
    /// SetView.
    /// </summary>
    int m_iViewType;
    /// <summary>
    /// Index of the last created item. It starts at -1 so the first CreatItem tick creates entry 0.
    /// </summary>
    private int m_iCount = -1;
    // 临时alpha计数器;
    private float m_fAlpha = 0f;

    /// <summary>
    /// Both singletons are captured once by the field initializers when the component is created,
    /// so they must exist before this window is instantiated.
    /// </summary>
    private LobbyMachineJackpotCtrl m_Ctrl = LobbyMachineJackpotCtrl.Instance;

    private JackpotNumberCount m_JackpotCoinCenter = JackpotNumberCount.MonoRef;



    void Awake()
    {
        // Panels start fully transparent and FadeIn raises their alpha.
        for (int i = 0; i < m_PanelAry.Length; ++i)
        {
            m_PanelAry[i].alpha = 0f;
        }

        if (s_ShowCallback != null)
        {
            s_ShowCallback(true);
        }
    }

    void Start()
    {
        // With no history entries, the popup closes at once without building anything.
        if (m_Ctrl == null || m_Ctrl.GetWinnerHistoryData == null || m_Ctrl.GetWinnerHistoryData.Length <= 0)
        {
            Close();
            return;
        }

        // Keeps a reference to the controller's array rather than a copy.
        if (m_JPWinnerHistoryDataAry == null || m_JPWinnerHistoryDataAry.Length <= 0)
        {
            m_JPWinnerHistoryDataAry = new JPWinnerHistoryData[m_Ctrl.GetWinnerHistoryData.Length];
            m_JPWinnerHistoryDataAry = m_Ctrl.GetWinnerHistoryData;
        }
        // 创建数据仓
        if (m_JPWinnerHistoryDataAry != null || m_JPWinnerHistoryDataAry.Length > 0)
        {
            // 创建赢家历史窗体
            InvokeRepeating("CreatItem", 0.1f, 0.1f);
        }
        // 设置HRC JP值
        SetJackpotCoinLabel();
        // 设置HRC JP Grand Winner值
        SetHRCJackpotGrandWinner();
        // 获取窗体类型
        GetViewType();

        // Below the HRC unlock level, the coin button's collider is turned off so it cannot be
        // clicked.
        if( UserData.Instance.m_iLv < ArgsCtrl.Instance.m_iHRCUnlockLv )
        {
            m_JackpotCoinButtonScale.enabled = false;
        }

        // init View ;
        SetView();
        //日文修改画面

        if (LanguageCtrl.Instance._LanguageType == LanguageCtrl.LanguageType.JP)
        {
            // Japanese text gets a smaller, non-uniform scale on the HRC title.
            m_HRCJPTitleTf.localScale = new Vector3(0.7f, 0.78f, 0.78f);
        }

        InvokeRepeating("FadeIn", 0.1f, 0.03f);
    }

    void Update()
    {
        // Refreshes the jackpot amount every frame. Once no positive amount is available, Update
        // stops until the component is re-enabled, which SetView does for the combined view.
        if (!SetJackpotCoinLabel())
        {
            this.enabled = false;
        }
    }

    void OnDestroy()
    {
    }
    #region public function

    /// <summary>
    /// 起始panle  屬性所要設定的值;
    /// </summary>
    /// <param name="_iDepth"></param>
    public void SetPanelDepthStartWith( int _iDepth )
    {
        // For example, start depth 10 with three panels gives depths 10, 11 and 12, keeping their
        // stacking order.
        for (int i = 0; i < m_PanelAry.Length; ++i)
        {
            m_PanelAry[i].depth = _iDepth + i;
        }
    }
    #endregion public function
    #region private funciton

    /// <summary>
    /// 获取窗体类型
    /// (只显示HRC赢家历史,只显示HRCJP,只显示Normal Jp,都显示)
    /// </summary>
    private void GetViewType()
    {
        // Both setters also write to the UI, so deciding the view type refreshes the label and the
        // grand winner item as a side effect.
        bool isNormaJP = SetJackpotCoinLabel();
        bool isHRCJP = SetHRCJackpotGrandWinner();
        //切换场次 如果取得赢家历史 为空值的时候
        if( !isNormaJP )
        {
            if( m_JPWinnerHistoryDataAry == null || m_JPWinnerHistoryDataAry.Length <= 0 )
            {
                Close();
                return;
            }
        }

        // 顯示哪些element; and 決定是否要關閉JP animaton;
        if( isNormaJP && isHRCJP )
        {
            // 3 means both the normal amount and an HRC grand winner exist, 2 only the normal
            // amount, 1 only the grand winner, and 0 neither.
            m_iViewType = 3;
        }
        else if( isNormaJP )
        {
            m_iViewType = 2;
        }
        else if( isHRCJP )
        {
            m_iViewType = 1;
        }
        else
        {
            m_iViewType = 0;
        }

        //大厅 可进 但是没有 jp 奖池的值的时候 也按照 jp 封池情况处理
        if( DragonCtrl.State == DragonCtrl.DragonState.MACHINE &&
            DragonCtrl.MachineState == DragonCtrl.DragonState.LOBBY &&
            m_JackpotCoinCenter.GetCoin( DragonCtrl.s_sNowMachineID, JackpotType.MINOR ) <= 0 &&
            m_JackpotCoinCenter.GetCoin( DragonCtrl.s_sNowMachineID, JackpotType.JACKPOT ) <= 0 )
        {
            // In a machine lobby whose MINOR and JACKPOT pools are both zero or below, the normal
            // amount is ignored. The type then falls back to 1 or 0 based only on the HRC grand
            // winner.
            if( isHRCJP )
            {
                //可进HRC
                m_iViewType = 1;
            }
            else
            {
                //普通大厅
                m_iViewType = 0;
            }
        }
    }

    /// <summary>
    /// 设置 赢家历史 根据窗体类型 显示
    /// </summary>
    private void SetView()
    {
        m_ListPanel = m_ItemRoot.gameObject.GetComponent<UIPanel>();

        // The window counts as HRC when outside a machine, or when the current machine ID contains
        // "_high". Only the combined view uses this, to choose which hint object to show.
        bool isHRC = (global::DragonCtrl.State != global::DragonCtrl.DragonState.MACHINE || global::DragonCtrl.s_sNowMachineID.Contains("_high"));

        float offsetY = 0;
        if (m_iViewType == (int)JPWindowViewType.NORMAL_JP)
        {
            // close button scale collider false
            m_JackpotCoinButtonScale.enabled = false;
            // close HRC grand winner item
            m_HighRollerGrandWinner.gameObject.SetActive(false);
            // normal JP object close
            m_NormalJPObj.SetActive(false);
            m_HrcJPObj.SetActive(false);
            // Fixed layout for this view. The clip region is center x, center y, width and height
            // in NGUI panel units.
            m_ListPanel.clipOffset = new Vector2(0, -108f);
            m_FloatObjTs.localPosition = new Vector3(-2, 346, 0);
            m_ItemRoot.transform.localPosition = new Vector3(0f, 200f, 0);
            m_ListPanel.baseClipRegion = new Vector4(0, -173.82f, 486f, 719.5f);
        }
        else if (m_iViewType == (int)JPWindowViewType.ONLY_HRC_JP)
        {
            // HRC button false
            m_JackpotCoinButtonScale.enabled = false;
            // setActive true
            m_HighRollerGrandWinner.gameObject.SetActive(true);
            // normal JP object close
            m_NormalJPObj.SetActive(false);
            m_HrcJPObj.SetActive(false);
            m_ListPanel.clipOffset = new Vector2(0, 54);
            m_FloatObjTs.localPosition = new Vector3(-2, 346, 0);
            m_ItemRoot.transform.localPosition = new Vector3(0f, 88f, 0);
            m_ListPanel.baseClipRegion = new Vector4(0, -184f, 284.3f, 350);
        }
        else if (m_iViewType == (int)JPWindowViewType.NORMAL_AND_HRC_JP)
        {
            m_HighRollerGrandWinner.gameObject.SetActive(true);
            m_NormalJPObj.SetActive(!isHRC);
            m_HrcJPObj.SetActive(isHRC);
            // The grand winner item and the list shift down by 50 units: grand winner y goes from
            // -126 to -176 and item root y from 31 to -19.
            offsetY = 50;
            m_HighRollerGrandWinner.transform.localPosition = new Vector3(1f, -126 - offsetY, 0f);
            m_ItemRoot.transform.localPosition = new Vector3(0f, 31f - offsetY, 0f);


            // 大厅没有JPHRC 和 对战时
            if (isHRC)
            {
                m_WinnerTitle.localPosition = new Vector3(0, -51f, 0);
                m_ListPanel.baseClipRegion = new Vector4(0, -80f, 486f, 240.4f);
            }
            else
            {
                m_WinnerTitle.localPosition = new Vector3(0f, -51f, 0);
                m_ListPanel.baseClipRegion = new Vector4(0, -80f, 486f, 240.4f);



            }
            //开启 持续 大赢家 显示 提示文字 显示
        
           

            this.enabled = true;
        }

        // HRC 对战场封池的时候 都显示 
        bool canJp = LobbyMachineJackpotCtrl.Instance.isCanJackpot;
        // When jackpots are closed inside a machine and the view is not one of the two single-mode
        // layouts, both hints are hidden and the VIP limit notice is shown in their place.
        if (!canJp && DragonCtrl.State == DragonCtrl.DragonState.MACHINE && m_iViewType != (int)JPWindowViewType.ONLY_HRC_JP && m_iViewType != (int)JPWindowViewType.NORMAL_JP)
        {
            // normal JP off
            m_NormalJPObj.SetActive(false);
            // hrc jp off
            m_HrcJPObj.SetActive(false);
            // col on
            m_VipLimitObj.gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// 设置High Roller JackpotGrandWinner Item
    /// </summary>
    private bool SetHRCJackpotGrandWinner()
    {
        // 大厅
       JPWinnerHistoryData dataHRC = m_Ctrl.m_HighRollerJackpotGrandWinner;
       // Returns true only when the controller has a grand winner. The row is re-initialized on
       // every call.
       if (dataHRC != null)
       {
           m_HighRollerGrandWinner.Init(dataHRC);
           return true;
       }
       else
       {
           return false;
       }



    }

    /// <summary>
    /// 设置 JackpotCoin
    /// </summary>
    private bool SetJackpotCoinLabel( )
    {
        string machineId = DragonCtrl.s_sNowMachineID;
        bool isLobby = DragonCtrl.State != DragonCtrl.DragonState.MACHINE;

        if( m_NormalJPLabelAnimation != null)
        {
            double showCoin = 0;
            // Outside a machine and in the rich lobby, the top-bar HRC_LAYER_A amount is shown. In
            // any other machine state, it is that machine's JACKPOT pool.
            if ( isLobby )
            {
                showCoin = m_JackpotCoinCenter.GetTopbarCoin(JackpotType.HRC_LAYER_A);
            }
            else if (DragonCtrl.MachineState == DragonCtrl.DragonState.RICH_LOBBY)
            {
                showCoin = JackpotNumberCount.MonoRef.GetTopbarCoin(JackpotType.HRC_LAYER_A);
            }
            else
            {
                showCoin = JackpotNumberCount.MonoRef.GetCoin(machineId, JackpotType.JACKPOT);
            }

            if ( m_JackpotCoinCenter != null && showCoin > 0 )
            {
                // Both labels get the same N0 text, so 1234567 becomes "1,234,567" with the
                // current culture's group separator. The return value says whether an amount above
                // zero was shown.
                string str = showCoin.ToString("N0");
				MultLang.SetLabel(m_HRCJPLabelAnimation, showCoin.ToString("N0") );
                MultLang.SetLabel(m_NormalJPLabelAnimation, showCoin.ToString("N0"));
                return true;
            }
            else
            {
                return false;
            }
        }
        else
        {
            return false;
        }
    }

    /// <summary>
    /// 创建单个赢家历史Item 当赢家历史遍历完成时 关闭这个窗口
    /// </summary>
    private void CreatItem()
    {
        // With 3 entries, ticks at 0.1 s, 0.2 s and 0.3 s create items 0, 1 and 2. The fourth tick
        // only cancels the repeat, and the window stays open.
        m_iCount++;
        if( m_iCount >= m_JPWinnerHistoryDataAry.Length )
        {
            this.CancelInvoke("CreatItem");
            return;
        }

        GameObject itemObj = GameObject.Instantiate(m_JackpotWinnerHistortItemPrefab);
        _ts = itemObj.transform;
        _ts.parent = m_ItemRoot;
        _ts.transform.localScale = Vector3.one;
        _ts.transform.localPosition = Vector3.zero;
        JackpotWinnerHistoryItem item = itemObj.GetComponent<JackpotWinnerHistoryItem>();
        item.Init(m_JPWinnerHistoryDataAry[m_iCount]);
        // The grid is laid out again after each add, so rows appear in entry order.
        m_Grid.Reposition();
    }
    #endregion private funciton
    #region public function
    public void Close()
    {
        if (s_ShowCallback != null)
        {
            s_ShowCallback(false);
        }

        // FadeIn is stopped first so the two repeats don't both change m_fAlpha. FadeOut continues
        // from the current alpha.
        this.CancelInvoke("FadeIn");
        if (gameObject != null)
        {
            InvokeRepeating("FadeOut", 0.01f, 0.03f);
        }
    }
    /// <summary>
    /// click JpCoin , invoke HRC Lobby Command;
    /// </summary>
    public void ClickJPCoin()
    {
        if (LobbyHost.MonoRef != null)
        {
            LobbyHost.MonoRef.GotoHRCLobby();
        }
    }
    #endregion public function
    #region Animation

    private void FadeIn()
    {
        // Alpha rises by 0.15 every 0.03 s (0.15, 0.30, …) and reaches 1.05 on the seventh tick,
        // then stops.
        m_fAlpha += 0.15f;

        for (int i = 0; i < m_PanelAry.Length; ++i)
        {
            m_PanelAry[i].alpha = m_fAlpha;
        }

        if (m_fAlpha >= 1)
        {
            this.CancelInvoke("FadeIn");
        }
    }

    private void FadeOut()
    {
        // From a finished fade-in at 1.05, six ticks of -0.2 bring alpha to about -0.15, after
        // which the object is destroyed.
        m_fAlpha -= 0.2f;

        for (int i = 0; i < m_PanelAry.Length; ++i)
        {
            m_PanelAry[i].alpha = m_fAlpha;
        }

        if (m_fAlpha <= 0)
        {
            this.CancelInvoke("FadeOut");
            Destroy(gameObject);
        }
    }
    #endregion
}
