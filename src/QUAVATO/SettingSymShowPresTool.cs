/*
 * Copies setup from one SymbolShowPrefabControllerEx to another. The non-public fields holding the
 * off-clipping panel, the animation panel and the wheel controller are read from
 * OriginSymShowPresCtrl and written into OverrideSymShowPresCtrl by reflection. The public
 * m_SymbolShowSettingList is assigned directly.
 */
using System.Reflection;
using UnityEngine;

namespace QUAVATO
{
    public class SettingSymShowPresTool : MonoBehaviour
    {
        public SymbolShowPrefabControllerEx OriginSymShowPresCtrl;
        public SymbolShowPrefabControllerEx OverrideSymShowPresCtrl;

        public void ReplaceCtrl()
        {
            // GetField with NonPublic|Instance on the runtime type does not return private fields
            // declared on a base class. If a field is not found, GetField returns null and the
            // next call throws.
            UIPanel panel = OriginSymShowPresCtrl.GetType().GetField("m_OffClippingSymbolPanel", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(OriginSymShowPresCtrl) as UIPanel;
            FieldInfo fInfo = OverrideSymShowPresCtrl.GetType().GetField("m_OffClippingSymbolPanel", BindingFlags.NonPublic | BindingFlags.Instance);
            fInfo.SetValue(OverrideSymShowPresCtrl, panel);

            panel = OriginSymShowPresCtrl.GetType().GetField("m_AnimaPrefabPanel", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(OriginSymShowPresCtrl) as UIPanel;
            fInfo = OverrideSymShowPresCtrl.GetType().GetField("m_AnimaPrefabPanel", BindingFlags.NonPublic | BindingFlags.Instance);
            fInfo.SetValue(OverrideSymShowPresCtrl, panel);

            WheelBlockControllerEx wheelCtrl = OriginSymShowPresCtrl.GetType().GetField("m_WheelBlockControllerEx", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(OriginSymShowPresCtrl) as WheelBlockControllerEx;
            fInfo = OverrideSymShowPresCtrl.GetType().GetField("m_WheelBlockControllerEx", BindingFlags.NonPublic | BindingFlags.Instance);
            fInfo.SetValue(OverrideSymShowPresCtrl, wheelCtrl);

            OverrideSymShowPresCtrl.m_SymbolShowSettingList = OriginSymShowPresCtrl.m_SymbolShowSettingList;
        }
    }
}
