/*
 * Base component for one page inside an EventSystemMessageWindow. Subclasses override the empty
 * virtual hooks. Root stores the owning window, and SortPanel gives the page's serialized panels
 * consecutive depths.
 */
using UnityEngine;

namespace SolleZa
{
    public class EventSystemPageBase : MonoBehaviour
    {
        [SerializeField]
        private string m_sPageName = string.Empty;

        [SerializeField]
        private UIPanel[] m_PanelAry = null;
        
      
        protected EventSystemMessageWindow m_MainWindow = null;
        public EventSystemMessageWindow MainWindow
        {
            get
            {
                return this.m_MainWindow;
            }
        }

        public System.Action m_OnSetUIFinish = null;    
            
        public virtual void Start()
        {

        }

        /// <summary>
        /// Overrides should call the base so that MainWindow is set; _JsData is not used here.
        /// </summary>
        public virtual void Root(JSON _JsData, EventSystemMessageWindow _EventSystemMessageWindow)
        {
            this.m_MainWindow = _EventSystemMessageWindow;
        }

        public virtual void OnExtraMessage(JSON _JsData)
        {

        }

        public virtual void Clean()
        {

        }

        public virtual void ResetUI(JSON _JsData)
        {

        }

        public virtual void UnregisterAction()
        {
            m_OnSetUIFinish = null;
        }

        /// <summary>
        /// Panels get depths counting up from base+1, and the return value is the next free base.
        /// For example, base 10 with three panels sets 11, 12 and 13 and returns 14. A null entry
        /// keeps its depth but still uses up a slot.
        /// </summary>
        public int SortPanel(int _iBaseDepth)
        {
            if (m_PanelAry == null)
            {
                return _iBaseDepth;
            }

            for (int i = 0; i < m_PanelAry.Length; ++i)
            {
                if (m_PanelAry[i] != null)
                {
                    m_PanelAry[i].depth = _iBaseDepth + 1 + i;
                }
            }

            //回傳index值 去隔開不同page的層級
            return m_PanelAry.Length + _iBaseDepth + 1;
        }

        public string GetPageName
        {
            get { return m_sPageName; }
        }

        public virtual void OnDestroy()
        {

        }

    	public UIPanel[] GetPanelAry()
    	{
    		return m_PanelAry;
    	}
    }
}
