/*
 * Runs the reel symbol display for a slot game in which some rows carry a feature overlay, on top
 * of the base controller's Bingo, wheel-stop and scatter handling. Start sizes flag tables per
 * wheel, and PlayWheelStopAnimaPrefab marks the rows where stop animations played.
 * SpawnBingoAnimaPrefab walks every winning cell. On a scatter under a flagged row, it plays that
 * row's feature exit animation once and clears the row's flags across wheels. It then builds the
 * normal Bingo animation for unflagged cells and plays one collected audio key at the end.
 */
using System.Collections.Generic;

namespace QUAVATO
{
	public class G101_SymbolShowCtrl : UGUI_SymbolShowPrefabCtrl
	{
		[System.NonSerialized] public short[][] m_FeatureList;                 //父畫面出現的附屬畫面清單。
		[System.NonSerialized] public short[][] m_StopAnimaPrefabPos;          //WheelStop出現時的位置順序。
		/// <summary>
		/// One feature animator per row, indexed by row j, not by wheel.
		/// </summary>
		[UnityEngine.SerializeField] private G101_FeatureAnimatorCtrl[] m_FeatureWildTform;
		/// <summary>
		/// Passed to ShowFeatureAnimaLoop for the row; Start sets -1 in every entry.
		/// </summary>
		[System.NonSerialized] public int[] m_iShowFeatureIndex;               //各列附屬畫面是哪一個。
		private const int m_iScatterID = 2;
		[System.NonSerialized] public UnityEngine.Transform[] m_StopAnimaPrefab = new UnityEngine.Transform[6];
		/// <summary>
		/// Cleared at the start of each SpawnBingoAnimaPrefab call, so the scatter sound in
		/// PlayEnterSGBingoAnimaPrefab plays at most once between such calls.
		/// </summary>
		private bool m_bPlayScatterSounded;
		/// <summary>
		/// Per row, set once that row's exit animation has started so it is not restarted; cleared
		/// when an unflagged winning cell in that row is handled.
		/// </summary>
		private bool[] m_bCloseFeatureAnima = new bool[4];

		private void Start()
		{
			// Jagged tables indexed [wheel][row], each inner array sized by that wheel's visible
			// rows.
			this.m_FeatureList = new short[this.m_WheelBlockControllerEx.WheelAry.Length][];
			this.m_StopAnimaPrefabPos = new short[this.m_WheelBlockControllerEx.WheelAry.Length][];

			// 初始化附屬畫面陣列。
			for (int i = 0; i < this.m_WheelBlockControllerEx.WheelAry.Length; i++)
			{
				this.m_FeatureList[i] = new short[this.m_WheelBlockControllerEx.WheelAry[i].VisibleSymbolAmount];
				this.m_StopAnimaPrefabPos[i] = new short[this.m_WheelBlockControllerEx.WheelAry[i].VisibleSymbolAmount];
				for (int j = 0; j < this.m_FeatureList[i].Length; j++)
				{
					this.m_FeatureList[i][j] = 0;
					this.m_StopAnimaPrefabPos[i][j] = 0;
				}
			}


			// Sized from wheel 0's visible rows.
			this.m_iShowFeatureIndex = new int[this.m_WheelBlockControllerEx.WheelAry[0].VisibleSymbolAmount];
			for (int i = 0; i < this.m_iShowFeatureIndex.Length; i++)
			{
				this.m_iShowFeatureIndex[i] = -1;
			}
		}

		private void OnDestroy()
		{
			for (int i = 0; i < this.m_WheelBlockControllerEx.WheelAry.Length; ++i)
			{
				this.m_StopAnimaPrefab[i] = null;
			}
		}

