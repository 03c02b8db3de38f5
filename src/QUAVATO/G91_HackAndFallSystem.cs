/*
 * Runs the hack-and-fall sequence in which chosen wheels are hacked and their symbols drop again,
 * plus the 2x wild, combo board, magic door and dragon fire effects around it. SetData stores the
 * round's values, then ShowHackAnime swaps the reels for falling-wheel copies and starts staggered
 * hacks. Once every hacked wheel reports its hack end, it polls until RequsetBack is called, then
 * drops the wheels one at a time. When all of them have fallen, the real reels come back and
 * Event_FallSymbolEnd fires. SetFallingSymbol reads the flags saved by ShowHackAnime, so it must
 * be called after it.
 */
namespace QUAVATO {
	using System;
	using System.Collections;
	using System.Collections.Generic;
	using UnityEngine;
	using UnityEngine.UI;
	using DG.Tweening;

	public class G91_HackAndFallSystem : MonoBehaviour {
		/// <summary>
		/// Raised from WhenSingleWheelFallen once the number of fallen wheels reaches the number of
		/// hacked wheels.
		/// </summary>
		public Action Event_FallSymbolEnd ;
		public Action Event_MagicDoorEnd ;

		/// <summary>
		/// Indexed by wheel in step with m_aFallingWheel and the rows of the 2x wild map, so it
		/// needs at least as many entries as either.
		/// </summary>
		[ SerializeField ] private UGUI_WheelEx[] m_aWheelAry ;
		/// <summary>
		/// Flat list of 2x wild overlays, addressed as wheel times visible rows plus row.
		/// </summary>
		[ SerializeField ] private GameObject[] m_WildAry ;
		[ SerializeField ] private SymbolSetting m_SymbolSetting ;
		[ SerializeField ] private G91_SymbolShowCtrl m_SymbolShowCtrl ;
		[ SerializeField ] private CanvasGroup m_WheelBlockGroup ;

		[ SerializeField ] private G91_FallingWheelCtrl[] m_aFallingWheel ;
		[ SerializeField ] private float m_fFallingInterval = 0.3f ;
		[ SerializeField ] private float m_fHackInterval = 0.2f ;

		/// <summary>
		/// Holds two boards; Awake picks one by screen aspect ratio and stores it in
		/// m_MainComboCtrl.
		/// </summary>
		[ SerializeField ] private G91_ComboBoardCtrl[] m_ComboBoardCtrlAry ;

		[ SerializeField ] private G91_AnimationEvent[] m_aMagicDoor ;
		[ SerializeField ] private Text[] m_aMagicDoorNum ;
		[ SerializeField ] private Text m_FlyText ;
		[ SerializeField ] private float m_fBonusNumFlyTime = 0.5f ;
		[ SerializeField ] private float m_fDelayFlyNumTime = 1f ;
		[ SerializeField ] private float m_fNumScaleSize = 0.3f ;

		[ SerializeField ] private ParticleSystem[] m_DragonFire ;

		private int m_iCurrentComboTimes ;
		/// <summary>
		/// One flag per wheel; 1 marks a wheel to hack and drop.
		/// </summary>
		private short[] m_aHackedWheelData ;
		private short[] m_aFallenWheelData ;
		/// <summary>
		/// Per wheel, per visible row; a value of 1 marks a cell holding a 2x wild.
		/// </summary>
		private short[][] m_aWild2xPos ;

		private double m_dMagicDoorBonus ;
		private double m_dTotalWin ;
		private bool m_bRequestIsBack ;
		private G91_ComboBoardCtrl m_MainComboCtrl ;
		/// <summary>
		/// A value of -1 means no door opens; otherwise it indexes m_aMagicDoor and
		/// m_aMagicDoorNum.
		/// </summary>
		private short m_nDoorIndex = - 1 ;
		/// <summary>
		/// Count of hacked wheels, compared against both the hack-end and fall-end counters.
		/// </summary>
		private short m_nHackFallAmount ;
		private short m_nHackEndCount ;
		private short m_nFallEndCount ;

