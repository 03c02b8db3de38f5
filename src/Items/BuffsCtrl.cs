/*
 * Shows the player's active buffs as a fixed row of BuffObjCtrl icons made from a bundle prefab.
 * Each SetData call destroys the old icons, makes new ones, and fills them in order from the buff
 * status entries. Slots with no entry are cleared. The grid is laid out again after the frame
 * ends.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace Items
{
    public class BuffsCtrl : MonoBehaviour
    {
        /// <summary>
        /// Always this many slots; entries beyond the count are ignored.
        /// </summary>
        static int BUFF_MAX_COUNT = 2;

        public UIGrid m_UIGrid;
        public string m_sPrefabName = "Buff";
        private List<BuffObjCtrl> m_BuffObjCtrlList = new List<BuffObjCtrl>();

        /// <summary>
        /// Reads the "buff_status" array from a whole JSON object and passes it on to SetData.
        /// </summary>
        public void SetFakeData(JSON _data)
        {
            JSON[] _buffData = _data.ToArray<JSON>("buff_status");
            SetData(_buffData);
        }
        public void ResetData()
        {
            for (int i = 0; i < m_BuffObjCtrlList.Count; i++)
            {
                // Destroys each made icon and forgets it, so repeated SetData calls do not pile up
                // icons.
                if (m_BuffObjCtrlList[i].gameObject != null)
                    Destroy(m_BuffObjCtrlList[i].gameObject);
            }
            m_BuffObjCtrlList.Clear();
        }
        public void SetData(JSON[] buffStatus)
        {
            ResetData();

            //從bundle拿預置
            GameObject _BuffObjCtrlPrefab = BundleCtrl.Instance.GetResObject(m_sPrefabName) as GameObject;
            
            //檢查
            if (_BuffObjCtrlPrefab == null)
            {
                Debug.LogError("[BuffsCtrl] Can not find resource : " + m_sPrefabName);
                return;
            }

            //道具布局
            for (int i = 0; i < BUFF_MAX_COUNT; i++)
            {
                GameObject _BuffObjCtrl = Instantiate(_BuffObjCtrlPrefab);
                _BuffObjCtrl.SetActive(true);
                _BuffObjCtrl.transform.parent = transform;
                _BuffObjCtrl.transform.localScale = Vector3.one;
                _BuffObjCtrl.transform.localPosition = Vector3.zero;
                // Sibling indices are reversed, so the first buff gets index 1 and the second gets
                // 0.
                _BuffObjCtrl.transform.SetSiblingIndex(BUFF_MAX_COUNT - i - 1);

                BuffObjCtrl _BuffObjCtrlScript = _BuffObjCtrl.GetComponent<BuffObjCtrl>();
                m_BuffObjCtrlList.Add(_BuffObjCtrlScript);

                // Entry i fills slot i. If only one buff is sent, the second slot is cleared.
                if (i < buffStatus.Length)
                {
                    //id
                    string _strID = buffStatus[i].ToString("name");
                    double _expireTime = buffStatus[i].ToDouble("expired_timestamp");
                    //物件呼叫function
                    _BuffObjCtrlScript.SetItem(_strID, _expireTime);
                }
                else
                {
                    _BuffObjCtrlScript.ResetItem();
                }
            }
            StartCoroutine(UpdateGrid());
        }

        private IEnumerator UpdateGrid()
        {
            // Destroy takes effect at the end of the frame, so Reposition waits until then so that
            // it skips the removed icons.
            yield return new WaitForEndOfFrame();
            if (m_UIGrid != null)
                m_UIGrid.Reposition();
        }
    }
}
