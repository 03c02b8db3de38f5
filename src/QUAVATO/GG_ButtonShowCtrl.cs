/*
 * Copies the button's normal or disabled colour onto extra graphics, so child text and icons
 * follow the button's interactable state.
 */
using UnityEngine;
using UnityEngine.UI;

namespace QUAVATO
{
	/// <summary>
	/// 給UGUI底下的按鈕做Enable、Disable的字型改變
	/// </summary>
	public class GG_ButtonShowCtrl : MonoBehaviour 
	{
		#region - Attributes For Inspector -
		[SerializeField]
		private Button m_Button;
		[SerializeField]
		private Graphic[] m_ButtonGraphic;
		#endregion - Attributes For Inspector -
		#region - Public -
		/// <summary>
		/// 改變底下的Graphic
		/// </summary>
		public void ChangeSubObjColor()
		{
			// Nothing here updates automatically, so call this again after each change to
			// interactable. It reads Button.colors on every call.
			if (m_Button.interactable) {
				for(int i=0;i<m_ButtonGraphic.Length;i++)
				{
					m_ButtonGraphic[i].color = m_Button.colors.normalColor;
				}
			} else {
				for(int i=0;i<m_ButtonGraphic.Length;i++)
				{
					m_ButtonGraphic[i].color = m_Button.colors.disabledColor;
				}
			}
		}
		#endregion - Public -
	}
}
