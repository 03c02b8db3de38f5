/*
 * Drives one region tab in the arena: it remembers the tab's center ID, shows the center name in
 * both its dark and light looks, and reports that ID through a callback when clicked. The tab
 * manager uses Switch and SetDepth to mark one tab as selected and draw it above the others.
 */
using UnityEngine;

namespace Arena
{
    public class ArenaTab : MonoBehaviour
    {
        /// <summary>
        /// 這是當下Tab對應的地區ID
        /// </summary>
        [HideInInspector] public string m_strCenterID;
        public MultLangBehaviour m_DarkTabName;
        public MultLangBehaviour m_LightTabName;

        public GameObject m_BgObj;
        public GameObject m_DarkObj;
        public GameObject m_LightObj;

        /// <summary>
        /// 回調用的委託
        /// </summary>
        public VoidJSONCallBack onClickDelegate;

        public UIPanel m_SortPanel;

        public void SetData(JSON jsonData, VoidJSONCallBack clickDelegate)
        {
            m_strCenterID = jsonData.ToString("center_id");

            // 用不到地區就算篩選好再跑迴圈寫入　有點划不來　所以寫在這
            m_DarkTabName.SetLabelString("name", jsonData.ToString("center_name"));
            // Both looks get the same name, so the text is right whichever look Switch shows.
            m_LightTabName.SetLabelString("name", jsonData.ToString("center_name"));

            // 如果是第一次建立好，下一次就不會重複初始化了
            if (clickDelegate != null)
            {
                onClickDelegate = clickDelegate;
            }
        }

        public void OnClick()
        {
            if (onClickDelegate != null)
            {
                // A new JSON carrying only center_id is sent, not the record that was passed to
                // SetData.
                JSON jsonData = new JSON();
                jsonData["center_id"] = m_strCenterID;
                onClickDelegate(jsonData);
            }
        }

        public void Switch(bool bSelect)
        {
            // A selected tab shows the light look plus the background. An unselected tab shows
            // only the dark look.
            m_DarkObj.SetActive(!bSelect);
            m_LightObj.SetActive(bSelect);
            m_BgObj.SetActive(bSelect);
        }

        public void SetDepth(int iDepth)
        {
            m_SortPanel.depth = iDepth;
        }
    }
}
