/*
 * Registers this object with the guide controller's focus table under m_sName when it starts, and
 * on destroy removes the entry only if the table still maps that name to this object. FocusObj
 * raises the object's UIPanel to a given depth, adding a panel when there is none. UnFocusObj
 * undoes exactly that: it removes a panel it added, or restores the saved depth.
 */
using UnityEngine;

namespace BeginnersGuide
{
    /// <summary>
    /// Marks an object the guide can point at, under m_sName: while focused its panel is raised above
    /// the guide's dark block, and put back after.
    /// </summary>
    public class BGuideFocusObj : MonoBehaviour
    {
        public string m_sName = string.Empty;

        private UIPanel m_Panel;
        private bool m_bAddedPanel;
        private int m_iOriginalDepth;

        void Start()
        {
            Register();
        }

        void OnDestroy()
        {
            BGuideFocusObj registered;
            // The identity check keeps a newer object registered under the same name from being
            // removed.
            if (BeginnersGuideController.MonoRef != null &&
                BeginnersGuideController.MonoRef.m_FocusObjDic.TryGetValue(m_sName, out registered) && registered == this)
            {
                BeginnersGuideController.MonoRef.m_FocusObjDic.Remove(m_sName);
            }
        }

        public void Register()
        {
            // Does nothing while no controller exists or the name is empty, so an object that
            // started before the controller has to call Register again.
            if (BeginnersGuideController.MonoRef != null && !string.IsNullOrEmpty(m_sName))
            {
                BeginnersGuideController.MonoRef.m_FocusObjDic[m_sName] = this;
            }
        }

        public void FocusObj(int _iDepth)
        {
            m_Panel = GetComponent<UIPanel>();
            m_bAddedPanel = m_Panel == null;
            if (m_bAddedPanel)
            {
                m_Panel = gameObject.AddComponent<UIPanel>();
            }
            m_iOriginalDepth = m_Panel.depth;
            m_Panel.depth = _iDepth;
        }

        public void UnFocusObj()
        {
            if (m_Panel == null)
            {
                return;
            }
            if (m_bAddedPanel)
            {
                Destroy(m_Panel);
            }
            else
            {
                m_Panel.depth = m_iOriginalDepth;
            }
            m_Panel = null;
        }
    }
}
