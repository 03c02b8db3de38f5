/*
 * Minimal event page that only defers to the base class and reports completion through
 * m_OnSetUIFinish after Root and after ResetUI.
 */
using UnityEngine;

namespace SolleZa
{
    /// <summary>
    /// 主頁  EventSystem_ExampleMainPage
    /// </summary>
    public class EventSystem_ExampleMainPage : EventSystemPageBase
    {
        public override void Start()
        {
            base.Start();
        }
        public override void Clean()
        {
            base.Clean();
        }
        public override void Root(JSON _JsData, EventSystemMessageWindow _EventSystemMessageWindow)
        {
            base.Root(_JsData, _EventSystemMessageWindow);

            //UI 資料設定完成
            if (null != m_OnSetUIFinish)
            {
                m_OnSetUIFinish();
            }
        }
        public override void ResetUI(JSON _JsData)
        {
            base.ResetUI(_JsData);

            //UI 資料設定完成
            if (null != m_OnSetUIFinish)
            {
                // Both the first load and every reset report completion, with no page-specific
                // data applied in between.
                m_OnSetUIFinish();
            }
        }
        public override void OnExtraMessage(JSON _JsData)
        {
            base.OnExtraMessage(_JsData);
        }
    }
}
