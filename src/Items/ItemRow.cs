/*
 * Builds a fixed row of item slots. Awake instantiates Config.BACKPACK_ROW_NUMBER copies of a
 * bundle prefab under this object, caches their ItemObjCtrl components, clears them and lets a
 * UIGrid, if present, lay them out. SetData fills the slots in order from a list, clears the slots
 * left over, and returns the slot holding the selected item. ResetAllData clears every slot.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Items
{
    public class ItemRow : MonoBehaviour
    {
        private GameObject m_ItemPrefab;

        private ItemObjCtrl[] m_ItemObjAry;

        public string m_sPrefabName = "Item";
        private int m_iCreateInstanceCount= Config.BACKPACK_ROW_NUMBER;

        private void Awake()
        {
            m_ItemObjAry = new ItemObjCtrl[m_iCreateInstanceCount];
            m_ItemPrefab = BundleCtrl.Instance.GetResObject(m_sPrefabName) as GameObject;
            if (m_ItemPrefab == null)
            {
                Debug.LogError("[ItemRow] Can not find resource : " + m_sPrefabName);
                return;
            }

            for (int i = 0; i < m_iCreateInstanceCount; i++)
            {
                GameObject prefab = Instantiate(m_ItemPrefab);
                // Parenting happens before the local position, scale and rotation are reset, so
                // each copy sits at the row origin. SetSiblingIndex(i) keeps child order equal to
                // array order.
                prefab.transform.parent = transform;
                prefab.transform.localPosition = Vector3.zero;
                prefab.transform.localScale = Vector3.one;
                prefab.transform.localRotation = Quaternion.identity;
                prefab.transform.SetSiblingIndex(i);
                m_ItemObjAry[i] = prefab.GetComponent<ItemObjCtrl>();
                m_ItemObjAry[i].ResetItem();
            }

            UIGrid grid = GetComponent<UIGrid>();
            if (grid != null)
                grid.Reposition();
        }

        public ItemObjCtrl SetData(List<ItemInfo> _itemObj, string _sSelectedItem, BagItemsManager.SelectedItemFunc _selectedFunc)
        {
            ItemObjCtrl selectedItemObj = null;
            for (int i = 0; i < m_ItemObjAry.Length; i++)
            {
                // Slots past the list length are cleared. With 5 slots and 3 items, slots 3 and 4
                // are reset. Items past the slot count are ignored.
                if (i >= _itemObj.Count)
                {
                    m_ItemObjAry[i].ResetItem();
                    continue;
                }

                // If several items match the selected ID, the last matching slot is returned. The
                // result is null when none match.
                bool bIsSelected = _itemObj[i].m_DynamicData.ID == _sSelectedItem;
                m_ItemObjAry[i].SetItem(_itemObj[i].m_sItemName, _itemObj[i].m_DynamicData, ItemObjCtrl.ClickEvent.ShowSideInfo, bIsSelected, _selectedFunc, false);
                if (bIsSelected)
                    selectedItemObj = m_ItemObjAry[i];
            }

            return selectedItemObj;
        }

        public void ResetAllData()
        {
            for (int i = 0; i < m_ItemObjAry.Length; i++)
            {
                m_ItemObjAry[i].ResetItem();
            }
        }
    }
}
