/*
 * Sets sorting orders for a wild symbol's animation and its 2x mark, and starts or stops its Spine
 * animation.
 */
using UnityEngine;

namespace QUAVATO
{
	/// <summary>
	/// 113 wild symbol的動態特效
	/// </summary>
	public class G113_WildAnimationCtrl : MonoBehaviour
	{
		[SerializeField] private MeshRenderer m_Wild = null;
		[SerializeField] private SpineAnimationCtrl m_WildAnimation = null;
		[SerializeField] private SpriteRenderer m_x2 = null;
		public void SetSorting(int _wheel, int _symbol)
		{
			// Gives two orders per cell, starting from 100; wheel 1, symbol 2 gives 100+(6+2)*2 =
			// 116, and the 2x mark gets 117.
			int _base = 100 + (_wheel * 6 + _symbol) * 2;
			m_Wild.sortingOrder = _base;
			if(m_x2 != null)
				m_x2.sortingOrder = _base + 1;
		}

		public void PlayWild2xAppearSound()
		{
			SlotAudioManager.Instance.PlayOnce("show_2xWild");
		}

		public void Play()
		{
			m_WildAnimation.ResetSpineAnima();
		}

		public void Stop()
		{
			m_WildAnimation.StopSpineAnima();
		} 
	}
}
