/*
 * Collects every wheel, symbol and sprite-change component under the assigned wheel block
 * controller into lists that are hidden in the inspector. GetAllComponent replaces the three lists
 * with new ones on each call, and it does nothing when no controller is assigned.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine.Events;

namespace QUAVATO
{
	public class UGUI_WheelSettingTool : MonoBehaviour
	{
		public UGUI_WheelBlockControllerEx m_WheelBlockCtrl;
		public Sprite[] m_SpriteArray;

		[HideInInspector]
		public List<UGUI_WheelEx> m_WheelAry = new List<UGUI_WheelEx>();
		[HideInInspector]
		public List<UGUI_SymbolEx> m_SymbolAry = new List<UGUI_SymbolEx>();
		[HideInInspector]
		public List<UGUISpriteChange> m_SpriteChangeAry = new List<UGUISpriteChange>();
		
		public void GetAllComponent()
		{
			if (m_WheelBlockCtrl != null)
			{
				// GetComponentsInChildren also searches the controller's own GameObject and,
				// without includeInactive, skips inactive objects.
				m_WheelAry = new List<UGUI_WheelEx>(m_WheelBlockCtrl.gameObject.GetComponentsInChildren<UGUI_WheelEx>());
				m_SymbolAry = new List<UGUI_SymbolEx>(m_WheelBlockCtrl.gameObject.GetComponentsInChildren<UGUI_SymbolEx>());
				m_SpriteChangeAry = new List<UGUISpriteChange>(m_WheelBlockCtrl.gameObject.GetComponentsInChildren<UGUISpriteChange>());
			}
		}
		
		public void AllSetting()
		{
		}
	}
}
