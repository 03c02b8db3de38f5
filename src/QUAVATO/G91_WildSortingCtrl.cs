/*
 * Gives a wild prefab sorting orders from its wheel and row; for example, wheel 1 row 2 gives
 * 100+(6+2)*2 = 116, and 117 for the x2.
 */
namespace QUAVATO {
	using UnityEngine;

	public class G91_WildSortingCtrl : MonoBehaviour {
		[ SerializeField ] private SpriteRenderer m_Wild ;
		[ SerializeField ] private SpriteRenderer m_x2 ;

		public void SetSorting ( int _wheel , int _symbol ) {
			int order = 100 + ( _wheel * 6 + _symbol ) * 2 ;
			m_Wild.sortingOrder = order ;
			if( m_x2 != null ) {
				m_x2.sortingOrder = order + 1 ;
			}
		}
	}

} // namespace QUAVATO
