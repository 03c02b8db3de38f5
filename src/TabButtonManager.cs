/*
 * Coordinates a group of TabButtons so at most one is selected at a time. Init reads each
 * GameObject in m_ObjTabButtonList, assigns its list index as the tab ID, subscribes to its select
 * event, marks every tab off, then selects m_iDefaultSelectIndex without messaging. A press flows
 * through PressTabButton into SetTabButton. That updates m_isTabOnSelectList, has each TabButton
 * redraw, optionally calls m_sFunctionName on m_TargetObj with the index, and reorders sprite
 * depths. AutoSetTab, Clear and AddObjToTabList change the list; ReleaseInit unsubscribes and
 * clears m_isInit so the next Init rebuilds.
 */
using UnityEngine;
using System.Collections.Generic;

//
// 因為 FUI 用的不是 UIPanel 而是 GameObject，所以獨立一個 TabButton 出來!
//

public class TabButtonManager : MonoBehaviour
{
    public enum m_LayerType
    {
        NONE,               // 無
        SORT,               // 仔照設定順序
        SELECT_ALWAYS_ON_TOP        // 選中的永遠在最上層，其他依照設定好的順序
    };

    // 開關型的兩個分頁: 開 / 關
    public enum TabType
    {
        TAB_ON = 0,
        TAB_OFF = 1,
    };

    public bool m_isCanReclick = false;
    public m_LayerType m_SortType = m_LayerType.NONE;
    public GameObject m_TargetObj;
    public string m_sFunctionName;
    public int m_iDefaultSelectIndex;

    [Tooltip("No Need To Set, It Will Automatically Add By This Script")]
    public List<GameObject> m_ObjTabButtonList;

    // 編輯器 Data
    #region TabAutoSet
    public string ___TabAutoSet___;
    public Transform m_TabPositionAnchor;
    public GameObject m_AutoSetTabObj;
    public Vector2 m_iTabCellVec2;
    #endregion

    // 初始化 Data
    #region LayoutData
    [Tooltip("No Need To Set, It Will Automatically Deal By This Script")]
    public List<TabButton> m_TabButtonList;
    [Tooltip("No Need To Set, It Will Automatically Deal By This Script")]
    public List<bool> m_isTabOnSelectList;    // 如果有允許重複點擊，地一次點擊 通知 Target Message 之後就會通知兩次
    #endregion

    // 處理 Data
    #region WorkData
    private int m_iNowSelectIndex;
    private int m_iDepthAnchor;
    #endregion

    private bool m_isInit = false;

    private void Awake()
    {
        Init();
    }

    private void Init()
    {
        if (m_isInit)
        {
            return;
        }

        // The derived lists are rebuilt from scratch, so after a rebuild their indices line up
        // with m_ObjTabButtonList.
        m_TabButtonList.Clear();
        m_isTabOnSelectList.Clear();

        // With no tabs, m_isInit stays false, so GoIndex calls Init again on its next use.
        if (m_ObjTabButtonList.Count == 0)
        {
            return;
        }

        for (int i = 0; i < m_ObjTabButtonList.Count; ++i)
        {
            // Each entry must carry a TabButton; its ID is overwritten with the list position,
            // replacing any index given to AddObjToTabList.
            TabButton tempTabButton = m_ObjTabButtonList[i].GetComponent<TabButton>();
            tempTabButton.m_iID = i;
            m_TabButtonList.Add(tempTabButton);
            m_isTabOnSelectList.Add(false);       // 先設定為"關閉"
            m_TabButtonList[i].OnTabSelectEvent += PressTabButton;
            
            // An empty function name falls back to TabButtonPress; this only happens when at least
            // one tab exists.
            if (m_sFunctionName == string.Empty)
            {
                m_sFunctionName = "TabButtonPress";
            }
        }

        if (m_SortType != m_LayerType.NONE)
        {
            // The first tab's current sprite depth becomes the top depth used by SortSpriteLayer.
            m_iDepthAnchor = m_TabButtonList[0].GetSpriteDepth();
            SortSpriteLayer(m_iDefaultSelectIndex);
        }

        // The default tab is selected with no message, so m_TargetObj hears nothing at startup.
        if (m_iDefaultSelectIndex < m_ObjTabButtonList.Count && m_iDefaultSelectIndex >= 0)
        {
            // TabButton 預設值給0 並且 通知 Target Message
            SetTabButton(m_iDefaultSelectIndex, false);
        }
        else
        {
            Debug.Log("Tab Button Set Index Wrong");
        }

        m_isInit = true;
    }

