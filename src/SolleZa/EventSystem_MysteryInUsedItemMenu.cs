/*
 * Builds and tears down the list of owned mystery-store cards. CreateItemAryCor instantiates one
 * card per data entry from a template, one card per frame. It wires each card's click delegates to
 * this menu's handlers and calls Root, and the handlers pass clicks on through OnClickDetailBtn
 * and OnClickCollectBtn. Coroutines run on m_MainPageMono rather than on this component, and
 * m_CreateCor remembers the running one so a new build or Clean can stop it. RefreshInUsedItem
 * redraws one card's buttons by finding it in m_InUsedItemAry.
 */
using UnityEngine;
using System.Collections;

namespace SolleZa
{
    /// <summary>
    /// MYA store 已訂閱項目Menu
    /// </summary>
    public class EventSystem_MysteryInUsedItemMenu : MonoBehaviour
    {
        /// <summary>
        /// Receives the detail URL forwarded from whichever card was clicked.
        /// </summary>
        public System.Action<string> OnClickDetailBtn;

        /// <summary>
        /// Passes only the data on; the reply's flash sale ID finds the card again.
        /// </summary>
        public System.Action<MysteryItemInUsedData> OnClickCollectBtn;


        /// <summary>
        /// 主畫面
        /// </summary>
        [SerializeField]
        private MonoBehaviour m_MainPageMono;

        /// <summary>
        /// Every instantiated card is parented here, and m_Grid lays the cards out.
        /// </summary>
        [SerializeField]
        private Transform m_CreateRoot;

        /// <summary>
        /// 模版
        /// </summary>
        [SerializeField]
        private GameObject m_MysteryItemTemp;

        [SerializeField]
        private UIGrid m_Grid;

        /// <summary>
        /// 無項目TF
        /// </summary>
        [SerializeField]
        private Transform m_NoItemTf;

        /// <summary>
        /// Holds the cards in data order. It is null before the first build, after Clean, while a
        /// new build starts, and when the data array is empty.
        /// </summary>
        private EventSystem_MysteryInUsedItem[] m_InUsedItemAry;

        /// <summary>
        /// The build coroutine started on m_MainPageMono. It has to be stopped through that same
        /// MonoBehaviour.
        /// </summary>
        private Coroutine m_CreateCor;

        /// <summary>
        /// 刷新已使用道具
        /// </summary>
        /// <param name="_Data"></param>
        public void RefreshInUsedItem(MysteryItemInUsedData _Data)
        {
            // The card is found by the reply's flash sale ID, so each reply updates the card it
            // was sent for.
            EventSystem_MysteryInUsedItem _Item = GetItemByFlashSaleID(_Data.sFlashSaleId);
            // Nothing happens when no card matches, including before any list exists.
            if (_Item != null)
            {
                _Item.SetBtnStatus(_Data);
            }
        }

        private EventSystem_MysteryInUsedItem GetItemByFlashSaleID(string _sFlashSaleID)
        {
            // A null array, before any build or after Clean, means no match.
            if (m_InUsedItemAry == null)
            {
                return null;
            }
            for (int i = 0; i < m_InUsedItemAry.Length; i++)
            {
                // Flash sale IDs are compared as strings. If two cards share an ID, the first one
                // in the array is returned.
                if (m_InUsedItemAry[i].GetFlashSaleID == _sFlashSaleID)
                {
                    return m_InUsedItemAry[i];
                }
            }
            return null;
        }
        /// <summary>
        /// 創建列表
        /// </summary>
        /// <param name="_DataAry"></param>
        public void CreateItemAry(MysteryItemInUsedData[] _DataAry)
        {
            // A null array leaves the current list and any running build untouched.
            if (_DataAry == null)
            {
                return;
            }

            // The previous build is stopped first so that two coroutines never fill
            // m_InUsedItemAry at the same time.
            if (m_CreateCor != null)
            {
                m_MainPageMono.StopCoroutine(m_CreateCor);
            }
            m_CreateCor = m_MainPageMono.StartCoroutine(CreateItemAryCor(_DataAry));

        }

        /// <summary>
        /// 清理
        /// </summary>
        public void Clean()
        {
            if (m_CreateCor != null)
                m_MainPageMono.StopCoroutine(m_CreateCor);

            if (m_InUsedItemAry == null)
            {
                return;
            }
            for (int i = 0; i < m_InUsedItemAry.Length; i++)
            {
                // Each card's delegates are dropped and its downloaded texture freed before its
                // GameObject is destroyed.
                if (m_InUsedItemAry[i] != null && m_InUsedItemAry[i].gameObject != null)
                {
                    m_InUsedItemAry[i].OnCliekDetailInfoBtn = null;
                    m_InUsedItemAry[i].OnClickCollectBtn = null;

                    m_InUsedItemAry[i].Clean();
                    Destroy(m_InUsedItemAry[i].gameObject);
                }
            }
            m_InUsedItemAry = null;
        }
        /// <summary>
        /// 創建列表(協程)
        /// </summary>
        /// <param name="_DataAry"></param>
        /// <returns></returns>
        private IEnumerator CreateItemAryCor(MysteryItemInUsedData[] _DataAry)
        {
            // One wait object is reused for every card, and the yield after each card spreads
            // creation over frames.
            WaitForEndOfFrame _Wait = new WaitForEndOfFrame();
            // Cards from an earlier list are not destroyed here; Clean is what destroys them.
            m_InUsedItemAry = null;
            if (_DataAry.Length > 0)
            {
                SetNoItemUI(false);
                m_InUsedItemAry = new EventSystem_MysteryInUsedItem[_DataAry.Length];
                for (int i = 0; i < _DataAry.Length; i++)
                {
                    // Scale and position are reset so the grid alone places the card. The sibling
                    // index keeps the children in data order.
                    Transform _Go = Instantiate(m_MysteryItemTemp, m_CreateRoot).transform;
                    _Go.transform.localScale = Vector3.one;
                    _Go.transform.localPosition = Vector3.zero;
                    _Go.transform.SetSiblingIndex(i);
                    // The template must carry an EventSystem_MysteryInUsedItem component,
                    // otherwise the next lines throw.
                    m_InUsedItemAry[i] = _Go.GetComponent<EventSystem_MysteryInUsedItem>();
                    m_InUsedItemAry[i].OnCliekDetailInfoBtn = OnClickDetailBtnCallback;
                    m_InUsedItemAry[i].OnClickCollectBtn = OnClickCollectBtnCallback;
                    m_InUsedItemAry[i].Root(_DataAry[i]);
                    // Repositioning after every card lets the list grow one card per frame.
                    m_Grid.Reposition();
                    yield return _Wait;
                }
            }
            else
            {
                // An empty array shows the no-item notice instead of any cards.
                SetNoItemUI(true);
                yield return null;
            }

        }

        /// <summary>
        /// 設定無項目UI
        /// </summary>
        private void SetNoItemUI(bool _isEnabled)
        {
            m_NoItemTf.gameObject.SetActive(_isEnabled);
        }

        /// <summary>
        /// 點擊詳細按鈕CallBack
        /// </summary>
        /// <param name="_sDetailUrl"></param>
        private void OnClickDetailBtnCallback(string _sDetailUrl)
        {
            if (OnClickDetailBtn != null)
                OnClickDetailBtn(_sDetailUrl);
        }

        private void OnClickCollectBtnCallback(MysteryItemInUsedData _MysteryItemInUsedData, EventSystem_MysteryInUsedItem _Item)
        {
            if (OnClickCollectBtn != null)
            {
                OnClickCollectBtn(_MysteryItemInUsedData);
            }
        }
    }
}