		/// <summary> 賽道結果的盤面辨識碼 </summary>
		/// <param name="_combo"> 連段數 </param>
		/// <param name="_hackWheel"> 要駭進的賽道辨識碼 </param>
		/// <param name="_doorIndex"> 魔法門判斷，-1表示不點開，0以上表示開啟 </param>
		/// <param name="_doorBonus"> 魔法門有點開時，可以看到得獎金額 </param>
		/// <param name="_totalWin"> 本局總得獎金額 </param>
		public void SetData ( int _combo , short[] _hackWheel , short _doorIndex = - 1 , double _doorBonus = 0 , double _totalWin = 0 ) {
			m_iCurrentComboTimes = _combo ;
			// Only the array reference is kept, so later changes by the caller show up here.
			// ShowHackAnime later shares this same array as m_aFallenWheelData.
			m_aHackedWheelData = _hackWheel ;
			m_nDoorIndex = _doorIndex ;
			m_dMagicDoorBonus = _doorBonus ;
			m_dTotalWin = _totalWin ;
		}

		/// <summary> 紀錄M1是否是2倍Wild及該Wild的位置 </summary>
		public void SetWildPos ( object _json ) {
			// Passing null clears the map, so CheckAndShowWild2x returns false.
			if( _json != null ) {
				m_aWild2xPos = AnalysisPosMap( _json ) ;
			} else { 
				m_aWild2xPos = null ;
			}
		}

		/// <summary> 如果M1裡有2倍Wild，則顯示差異特效，並回傳true </summary>
		public bool CheckAndShowWild2x ( ) {
			bool _show = false ;

			if( m_aWild2xPos == null ) {
				return _show ;
			}

			for( int i = 0 ; i < m_aWild2xPos.Length ; i++ ) {
				for( int n = 0 ; n < m_aWild2xPos[i].Length ; n++ ) {
					if( m_aWild2xPos[i][n] == 1 ) {

						// Example: with 3 visible rows, wheel 2 row 1 gives overlay index 2*3+1 =
						// 7.
						int iWildObjIndex = i * m_aWheelAry[i].VisibleSymbolAmount + n ;
						// The wheel's symbol list begins with rows above the visible area. With 1
						// such row, visible row 0 is symbol index 1.
						int SymIndex = n + m_aWheelAry[i].OutOfTopSymbolAmount ;
						m_WildAry[iWildObjIndex].SetActive( true ) ;

						UGUI_SymbolEx _oWildSym = m_aWheelAry[i].GetSymbolEx( SymIndex ) ;
						// Replaces the reel symbol and registers it with the show controller, then
						// hides it there while the overlay at iWildObjIndex is active.
						_oWildSym.ChangeSymbol( m_SymbolSetting.CreateSymbolInfo( 3 , 0 ) ) ;
						m_SymbolShowCtrl.SetTargetSymbolShowInfo( i , SymIndex , _oWildSym ) ;
						m_SymbolShowCtrl.HideSymbol( i , SymIndex ) ;

						_show = true ;
					}
				}
			}

			if( _show ) {
				SlotAudioManager.Instance.PlayOnce( "show_2xWild" ) ;
			}
			return _show ;
		}

		/// <summary> 把有2倍Wild且M1裡參與演出的圖案從物件池中拿回來 </summary>
		public void CloseWild2xAppearShow ( ) {
			// Restores each marked cell, turns off every overlay and clears the map. A later
			// CheckAndShowWild2x then does nothing until SetWildPos runs again.
			for( int i = 0 ; i < m_aWild2xPos.Length ; i++ ) {
				for( int n = 0 ; n < m_aWild2xPos[i].Length ; n++ ) {
					if( m_aWild2xPos[i][n] == 1 ) {						
						int SymIndex = n + m_aWheelAry[i].OutOfTopSymbolAmount ;
						m_SymbolShowCtrl.ShowSymbolOrOffClipping( i , SymIndex ) ;
					}
				}
			}

			for( int i = 0 ; i < m_WildAry.Length ; i++ ) {
				m_WildAry[i].SetActive( false ) ;
			}
			m_aWild2xPos = null ;
		}

		/// <summary> 依照每個賽道裁切圖有差異，M1改用Prefab加在UI上，並回傳要物理掉落的結果 </summary>
		public void SetFallingSymbol ( List<short[]> _hackResult ) {
			// Only wheels flagged 1 receive symbols. _hackResult is indexed by wheel and holds
			// symbol IDs, which are converted to sprite indices first.
			for( int i = 0 ; i < m_aFallingWheel.Length ; i++ ) {
				if( m_aFallenWheelData[i] == 1 ) {
					m_aFallingWheel[i].SetFallingSymbol( SymbolID2Index( _hackResult[i] ) ) ;
				}
			}
		}