    private void PressTabButton(object sender, System.EventArgs e)
    {
        // e is cast to OnTabSelectArgs; its _iID is the index Init assigned to the pressed tab.
        TabButton.OnTabSelectArgs _arg = e as TabButton.OnTabSelectArgs;
        SetTabButton(_arg._iID, true);
    }

    /// <summary>
    /// Only the upper bound is checked here. With m_isCanReclick every call reselects and messages
    /// again, even for the tab already on; otherwise pressing the selected tab changes nothing.
    /// Depth sorting runs in both cases.
    /// </summary>
    private void SetTabButton(int _iID, bool _isSendMessage, bool useObjModeButOnlySetSprite = false)
    {
        if (_iID >= m_TabButtonList.Count)
        {
            Debug.LogError("Tab Button is out of range");
            return;
        }

        if (m_isCanReclick)
        {
            // 能重複點擊的話就直接略過判斷
            for (int i = 0; i < m_isTabOnSelectList.Count; ++i)
            {
                m_isTabOnSelectList[i] = false;
            }
            m_isTabOnSelectList[_iID] = true;
            SetTabButtonSprite(m_isTabOnSelectList, useObjModeButOnlySetSprite);
            if (_isSendMessage)
            {
                SendMessageToTarget(_iID);
            }
        }
        else
        {
            // 不能重複點擊則要判斷是否是第一次點擊
            if (m_isTabOnSelectList[_iID] != true)
            {
                for (int i = 0; i < m_isTabOnSelectList.Count; ++i)
                {
                    m_isTabOnSelectList[i] = false;
                }
                m_isTabOnSelectList[_iID] = true;
                SetTabButtonSprite(m_isTabOnSelectList, useObjModeButOnlySetSprite);
                if (_isSendMessage)
                {
                    SendMessageToTarget(_iID);
                }
            }
        }
        if (m_SortType != m_LayerType.NONE)
        {
            SortSpriteLayer(_iID);
        }
    }

    private void SetTabButtonSprite(List<bool> _isTabOnSelectList, bool useObjModeButOnlySetSprite = false)
    {
        // Guards against a state list built for a different tab count; nothing is redrawn on a
        // mismatch.
        if (_isTabOnSelectList.Count != m_TabButtonList.Count)
        {
            Debug.LogError("TabButton Not Match");
            return;
        }
        
        for (int i = 0; i < _isTabOnSelectList.Count; ++i)
        {
            m_TabButtonList[i].SetButtonState(_isTabOnSelectList[i], useObjModeButOnlySetSprite);
        }
    }

    /// <summary>
    /// Depths count down from m_iDepthAnchor by list position. With anchor 10 and three tabs, SORT
    /// gives 9, 8, 7. SELECT_ALWAYS_ON_TOP with tab 1 selected gives 9, 10, 7, lifting only the
    /// selected tab to the anchor itself.
    /// </summary>
    private void SortSpriteLayer(int _iSelectIndex)
    {
        Debug.LogError("SortSpriteLayer :: " + _iSelectIndex);
        switch (m_SortType)
        {
            case m_LayerType.NONE:
                {
                    // 什麼都不趕間
                    break;
                }
            case m_LayerType.SORT:
                {
                    // 序列整理
                    for (int i = 0; i < m_TabButtonList.Count; ++i)
                    {
                        m_TabButtonList[i].SetSpriteDepth(m_iDepthAnchor - (i + 1));
                    }
                    break;
                }
            case m_LayerType.SELECT_ALWAYS_ON_TOP:
                {
                    // 選中的永遠在最上層，其他依照設定好的順序
                    for (int i = 0; i < m_TabButtonList.Count; ++i)
                    {
                        if (i == _iSelectIndex)
                        {
                            m_TabButtonList[i].SetSpriteDepth(m_iDepthAnchor);
                        }
                        else
                        {
                            m_TabButtonList[i].SetSpriteDepth(m_iDepthAnchor - (i + 1));
                        }

                    }
                    break;
                }
            default:
                {
                    break;
                }
        }
    }

    private void SendMessageToTarget(int _iID)
    {
        if (m_TargetObj != null)
        {
            // SendMessage calls the named method on every component of m_TargetObj, passing the
            // tab index.
            m_TargetObj.SendMessage(m_sFunctionName, _iID);    // 這邊可以繼續看是否要用事件觸發 傳送資料
        }
    }

    public int GetTabLength()
    {
        return m_ObjTabButtonList.Count;
    }

