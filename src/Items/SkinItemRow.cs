/*
 * Builds a fixed row of backpack skin slots and fans list data out to them. Awake instantiates
 * Config.BACKPACK_ROW_NUMBER copies of the SkinItem prefab as children, resets each one, and lets
 * a UIGrid lay them out when the row has one. SetData then maps list element i onto slot i, hides
 * leftover slots, and reports which slot matched the selected ID. SetEquipData and ResetAllData
 * forward to every slot. Awake must finish before any public method runs, since they all walk the
 * slot array it fills.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Items
{
    public class SkinItemRow : MonoBehaviour
    {
        #region Private Variable

        GameObject              m_SkinItemPrefab        = null;     // prefab;
        SkinItemObjCtrl[]      m_SkinItemObjAry        = null;
        /// <summary>
        /// Slot count, fixed at creation. SetData ignores list entries beyond it.
        /// </summary>
        int              m_iCreateInstanceCount  = Config.BACKPACK_ROW_NUMBER;
        #endregion

        #region Public Variable
        /// <summary>
        /// Resource name passed to BundleCtrl. It is public so it can be set per instance in the
        /// inspector before Awake reads it.
        /// </summary>
        public string      m_sPrefabName  = "SkinItem";         // prefab ,SkinItem.prefab
        #endregion

        #region unity function

        void Awake()
        {
            m_SkinItemObjAry        = new SkinItemObjCtrl[m_iCreateInstanceCount];
            m_SkinItemPrefab        = BundleCtrl.Instance.GetResObject(m_sPrefabName) as GameObject;
            if (m_SkinItemPrefab == null)
            {
                Debug.LogError("[SkinItemRow] Can not find resource : " + m_sPrefabName);
                return;
            }
            for (int i = 0; i < m_iCreateInstanceCount; ++i)
            {
                GameObject skinItemObj = Instantiate(m_SkinItemPrefab);
                // create skin Item ;
                skinItemObj.transform.parent            = transform;
                // The local transform is reset after parenting, so each copy sits at the row
                // origin with unit scale and no rotation.
                skinItemObj.transform.localPosition     = Vector3.zero;
                skinItemObj.transform.localScale        = Vector3.one;
                skinItemObj.transform.localRotation     = Quaternion.identity;
                // The sibling index keeps child order equal to array order, which the grid layout
                // follows.
                skinItemObj.transform.SetSiblingIndex(i);
                m_SkinItemObjAry[i] = skinItemObj.GetComponent<SkinItemObjCtrl>();  //-- save obj;
                m_SkinItemObjAry[i].ResetItem();                          //-- init Item;
            }
            // reposition styles
            UIGrid uiGrid = GetComponent<UIGrid>();
            // The grid is optional. Without it, all slots stay at the row origin.
            if (uiGrid != null)
            {
                uiGrid.Reposition();
            }
        }
        #endregion

        #region Public function

        /// <summary>
        /// Set skin item obj data;
        /// </summary>
        ///   return : SkinItemObjCtrl, select item objcontol;
        public SkinItemObjCtrl SetData(List<SkinItemInfo> _itemObj           ,
                                       string             _sSelectedItemIDName,
                                       BagSkinItemsManager.SelectedItemFunc _selectedFunc)
        {

            // For example, with 5 slots and 3 entries, slots 0 to 2 get data and slots 3 and 4 are
            // reset and hidden. If several entries share the selected ID, the last matching slot
            // is returned. It is null when none matches.
            SkinItemObjCtrl selectedItemObjCtrl = null;  // 找到的selected item control

            // set data;
            for (int i = 0; i < m_SkinItemObjAry.Length; ++i)
            {
                // over data size then set empty ;
                if (i >= _itemObj.Count)
                {
                    m_SkinItemObjAry[i].ResetItem();
                }
                else
                {
                    // Selection is matched on the dynamic IDName, not on the item name.
                    bool bIsSelected       = _itemObj[i].m_DynamicData.IDName == _sSelectedItemIDName;
                    m_SkinItemObjAry[i].SetItem(_itemObj[i].m_sItemName, _itemObj[i].m_DynamicData, bIsSelected, _selectedFunc);
                    if (bIsSelected)
                    {
                        selectedItemObjCtrl = m_SkinItemObjAry[i];
                    }
                }
            }
            return selectedItemObjCtrl;
        }
        /// <summary>
        /// set equip data;
        /// </summary>
        /// <param name="sEquipedID"></param>
        public void SetEquipData(string sEquipedID)
        {
            // SwitchEquipment skips slots that are not ready or are hidden, so empty slots stay
            // untouched.
            for (int i = 0; i < m_SkinItemObjAry.Length; ++i)
            {
                m_SkinItemObjAry[i].SwitchEquipment(sEquipedID);
            }
        }
        /// <summary>
        /// Reset all
        /// </summary>
        public void ResetAllData()
        {
            for (int i = 0; i < m_SkinItemObjAry.Length; ++i)
            {
                m_SkinItemObjAry[i].ResetItem();
            }
        }
        #endregion
    }
}
