/*
 * Builds the row of machine icons inside a scroll view. CreatMachineIcon checks the data list,
 * sizes the scroll view and its scrollbar stop points, then starts Co_Build. Co_Build instantiates
 * one prefab per MachineData under m_MachineIconCreatRoot, sets each entry's play state, registers
 * click and press handlers with m_MachineIconMenuManager, and stores the MachineIcon in
 * m_MachineIconAry at the data's index. Icons are built inactive, activated together, placed left
 * to right by SortMachineIcon and then handed to the menu manager for centring. Init must have run
 * in Awake first, because the build only starts when the creation root was assigned.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;


public class MachineIconBuilder : MonoBehaviour
{
    public MachineIconMenuManager m_MachineIconMenuManager;
    public MachineIconScrollView m_MachineIconScrollView;

    public GameObject m_MachineIconPrefab_Full;
    public GameObject m_MachineIconPrefab_Half;
    public GameObject m_MachineIconPrefab_Large;

    public Transform m_MachineIconCreatRoot;

    public Vector2 m_GridSizeV2;
    public Vector2 m_CellSizeV2;
    public Vector2 m_ViewSizeV2;
    public Vector2 m_SoftnessV2;

    /// <summary>
    /// Set once by Init from Awake; when it is false, CreatMachineIcon still sets up the scroll
    /// view and scrollbar, but logs an error instead of building.
    /// </summary>
    private bool m_isSetSuccess;    //發動 生產機檯icon 的流程前, 做準備工作, 若失敗就不發動流程

    private GameObject m_MachineIconPrefab;

    /// <summary>
    /// Co_Build replaces this array on every build, with one slot per data entry in list order. A
    /// slot stays null when building that entry threw an exception.
    /// </summary>
    public MachineIcon[] m_MachineIconAry;

    [SerializeField] public Transform m_HrcRootIconTf;
    /// <summary>
    /// Exists only after a build in the LOBBY state, and SortHrcRootIcon reads it in that same
    /// state.
    /// </summary>
    private GameObject m_HrcRootIconInstantiate;

    public GameObject HrcRootIconInstantiate
    {
        get { return m_HrcRootIconInstantiate; }
    }
    
    /// <summary>
    /// Checks only the creation root; the prefabs, scroll view and menu manager references are not
    /// checked here.
    /// </summary>
    private void Init()
    {
        if (m_MachineIconCreatRoot == null)
        {
            m_isSetSuccess = false;
        }
        else
        {
            m_isSetSuccess = true;
        }
    }

    //當 download 機器完後重新更新 data 顯示 Download 按鈕用, all 機器執行
    public void RefreshMachineDownloadState(string strMachine, bool download)
    {
        // An unknown ID, or a call before any build has filled the array, returns silently.
        // Otherwise the flag is written into the icon's MachineData and the icon redraws.
        MachineIcon machine = GetMachineIcon(strMachine);
        if (machine == null)
        {
            return;
        }
        machine.m_MachineData.m_isDownload = download;
        machine.ReFleshIconData();
    }

    /// <summary>
    /// Linear search by m_sMachineID that returns the first match. Returns null when the array is
    /// null or empty, or when no entry matches.
    /// </summary>
    public MachineIcon GetMachineIcon(string strName)
    {
        if (m_MachineIconAry != null && m_MachineIconAry.Length > 0)
        {
            for (int i = 0; i < m_MachineIconAry.Length; ++i)
            {
                if (m_MachineIconAry[i].m_sMachineID == strName)
                {
                    return m_MachineIconAry[i];
                }
            }
        }
        return null;
    }

    /// <summary>
    /// Null data, or a size type other than the three listed (for example NONE), returns null.
    /// Instantiate then throws in Co_Build, the catch logs it, and that slot stays null.
    /// </summary>
    private GameObject GetIconUsePrefab(MachineData _MachineData)
    {
        if (_MachineData != null)
        {
            switch (_MachineData.m_IconSizeType)
            {
                case MachineData.SizeType.FULL:
                    return m_MachineIconPrefab_Full;
                case MachineData.SizeType.HALF:
                    return m_MachineIconPrefab_Half;
                case MachineData.SizeType.LARGE:
                    return m_MachineIconPrefab_Large;
            }
        }

        return null;
    }

    /// <summary>
    /// Applies fixed pixel sizes for LARGE and HALF and moves the title, plus the lock for HALF.
    /// FULL keeps the prefab's layout.
    /// </summary>
    private void SetIconSize(MachineIcon _MachineIcon)
    {
        switch (_MachineIcon.m_MachineData.m_IconSizeType)
        {
            case MachineData.SizeType.LARGE:
                _MachineIcon.Machine_Pic.m_MachineSprite.width = 670;
                _MachineIcon.Machine_Pic.m_MachineSprite.height = 609;
                _MachineIcon.Machine_Pic.m_MachineTitleSprite.gameObject.transform.localPosition = new Vector3(150f, 0f, 0f);
                break;
            case MachineData.SizeType.FULL:
                break;
            case MachineData.SizeType.HALF:
                _MachineIcon.Machine_Pic.m_MachineSprite.width = 348;
                _MachineIcon.Machine_Pic.m_MachineSprite.height = 280;
                _MachineIcon.m_LockFloatTf.localPosition = new Vector3(0f, 147f, 0f);
                _MachineIcon.Machine_Pic.m_MachineTitleSprite.gameObject.transform.localPosition = new Vector3(0f, 135f, 0f);
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// A null or empty list logs an error and returns before the scroll view is touched.
    /// </summary>
    public void CreatMachineIcon(List<MachineData> _MachineDataList)
    {
        //檢查初始資料
        if (_MachineDataList == null || _MachineDataList.Count == 0)
        {
            Debug.LogError("DON'T  HAVE  MACHINE DATA!!");
            return;
        }

        //檢查Scroll View 是否完成初始化
        m_MachineIconScrollView.SetViewSize();

        //取得 ViewSize, SoftnessSize
        m_ViewSizeV2 = m_MachineIconScrollView.GetViewSize();
        m_SoftnessV2 = m_MachineIconScrollView.GetSoftnessSize();

        //在 ScrollView 裏的 ScrollBar 創建可停駐的 Point
        if (m_MachineIconScrollView.m_IconScrollView != null && m_MachineIconScrollView.m_IconScrollView.horizontalScrollBar != null)
        {
            // Only the first DragonProgressPoint on the horizontal scrollbar gets the stop count.
            // If the scroll view or scrollbar is missing, this step is skipped.
            DragonProgressPoint[] ScrollBarPointry = m_MachineIconScrollView.m_IconScrollView.horizontalScrollBar.GetComponents<DragonProgressPoint>();
            if (ScrollBarPointry != null && ScrollBarPointry.Length > 0)
            {
                // Float division before CeilToInt rounds up: 10 machines with 4 steps gives 3.
                ScrollBarPointry[0].SetupPoint(Mathf.CeilToInt((float)_MachineDataList.Count / ScrollBarPointry[0].numberOfSteps));
            }
        }


        // The scroll view setup above has already run even when Init failed; only the icon build
        // is skipped.
        if (!m_isSetSuccess)
        {
            Debug.LogError("MachineIconBuilder is not set Seccess");
        }
        else
        {
            StartCoroutine(Co_Build(_MachineDataList));
        }
    }
    //動態創建機器Icon
    IEnumerator Co_Build(List<MachineData> _MachineDataList)
    {
        //依機台數量 Creat Icon Prefab 
        m_MachineIconAry = new MachineIcon[_MachineDataList.Count];
        // Each entry is built inside its own try, so one failing entry is logged and the rest
        // still build into the same array.
        for (int iMachineIndex = 0; iMachineIndex < _MachineDataList.Count; ++iMachineIndex)
        {
            //發生過有機台少一台的情況, 所以做此檢查
            try
            {
                GameObject _MachineIconPrefab = GetIconUsePrefab(_MachineDataList[iMachineIndex]);

                GameObject _MachineIconCreatRoot = GameObject.Instantiate(_MachineIconPrefab) as GameObject;
                // Assigning parent keeps the world transform, so scale and position are reset to
                // local identity and origin right after. SortMachineIcon later sets the real
                // position.
                _MachineIconCreatRoot.transform.parent = m_MachineIconCreatRoot;
                _MachineIconCreatRoot.transform.localScale = new Vector3(1, 1, 1);
                _MachineIconCreatRoot.transform.localPosition = new Vector3(0f, 0f, 0f);
                // The name is the sort ID padded to three digits plus the machine ID; sort 7 with
                // ID M1 gives 007_M1.
                _MachineIconCreatRoot.name = _MachineDataList[iMachineIndex].m_iSortID.ToString("000") + "_" + _MachineDataList[iMachineIndex].m_sMachineID;

                MachineData _SeverMachineData = _MachineDataList[iMachineIndex];

                // Coming-soon or disabled entries become SERVER_CAN_NOT_PLAY. All three branches
                // set m_isDownload to true.
                if (_SeverMachineData.m_sMachineID == MachineData.Machine_Comingsoon_ID
                    || !_SeverMachineData.m_isMachineEnable)
                {
                    _SeverMachineData.m_MachineState = MachineData.MachineStateType.SERVER_CAN_NOT_PLAY;
                    _SeverMachineData.m_isDownload = true;
                }
                else
                {
                    // The asset step for the machine name decides the state. Steps from
                    // End_DownloadFile through End_UnzipFile give CAN_PLAY, and every other step
                    // gives CLIENT_NO_DOWNLOAD_BUT_PLAYER_CAN_PLAY.
                    switch (AstHandler.Instance.GetStep(_SeverMachineData.m_sMachineName))
                    {
                        case AstData.Step.End_DownloadFile:
                        case AstData.Step.Start_UnzipFile:
                        case AstData.Step.Prgs_UnzipFile:
                        case AstData.Step.End_UnzipFile:
                            _SeverMachineData.m_MachineState = MachineData.MachineStateType.CAN_PLAY;
                            _SeverMachineData.m_isDownload = true;
                            break;

                        default:
                            _SeverMachineData.m_MachineState = MachineData.MachineStateType.CLIENT_NO_DOWNLOAD_BUT_PLAYER_CAN_PLAY;
                            _SeverMachineData.m_isDownload = true;
                            break;

                    }
                }

                //讓 icon 有機台入口的功能
                m_MachineIconMenuManager.AddMachineIconClickTriggerHandler(
                     _MachineIconCreatRoot,
                     _SeverMachineData.m_iSortID,
                     _SeverMachineData.m_MachineEnteranceType,
                     _SeverMachineData.m_MachineState);

                // Both handler calls receive the state chosen above, so that state must be set
                // before they run.
                m_MachineIconMenuManager.AddMachineIconPressTriggerHandler(
                    _MachineIconCreatRoot,
                    _SeverMachineData.m_iSortID,
                    _SeverMachineData.m_MachineEnteranceType,
                    _SeverMachineData.m_MachineState);

                m_MachineIconAry[iMachineIndex] = _MachineIconCreatRoot.GetComponent<MachineIcon>();

                m_MachineIconAry[iMachineIndex].m_MachineData = _SeverMachineData;
                //Set MachineIcon 使用不同 Size 的 Sprite
                m_MachineIconAry[iMachineIndex].SetMachineIcomBySelfData();

                //for 進進去會出先 機檯OUT BOUND 再滑動, 為了在 awake 前設定 StartPosition , 先關閉
                m_MachineIconAry[iMachineIndex].gameObject.SetActive(false);

            }
            catch (System.Exception ex)
            {
                Debug.LogError(ex.ToString());
            }

        }

        // The root icon is created only in LOBBY, and SortMachineIcon checks the same state before
        // placing it, so the two checks must stay in step.
        if (DragonCtrl.State == DragonCtrl.DragonState.LOBBY)
        {
            CreateHrcRootIcon();
        }

        // A tile whose build failed leaves null here; such slots are skipped.
        for (int a = 0; a < m_MachineIconAry.Length; ++a)
        {
            if (m_MachineIconAry[a] != null)
                m_MachineIconAry[a].gameObject.SetActive(true);
        }
            
        // Layout runs after activation and before the menu manager's centring call.
        SortMachineIcon(m_MachineIconAry);

        m_MachineIconMenuManager.AlignCenterMachineIcon();

        // This is the only yield. StartCoroutine runs everything above at once, so the build and
        // layout finish before CreatMachineIcon returns.
        yield return new WaitForEndOfFrame();
    }

    private void CreateHrcRootIcon()
    {
        // Clones the serialized template. Each call makes a new clone and overwrites the stored
        // reference.
        m_HrcRootIconInstantiate = GameObject.Instantiate(m_HrcRootIconTf.gameObject) as GameObject;
        m_HrcRootIconInstantiate.transform.parent = m_MachineIconCreatRoot;
        m_HrcRootIconInstantiate.transform.localScale = new Vector3(1, 1, 1);
        m_HrcRootIconInstantiate.transform.localPosition = new Vector3(0f, 0f, 0f);
        m_HrcRootIconInstantiate.name = "HRC_ROOT_ICON";
    }


    /// <summary>
    /// Places the root icon and returns the x where the next icon starts, which is its widget width
    /// plus the cell spacing further on. Starting at x -500 with width 300 and cell x 20 gives
    /// -180.
    /// </summary>
    private int SortHrcRootIcon(int _iX, float _iY)
    {
        m_HrcRootIconInstantiate.transform.localPosition = new Vector3(_iX, _iY, -10f);
        _iX = _iX + m_HrcRootIconInstantiate.GetComponent<HRCIcon>().GetUIWidgetWidth + (int)m_CellSizeV2.x;

        return _iX;
    }

    //大小型機檯排序
    private void SortMachineIcon(MachineIcon[] _MachineIconAry)
    {
        // Uses the first icon's sprite width, read before this method resizes anything. Stays 0
        // when the first slot is null.
        var TwiceMachineIconWidth = 0;
        if (_MachineIconAry != null &&
            _MachineIconAry[0] != null)
        {
            TwiceMachineIconWidth = _MachineIconAry[0].Machine_Pic.m_MachineSprite.width;
        }
        
        const int SortPadding = 470;

        const float ScaleRatio = 0.59f;
        

        // This is half the visible width in root units, negated. Screen.width 1920 with multiplier
        // 1 gives -(1920 / 0.59 / 2), truncated to -1627.
        var RichTrueWidth2 = (int)-(Screen.width / BaseFunc.GetRootPixelMultiplier() / ScaleRatio / 2);

        // RICH_LOBBY starts 20 units right of that edge. Other states take the negated visible
        // width minus 470, integer-halve it, then add half the first icon's width. With 1920 and
        // multiplier 1: -(3254.2 - 470) truncates to -2784, halves to -1392, and a width of 600
        // brings it to -1092.
        var RichTrueWidth = DragonCtrl.State == DragonCtrl.DragonState.RICH_LOBBY
            ? RichTrueWidth2 +20
            : (int)-(Screen.width / BaseFunc.GetRootPixelMultiplier() / ScaleRatio - SortPadding) / 2 + TwiceMachineIconWidth / 2;

        // isIconReverse means the previous HALF icon took the top slot, so the next HALF goes
        // below it. shiftWidth holds the previous icon's sprite width for stepping back.
        bool isIconReverse = false;
        float currentUIIconPosition_Y = 0;
        int shiftWidth = 0;

        // In LOBBY the root icon takes the starting x, and the machine icons begin after it.
        if (DragonCtrl.State == DragonCtrl.DragonState.LOBBY)
        {
            RichTrueWidth = SortHrcRootIcon(RichTrueWidth, currentUIIconPosition_Y);
        }

        for (int i = 0; i < _MachineIconAry.Length; i++)
        {
            MachineIcon _MachineIcon = _MachineIconAry[i];
            if (_MachineIcon == null)
                continue;
            //3 個排序策略

            if (_MachineIcon.m_MachineData.m_IconSizeType == MachineData.SizeType.HALF)
            {
                // Second HALF of a pair: x steps back by the previous width plus spacing, so this
                // icon sits under the top one at y -150. With the top icon at x 0, width 348 and
                // cell 20, x had moved to 368 and returns to 0. It then advances by this icon's
                // own width plus spacing.
                if (isIconReverse)
                {
                    currentUIIconPosition_Y = -150;
                    RichTrueWidth = RichTrueWidth - shiftWidth - (int)m_CellSizeV2.x;

                    _MachineIcon.gameObject.transform.localPosition = new Vector3(RichTrueWidth,
                        currentUIIconPosition_Y, -10f);
                    RichTrueWidth = RichTrueWidth + _MachineIcon.Machine_Pic.m_MachineSprite.width +
                                    (int)m_CellSizeV2.x;

                    SetIconSize(_MachineIcon);

                    isIconReverse = false;
                }
                else
                {
                    // First HALF takes the top slot at y 150 and opens a pair.
                    currentUIIconPosition_Y = 150;

                    _MachineIcon.gameObject.transform.localPosition = new Vector3(RichTrueWidth, currentUIIconPosition_Y, -10f);

                    SetIconSize(_MachineIcon);

                    RichTrueWidth = RichTrueWidth + _MachineIcon.Machine_Pic.m_MachineSprite.width + (int)m_CellSizeV2.x;
                    if (i + 1 < _MachineIconAry.Length && _MachineIconAry[i + 1] != null)
                    {

                        // If the next icon is not HALF, the bottom slot stays empty, so this
                        // icon's collider is moved down (offset -147) and made 595 tall. The last
                        // icon in the array is left unchanged.
                        if (_MachineIconAry[i + 1].m_MachineData.m_IconSizeType != MachineData.SizeType.HALF)
                        {
                            var boxCollider2D =
                                _MachineIcon.gameObject.GetComponent<BoxCollider2D>();

                            if (boxCollider2D != null)
                            {
                                boxCollider2D.offset = new Vector2(168, -147);
                                boxCollider2D.size = new Vector2(352, 595);
                            }
                        }
                    }



                    isIconReverse = true;
                }
            }
            else
            {
                // FULL, LARGE and any other type sit at y 0 and close any open pair.
                currentUIIconPosition_Y = 0;
                _MachineIcon.gameObject.transform.localPosition = new Vector3(RichTrueWidth, currentUIIconPosition_Y, -10f);

                SetIconSize(_MachineIcon);

                RichTrueWidth = RichTrueWidth + _MachineIcon.Machine_Pic.m_MachineSprite.width + (int)m_CellSizeV2.x;
                isIconReverse = false;
            }

            // Recorded after every placed icon, so a bottom HALF steps back by the width of the
            // icon just before it.
            shiftWidth = _MachineIcon.Machine_Pic.m_MachineSprite.width;
        }
    }


    void Awake()
    {
        Init();
    }


    void Start()
    {

    }

    void OnDestroy()
    {
        StopCoroutine(Co_Build(null));
    }

}