		/// <summary> 收到總結算後，回正常狀態 </summary>
		public void Recovery ( ) {
			m_MainComboCtrl.SetWildOnMidAndLoop( ) ;
		}

		/// <summary> 過場已完成，可以開啟演出資料返回後就可以掉落圖案 </summary>
		public void RequsetBack ( ) {
			// Sets the flag that WaitFallResultBack polls. It must come after ShowHackAnime,
			// because that call resets the flag.
			m_bRequestIsBack = true ;
		}

		public void ShowComboBoard ( ) {
			// Combo counts from 2 to 10 show the board; for example, 1 or 11 return at once.
			if( m_iCurrentComboTimes < 2 || m_iCurrentComboTimes > 10 ) {
				return ;
			}

			if( !m_MainComboCtrl.gameObject.activeSelf ) {
				m_MainComboCtrl.gameObject.SetActive( true ) ;
			}

			m_MainComboCtrl.StartComboAni( m_iCurrentComboTimes ) ;
		}

		public void ComboBoardEnd ( ) {
			// EndingShow runs only on a board that ShowComboBoard has activated.
			if( m_MainComboCtrl.gameObject.activeSelf ) {
				m_MainComboCtrl.EndingShow( ) ;
			}
		}

		/// <summary> 開啟魔法門動畫，回傳是否有啟動魔法門 </summary>
		public bool ShowMagicDoor ( ) {
			// The fly text copies the door's number and position, so the flight in
			// BonusNumMoveToCount starts from the door. That flight begins when the door raises
			// Event_DoorStartLoop.
			if( m_nDoorIndex >= 0 ) {

				m_aMagicDoorNum[m_nDoorIndex].text = BonusNumberToString( ) ;
				m_FlyText.text = m_aMagicDoorNum[m_nDoorIndex].text ;
				
				m_FlyText.transform.position = m_aMagicDoorNum[m_nDoorIndex].transform.position ;
				m_aMagicDoor[m_nDoorIndex].gameObject.SetActive( true ) ;

				return true ;
			}

			return false ;
		}

		/// <summary> 顯示延長線條 </summary>
		public void DragonMera ( bool _show ) {
			// Particles play only when _show is true and the combo is above 1. Every other call
			// stops them, including a call with true at combo 1.
			if( _show && m_iCurrentComboTimes > 1 ) {
				for( int i = 0 ; i < m_DragonFire.Length ; i++ ) {
					if( !m_DragonFire[i].isPlaying ) {
						m_DragonFire[i].Play() ;
					}
				}
			} else {
				for( int i = 0 ; i < m_DragonFire.Length ; i++ ) {
					if( m_DragonFire[i].isPlaying ) {
						m_DragonFire[i].Stop( ) ;
					}
				}
			}
		}

		/// <summary> 顯示賽道駭的Frame Animation </summary>
		public void ShowHackAnime ( ) {
			// Copies the current reels into the falling wheels and hides the real wheel block
			// behind them.
			ShowFallWheelBlock( true ) ;

			// Clears the counters and the request flag for this round, so a RequsetBack made
			// earlier is discarded.
			m_nHackFallAmount = 0 ;
			m_nHackEndCount = 0 ;
			m_bRequestIsBack = false ;

			float HackDelay = 0.0f ;
			// Hacks are staggered by m_fHackInterval. Flags [1,0,1,1] with 0.2 give delays 0, 0.2
			// and 0.4 and a hack amount of 3.
			for( int i = 0 ; i < m_aHackedWheelData.Length ; i++ ) {
				if( m_aHackedWheelData[i] == 1 ) {
					DelayHack( i , HackDelay ) ;
					HackDelay += m_fHackInterval ;
					m_nHackFallAmount++ ;
				}
			}
			m_aFallenWheelData = m_aHackedWheelData ;
		}

		/// <summary> 第i個賽道的Animation延遲啟動 </summary>
		private void DelayHack ( int _index , float _time ) {
			// The lambda captures the _index parameter, so each delayed call hacks its own wheel.
			// Passing false keeps the delay subject to Time.timeScale.
			DOVirtual.DelayedCall(
				_time , 
				( ) => { 
					m_aFallingWheel[_index].Hack( ) ;
				} , 
				false
			) ;
		}

