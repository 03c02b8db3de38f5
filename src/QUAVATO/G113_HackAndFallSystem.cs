/*
 * Runs a hack-then-fall sequence on the wheels. SetData stores the combo count, per-wheel hack
 * flags and magic door data. ShowHackAnime hides the normal wheel block, shows the falling wheels
 * and hacks each flagged one on a staggered delay. Each wheel reports back through
 * Event_HackEnding; once all have reported and RequsetBack has been called, the flagged wheels
 * drop in turn the symbols given earlier to SetFallingSymbol. When every flagged wheel has
 * reported Event_FallEnding, the normal block returns and Event_FallSymbolEnd fires. It also shows
 * 2x wild overlays, the combo board, dragon fire and a flying magic door bonus.
 */
using DG.Tweening;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace QUAVATO
{
	public class G113_HackAndFallSystem : MonoBehaviour
	{
		/// <summary>
		/// Raised after the last flagged wheel finishes falling, once the normal wheel block has
		/// been restored.
		/// </summary>
		public Action Event_FallSymbolEnd;
		/// <summary>
		/// Raised when a magic door animation ends, after the door index has been cleared.
		/// </summary>
		public Action Event_MagicDoorEnd;

		[SerializeField] private UGUI_WheelEx[] m_aWheelAry = null;
		[SerializeField] private GameObject[] m_WildAry = null;
		[SerializeField] private SymbolSetting m_SymbolSetting = null;
		[SerializeField] private G113_SymbolShowCtrl m_SymbolShowCtrl = null;
		[SerializeField] private CanvasGroup m_WheelBlockGroup = null;
		[SerializeField] private G113_FallingWheelCtrl[] m_aFallingWheel = null;
		[SerializeField] private G113_ComboBoardCtrl[] m_ComboBoardCtrlAry = null;
		[SerializeField] private G113_AnimationEvent[] m_aMagicDoor = null;
		[SerializeField] private Text[] m_aMagicDoorNum = null;
		[SerializeField] private Text m_FlyText = null;
		[SerializeField] private float m_fFallingInterval = 0.3f;
		[SerializeField] private float m_fHackInterval = 0.2f;
		[SerializeField] private float m_fBonusNumFlyTime = 0.5f;
		[SerializeField] private float m_fDelayFlyNumTime = 1.0f;
		[SerializeField] private float m_fNumScaleSize = 0.3f;
		[SerializeField] private ParticleSystem[] m_DragonFire = null;

		/// <summary>
		/// -1 means no door; any other value is used directly as an index into the door and
		/// door-number arrays.
		/// </summary>
		private short m_nDoorIndex = -1;
		private int m_iCurrentComboTimes;
		/// <summary>
		/// Per-wheel flags where 1 marks a wheel that is hacked and later falls.
		/// </summary>
		private short[] m_aHackedWheelData;
		private short[] m_aFallenWheelData;
		/// <summary>
		/// Per wheel, per visible row; 1 marks a 2x wild cell, and null means no cells are pending.
		/// </summary>
		private short[][] m_aWild2xPos = null;
		private double m_dMagicDoorBonus;
		private double m_dTotalWin;
		/// <summary>
		/// Set by RequsetBack; the fall does not start until this is true.
		/// </summary>
		private bool m_bRequestIsBack;
		private G113_ComboBoardCtrl m_MainComboCtrl;
		/// <summary>
		/// Count of flagged wheels; both the hack and fall completion counters compare against it.
		/// </summary>
		private short m_nHackFallAmount;
		private short m_nHackEndCount;
		private short m_nFallEndCount;

		public void SetData(int _combo, short[] _hackWheel, short _doorIndex = -1, double _doorBonus = 0, double _totalWin = 0)
		{
			m_iCurrentComboTimes = _combo;
			m_aHackedWheelData = _hackWheel;
			m_nDoorIndex = _doorIndex;
			m_dMagicDoorBonus = _doorBonus;
			m_dTotalWin = _totalWin;
		}

		/// <summary>
		/// Expects a list of per-wheel lists, as parsed from JSON; null clears any pending
		/// positions.
		/// </summary>
		public void SetWildPos(object _json)
		{
			if(_json != null)
			{
				m_aWild2xPos = AnalysisPosMap(_json);
			}
			else
			{
				m_aWild2xPos = null;
			}
		}

		public bool CheckAndShowWild2x()
		{
			bool _bShowAnyWild = false;
			if(m_aWild2xPos == null)
			{
				return _bShowAnyWild;
			}

			for(int i = 0; i < m_aWild2xPos.Length; i++)
			{
				for(int j = 0; j < m_aWild2xPos[i].Length; j++)
				{
					if(m_aWild2xPos[i][j] == 1)
					{
						// The overlay index assumes each wheel has the same visible count; with 3
						// visible rows, wheel 2 row 1 gives overlay 7.
						int _iWild = i * m_aWheelAry[i].VisibleSymbolAmount + j;
						// Skips the symbols above the visible area; with 1 such symbol, visible
						// row 1 becomes sorted index 2.
						int _iSorted = j + m_aWheelAry[i].OutOfTopSymbolAmount;

						m_WildAry[_iWild].SetActive(true);
						UGUI_SymbolEx _wildSymbol = m_aWheelAry[i].GetSymbolEx(_iSorted);
						// The wheel symbol becomes WILD_2X and is registered with the show
						// controller, then hidden so the overlay object is what is seen.
						_wildSymbol.ChangeSymbol(m_SymbolSetting.CreateSymbolInfo((int)SYMBOL_ID.WILD_2X, 0));
						m_SymbolShowCtrl.SetTargetSymbolShowInfo(i, _iSorted, _wildSymbol);
						m_SymbolShowCtrl.HideSymbol(i, _iSorted);
						_bShowAnyWild = true;
					}
				}
			}

			if(_bShowAnyWild) SlotAudioManager.Instance.PlayOnce("show_2xWild");
			return _bShowAnyWild;
		}

		public void CloseWild2xAppearShow()
		{
			// 顯示被wild和scatter clipping的symbol，重置wild狀態
			for(int i = 0; i < m_aWild2xPos.Length; i++)
			{
				for(int j = 0; j < m_aWild2xPos[i].Length; j++)
				{
					if (m_aWild2xPos[i][j] == 1)
					{
						int _iSorted = j + m_aWheelAry[i].OutOfTopSymbolAmount;
						m_SymbolShowCtrl.ShowSymbolOrOffClipping(i, _iSorted);
					}
				}
			}
			for(int i = 0; i < m_WildAry.Length; i++)
			{
				m_WildAry[i].SetActive(false);
			}

			m_aWild2xPos = null;
		}

		/// <summary>
		/// Converts each wheel's symbol IDs to sprite indices; only wheels flagged in
		/// m_aFallenWheelData receive them, so it depends on ShowHackAnime having run.
		/// </summary>
		public void SetFallingSymbol(List<short[]> _hackResult)
		{
			for(int i = 0; i < m_aFallingWheel.Length; i++)
			{
				if(m_aFallenWheelData[i] == 1)
					m_aFallingWheel[i].SetFallingSymbol(SymbolID2Index(_hackResult[i]));
			}
		}

		public void Recovery()
		{
			m_MainComboCtrl.SetWildOnMidAndLoop();
		}

		public void RequsetBack()
		{
			m_bRequestIsBack = true;
		}

		public void ShowComboBoard()
		{
			// Combos outside 2 to 10 show nothing; a combo of 1 leaves the board untouched.
			if(m_iCurrentComboTimes < 2 || m_iCurrentComboTimes > 10)
			{
				return;
			}
			if(!m_MainComboCtrl.gameObject.activeSelf)
			m_MainComboCtrl.gameObject.SetActive(true);
			m_MainComboCtrl.StartComboAni(m_iCurrentComboTimes);
		}

		public void ComboBoardEnd()
		{
			if(m_MainComboCtrl.gameObject.activeSelf)
			m_MainComboCtrl.EndingShow();
		}

		/// <summary>
		/// Returns false when no door is set; otherwise fills the door number and copies its text
		/// and position to the fly text that BonusNumMoveToCount later animates.
		/// </summary>
		public bool ShowMagicDoor()
		{
			if(m_nDoorIndex >= 0)
			{
				m_aMagicDoorNum[m_nDoorIndex].text = SlotBaseFunc.ScoreAbbr(m_dMagicDoorBonus);
				m_FlyText.text = m_aMagicDoorNum[m_nDoorIndex].text;
				m_FlyText.transform.position = m_aMagicDoorNum[m_nDoorIndex].transform.position;
				m_aMagicDoor[m_nDoorIndex].gameObject.SetActive(true);

				return true;
			}
			return false;
		}

		public void DragonMera(bool _show)
		{
			// Fire starts only from the second combo on; any other call, including _show false,
			// stops the emitters that are playing.
			if(_show && m_iCurrentComboTimes > 1)
			{
				// 噴火
				for(int i = 0; i < m_DragonFire.Length; i++)
				{
					if(!m_DragonFire[i].isPlaying)
						m_DragonFire[i].Play();
				}
			}
			else
			{
				for(int i = 0; i < m_DragonFire.Length; i++)
				{
					if(m_DragonFire[i].isPlaying)
						m_DragonFire[i].Stop();
				}
			}
		}

		public void ShowHackAnime()
		{
			//計算需要fall的數量，hackAnime全部結束後開始
			ShowFallWheelBlock(true);
			// Counters restart each round, and clearing the flag makes the fall wait for a new
			// RequsetBack.
			m_nHackFallAmount = 0;
			m_nHackEndCount = 0;
			m_bRequestIsBack = false;

			float _delayTime = 0;
			for (int i=0; i < m_aHackedWheelData.Length; i++)
			{
				if(m_aHackedWheelData[i] == 1)
				{
					// Delays grow by m_fHackInterval per flagged wheel; with 0.2 s and flags
					// {1,0,1,1}, wheels 0, 2 and 3 hack at 0, 0.2 and 0.4 s.
					DelayHack(i, _delayTime);
					_delayTime += m_fHackInterval;
					m_nHackFallAmount++;
				}
			}

			// Shares the same array reference rather than a copy.
			m_aFallenWheelData = m_aHackedWheelData;
		}

		private void DelayHack(int _index, float _time)
		{
			DOVirtual.DelayedCall(_time, () =>
			{
				m_aFallingWheel[_index].Hack();
			});
		}

		/// <summary>
		/// True copies each wheel's current result into its falling wheel, clears show prefabs and
		/// hides the normal block; false reverses this and rebuilds the off-clipping symbols.
		/// </summary>
		private void ShowFallWheelBlock(bool _active)
		{
			if(_active)
			{
				for(int i = 0; i < m_aFallingWheel.Length; i++)
				{
					m_aFallingWheel[i].SetCurrentResult(m_aWheelAry[i]);
					m_aFallingWheel[i].gameObject.SetActive(true);
				}
				m_SymbolShowCtrl.ClearAllPrefab();
				m_WheelBlockGroup.alpha = 0;
			}
			else
			{
				for(int i = 0; i < m_aFallingWheel.Length; i++)
				{
					m_aFallingWheel[i].gameObject.SetActive(false);
					m_aFallingWheel[i].ResetSymbol();
				}
				m_WheelBlockGroup.alpha = 1;
				m_SymbolShowCtrl.CreateAllShowingSymbolsOffclipping();
			}
		}

		private void BonusNumMoveToCount()
		{
			// Offset from the text's start to the bottom coin number; the tween value from 0 to 1
			// moves it linearly along this offset.
			Vector3 _deltaPos = SlotGameEx.SlotGameDataEx.s_BottomCoinNumberPosV3 - m_FlyText.transform.position;
			Vector3 _original = m_FlyText.transform.position;
			m_FlyText.transform.localScale = Vector3.one;
			m_FlyText.color = new Color(1, 1, 1, 1);
			// Scale shrinks from 1 to m_fNumScaleSize; with 0.3, the scale is 0.65 when the tween
			// value is 0.5.
			float _deltaScale = 1 - m_fNumScaleSize;
			DOVirtual.DelayedCall(m_fDelayFlyNumTime, () =>
			{
				m_FlyText.gameObject.SetActive(true);
				DOVirtual.Float(0, 1, m_fBonusNumFlyTime, (value) =>
				{
					m_FlyText.transform.position = _original + _deltaPos * value;
					m_FlyText.transform.localScale = new Vector3(1 - _deltaScale * value, 1 - _deltaScale * value, 1);
				}).OnComplete(()=>
				{
					m_FlyText.gameObject.SetActive(false);
					// The total win is handed to the win count animation only after the flight
					// completes.
					SlotGDK.Instance.Event_ShowWinAnimCount(m_dTotalWin, 1);
				});
			});
		}

		private void WhenHackingEnd()
		{
			m_nHackEndCount++;
			if(m_nHackEndCount>= m_nHackFallAmount)
			{
				WaitFallResultBack();
			}
		}

		/// <summary>
		/// Polls every 0.1 s until RequsetBack sets the flag, so the fall starts only after the
		/// results have come back.
		/// </summary>
		private void WaitFallResultBack()
		{
			if(!m_bRequestIsBack)
			{
				DOVirtual.DelayedCall(0.1f, WaitFallResultBack);
				return;
			}
			m_nFallEndCount = 0;
			StartCoroutine(IntermittentFalling());
		}
		
		/// <summary>
		/// Drops the flagged wheels in index order, m_fFallingInterval seconds apart.
		/// </summary>
		IEnumerator IntermittentFalling()
		{
			for(int i = 0; i < m_aFallenWheelData.Length; i++)
			{
				if(m_aFallenWheelData[i] == 1)
				{
					m_aFallingWheel[i].FallSymbol();
					yield return new WaitForSeconds(m_fFallingInterval);
				}
			}
		}

		private string BonusNumberToString()
		{
			string _result = string.Empty;
			// Values of at least 1e9 are shown in M and values of at least 1e6 in K; for example,
			// 2,500,000 gives "2,500K" and 1,500,000,000 gives "1,500M".
			if(m_dMagicDoorBonus >= 1000000000)
			{
				_result = (m_dMagicDoorBonus / 1000000).ToString("N0") + "M";
			}
			else if(m_dMagicDoorBonus >= 1000000)
			{
				_result = (m_dMagicDoorBonus / 1000).ToString("N0") + "K";
			}
			else
			{
				_result = m_dMagicDoorBonus.ToString("N0");
			}
			return _result;
		}

		private short[] SymbolID2Index(short[] _idAry)
		{
			short[] _index = new short[_idAry.Length];
			for(int i = 0; i < _idAry.Length; i++)
			{
				_index[i] = (short)m_SymbolSetting.CheckSymbolSpriteIndex(_idAry[i]);
			}
			return _index;
		}

		private void WhenSingleWheelFallen()
		{
			m_nFallEndCount++;
			// The last expected fall restores the normal block before raising Event_FallSymbolEnd.
			if(m_nFallEndCount < m_nHackFallAmount)
			{
				return;
			}

			ShowFallWheelBlock(false);
			Event_FallSymbolEnd?.Invoke();
		}

		private short[][] AnalysisPosMap(object _json)
		{
			// Each element must itself be an IList of values convertible to Int16, or the casts
			// and conversion throw.
			IList _posAry = (IList)_json;
			short[][] _result = new short[_posAry.Count][];

			for(int i = 0; i < _posAry.Count; i++)
			{
				IList _wheelPosAry = (IList)_posAry[i];
				short[] _singleWheelPosAry = new short[_wheelPosAry.Count];
				for(int j = 0; j < _wheelPosAry.Count; j++)
				{
					_singleWheelPosAry[j] = Convert.ToInt16(_wheelPosAry[j]);
				}
				_result[i] = _singleWheelPosAry;
			}

			return _result;
		}

		private void WhenDoorAnimeEnd()
		{
			// Clearing the index means a new SetData is needed before the next ShowMagicDoor shows
			// anything.
			m_nDoorIndex = -1;
			Event_MagicDoorEnd?.Invoke();
		}

		private void Awake()
		{
			float ratio = (float)Screen.width / (float)Screen.height;
			// 1024x768 gives 1.333 and selects the first board; 1920x1080 gives 1.78 and selects
			// the second.
			if (ratio <= 1.335f)
			{
				m_MainComboCtrl = m_ComboBoardCtrlAry[0];
			}
			else
			{
				m_MainComboCtrl = m_ComboBoardCtrlAry[1];
			}
		}

		private void Start()
		{
			// Handlers attached here are detached in OnDestroy with the same pairs.
			for(int i = 0; i < m_aFallingWheel.Length; i++)
			{
				m_aFallingWheel[i].Event_HackEnding += WhenHackingEnd;
				m_aFallingWheel[i].Event_FallEnding += WhenSingleWheelFallen;
			}
            for(int i = 0; i < m_aMagicDoor.Length; i++)
            {
                // The door's loop start triggers the number flight, and the end of its animation
                // clears the door.
                m_aMagicDoor[i].Event_DoorStartLoop += BonusNumMoveToCount;
                m_aMagicDoor[i].Event_AnimeEnd += WhenDoorAnimeEnd;
            }
        }

		private void OnDestroy()
		{
			for(int i = 0; i < m_aFallingWheel.Length; i++)
			{
				m_aFallingWheel[i].Event_HackEnding -= WhenHackingEnd;
				m_aFallingWheel[i].Event_FallEnding -= WhenSingleWheelFallen;
			}
            for (int i = 0; i < m_aMagicDoor.Length; i++)
            {
                m_aMagicDoor[i].Event_DoorStartLoop -= BonusNumMoveToCount;
                m_aMagicDoor[i].Event_AnimeEnd -= WhenDoorAnimeEnd;
            }
        }
	}
}
