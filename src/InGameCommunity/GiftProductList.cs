/*
 * Builds the scrollable gift grid. UpdateData creates one GiftProductItem per JSON record under
 * the grid, preselects the first, pushes its details to the GiftProductWindow and then repositions
 * the grid. Each item keeps a reference back to this list, so a click runs ClickSelectHint, which
 * clears all highlights and forwards the choice to the window. The window must be set before
 * UpdateData, because the first item is reported to it directly.
 */
using System.Collections.Generic;
using UnityEngine;
using Ark;

namespace InGameCommunity
{
	public class GiftProductList : MonoBehaviour
	{	
        /// <summary>
        /// With 8 or fewer gifts the scroll view is disabled; with 9 or more it stays enabled.
        /// </summary>
        private static int NO_SCROLL_LESS_THAN = 8;
        private static int TABLE_PLAYER_COUNT = 5;

        [SerializeField]private GiftProductItem m_ProductItemPrefab;//礼物道具
        [SerializeField]private UIGrid m_GiftsListGrid;
        [SerializeField]private UIScrollView m_ScrollView;
        private GiftProductWindow m_GiftProductWindow;

        private List<GiftProductItem> m_GiftList = new List<GiftProductItem>();

        //Only For Test
        public void UpdateData_Test(JSON _data)
        {
            JSON[] with_gift_list = _data.ToArray<JSON>("gift_list");
            UpdateData(with_gift_list);
        }
        
        public void SetGiftProductWindow(GiftProductWindow _window)
        {
            m_GiftProductWindow = _window;
        }

        //只有一个可以点击
        public void UpdateData(JSON[] _data)
        {
            int dataLen = _data.Length;

            for (int i = 0; i < dataLen; ++i)
            {
                GameObject preFab = m_ProductItemPrefab.gameObject;
                GameObject itemObj = Instantiate(preFab);            
                GiftProductItem item = itemObj.GetComponent<GiftProductItem>();
                // Position and scale are reset after parenting, so each clone sits at the grid's
                // origin with unit scale before Reposition lays the grid out.
                itemObj.transform.parent = m_GiftsListGrid.transform;
                itemObj.transform.localPosition = Vector3.zero;
                itemObj.transform.localScale = Vector3.one;
                item.SetGift(this, _data[i]);
                m_GiftList.Add(item);
                // Only the first record is preselected; with an empty array nothing is selected
                // and the window keeps its earlier prices.
                if(i == 0)
                {
                    item.ShowSelected(true);
                    m_GiftProductWindow.UpdateSelectedGift(item.GetGiftID(), item.GetCurrencyType(), item.GetPrice());
                }
            }
            m_GiftsListGrid.Reposition();

            if(_data.Length <= NO_SCROLL_LESS_THAN)
            {
                m_ScrollView.enabled = false;
            }
        }

        //因为父物件是ScrollVIew不能使用SendMessage方式
        public void ClickSelectHint(int _giftID, GiftData.CURRENCY_TYPE _currency, double _price) 
        {
            for(int i = 0; i < m_GiftList.Count; ++i)
            {
                m_GiftList[i].ShowSelected(false);
            }

            if(m_GiftProductWindow != null)
            {
                m_GiftProductWindow.UpdateSelectedGift(_giftID, _currency, _price);
            }
        }
	}
}