		/// <summary> 顯示賽道駭的過場動畫，並開啟M1的Prefab </summary>
		/// <param name="_active"> 是否要顯示賽道駭的過場 </param>
		private void ShowFallWheelBlock ( bool _active ) {
			// true hands the display to the falling wheels and clears the symbol prefabs. false
			// resets them, shows the block again and rebuilds the off-clipping symbol copies.
			if( _active ) {
				for( int i = 0 ; i < m_aFallingWheel.Length ; i++ ) {
					m_aFallingWheel[i].SetCurrentResult( m_aWheelAry[i] ) ;
					m_aFallingWheel[i].gameObject.SetActive( true ) ;
				}

				m_SymbolShowCtrl.ClearAllPrefab( ) ;
				m_WheelBlockGroup.alpha = 0 ;

			} else {
				for( int i = 0 ; i < m_aFallingWheel.Length ; i++ ) {
					m_aFallingWheel[i].gameObject.SetActive( false ) ;
					m_aFallingWheel[i].ResetSymbol( ) ;
				}

				m_WheelBlockGroup.alpha = 1 ;
				m_SymbolShowCtrl.CreateAllShowingSymbolsOffclipping( ) ;
			}
		}

		/// <summary> 魔法門演出額外獎金飛激金幣計數 </summary>
		private void BonusNumMoveToCount ( ) {
			// The distance from the door's number to the bottom coin counter drives the flight.
			Vector3 _deltaPos = SlotGameEx.SlotGameDataEx.s_BottomCoinNumberPosV3 - m_FlyText.transform.position ;
			Vector3 _original = m_FlyText.transform.position ;

			m_FlyText.transform.localScale = Vector3.one ;
			m_FlyText.color = new Color ( 1,1,1,1 ) ;

			// Scale shrinks from 1 toward m_fNumScaleSize. With 0.3 the delta is 0.7, so scale is
			// 0.65 halfway through the flight.
			float _deltaScale = 1f - m_fNumScaleSize ;
			// Waits m_fDelayFlyNumTime, then moves and shrinks the text over m_fBonusNumFlyTime.
			// At the end it hides the text and starts the win count to m_dTotalWin.
			DOVirtual.DelayedCall(
				m_fDelayFlyNumTime ,
				( ) => {
					m_FlyText.gameObject.SetActive( true ) ;
					DOVirtual.Float( 0f , 1f , m_fBonusNumFlyTime , 
						( value ) => {
							m_FlyText.transform.position = _original +_deltaPos * value ;
							m_FlyText.transform.localScale = new Vector3( 1 - _deltaScale*value , 1 - _deltaScale*value , 1 ) ;
						}
					).OnComplete(
						( ) => {
							m_FlyText.gameObject.SetActive( false ) ;
							SlotGDK.Instance.Event_ShowWinAnimCount( m_dTotalWin , 1 ) ;
						}
					) ;
				} ,
				false
			) ;
		}

		/// <summary> 所有賽道駭的Animation都結束才往下進行 </summary>
		private void WhenHackingEnd ( ) {
			// Called by each falling wheel's Event_HackEnding.
			m_nHackEndCount++ ;
			if( m_nHackEndCount >= m_nHackFallAmount ) {
				WaitFallResultBack( ) ;
			}
		}

		/// <summary> 等網路收到才開始掉貨 </summary>
		private void WaitFallResultBack ( ) {
			// Rechecks every 0.1 s until RequsetBack sets the flag.
			if( !m_bRequestIsBack ) {
				DOVirtual.DelayedCall( 0.1f , WaitFallResultBack , false ) ;
				return ;
			}

			m_nFallEndCount = 0 ;
			StartCoroutine( IntermittentFalling( ) ) ;
		}

		/// <summary> 隔段時間掉落賽道 </summary>
		private IEnumerator IntermittentFalling ( ) {
			// Each flagged wheel falls, then the routine waits m_fFallingInterval before the next
			// one.
			for( int i = 0 ; i < m_aFallenWheelData.Length ; ++i ) { 
				if( m_aFallenWheelData[i] == 1 ) {
					m_aFallingWheel[i].FallSymbol( ) ;
					yield return new WaitForSeconds( m_fFallingInterval ) ;
				}
			}
		}

