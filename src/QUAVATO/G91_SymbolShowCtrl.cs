/*
 * Symbol show controller for this game. Init builds a SymbolShowInfo grid per wheel, creates an
 * off-screen template image once and prewarms animation prefabs. Off-clipping copies place a reel
 * symbol's sprite in an Image at the same position and hide the reel symbol.
 * ShowSymbolOrOffClipping brings back whichever of the two exists. The overrides add a scatter
 * sound, hide wheel-stop prefabs when their animation finishes and set wild sorting.
 */
namespace QUAVATO {
	using UnityEngine;
	using UnityEngine.UI;

	public class G91_SymbolShowCtrl : UGUI_SymbolShowPrefabCtrl {
		[ SerializeField ] private GameObject m_OffclippingObj ;

		public override void PlayEnterSGBingoAnimaPrefab ( int _iSymbolId , Transform _PrefabTform , int _iWheelIndex , int _iSortedIndex ) {
			// Runs the base behaviour first, then plays the "scatter" sound.
			base.PlayEnterSGBingoAnimaPrefab( _iSymbolId , _PrefabTform , _iWheelIndex , _iSortedIndex ) ;
			SlotAudioManager.Instance.PlayOnce( "scatter" ) ;
		}

		public override void PlayWheelStopAnimaPrefab ( int _iSymbolId , Transform _PrefabTform , int _iWheelIndex , int _iSortedIndex ) {
			// The base method is not called. The prefab must have a UGUI_Sprite_Animation child,
			// which hides the prefab when it finishes.
			UGUI_Sprite_Animation _anime = _PrefabTform.GetComponentInChildren<UGUI_Sprite_Animation>( ) ;
			_anime.m_OnFinish = ( ) => { 
				// Clearing the callback first makes it run once for each time it is assigned.
				_anime.m_OnFinish = null ;
				HideAnimaPrefab( _iWheelIndex , _iSortedIndex ) ;
			} ;
		}

		protected override void CreatOffClippingTform ( UGUI_SymbolEx _SymbolEx , int _iWheelIndex , int _iSortedIndex ) {
			Transform tform = CreatPrefab( m_EmptyUISpriteTform , m_OffClippingSymbolTform , _SymbolEx.transform.position , Vector3.one ) ;
			Image _image = tform.GetComponent<Image>( ) ;
			if( _image != null ) {
				// Sibling order is the symbol's order plus its depth, so deeper symbols draw later
				// among the copies.
				_image.transform.SetSiblingIndex( _SymbolEx.GetOrder( ) + _SymbolEx.m_SymbolInfo.SymbolDepth ) ;
				_image.sprite = _SymbolEx.GetSprite( ) ;
				_image.SetNativeSize( ) ;
				_image.transform.position = _SymbolEx.transform.position ;
			}

			AfterCreateOffClippingTform( _SymbolEx.m_SymbolInfo.SymbolID , tform , _iWheelIndex , _iSortedIndex );
			// The copy is recorded on the cell so that ShowSymbolOrOffClipping can reactivate it
			// instead of the hidden reel symbol.
			m_SymbolShowInfoAry[_iWheelIndex][_iSortedIndex].m_SymbolEx.Hide( ) ;
			m_SymbolShowInfoAry[_iWheelIndex][_iSortedIndex].m_OffClippingTform = tform ;
		}

		public void ShowSymbolOrOffClipping ( int _iWheelIndex , int _iSortedIndex ) {
			SymbolShowInfo _info = m_SymbolShowInfoAry[_iWheelIndex][_iSortedIndex] ;
			// Prefers the off-clipping copy and falls back to the reel symbol.
			if( _info.m_OffClippingTform != null ) {
				_info.m_OffClippingTform.gameObject.SetActive( true ) ;
			} else if( _info.m_SymbolEx != null ) {
				_info.m_SymbolEx.Show( ) ;
			}
		}

		public override void PlayBingoAnimaPrefab ( int _iSymbolId , Transform _PrefabTform , int _iWheelIndex , int _iSortedIndex ) {
			// For symbol IDs 1 and 3 the prefab must carry G91_WildSortingCtrl, which orders its
			// renderers by wheel and row.
			if( _iSymbolId == 1 || _iSymbolId == 3 ) {
				G91_WildSortingCtrl _wildSort = _PrefabTform.GetComponent<G91_WildSortingCtrl>( ) ;
				_wildSort.SetSorting( _iWheelIndex , _iSortedIndex ) ;
			}
		}

		/// <summary> Initial UI Prefabs create </summary>
		public override void Init ( System.EventArgs _Args ) {
			// The grid has one row per wheel, sized to that wheel's SymbolAmount.
			m_SymbolShowInfoAry = new SymbolShowInfo[m_WheelBlockControllerEx.WheelAry.Length][] ;
			for( int i = 0 ; i < m_SymbolShowInfoAry.Length ; i++ ) {
				m_SymbolShowInfoAry[i] = new SymbolShowInfo[m_WheelBlockControllerEx.WheelAry[i].SymbolAmount] ;
				for( int j = 0 ; j < m_SymbolShowInfoAry[i].Length ; j++ ) {
					m_SymbolShowInfoAry[i][j] = new SymbolShowInfo( ) ;
				}
			}

			Vector3 v3OutOfScreenPos = new Vector3( 1000000 , 0 , 0 ) ;
			// The template is created only when none is assigned; it is parked off screen and put
			// on the off-clipping layer.
			if( m_EmptyUISpriteTform == null ) {
				m_EmptyUISpriteTform = Instantiate( m_OffclippingObj , m_OffClippingSymbolTform ).transform ;
				m_EmptyUISpriteTform.position = v3OutOfScreenPos ;
				m_EmptyUISpriteTform.localScale = Vector3.one ;
				m_EmptyUISpriteTform.name = "OffClippingPrefab" ;
				m_EmptyUISpriteTform.gameObject.layer = m_OffClippingSymbolTform.gameObject.layer ;
			}

			CreateAllShowingSymbolsOffclipping( ) ;

			// Prewarms m_iInitCreatPrefabCount instances of each configured stop and bingo prefab
			// off screen.
			for( int i = 0 ; i < m_SymbolShowSettingList.Count ; i++ ) {
				for( int j = 0 ; j < m_SymbolShowSettingList[i].m_iInitCreatPrefabCount ; j++ ) {
					if( m_SymbolShowSettingList[i].m_StopWheelAnimaPrefabArgs.m_AnimaPrefabTform != null ) {
						CreatPrefab( m_SymbolShowSettingList[i].m_StopWheelAnimaPrefabArgs.m_AnimaPrefabTform , m_AnimaPrefabTform , v3OutOfScreenPos , Vector3.one ) ;
					}
					if( m_SymbolShowSettingList[i].m_BingoAnimaPrefabArgs.m_AnimaPrefabTform != null ) {
						CreatPrefab( m_SymbolShowSettingList[i].m_BingoAnimaPrefabArgs.m_AnimaPrefabTform , m_AnimaPrefabTform , v3OutOfScreenPos , Vector3.one ) ;
					}
				}
			}

			InitialFinish( ) ;
		}
	}

} // namespace QUAVATO