    /// <summary>
    /// Returns the first selected index, or m_iDefaultSelectIndex when no tab is marked, e.g.
    /// before Init or after Clear.
    /// </summary>
    public int GetNowSelect()
    {
        m_iNowSelectIndex = m_iDefaultSelectIndex;
        for (int i = 0; i < m_isTabOnSelectList.Count; ++i)
        {
            if (m_isTabOnSelectList[i] == true)
            {
                m_iNowSelectIndex = i;
                break;
            }
        }
        return m_iNowSelectIndex;
    }

    /// <summary>
    /// New tabs are appended after any existing ones, named by their loop index padded to three
    /// digits (000, 001, ...) and placed at m_iTabCellVec2 times that index. A cell of (120, 0)
    /// puts the third at (240, 0, 0). A label is set only where _sTabString has an entry. The
    /// manager then unsubscribes and reinitializes so the new tabs get IDs and handlers.
    /// </summary>
    public void AutoSetTab(int _iAmount, string[] _sTabString = null)
    {
        if (m_AutoSetTabObj == null)
        {
            return;
        }
        for (int i = 0; i < _iAmount; ++i)
        {
            GameObject tempObj = Instantiate(m_AutoSetTabObj);

            if (m_TabPositionAnchor != null)
            {
                tempObj.transform.parent = m_TabPositionAnchor;
            }
            else
            {
                tempObj.transform.parent = this.gameObject.transform;
            }
            tempObj.name = i.ToString("000");

            // 設定大小
            tempObj.transform.localScale = new Vector3(1, 1, 1);

            // 設定位置
            tempObj.transform.localPosition = new Vector3(m_iTabCellVec2.x * i, m_iTabCellVec2.y * i, 0);

            // 放進 Tab 容器
            m_ObjTabButtonList.Add(tempObj);

            if (tempObj.GetComponent<TabButton>() && _sTabString != null && i < _sTabString.Length)
            {
                tempObj.GetComponent<TabButton>().SetUILabel(_sTabString[i]);
            }
        }
        if (m_isInit && m_SortType != m_LayerType.NONE && m_TabButtonList.Count > 0)
        {
            // Give the first tab back its starting depth, so Init reads the same anchor again.
            m_TabButtonList[0].SetSpriteDepth(m_iDepthAnchor);
        }
        ReleaseInit();
        Init();
    }

    /// <summary>
    /// Unsubscribing first keeps a later Init from adding PressTabButton a second time to tabs
    /// still in the list.
    /// </summary>
    private void ReleaseInit()
    {
        for (int i = 0; i < m_TabButtonList.Count; ++i)
        {
            m_TabButtonList[i].OnTabSelectEvent -= PressTabButton;
        }
        m_isInit = false;
    }

    /// <summary>
    /// A TabButton is added if missing and set to react to clicks. The object is only listed; it
    /// joins the group once Init runs with m_isInit cleared, for example after Clear followed by
    /// Reset or GoIndex.
    /// </summary>
    public void AddObjToTabList(GameObject _obj, int _iIndex)
    {
        if (_obj == null)
        {
            return;
        }

        TabButton tempButton = _obj.GetComponent<TabButton>();
        if (tempButton == null)
        {
            _obj.AddComponent<TabButton>();
            tempButton = _obj.GetComponent<TabButton>();
        }

        if (tempButton != null)
        {
            tempButton.m_iID = _iIndex;
            tempButton._EventType = TabButton.m_EventType.CLICK;
        }
        else
        {
            return;
        }

        m_ObjTabButtonList.Add(_obj);
    }

    /// <summary>
    /// Drops every tab from the group and leaves m_isInit false; the GameObjects themselves are not
    /// destroyed.
    /// </summary>
    public void Clear()
    {
        ReleaseInit();
        m_ObjTabButtonList.Clear();
        m_TabButtonList.Clear();
        m_isTabOnSelectList.Clear();
    }

    /// <summary>
    /// Init returns at once while m_isInit is set, so this rebuilds only after Clear or
    /// ReleaseInit.
    /// </summary>
    public void Reset()
    {
        Init();
    }

    /// <summary>
    /// Initializes lazily if needed and silently ignores an index past the list. By default the
    /// target is messaged, unlike the startup selection.
    /// </summary>
    public void GoIndex(int _iIndex, bool _isSendMessage = true, bool useObjModeButOnlySetSprite = false)
    {
        if (!m_isInit)
        {
            Init();
        }

        if (_iIndex >= m_ObjTabButtonList.Count)
        {
            return;
        }
        SetTabButton(_iIndex, _isSendMessage, useObjModeButOnlySetSprite);
    }
}
