/*
 * Builds the auto-play count menu by cloning a hidden template item once per entry under a grid,
 * destroying the previous items first. Each clone is filled from the same index of the count,
 * enable and unlock-level arrays. It is tagged with that index as its button ID and wired to the
 * caller's selection handler, and the grid is then told to lay the items out again. The items are
 * destroyed again when the menu object is destroyed.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace QUAVATO
{
    public class AutoPlayTimesMenu : MonoBehaviour
    {
        public UIGrid m_Grid;
        public GameObject m_TimesItemBase;

        private bool m_bLockOn = false;
        private List<GameObject> m_MenuItmeList;

        public void SetupMenu(bool bCanUse, int[] iTimesList, EventHandler menuSelectEventHandler, int[] iUnlockLvList, bool[] bEnableList, int iUnlockVipLv)
        {
            // The lock state is recorded before the checks, so it changes even when invalid data
            // leaves the old items in place.
            SetLock(!bCanUse);

            if (iTimesList == null || iTimesList.Length == 0) {
                return;
            }

            if (iUnlockLvList == null || iUnlockLvList.Length == 0) {
                return;
            }

            if (bEnableList == null || bEnableList.Length == 0) {
                return;
            }

            if (iUnlockVipLv < 0) {
                return;
            }

            CleanOldMenu();

            m_MenuItmeList = new List<GameObject>();

            for (int i = 0; i < iTimesList.Length; i++) {
                GameObject instantiate = GameObject.Instantiate(m_TimesItemBase) as GameObject;
                Vector3 vtPosition = instantiate.transform.localPosition;
                Vector3 vtScale = instantiate.transform.localScale;
                instantiate.SetActive(true);
                // Setting transform.parent keeps the world position, so the template's local
                // position and scale read above are put back afterwards.
                instantiate.transform.parent = m_Grid.transform;
                instantiate.transform.localScale = vtScale;
                instantiate.transform.localPosition = vtPosition;
                // The enable and unlock-level arrays are read at the same index, so each must be
                // at least as long as the count array.
                instantiate.GetComponent<AutoPlayTimesItem>().SetTImes(iTimesList[i], bEnableList[i], iUnlockLvList[i]);
                // Names count down: with three entries the clones are Item_2, Item_1 and Item_0.
                instantiate.name = "Item_" + (iTimesList.Length - 1 - i);
                instantiate.GetComponent<UIButtonEventSender>().ID = i;
                instantiate.GetComponent<UIButtonEventSender>().OnTriggerEvent += menuSelectEventHandler;

                m_MenuItmeList.Add(instantiate);

                // A disabled entry loses its collider so it cannot be clicked.
                instantiate.GetComponent<Collider>().enabled = bEnableList[i];
            }

            m_Grid.repositionNow = true;
        }

        private void CleanOldMenu()
        {
            if (m_MenuItmeList == null || m_MenuItmeList.Count == 0) {
                return;
            }

            foreach (GameObject oldItem in m_MenuItmeList) {
                Destroy(oldItem);
            }
        }

        void OnDestroy()
        {
            if (m_MenuItmeList != null && m_MenuItmeList.Count > 0) {
                foreach (GameObject oldItem in m_MenuItmeList) {
                    Destroy(oldItem);
                }

                m_MenuItmeList.Clear();
                m_MenuItmeList = null;
            }
        }

        private void SetLock(bool on)
        {
            m_bLockOn = on;
        }

        public void UnLock()
        {
            SetLock(false);
        }
    }
}
