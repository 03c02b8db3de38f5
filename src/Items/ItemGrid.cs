/*
 * Shows items parsed from JSON in a scrolling grid whose rows are recycled. UpdateData appends the
 * parsed items to a shared list and sizes the grid from a slot limit. The wrap content then calls
 * OnInitializeItem for each row it lays out, which slices the list by row and hands the slice to
 * an ItemRow. The selection is tracked by ID, and clicks come back through ChangeSelectedItem,
 * which moves the highlight and forwards the item to the bag window.
 */
using UnityEngine;
using System.Collections.Generic;
using Items;

namespace Items
{
    public class ItemGrid : MonoBehaviour
    {
        public UIGridWrapContent m_GridWrapContent;
        public UIScrollView m_ScrollView;

        private ItemObjCtrl m_SelectedItemCtrl;
        private BagWindowCtrl m_BagWindowCtrl;
        /// <summary>
        /// ID of the selected item. Unlike the control reference, it survives row recycling, so
        /// rows rebuilt later can find and re-mark it.
        /// </summary>
        private string m_sSelectedItem = string.Empty;
        private List<ItemInfo> m_ItemInfoList = new List<ItemInfo>();

        public int m_iUpperLimitCount = 180;


        private void Awake()
        {
            // Registered before any data arrives so that every row the wrap content lays out is
            // filled through OnInitializeItem.
            m_GridWrapContent.onInitializeItem = OnInitializeItem;
        }


        public void SetFakeData(JSON[] _jsonData)
        {
            UpdateData(m_BagWindowCtrl, 180, _jsonData);
        }


        public void ResetData()
        {
            m_ItemInfoList.Clear();

            // The list was just cleared, so the count is zero and Max keeps the grid at one row.
            int _iWrapTarget = Mathf.Max(1, Mathf.CeilToInt(m_ItemInfoList.Count / (float)Config.BACKPACK_ROW_NUMBER));
            m_GridWrapContent.SetTotalCount(_iWrapTarget);
            m_GridWrapContent.SortBasedOnScrollMovement();

            ItemRow[] _rowAry = GetComponentsInChildren<ItemRow>();
            for (int i = 0; i < _rowAry.Length; i++)
            {
                _rowAry[i].ResetAllData();
            }

            m_ScrollView.ResetPosition();
        }


        public void UpdateData(BagWindowCtrl _bagWindowCtrl, int _upperLimit, JSON[] _jsonData)
        {
            m_BagWindowCtrl = _bagWindowCtrl;
            m_iUpperLimitCount = _upperLimit;

            // Parsed items are appended to whatever the list already holds; only ResetData clears
            // it.
            for (int i = 0; i < _jsonData.Length; i++)
            {
                JSON _itemJson = _jsonData[i];
                
                string _sName = _itemJson.ToString("name");
                string _sID = _itemJson.ToString("id");
                int _iAmount = _itemJson.ToInt("amount");
                string _sLevel = _itemJson.ToString("level");
                string _sCategory = _itemJson.ToString("category");
                bool _bIsLock = _itemJson.ToBoolean("is_lock");
                bool _bIsNew = _itemJson.ToBoolean("is_new");                
                string[] _params = _itemJson.ToArray<string>("param");   

                ItemInfoDynamic _itemInfoDynamic = new ItemInfoDynamic(_sID, _iAmount, _sLevel, _sCategory, _bIsLock, _bIsNew, _params);

                ItemInfo _ItemInfo = new ItemInfo(_sName, _itemInfoDynamic);

                m_ItemInfoList.Add(_ItemInfo);

                if(i == 0)
                {
                    m_sSelectedItem = _sID;

                    if(m_BagWindowCtrl != null) {
                        m_BagWindowCtrl.SetItemInfo(_ItemInfo);
                    }
                }
            }
            
            // Rows are counted from the slot limit rather than the item count, so empty slots are
            // drawn too. For example, a limit of 180 with rows of 4 gives 45 rows, and 181 gives
            // 46.
            m_GridWrapContent.SetTotalCount( Mathf.CeilToInt( m_iUpperLimitCount / (float)Config.BACKPACK_ROW_NUMBER ) );
            m_GridWrapContent.SortBasedOnScrollMovement();
        }
        
        private void OnInitializeItem(GameObject go, int wrapIndex, int realIndex)
        {
            if(m_ItemInfoList.Count > 0)
            {
                ItemRow _itemRow = go.GetComponent<ItemRow>();

                List<ItemInfo> _itemInfoList = new List<ItemInfo>();
                // Row realIndex covers indices from realIndex times the row size up to the next
                // row's start. With rows of 4, row 2 takes indices 8 to 11, and any index past the
                // list end is skipped, leaving a short or empty slice.
                for(int i = realIndex * Config.BACKPACK_ROW_NUMBER; i < (realIndex + 1) * Config.BACKPACK_ROW_NUMBER; i++)
                {
                    if(i < m_ItemInfoList.Count) {
                        _itemInfoList.Add(m_ItemInfoList[i]);
                    }
                }

                ItemObjCtrl _selectedItemCtrl = _itemRow.SetData(_itemInfoList, m_sSelectedItem, this.ChangeSelectedItem);

                if(_selectedItemCtrl != null)
                {
                    m_SelectedItemCtrl = _selectedItemCtrl;
                }
            }
        }

        private void ChangeSelectedItem(ItemObjCtrl _targetItem)
        {
            m_SelectedItemCtrl.SetSelectedEffect(false);

            m_SelectedItemCtrl = _targetItem;
            m_SelectedItemCtrl.SetSelectedEffect(true);
            
            m_sSelectedItem = _targetItem.m_ItemInfoDynamic.ID;

            if(m_BagWindowCtrl != null) {
                m_BagWindowCtrl.SetItemInfo(_targetItem);
            }
        }
    }
}
