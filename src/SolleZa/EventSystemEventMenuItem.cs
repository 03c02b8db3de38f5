/*
 * One event menu button. SetData stores its data, shows the red dot from isNewTag, writes the name
 * into every label and registers the reward object under a key built from the command. A click
 * hides the red dot, sends the reward collection, then passes this item to the callback set by
 * EventSystemEventMenu. Focus and CancleFocus show and hide the raised effect.
 */
using UnityEngine;

namespace SolleZa
{
public class EventSystemEventMenuItem : MonoBehaviour
{
    #region Property
    // 點擊 Menu 會呼叫的 Function
    public System.Action<EventSystemEventMenuItem> m_OnMenuClick;

    [SerializeField] private UILabel[] m_MissionNameLabelAry;               // 任務名稱 Label
    [SerializeField] private RedDotNotification m_Notice;                   // 新OPEN標記
    [SerializeField] private Transform m_FocusObjTf;                        // 點擊時，會浮起的效果物件
    [SerializeField] private CollectRewardSubObject m_CollectRewardSubObject;

    private EventMenuData m_Data;                   // Menu 資料
    #endregion
    
    // 設定此目標資料
    public void SetData(EventMenuData _Data)
    {
        m_Data = _Data;

        // 顯示小紅點
        SetNoticeEnabled(_Data.isNewTag);

        // 設定文字
        for (int i = 0; i < m_MissionNameLabelAry.Length; ++i)
        {
            m_MissionNameLabelAry[i].text = _Data.sName;
        }

        // 領獎獎勵 物件
        SetCollectRewardSubObject();
    }

    // 設定紅利物件
    void SetCollectRewardSubObject()
    {
        // A command abc gives the key event_system_abc.
        m_CollectRewardSubObject.SetKey("event_system_" + m_Data.sCmd);
        m_CollectRewardSubObject.ForceRegisterAction();
    }

    // 取得資料
    public EventMenuData GetData
    {
        get => m_Data;
    }


    private void SetNoticeEnabled(bool _isEnabled)
    {
        m_Notice.SetActive(_isEnabled);
    }

    // 被點了
    public void ClickMenuItem()
    {
        // 關掉 小紅點
        SetNoticeEnabled(false);
        // Reward collection is sent before the callback, so it goes out even when no callback is
        // set.
        m_CollectRewardSubObject.SendCollectReward();


        // 呼叫 主視窗的函數，打開 對應的 流程
        if (m_OnMenuClick != null)
        {
            m_OnMenuClick(this);
        }
    }


    // 被按下時的效果 ( 浮起來效果 )
    public void Focus()
    {
        m_FocusObjTf.gameObject.SetActive(true);
    }
    // 取消按壓時的效果 ( 浮起來效果 )
    public void CancleFocus()
    {
        m_FocusObjTf.gameObject.SetActive(false);
    }

    // 當物件被刪除時
    public void OnDestroy()
    {
        // Clears the reference to the main window's click handler when this item goes away.
        m_OnMenuClick = null;
    }
}
}
