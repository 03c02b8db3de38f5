/*
 * When the animation ends, shows the assigned real symbol, drops the reference and deactivates
 * this object.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using DG.Tweening;
namespace QUAVATO
{
    public class G75_GoldWuZetianCtrl : MonoBehaviour
    {
		private UGUI_SymbolEx m_RealSymbol;

		public UGUI_SymbolEx RealSymbol { set { m_RealSymbol = value; } }

		public void OnAnimeEnd()
		{
			m_RealSymbol.Show();
			m_RealSymbol = null;
			this.gameObject.SetActive(false);
		}
	}
}
