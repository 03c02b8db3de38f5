/*
 * Builds and updates the auto-spin count menu and the auto-play indicator. SetAutoSpinTimesData
 * passes the counts, unlock levels and enabled flags from GenericGDK.AutoPlayData to SetupMenu.
 * SetupMenu destroys any earlier entries and instantiates one GG_AutoPlayTimesItem per count under
 * m_Grid. ShowTimesMenu and HideTimesMenu toggle the menu root. ChangeAutoPlayStatus separately
 * switches the indicator between off, infinite and a numbered count.
 */
using System;
using System.Collections.Generic;
using QUAVATO.GenericGameDataSet;
using UnityEngine;
using UnityEngine.UI;

namespace QUAVATO
{
    public class GG_AutoSpinHandler : MonoBehaviour
    {
        public Action<int> Event_ClickSpinTimes;

        [Header("Auto Play Button")] [SerializeField]
        private GameObject m_TimesMenuRoot;

        [SerializeField] private GameObject m_AutoPlayRoot;
        [SerializeField] private GameObject m_InfiniteSprite;
        [SerializeField] private Text m_AutoPlayTimesLabel;

        [SerializeField] private GameObject m_Grid;
        [SerializeField] private GameObject m_TimesItemBase;

        /// <summary>
        /// Both lists are rebuilt together in SetupMenu, so index i of each refers to the same
        /// entry.
        /// </summary>
        private List<GameObject> m_MenuItemList;
        private List<GG_AutoPlayTimesItem> m_ItemScriptList;

        private bool m_IsAutoPlaying;

        private int[] m_AutoSpinTimesAry;

        public bool IsAutoPlaying => m_IsAutoPlaying;

        public void SetAutoSpinTimesData(GenericGDK.AutoPlayData Args)
        {
            // A null or empty count array leaves the existing menu and stored counts unchanged.
            if (Args.TimesAry != null && Args.TimesAry.Length > 0)
            {
                m_AutoSpinTimesAry = new int[Args.TimesAry.Length];
                m_AutoSpinTimesAry = Args.TimesAry;
                SetupMenu(Args.TimesAry, Args.UnlockLvAry, Args.EnableAry, Args.UnlockVip);
            }
        }

        public List<GG_AutoPlayTimesItem> GetItemScriptList => m_ItemScriptList;
        public void ShowTimesMenu()
        {
            m_TimesMenuRoot.SetActive(true);
        }
        
        public void HideTimesMenu()
        {
            m_TimesMenuRoot.SetActive(false);
        }

        public bool GetAutoSpinMenuActive()
        {
            // activeInHierarchy is false when any parent is inactive, even if the menu root itself
            // is active.
            return m_TimesMenuRoot.activeInHierarchy;
        }

        public void ChangeAutoPlayStatus(int Times)
        {
            //Times == 0 : 關閉 Auto Play
            //Times == -1 : 無限Auto Play 顯示無限符號
            //Times > 0 顯示 Auto Play 起始數量
            if (Times == 0)
            {
                m_AutoPlayRoot.SetActive(false);
                m_AutoPlayTimesLabel.gameObject.SetActive(false);
                m_InfiniteSprite.SetActive(false);
            }
            else if (Times == -1)
            {
                m_AutoPlayRoot.SetActive(true);
                m_AutoPlayTimesLabel.gameObject.SetActive(false);
                m_InfiniteSprite.SetActive(true);
            }
            else
            {
                m_AutoPlayRoot.SetActive(true);
                m_AutoPlayTimesLabel.gameObject.SetActive(true);
                m_AutoPlayTimesLabel.text = Times.ToString();
                m_InfiniteSprite.SetActive(false);
            }
        }

        /// <summary>
        /// The other arrays are indexed by position in iTimesList, so iUnlockLvList and bEnableList
        /// must be at least as long. A shorter one throws partway, after earlier entries were
        /// already created. iUnlockVipLv is only checked here, and a negative value aborts the
        /// rebuild.
        /// </summary>
        private void SetupMenu(int[] iTimesList, int[] iUnlockLvList, bool[] bEnableList, int iUnlockVipLv)
        {
            //非法參數輸入
            if (iTimesList == null || iTimesList.Length == 0)
            {
                return;
            }

            if (iUnlockLvList == null || iUnlockLvList.Length == 0)
            {
                return;
            }

            if (bEnableList == null || bEnableList.Length == 0)
            {
                return;
            }

            if (iUnlockVipLv < 0)
            {
                return;
            }

            //生成Menu前先清除舊有Item
            CleanOldMenu();
            // The old list is replaced rather than cleared, since CleanOldMenu only destroys the
            // objects.
            m_MenuItemList = new List<GameObject>();
            m_ItemScriptList = new List<GG_AutoPlayTimesItem>();

            for (int i = 0; i < iTimesList.Length; i++)
            {
                // Instantiate copies the template's active state, so the copy is activated
                // explicitly; SetParent with false keeps its local layout rather than its world
                // position.
                GameObject Item = Instantiate(m_TimesItemBase);
                Item.SetActive(true);
                Item.transform.SetParent(m_Grid.transform,false);
                // Moving each new entry to the front reverses the array order in the grid: counts
                // {10, 50, -1} display as -1, 50, 10.
                Item.transform.SetAsFirstSibling();
                GG_AutoPlayTimesItem ItemScript = Item.GetComponent<GG_AutoPlayTimesItem>();
                ItemScript.SetTImes(iTimesList[i], bEnableList[i], iUnlockLvList[i]);
                // Names follow the count, so the infinite entry becomes Item_-1.
                Item.name = "Item_" + iTimesList[i];
                m_MenuItemList.Add(Item);
                m_ItemScriptList.Add(ItemScript);
            }
        }

        private void CleanOldMenu()
        {
            if (m_MenuItemList == null || m_MenuItemList.Count == 0)
            {
                return;
            }

            for (int i = 0; i < m_MenuItemList.Count; i++)
            {
                Destroy(m_MenuItemList[i]);
            }
        }

        /// <summary>
        /// Destroys the entries created by SetupMenu along with this handler.
        /// </summary>
        private void OnDestroy()
        {
            if (m_MenuItemList != null && m_MenuItemList.Count > 0)
            {
                for (int i = 0; i < m_MenuItemList.Count; i++)
                {
                    Destroy(m_MenuItemList[i]);
                }
                
                m_MenuItemList.Clear();
                m_MenuItemList = null;
            }
        }
    }
}
