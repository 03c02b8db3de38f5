/*
 * Feeds owned skins to a wrapping grid of SkinItemRow objects and tracks the selected skin.
 * UpdateData turns each reply entry into a SkinItemInfo, appends it to m_ItemInfoList, selects the
 * first one and sizes the grid from the upper limit. OnInitializeItem, the wrap content's row
 * callback, hands each row its slice of the list. Clicks come back through ChangeSelectedItem,
 * which moves the highlight and passes the chosen skin to the bag window, while ResetData empties
 * the list and shrinks the grid to one row.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Items
{
    public class SkinItemGrid : UnityEngine.MonoBehaviour
    {
        public UIGridWrapContent m_SkinGridWrapContent;
        public UIScrollView m_ScrollView;
        /// <summary>
        /// Slot capacity; the grid gets enough rows for this many slots, not only for the owned
        /// skins.
        /// </summary>
        public int m_iUpperLimitCount = 180;

        /// <summary>
        /// The selection is kept by ID so that rows rebuilt while scrolling can mark the selected
        /// skin again.
        /// </summary>
        private string m_sSelectedItemIDName = string.Empty;
        private List<SkinItemInfo> m_ItemInfoList = new List<SkinItemInfo>(); // 아이템 정보 목록.
        private SkinItemObjCtrl m_SelectedItemCtrl; // 현재 선택된 아이템. nullable
        private BagWindowCtrl m_BagWindowCtrl;

        void Awake()
        {
            m_SkinGridWrapContent.onInitializeItem = OnInitializeItem;
        }

        #region public 함수
        public void SetFakeData(JSON[] _jsonData)
        {
            // Reuses the current bag window and a 180-slot limit.
            UpdateData(m_BagWindowCtrl, 180, _jsonData);
        }
            
        /// <summary> 가방 데이터를 초기화한다. </summary>
        public void ResetData()
        {
            m_ItemInfoList.Clear();

            // With the list just cleared, this is always Max(1, 0), so one row.
            int totalCount = UnityEngine.Mathf.Max(1, 
				UnityEngine.Mathf.CeilToInt((float)m_ItemInfoList.Count / (float)Config.BACKPACK_ROW_NUMBER));

            m_SkinGridWrapContent.SetTotalCount(totalCount);
            m_SkinGridWrapContent.SortBasedOnScrollMovement();

            //  == 하위 행들의 스킨 정보를 초기화한다.
            SkinItemRow[] rows = GetComponentsInChildren<SkinItemRow>();
            for (int i = 0; i < rows.Length; i++)
                rows[i].ResetAllData();

            //  == 스크롤 뷰의 위치를 초기화한다.
            m_ScrollView.ResetPosition();
        }

        /// <summary> 가방 데이터를 갱신한다. </summary>
        public void UpdateData(BagWindowCtrl _bagWindowCtrl, int _upperLimit, JSON[] _jsonData)
        {
			m_BagWindowCtrl = _bagWindowCtrl;
			m_iUpperLimitCount = _upperLimit;
			SkinItemInfo firstIteminfo = null;
            // Entries are appended to the list; ResetData is what empties it.
            for (int i = 0; i < _jsonData.Length; i++)
            {
                var jsonData = _jsonData[i];
                string IDName = jsonData.ToString("name");
                bool equiped = jsonData.ToBoolean("equiped");
                double effectivePeriod = jsonData.ToDouble("expired_timestamp");
                string level = jsonData.ToString("level");
                string category = jsonData.ToString("category");
				string[] paramAry = jsonData.ToArray<string>("param");
                SkinItemInfoDynamic iteminfoDynamic = new SkinItemInfoDynamic(IDName, level, equiped, effectivePeriod, category, paramAry);
                SkinItemInfo iteminfo = new SkinItemInfo(IDName, iteminfoDynamic);
                m_ItemInfoList.Add(iteminfo);
                // The first entry becomes the selection and is shown in the bag window; an empty
                // array changes neither.
                if (i == 0)
                {
                    // 第一個道具為預設選擇的道具
                    m_sSelectedItemIDName = iteminfoDynamic.IDName; // selectedIDname is the first item's.
                    firstIteminfo = iteminfo;
                }
            }

            if(m_BagWindowCtrl != null && firstIteminfo != null)
            {
                m_BagWindowCtrl.SetSkinItemInfo(firstIteminfo);
            }

            // If BACKPACK_ROW_NUMBER were 5, an upper limit of 180 would give 36 rows, whatever
            // the number of owned skins.
            m_SkinGridWrapContent.SetTotalCount(UnityEngine.Mathf.CeilToInt((float)m_iUpperLimitCount/(float)Config.BACKPACK_ROW_NUMBER));
            m_SkinGridWrapContent.SortBasedOnScrollMovement();
        }
        #endregion

        /// <summary> 초기화 함수. 아이템 행 안에 각 아이템별 스크립트를 이용해 스킨 정보를 전달한다. </summary>
        private void OnInitializeItem(UnityEngine.GameObject go, int wrapIndex, int realIndex)
        {
            // With an empty list, rows are left as they are.
            if(m_ItemInfoList.Count > 0)
            {
                SkinItemRow skinItemRow = go.GetComponent<SkinItemRow>();
                List<SkinItemInfo> rowInfoes = new List<SkinItemInfo>();
                // Row realIndex covers list indices from realIndex*N to (realIndex+1)*N-1, N being
                // BACKPACK_ROW_NUMBER; indices past the end of the list are skipped, so the last
                // rows may be short or empty.
                for (int i = realIndex * Config.BACKPACK_ROW_NUMBER; i < (realIndex + 1) * Config.BACKPACK_ROW_NUMBER; i++)
                {
                    if (i < m_ItemInfoList.Count)
                        rowInfoes.Add(m_ItemInfoList[i]);
                }
                // A non-null controller returned by the row replaces the tracked selection.
                var ctrler = skinItemRow.SetData(rowInfoes, m_sSelectedItemIDName, ChangeSelectedItem);
                if (ctrler != null)
                    m_SelectedItemCtrl = ctrler;
            }
        }

        private void ChangeSelectedItem(SkinItemObjCtrl targetItem)
        {
            m_SelectedItemCtrl.SetSelect(false);
            m_SelectedItemCtrl = targetItem;
            m_SelectedItemCtrl.SetSelect(true);
            // The stored ID lets rows that are initialised again later re-highlight this skin.
            m_sSelectedItemIDName = targetItem.m_SkinItemInfoDynamic.IDName;

            if (m_BagWindowCtrl != null)
            {
                // A new SkinItemInfo is built from the control's name and dynamic data, so its
                // display data is looked up again.
                SkinItemInfo _IteminfoData = new SkinItemInfo(targetItem.m_ItemName, targetItem.m_SkinItemInfoDynamic);
                m_BagWindowCtrl.SetSkinItemInfo(_IteminfoData);
            }
        }
    }
}
