/*
 * Builds the event menu from a list of menu data. Each entry gets one prefab instance under the
 * create root, ordered as in the list, named after its entry and filled through SetData. Each
 * instance is wired so a click calls the main window's ClickMenuBtn. The grid is repositioned once
 * all items exist.
 */
using System.Collections.Generic;
using UnityEngine;

namespace SolleZa
{
public class EventSystemEventMenu : MonoBehaviour
{
    #region Property
    [SerializeField] private GameObject m_MenuPrefab;                   // Menu 物件
    [SerializeField] private Transform m_MenuCreateRoot;                // Menu 生成根目錄
    [SerializeField] private UIGrid m_Grid;                             // 自動對齊

    // 主物件
    [SerializeField] private EventSystemMessageWindow m_MainWindow;

    private EventSystemEventMenuItem [] m_MenuItemAry;                  // Menu 按鈕物件List

    public EventSystemEventMenuItem [] MenuItemAry
    {
        get => m_MenuItemAry;
    }
    #endregion

    // 傳入 Menu 資料
    public void CreateMenu(List<EventMenuData> _MenuDataList)
    {
        // A null or empty list returns at once and leaves the previous array untouched.
        if (_MenuDataList == null || _MenuDataList.Count <= 0)
        {
            return;
        }

        // Menu List
        m_MenuItemAry = new EventSystemEventMenuItem [_MenuDataList.Count];

        // 暫存 MenuItem
        EventSystemEventMenuItem _MenuItem = null;

        // Checked after the array is allocated, so a missing root leaves an array of the right
        // length holding only nulls.
        if (m_MenuCreateRoot == null)
        {
            return;
        }

        for (int i = 0; i < _MenuDataList.Count; ++i)
        {
            // 生成
            Transform _Create = GameObject.Instantiate(m_MenuPrefab, m_MenuCreateRoot.transform).transform;
            _Create.SetSiblingIndex(i);
            _Create.localScale = Vector3.one;
            _Create.localPosition = Vector3.zero;
            _Create.name = _MenuDataList[i].sName;

            // 暫存
            _MenuItem = null;
            _MenuItem = _Create.gameObject.GetComponent<EventSystemEventMenuItem>();

            // 設定
            _MenuItem.SetData(_MenuDataList[i]);

            // 設定 按鈕被按下的 Callback Function
            _MenuItem.m_OnMenuClick = m_MainWindow.ClickMenuBtn;

            // 加到 array進行管理
            m_MenuItemAry[i] = _MenuItem;
        }
        m_Grid.Reposition();
    }
}

}
