/*
 * Fills a jackpot winner list whenever the host's winner-list callback fires. It shows one fixed
 * first-winner box and reuses or clones grid entries for the rest. When there are no winners it
 * shows a label instead. Pressing or releasing an entry forwards the current list index to SDK
 * events.
 */
using UnityEngine;
using ALLAVEX;

public class JPListRootControl : MonoBehaviour
{
    public UIPanel[] m_PanelArray;
    public UIScrollView m_WinnerListRootScrollView;
    public UIGrid m_WinnerListRootGrid;
    public InGameJackpotWinnerBoxCtrl  m_FirstWinnerBox;
    public InGameJackpotWinnerBoxCtrl  m_WinnerBox;

    private int JPWinnerListIndex;
    public UILabel m_NoWinnerLabel;
    /// <summary>
    /// Adds the parent panel's depth to each child panel so they draw above their parent. It
    /// subscribes to the static callback, which OnDestroy removes.
    /// </summary>
    void Start ()
    {
        MachineHostEx.m_GetJPWinnerListCallBack += OnInit;
        for (int i = 0; i < m_PanelArray.Length; i++)
        {
            m_PanelArray[i].depth += gameObject.transform.parent.GetComponent<UIPanel>().depth;
        }
        
	}

    /// <summary>
    /// Any exception in filling the list is logged rather than thrown.
    /// </summary>
    public void OnInit()
    {
        try
        {
            JPWinnerListIndex = MachineHostEx.Instance.JPWinnerListIndex;
            int count = MachineHostEx.Instance.m_WinnerInfoList[JPWinnerListIndex].Count;
            // Hides the grid children the new list won't use. With count = 3, children 2 and up
            // are hidden: entry 0 goes to the first box, and entries 1 and 2 go to children 0 and
            // 1. With count = 0, every child is hidden.
            for (int j = Mathf.Max(count - 1, 0); j < m_WinnerListRootGrid.transform.childCount; j++)
                m_WinnerListRootGrid.transform.GetChild(j).gameObject.SetActive(false);
            if (count == 0)
            {
                //無得獎資訊則顯示"無得獎紀錄"
                m_NoWinnerLabel.gameObject.SetActive(true);
                m_FirstWinnerBox.gameObject.SetActive(false);
            }
            else
            {
                m_NoWinnerLabel.gameObject.SetActive(false);
                m_FirstWinnerBox.gameObject.SetActive(true);
                m_FirstWinnerBox.SetWinnerData(MachineHostEx.Instance.m_WinnerInfoList[JPWinnerListIndex][0]);
                for (int i = 1; i < count; i++)
                {
                    InGameJackpotWinnerBoxCtrl.JPWinnerInfo CurrentData = MachineHostEx.Instance.m_WinnerInfoList[JPWinnerListIndex][i];
                    GameObject tmpObj;
                    //第一個物件要由first box物件來掌管
                    if (m_WinnerListRootGrid.transform.childCount <= (i-1))
                    {
                        tmpObj = NGUITools.AddChild(m_WinnerListRootGrid.gameObject, m_WinnerBox.gameObject);
                        EventDelegate.Add(tmpObj.GetComponent<UIEventTrigger>().onPress, OnPressEvent);
                        EventDelegate.Add(tmpObj.GetComponent<UIEventTrigger>().onRelease, OnReleaseEvent);

                    }
                    else
                        tmpObj = m_WinnerListRootGrid.transform.GetChild(i-1).gameObject;
                    tmpObj.SetActive(true);
                    InGameJackpotWinnerBoxCtrl tmpInGameJackpotWinnerBoxCtrl = tmpObj.GetComponent<InGameJackpotWinnerBoxCtrl>();
                    tmpInGameJackpotWinnerBoxCtrl.SetWinnerData(CurrentData);
                    //驅動scroll view的設定
                    if (m_WinnerListRootScrollView != null)
                    {
                        UIScrollView sv = m_WinnerListRootScrollView.GetComponent<UIScrollView>();
                        // Entries need a drag-scroll component bound to the view so that dragging
                        // an entry scrolls the list.
                        UIDragScrollView a = tmpObj.GetComponent<UIDragScrollView>();
                        if (a == null)
                        {
                            a = tmpObj.AddComponent<UIDragScrollView>();
                        }
                        a.scrollView = sv;
                        // With four or fewer entries scrolling is turned off; a longer list
                        // turns it back on.
                        sv.enabled = count > 4;
                    }
                }
                // Forces the grid to lay out the newly activated entries at once.
                m_WinnerListRootGrid.repositionNow = true;
                m_WinnerListRootGrid.Reposition();
            }
        }
        catch (System.Exception e)
        {
            Debug.LogError(e.ToString());
        }
    }

    /// <summary>
    /// Both handlers raise their event only when a listener is assigned.
    /// </summary>
    public void OnPressEvent()
    {
        if (SlotGDK.Instance.Event_ClickJPWinnerListContent != null)
        {
            SlotGDK.Instance.Event_ClickJPWinnerListContent(JPWinnerListIndex);
        }
    }
    public void OnReleaseEvent()
    {
        if (SlotGDK.Instance.Event_ReleaseJPWinnerListContent != null)
        {
            SlotGDK.Instance.Event_ReleaseJPWinnerListContent(JPWinnerListIndex);
        }
    }

    private void OnDestroy()
    {
        MachineHostEx.m_GetJPWinnerListCallBack -= OnInit;
    }
}
