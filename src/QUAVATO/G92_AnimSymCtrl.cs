/*
 * Component on an animated symbol prefab. PlayStop records the wheel and symbol index and starts
 * the sprite animation. When the animation's finish callback fires, IsAnimEnd becomes true and
 * Event_AnimComplete passes this instance on. It also sets sorting depth for the main and extra
 * sprites, toggles a fire image and can halve the main sprite's alpha.
 */
namespace QUAVATO {
	using System;
	using UnityEngine;
	using UnityEngine.UI;

	public class G92_AnimSymCtrl : MonoBehaviour {
		public Action< G92_AnimSymCtrl > Event_AnimComplete ;

		[ SerializeField ] protected SpriteRenderer m_Sprite ;
		[ SerializeField ] protected SpriteRenderer[] m_OtherSpriteAry ;
		[ SerializeField ] protected Image m_FireImage ;
		[ SerializeField ] protected LittleSymbolShowCtrl m_LittleSymbolCtrl ;
		[ SerializeField ] protected UGUI_Sprite_Animation m_SpriteAnima ;

		/// <summary>
		/// Starts true; PlayStop (with an animator) and PlayBingo set it false, and PlayLoop or the
		/// finish callback sets it true again.
		/// </summary>
		protected bool m_IsAnimEnd = true ;
		protected int m_SpriteCount ;

		private int m_WheelIndex = -1 ;
		private int m_SymbolIndex = -1 ;

		public bool IsAnimEnd {
			get{
				return m_IsAnimEnd ;
			}
		}

		public int GetWheelIndex {
			get {
				return m_WheelIndex ;
			}
		}

		public int GetSymbolIndex {
			get {
				return m_SymbolIndex ;
			}
		}

		protected void Awake ( ) {
			// Count cached once here and used by SetDepth.
			m_SpriteCount = m_OtherSpriteAry.Length ;
			HideFire( ) ;

			if( m_SpriteAnima != null ) {
				m_SpriteAnima.m_OnFinish += OnAnimComplete ;
			}
		}

		private void OnDestroy ( ) {
			if( m_SpriteAnima != null ) {
				m_SpriteAnima.m_OnFinish -= OnAnimComplete ;
			}
		}

		public void SetDepth ( int DepthValue ) {
			if( m_Sprite != null ) {
				m_Sprite.sortingOrder = DepthValue ;
			}

			for( int i = 0 ; i < m_SpriteCount ; i++ ) {
				// Extra sprites stack above the main one; depth 50 with two extras gives 51 and
				// 52.
				m_OtherSpriteAry[i].sortingOrder = DepthValue + i + 1 ;
			}
		}

		public void ShowFire ( ) {
			if( m_FireImage != null ) {
				m_FireImage.gameObject.SetActive( true ) ;
			}
		}

		public void HideFire ( ) {
			if( m_FireImage != null ) {
				m_FireImage.gameObject.SetActive( false ) ;
			}
		}

		public void SetHelfOfAlpha ( ) {
			if( m_Sprite != null ) {
				m_Sprite.color = new Color ( 1 , 1 , 1 , 0.5f ) ;
			}
		}

		public virtual void PlayStop ( int W , int S ) {
			m_WheelIndex = W ;
			m_SymbolIndex = S ;

			if( m_SpriteAnima != null ) {
				m_IsAnimEnd = false ;
				m_SpriteAnima.Play( ) ;
			}
		}

		public void PlayBingo ( int SymbolID = -1) {
			// Marks the animation running without starting one. A SymbolID above 0 also swaps the
			// little symbol.
			m_IsAnimEnd = false ;

			if( m_LittleSymbolCtrl != null && SymbolID > 0 ) {
				m_LittleSymbolCtrl.ChangeSymbol( SymbolID ) ;
			}
		}

		public virtual void PlayLoop ( int LoopStartIndex ) {
			m_IsAnimEnd = true ;
		}

		public virtual int GetLoopTime ( ) {
			if( m_SpriteAnima != null ) {
				// Returns the animator's current frame index, or 0 when no animator is assigned.
				return m_SpriteAnima.GetFrameIndex ;
			}
			return 0 ;
		}

		protected virtual void OnAnimComplete ( ) {
			m_IsAnimEnd = true ;

			Event_AnimComplete?.Invoke( this ) ;
		}
	}

} // namespace QUAVATO