		/// <summary> 轉換BonusNumber成要顯示的字串 </summary>
		private string BonusNumberToString ( ) {
			string _result = string.Empty ;

			// For example, 2,500,000,000 becomes "2,500M" and 3,456,789 becomes "3,457K". N0
			// rounds to whole numbers and adds group separators for the current culture.
			if( m_dMagicDoorBonus >= 1000000000 ) {
				_result = ( m_dMagicDoorBonus / 1000000d ).ToString( "N0" ) + "M" ;
			} else if( m_dMagicDoorBonus >= 1000000 ) {
				_result = ( m_dMagicDoorBonus / 1000d ).ToString( "N0" ) + "K" ;
			} else {
				_result = m_dMagicDoorBonus.ToString( "N0" ) ;
			}

			return _result ;
		}

		/// <summary> 因為要用Prefab掉落Wild，所以要拿編碼表來建立新圖案的Prefab用的編號 </summary>
		private short[] SymbolID2Index ( short[] _idAry ) {
			short[] _indexAry = new short[_idAry.Length] ;
			for( int i = 0 ; i < _idAry.Length ; i++ ) {
				_indexAry[i] = (short)m_SymbolSetting.CheckSymbolSpriteIndex( _idAry[i] ) ;
			}

			return _indexAry ;
		}

		/// <summary> 當賽道掉落完畢時，把賽道區域顯示回來 </summary>
		private void WhenSingleWheelFallen ( ) {
			// Called by each falling wheel's Event_FallEnding.
			m_nFallEndCount++ ;
			if( m_nFallEndCount >= m_nHackFallAmount ) {
				ShowFallWheelBlock( false ) ;
				Event_FallSymbolEnd?.Invoke( ) ;
			}
		}

		/// <summary> 判斷圖案編號幾倍Wild，並回傳編號值 </summary>
		private short[][] AnalysisPosMap ( object _json ) {
			// Expects a list of lists such as [[0,1,0],[0,0,0]], with each element converted by
			// Convert.ToInt16.
			IList _double = ( IList )_json ;
			short[][] _oriMap = new short[_double.Count][] ;
			for( int i = 0 ; i < _double.Count ; i++ ) {
				IList _single = ( IList )_double[i] ;
				short[] _singleMap = new short[_single.Count] ;
				for( int n = 0 ; n < _single.Count ; n++ ) {
					 _singleMap[n] = System.Convert.ToInt16( _single[n] ) ;
				}
				_oriMap[i] = _singleMap ;
			}
			return _oriMap ;
		}

		private void WhenDoorAnimeEnd ( ) {
			// Resetting to -1 makes ShowMagicDoor return false until SetData gives a new index.
			m_nDoorIndex = -1 ;
			Event_MagicDoorEnd?.Invoke( ) ;
		}

		private void Awake ( ) {
			// Example: 1024x768 is 1.333, which selects board 0; 1920x1080 is 1.778, which selects
			// board 1. This is checked only once, in Awake.
			const float _critical = 1.335f ;
			float _scale = ( float )Screen.width / ( float )Screen.height ;
			
			if( _scale <= _critical ) {
				m_MainComboCtrl = m_ComboBoardCtrlAry[0] ;
			} else { 
				m_MainComboCtrl = m_ComboBoardCtrlAry[1] ;
			}
		}

		private void Start ( ) {
			// These subscriptions are removed one for one in OnDestroy.
			for( int i = 0 ; i < m_aFallingWheel.Length ; i++ ) {
				m_aFallingWheel[i].Event_HackEnding += WhenHackingEnd ;
				m_aFallingWheel[i].Event_FallEnding += WhenSingleWheelFallen ;
			}

			for( int i = 0 ; i < m_aMagicDoor.Length ; i++ ) {
				m_aMagicDoor[i].Event_DoorStartLoop += BonusNumMoveToCount ;
				m_aMagicDoor[i].Event_AnimeEnd += WhenDoorAnimeEnd ;
			}
		}

		private void OnDestroy ( ) {
			for( int i = 0 ; i < m_aFallingWheel.Length ; i++ ) {
				m_aFallingWheel[i].Event_HackEnding -= WhenHackingEnd ;
				m_aFallingWheel[i].Event_FallEnding -= WhenSingleWheelFallen ;
			}

			for( int i = 0 ; i < m_aMagicDoor.Length ; i++ ) {
				m_aMagicDoor[i].Event_DoorStartLoop -= BonusNumMoveToCount ;
				m_aMagicDoor[i].Event_AnimeEnd -= WhenDoorAnimeEnd ;
			}
		}
	}

} // namespace QUAVATO


// END OF FILE
