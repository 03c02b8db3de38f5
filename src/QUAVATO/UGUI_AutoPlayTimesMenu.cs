/*
 * Fills a grid with one clone of a template item per auto-play count, and passes each clone its
 * count, enabled flag, unlock level and array index. SetupMenu stores the lock flag first. It then
 * rejects missing or empty arrays and a negative VIP level, destroys the previous clones and
 * builds new ones. UnLock clears the lock flag, and OnDestroy destroys whatever clones remain.
 */
using System.Collections.Generic;
using UnityEngine;

namespace QUAVATO
{
    public class UGUI_AutoPlayTimesMenu : MonoBehaviour
    {
        public GameObject m_Grid;
        public GameObject m_TimesItemBase;

        private bool m_bLockOn;
        /// <summary>
        /// Clones made by the last successful SetupMenu; null until then and again after OnDestroy.
        /// </summary>
        private List<GameObject> m_MenuItmeList;

        #region Override Monobehavior
        private void OnDestroy()
        {
            if (m_MenuItmeList != null && m_MenuItmeList.Count > 0)
            {
                foreach (GameObject MenuItem in m_MenuItmeList)
                {
                    Destroy(MenuItem);
                }
                m_MenuItmeList.Clear();
                m_MenuItmeList = null;
            }
        }
        #endregion

        #region Function
        public void SetupMenu(bool bCanUse, int[] iTimesList, int[] iUnlockLvList, bool[] bEnableList, int iUnlockVipLv)
        {
            // The lock flag is stored before validation, so it changes even when the arrays are
            // rejected and the old items stay.
            SetLock(!bCanUse);
            if (iTimesList == null || iTimesList.Length == 0)
                return;
            if (iUnlockLvList == null || iUnlockLvList.Length == 0)
                return;
            if (bEnableList == null || bEnableList.Length == 0)
                return;
            if (iUnlockVipLv < 0)
                return;

            CleanOldMenu();
            m_MenuItmeList = new List<GameObject>();
            // The loop runs over iTimesList only, and iUnlockLvList and bEnableList are read with
            // the same index, so a shorter one throws IndexOutOfRangeException. iUnlockVipLv is
            // only validated, not passed on.
            for (int i = 0; i < iTimesList.Length; i++)
            {
                GameObject TimesItem = Instantiate(m_TimesItemBase);
                TimesItem.SetActive(true);
                TimesItem.transform.parent = m_Grid.transform;
                // Each new item goes in front of the earlier ones, so the grid shows the array
                // reversed, and the name follows that position: with three counts, index 2 becomes
                // Item_0 and comes first, while index 0 becomes Item_2 and comes last.
                TimesItem.transform.SetAsFirstSibling();
                TimesItem.GetComponent<UGUI_AutoPlayTimesItem>().SetTImes(iTimesList[i], bEnableList[i], iUnlockLvList[i], i);
                // Setting transform.parent keeps the world transform, so the local scale is reset
                // after reparenting.
                TimesItem.transform.localScale = Vector3.one;
                TimesItem.name = "Item_" + (iTimesList.Length - 1 - i);
                m_MenuItmeList.Add(TimesItem);
            }
        }

        private void CleanOldMenu()
        {
            if (m_MenuItmeList == null || m_MenuItmeList.Count == 0)
                return;

            foreach (GameObject MenuItem in m_MenuItmeList)
            {
                Destroy(MenuItem);
            }
        }
        #endregion

        #region Lock
        private void SetLock(bool on)
        {
            m_bLockOn = on;
        }

        public void UnLock()
        {
            if (m_bLockOn && m_MenuItmeList != null)
            {
                for (int i = 0; i < m_MenuItmeList.Count; i++)
                {
                }
            }
            SetLock(false);
        }
        #endregion
        
    } // end of class
} // end of namespace