		protected override void SpawnBingoAnimaPrefab(List<short[]> _SymbolList, bool _bIsShowSGBingo)
		{
			// Only the last non-empty audio key survives, so at most one Bingo sound plays per
			// call.
			string bingoSymbolEvent = string.Empty;

			m_bPlayScatterSounded = false;

			for (int i = 0; i < _SymbolList.Count; i++) //WheelBlock的迴圈。
			{
				//顯示Bingo。
				for (int j = 0; j < _SymbolList[i].Length; j++) //SymbolShowInfoAry的迴圈。
				{
					//這個位置WheelStop時有發生Bingo。
					if (_SymbolList[i][j] == 1)
					{
						//正在顯示附屬畫面。
						int iSymbolShowIndex = j + this.m_WheelBlockControllerEx.WheelAry[i].OutOfTopSymbolAmount;

						// j counts visible rows only; adding OutOfTopSymbolAmount gives the full
						// symbol index, e.g. one hidden row makes row 0 index 1.
						UGUI_SymbolEx SymbolEx = this.m_WheelBlockControllerEx.WheelAry[i].GetSymbolEx(iSymbolShowIndex);
						// Entered only for a winning scatter on a flagged row while SG Bingo is
						// shown; the sweep below then covers row j on every wheel.
						if (this.m_FeatureList[i][j] == 1 && SymbolEx.m_SymbolInfo.SymbolID == m_iScatterID && _bIsShowSGBingo)
						{
							for (int iWheelIndex = 0; iWheelIndex < this.m_WheelBlockControllerEx.WheelAry.Length; iWheelIndex++)
							{
								// The first flagged wheel for the row starts the sweep, which
								// zeroes flags up to wheel 5, so later wheels find nothing left.
								if (this.m_FeatureList[iWheelIndex][j] == 1)
								{
									//關閉其他連線的特徵結束動畫
									for (int iCloseWheelIndex = 5; iCloseWheelIndex >= iWheelIndex; iCloseWheelIndex--)
									{
										if (this.m_FeatureList[iCloseWheelIndex][j] == 1)
										{
											if (!m_bCloseFeatureAnima[j])
											{
												m_bCloseFeatureAnima[j] = true;

												// Counting down, the first flagged wheel hit is the
												// farthest one, so the argument is the span minus
												// one; flags on wheels 1 to 3 give 3 - 1 - 1 = 1.
												m_FeatureWildTform[j].ShowFeatureAnimaOut(iCloseWheelIndex - iWheelIndex - 1);
											}

											SymbolEx = this.m_WheelBlockControllerEx.WheelAry[iCloseWheelIndex].GetSymbolEx(iSymbolShowIndex);
											SymbolEx.gameObject.SetActive(true);

											// Clears the flag on the wheel just checked, so the
											// check below treats this row as plain.
											this.m_FeatureList[iCloseWheelIndex][j] = 0;
										}
									}
								}
							}
						}

						//沒有正在顯示附屬畫面。
						if (this.m_FeatureList[i][j] == 0)
						{
							// Since the sweep may have just zeroed this cell, a scatter row falls
							// through to the normal Bingo path in the same pass.
							this.m_StopAnimaPrefabPos[i][j] = 0;

							//不存在這個位置。
							if (!this.m_SymbolShowInfoAry[i][iSymbolShowIndex].ActiveSelf() == true)
							{
								continue;
							}

							// Re-fetched because the sweep may have pointed SymbolEx at another
							// wheel; the lambda below reads this variable when Find runs.
							SymbolEx = this.m_WheelBlockControllerEx.WheelAry[i].GetSymbolEx(iSymbolShowIndex);

							//Bingo時的SymbolID。
							int iSymbolId = SymbolEx.m_SymbolInfo.SymbolID;

							//建立Bingo時的轉動背景動畫。
							SymbolShowSetting TargetSymbolShowSetting = this.m_SymbolShowSettingList.Find((SymbolShowSetting _SearchSymbolShowSetting) =>
							{
								return (_SearchSymbolShowSetting.m_iSymbolID == SymbolEx.m_SymbolInfo.SymbolID);
							});

							//隱藏WinLine停損時的動畫(如果有的話)
							this.HideAnimaPrefab(i, iSymbolShowIndex);

							if (TargetSymbolShowSetting != null)
							{
								if (TargetSymbolShowSetting.m_BingoAnimaPrefabArgs.m_AnimaPrefabTform != null)
								{
									// A missing setting skips both the animation and the audio
									// key.
									this.CreateBingoAnim(TargetSymbolShowSetting, SymbolEx, i, iSymbolShowIndex, _bIsShowSGBingo);
								}

								if (TargetSymbolShowSetting.m_BingoAnimaPrefabArgs.m_sAudioKey != string.Empty)
								{
									bingoSymbolEvent = TargetSymbolShowSetting.m_BingoAnimaPrefabArgs.m_sAudioKey;
								}
							}

							// Clearing here lets this row's exit animation play again on a later
							// scatter.
							if (m_bCloseFeatureAnima[j])
							{
								m_bCloseFeatureAnima[j] = false;
							}
						}
					}

					//發生Bingo，且該位置的附屬畫面正在執行中。
					if (_SymbolList[i][j] == 1 && this.m_FeatureList[i][j] == 1)
					{
						// Reached only for cells still flagged, that is when the scatter sweep did
						// not run for them.
						m_FeatureWildTform[j].ShowFeatureAnimaLoop(m_iShowFeatureIndex[j]);
					}
				}
			}

			if(bingoSymbolEvent != string.Empty)
			{
				PlayBingoTempAudio(bingoSymbolEvent);
			}
		}

		public override void PlayEnterSGBingoAnimaPrefab(int _iSymbolId, UnityEngine.Transform _PrefabTform, int _iWheelIndex, int _iSortedIndex)
		{
			if (_iSymbolId == m_iScatterID && !m_bPlayScatterSounded)
			{
				m_bPlayScatterSounded = true;

				SlotAudioManager.Instance.PlayOnce("lovebridge_scatter", null, true);
			}

			base.PlayEnterSGBingoAnimaPrefab(_iSymbolId, _PrefabTform, _iWheelIndex, _iSortedIndex);
		}

		public override void PlayWheelStopAnimaPrefab(int _iSymbolId, UnityEngine.Transform _PrefabTform, int _iWheelIndex, int _iSortedIndex)
		{
			// A later stop on the same wheel overwrites the stored transform.
			m_StopAnimaPrefab[_iWheelIndex] = _PrefabTform;
			// _iSortedIndex is used as 1-based, so sorted index 1 marks row 0.
			m_StopAnimaPrefabPos[_iWheelIndex][_iSortedIndex - 1] = 1;
			base.PlayWheelStopAnimaPrefab(_iSymbolId, _PrefabTform, _iWheelIndex, _iSortedIndex);
		}
	}
}
