/*
 * Builds and tears down the card list of mystery store items. CreateItemAry passes an array of
 * MysteryItemData to a coroutine that runs on the serialized host MonoBehaviour. The coroutine
 * creates one prefab card per entry, one per frame, wires each card's detail and buy callbacks to
 * this menu, and lays out the grid. Card clicks are passed outward through OnClickDetailBtn and
 * OnClickItemBuyBtn. SetItemBtnFalse marks a card purchased by its flash sale ID, and Clean
 * unhooks and destroys the cards; both read m_MysteryItemAry, which the coroutine fills.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace SolleZa
{
    /// <summary>
    /// 神秘商店 - 道具選單
    /// </summary>
    public class EventSystem_MysteryItemMenu : MonoBehaviour
    {
        #region SerializeField
        /// <summary>
        /// The creation coroutine is started on this component rather than on the menu itself, so
        /// any stop call must go through the same object.
        /// </summary>
        [SerializeField] private MonoBehaviour m_MainPageMono; //function monobehaviour
        [SerializeField] private Transform m_CreateRoot; //創建UI的根節點
        [SerializeField] private GameObject m_MysteryItemTemp; // prefab
        [SerializeField] private UIGrid m_Grid; // 排版物件
        [SerializeField] private Transform m_NoItemTf; //沒有道具時顯示No Item
        [SerializeField] private UIScrollView m_ScrollView;  //UI ScrollView
        #endregion //SerializeField

        /// <summary>
        /// Holds one card per data entry, in data order. It is allocated at full length before any
        /// card exists, so entries stay null until the coroutine reaches them.
        /// </summary>
        private EventSystem_MysteryItem[] m_MysteryItemAry;
        /// <summary>
        /// Kept so that a later CreateItemAry or Clean can stop a build that is still running.
        /// </summary>
        private Coroutine m_CreateCor;

        #region Action
        public Action<string> OnClickDetailBtn;
        public Action<MysteryItemData> OnClickItemBuyBtn;
        #endregion //Action

        /// <summary>
        /// 依照Flash Sale ID移除該道具購買鈕
        /// </summary>
        /// <param name="_sFlashSaleID"></param>
        public void SetItemBtnFalse(string _sFlashSaleID)
        {
            // The lookup returns null when no card carries this ID or the list has not been built,
            // and then nothing changes.
            EventSystem_MysteryItem _Item = GetItemByFlashSaleID(_sFlashSaleID);
            if (_Item != null)
            {
                _Item.SetPurchased();
            }
        }
        /// <summary>
        /// 依照Flash Sale ID取得指定物件
        /// </summary>
        /// <param name="_sFlashSaleID"></param>
        /// <returns></returns>
        private EventSystem_MysteryItem GetItemByFlashSaleID(string _sFlashSaleID)
        {
            if(m_MysteryItemAry == null)
            {
                return null;
            }

            for(int i = 0; i < m_MysteryItemAry.Length; i++)
            {
                // Slots that CreateItemAryCor has not filled yet are skipped. If two cards share
                // an ID, only the first is returned.
                if (m_MysteryItemAry[i] != null && m_MysteryItemAry[i].GetFlashSaleID == _sFlashSaleID)
                {
                    return m_MysteryItemAry[i];
                }
            }
            return null;
        }
       
        /// <summary>
        /// 建立道具
        /// </summary>
        /// <param name="_DataAry"></param>
        public void CreateItemAry(MysteryItemData[] _DataAry)
        {
            // A null array leaves the current cards and any running build untouched. An empty
            // array instead reaches the coroutine, which shows the No Item label.
            if (_DataAry == null)
            {
                return;
            }
            // Stopping the previous build keeps two coroutines from writing into m_MysteryItemAry
            // at once. Existing cards are not destroyed here and the coroutine replaces the array
            // reference, so Clean has to run first if the old cards should be removed.
            if (m_CreateCor != null)
            {
                m_MainPageMono.StopCoroutine(m_CreateCor);
            }

            m_CreateCor = m_MainPageMono.StartCoroutine(CreateItemAryCor(_DataAry)); //每個道具有預設，所以用coroutine產生
        }

        /// <summary>
        /// 清理
        /// </summary>
        public void Clean()
        {
            #region 清理Monobehaviour順序會有問題 Error時直接略過清除 交由遊戲自動清除
            // m_MainPageMono may already be gone when objects are torn down in a different order,
            // hence its null check.
            if (m_CreateCor != null && m_MainPageMono != null)
            {
                m_MainPageMono.StopCoroutine(m_CreateCor);
            }
            if (m_MysteryItemAry == null)
            {
                return;
            }
            for(int i = 0; i < m_MysteryItemAry.Length; i++)
            {
                // Slots that the coroutine never filled are skipped.
                if (m_MysteryItemAry[i] != null && m_MysteryItemAry[i].gameObject != null)
                {
                    // Both callbacks are dropped before the card is destroyed, so a late click on
                    // it no longer reaches this menu.
                    m_MysteryItemAry[i].OnCliekDetailInfoBtn = null;
                    m_MysteryItemAry[i].OnClickBuyBtn = null;
                    m_MysteryItemAry[i].Clean();

                    // Unity carries out Destroy later in the frame. The slot is nulled at once so
                    // that lookups stop finding the card straight away.
                    Destroy(m_MysteryItemAry[i].gameObject);
                    m_MysteryItemAry[i] = null;
                }
            }
            m_MysteryItemAry = null;
            #endregion
        }

        /// <summary>
        /// 建立道具Coroutine
        /// </summary>
        /// <param name="_DataAry"></param>
        /// <returns></returns>
        private IEnumerator CreateItemAryCor(MysteryItemData[] _DataAry)
        {
            // A single wait instance is reused for every iteration.
            WaitForEndOfFrame _Wait = new WaitForEndOfFrame();
            // The previous array is released when a build starts, so lookups find no cards until
            // new slots are filled.
            m_MysteryItemAry = null;

            if (_DataAry.Length > 0)
            {
                SetNoItemUI(false);
                m_MysteryItemAry = new EventSystem_MysteryItem[_DataAry.Length];
                for (int i = 0; i < _DataAry.Length; i++)
                {
                    // Each copy is parented under m_CreateRoot and reset to unit scale and zero
                    // position, which leaves placement to the grid. SetSiblingIndex(i) keeps child
                    // order equal to data order.
                    Transform _Go = Instantiate(m_MysteryItemTemp, m_CreateRoot).transform;
                    _Go.localScale = Vector3.one;
                    _Go.localPosition = Vector3.zero;
                    _Go.SetSiblingIndex(i);

                    m_MysteryItemAry[i] = _Go.GetComponent<EventSystem_MysteryItem>();
                    m_MysteryItemAry[i].OnCliekDetailInfoBtn = OnClickDetailBtnCallback;
                    m_MysteryItemAry[i].OnClickBuyBtn = OnClickItemBuyBtnCallback;
                    // The callbacks are assigned before Root, so the card is already wired when it
                    // receives its data.
                    m_MysteryItemAry[i].Root(_DataAry[i]);
                    
                    m_Grid.Reposition(); //動態產生物件要這樣排版
                    // Yielding after each card spreads creation over several frames: five items
                    // take five frames. GetItemByFlashSaleID can run in between and find later
                    // slots still null.
                    yield return _Wait;
                    // The scroll view is reset once per build, after the first card has been laid
                    // out.
                    if (i == 0 && m_ScrollView != null)
                    {
                        m_ScrollView.ResetPosition(); //拉住第一張商品不會有預設時到最後一張的問題
                    }
                }
            }
            else
            {
                // With no data the label is shown and m_MysteryItemAry stays null.
                SetNoItemUI(true);
                yield return null;
            }
        }

        /// <summary>
        /// 設定NO ITEM的Active，沒有任何商品時顯示
        /// </summary>
        /// <param name="_isEnabled"></param>
        private void SetNoItemUI(bool _isEnabled)
        {
            if (m_NoItemTf != null)
            {
                m_NoItemTf.gameObject.SetActive(_isEnabled);
            }
        }

        #region Callback
        /// <summary>
        /// 點擊查看道具說明CALLBACK
        /// </summary>
        /// <param name="_sDetailUrl"></param>
        private void OnClickDetailBtnCallback(string _sDetailUrl)
        {
            // Both relays pass the card's argument on unchanged and do nothing when no listener is
            // set.
            if (OnClickDetailBtn != null)
            {
                OnClickDetailBtn(_sDetailUrl);
            }
        }
        /// <summary>
        /// 點擊購買道具CALLBACK
        /// </summary>
        /// <param name="_MysteryItemData"></param>
        private void OnClickItemBuyBtnCallback(MysteryItemData _MysteryItemData)
        {
            if (OnClickItemBuyBtn != null)
            {
                OnClickItemBuyBtn(_MysteryItemData);
            }
        }
        #endregion //Callback
    }
}
