/*
 * Shows a reward page with a title, an optional message and a grid of item icons, and animates it
 * open and closed. SetEvent supplies a start-sound action and a close action. OnDataSet fills the
 * page, reuses or creates item objects and starts the opening animation, while OnClickBlack starts
 * the closing one and ShowFinish runs the close action. If the item prefab cannot be loaded,
 * OnDataSet skips the page and calls the close action directly.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Items;

namespace FH_RewardPage
{
    /// <summary>
    /// Content for one reward page: a title, a message that is hidden when empty, and the items to
    /// show.
    /// </summary>
    public class DataList
    {
        public string m_sTitle = string.Empty;
        public string m_sMsg = string.Empty;
        public List<ItemInfo> m_ItemList = new List<ItemInfo>();
    }

    public class FH_RewardPage : MonoBehaviour
    {
        [SerializeField]
        private UILabel m_Title;
        [SerializeField]
        private UILabel m_Msg;
        [SerializeField]
        private UIGrid m_ItemGrid;
        [SerializeField]
        private UIButton m_Button;
        [SerializeField]
        private Animator m_Animator;

        private Action m_StartSound;
        private Action m_CloseEvent;
        private GameObject m_ItemPrefab;
        /// <summary>
        /// Pool of item objects kept across OnDataSet calls; it only grows, and unused entries are
        /// hidden rather than destroyed.
        /// </summary>
        private List<ItemObjCtrl> m_ItemList = new List<ItemObjCtrl>();

        #region Set
        public void SetEvent(Action _StartSoundEvent, Action _CloseEvent)
        {
            m_StartSound = _StartSoundEvent;
            m_CloseEvent = _CloseEvent;
        }
        #endregion

        #region NGUI
        public void OnDataSet(DataList _RewardData)
        {
            if (m_Title != null)
            {
                m_Title.text = _RewardData.m_sTitle;
            }
            if (m_Msg != null)
            {
                if (!string.IsNullOrEmpty(_RewardData.m_sMsg))
                {
                    m_Msg.gameObject.SetActive(true);
                    m_Msg.text = _RewardData.m_sMsg;
                }
                else
                {
                    m_Msg.gameObject.SetActive(false);
                }
            }
            // The prefab is loaded from the bundle once and cached; a failed load is retried on
            // the next call.
            if (m_ItemPrefab == null)
            {
                m_ItemPrefab = BundleCtrl.Instance.GetResObject("Item") as GameObject;
            }
            if (m_ItemPrefab != null)
            {
                // Hides pooled items beyond the new count. With 5 pooled and 3 new items, indices
                // 3 and 4 are hidden and 0 to 2 are reused; with 2 pooled and 4 new, two objects
                // are instantiated and the pool grows to 4.
                for (int i = _RewardData.m_ItemList.Count; i < m_ItemList.Count; i++)
                {
                    if (m_ItemList[i].gameObject.activeSelf)
                    {
                        m_ItemList[i].gameObject.SetActive(false);
                    }
                }
                for (int i = 0; i < _RewardData.m_ItemList.Count; i++)
                {
                    if (i < m_ItemList.Count)
                    {
                        if (!m_ItemList[i].gameObject.activeSelf)
                        {
                            m_ItemList[i].gameObject.SetActive(true);
                        }
                        m_ItemList[i].SetItem(_RewardData.m_ItemList[i].m_StaticData, _RewardData.m_ItemList[i].m_DynamicData,
                            ItemObjCtrl.ClickEvent.ShowPopUpHint, false);
                    }
                    else
                    {
                        GameObject ItemObj = Instantiate(m_ItemPrefab, m_ItemGrid.transform);
                        ItemObjCtrl ItemCtrl = ItemObj.GetComponent<ItemObjCtrl>();
                        // Resets local scale and position after parenting to the grid; Reposition
                        // then places every active item.
                        ItemCtrl.transform.localScale = Vector3.one;
                        ItemCtrl.transform.localPosition = Vector3.zero;
                        ItemCtrl.SetItem(_RewardData.m_ItemList[i].m_StaticData, _RewardData.m_ItemList[i].m_DynamicData,
                            ItemObjCtrl.ClickEvent.ShowPopUpHint, false);
                        m_ItemList.Add(ItemCtrl);
                    }
                }
                m_ItemGrid.Reposition();
                if (m_StartSound != null)
                {
                    m_StartSound();
                }
                // The button stays disabled as the opening animation starts, and OpenClick
                // re-enables it after one second. ToEnd is cleared before ToStart is set, as
                // OnClickBlack does in reverse, so the two flags are never both true.
                m_Button.enabled = false;
                m_Animator.SetBool("ToEnd", false);
                m_Animator.SetBool("ToStart", true);

                StartCoroutine(OpenClick());
            }
            else
            {
                if (m_CloseEvent != null)
                {
                    m_CloseEvent();
                }
            }
        }

        public void OnClickBlack()
        {
            // Disables the button for the rest of this page; only a new OnDataSet re-enables it,
            // through OpenClick.
            m_Button.enabled = false;
            m_Animator.SetBool("ToStart", false);
            m_Animator.SetBool("ToEnd", true);
        }

        public void ShowFinish()
        {
            // Invokes the close action without touching the animator or the button.
            if (m_CloseEvent != null)
            {
                m_CloseEvent();
            }
        }
        #endregion

        #region Coroutine
        private IEnumerator OpenClick()
        {
            yield return new WaitForSeconds(1);
            m_Button.enabled = true;
        }
        #endregion
    }
}
