/*
 * Keeps a grid of lock wild items, one row per wheel starting at wheel 1, and drives them from the
 * server's per-wheel lock levels. ParseLockData must run before the methods that read those
 * levels, such as LockRespinWilds, LockFreeGameWilds and RecoveryLockFreeGameWilds. Before a
 * free-game spin, BeforeAwardShowSetting swaps each locked reel symbol for its X1, X2 or X3 symbol
 * and remembers the original ID, and PrepareNextSpin later puts that ID back. The first X2 and
 * first X3 wild that appear are remembered, so later wilds of the same level start their loop
 * animation from that wild's loop time.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace QUAVATO
{
	public class G87_WildManager : MonoBehaviour
	{
		/// <summary>
		/// One wheel's row of wild items; Awake takes the row length from the first entry and uses
		/// it for every row, so all rows are expected to have the same length.
		/// </summary>
		[Serializable]
		public class WheelItem
		{
			public G87_WildItem[] WildItemAry;
		}

		//--------------------------------------------------------

		[SerializeField]
		private List<WheelItem> m_LockItemList;          // 鎖輪軸線 List ( 1 ~ end)

		private int m_LockItemCount;                     // 一條輪軸有幾個 鎖定機制Item
		private int m_LockListCount;                     // 有幾條輪軸可以有 鎖定機制
		/// <summary>
		/// Server lock levels, entry i for wheel i + 1; a value above zero marks a locked cell, and
		/// 1, 2 or 3 picks the X1, X2 or X3 display in RecoveryLockFreeGameWilds.
		/// </summary>
		private List<short[]> m_LockedList;              // 每輪被打鴨是多少倍率，所有資訊 ( 1 ~ end)
		/// <summary>
		/// These symbol infos are fetched from WheelCtrl on first use and reused afterwards.
		/// </summary>
		private SlotGameEx.SymbolInfomation wildInfo;    // 正常狗WildInfo
		private SlotGameEx.SymbolInfomation lv1Info;     // 第一種X1 Wild
		private SlotGameEx.SymbolInfomation lv2Info;     // 第二種X2 Wild
		private SlotGameEx.SymbolInfomation lv3Info;     // 第三種X3 Wild
		/// <summary>
		/// Set by LockFreeGameWilds or RecoveryLockFreeGameWilds, cleared by ClearAll and read by
		/// SetWildX2X3LoopTime.
		/// </summary>
		private G87_WildItem m_FirstX3Wild;              // 第一個出現的X3 Wild
		private G87_WildItem m_FirstX2Wild;              // 第一個出現的X2 Wild

		//---------
		private void Awake()
		{
			//註冊 WildItem 出現時的事件
			m_LockListCount = m_LockItemList.Count;
			m_LockItemCount = m_LockItemList[0].WildItemAry.Length;
			for (int i = 0; i < m_LockListCount; i++)
			{
				for (int j = 0; j < m_LockItemCount; j++)
				{
					// Every item reports its finished appear animation here, so its loop time can
					// be matched to the first wild of the same level.
					m_LockItemList[i].WildItemAry[j].Event_AppearComplete += OnWildAppearComplete;
				}
			}

			// Starts with every item unlocked; any item already at a level above zero also gets
			// its reel symbol shown again.
			ClearAll();
		}

		/// <summary>
		/// Unsubscribes with the counts captured in Awake, before the list references are dropped.
		/// </summary>
		private void OnDestroy()
		{
			//反註冊 WildItem 出現時的事件
			for (int i = 0; i < m_LockListCount; i++)
			{
				for (int j = 0; j < m_LockItemCount; j++)
				{
					m_LockItemList[i].WildItemAry[j].Event_AppearComplete -= OnWildAppearComplete;
				}
			}

			m_LockedList = null;
			m_LockItemList = null;
			m_FirstX3Wild = null;
			m_FirstX2Wild = null;

			wildInfo = null;
			lv1Info = null;
			lv2Info = null;
			lv3Info = null;
		}

		/// <summary>
		/// 解析Server回來的Last Lock結構
		/// </summary>
		/// <param name="TargetData"></param>
		public void ParseLockData(JSON TargetData)
		{
			if (m_LockedList == null)
			{
				m_LockedList = new List<short[]>();
			}
			m_LockedList.Clear();

			// Keys "1" to "4" fill entries 0 to 3, so the parsed lock data covers wheels 1 to 4.
			m_LockedList.Add(TargetData.ToArray<short>("1"));
			m_LockedList.Add(TargetData.ToArray<short>("2"));
			m_LockedList.Add(TargetData.ToArray<short>("3"));
			m_LockedList.Add(TargetData.ToArray<short>("4"));
		}

		/// <summary>
		/// 所有Wild 清除鎖定
		/// </summary>
		public void ClearAll()
		{
			int level = 0;

			for (int i = 0; i < m_LockListCount; i++)
			{
				for (int j = 0; j < m_LockItemCount; j++)
				{
					//被鎖定的恢復符號顯示
					level = m_LockItemList[i].WildItemAry[j].GetLevel();
					if (level > 0)
					{
						// The wheel index passed to WheelCtrl is 1-based while the symbol index
						// stays 0-based.
						UGUI_SymbolEx mySymbol = G87_GameManager.Instance.WheelCtrl.GetSymbolByVisibleSortedIndex(i + 1, j);
						mySymbol.Show();
					}

					//清除鎖定
					m_LockItemList[i].WildItemAry[j].Clear();
				}
			}

			m_FirstX3Wild = null;
			m_FirstX2Wild = null;
		}

		/// <summary>
		/// 檢察是否 最後一盤有鎖定
		/// </summary>
		/// <returns></returns>
		public bool CheckLastestWheelHaveLock()
		{
			// Reads the row at m_LockListCount - 1; with four lock rows that is the entry parsed
			// from key "4".
			short[] lastList = m_LockedList[m_LockListCount - 1];

			for (int i = 0; i < m_LockItemCount; i++)
			{
				if (lastList[i] > 0)
				{
					return true;
				}
			}

			return false;
		}

		/// <summary>
		/// 檢察指定位置是否Lock
		/// </summary>
		/// <param name="WheelIndex"></param>
		/// <param name="SymbolIndex"></param>
		/// <returns></returns>
		public bool CheckWildLocked(int WheelIndex, int SymbolIndex)
		{
			// Both indices are 1-based here, so (1, 1) checks the first item of the first lock
			// row.
			return m_LockItemList[WheelIndex - 1].WildItemAry[SymbolIndex - 1].GetLevel() > 0;
		}

		/// <summary>
		/// 鎖定Respin 盤面 (1-4Wheel)上的Wild
		/// </summary>
		public void LockRespinWilds()
		{
			for (int i = 0; i < m_LockListCount; i++)
			{
				for (int j = 0; j < m_LockItemCount; j++)
				{
					// Only positive server values lock; zero or a negative value leaves the item
					// untouched.
					if (m_LockedList[i][j] > 0)
					{
						m_LockItemList[i].WildItemAry[j].LockNormalWild();
					}
				}
			}
		}

		/// <summary>
		/// 隱藏 並設置 所有鎖定箱
		/// </summary>
		public void HideAndSettingAll()
		{
			if (wildInfo == null)
			{
				wildInfo = G87_GameManager.Instance.WheelCtrl.GetSymbolInfo(1);	// SymbolID == 1為Wild
			}

			int level = 0;
			int wheelIndex = 0;
			int symbolIndex = 0;

			for (int i = 0; i < m_LockListCount; i++)
			{
				for (int j = 0; j < m_LockItemCount; j++)
				{
					level = m_LockItemList[i].WildItemAry[j].GetLevel();
					if (level > 0)
					{
						// Each locked item is cleared and its reel symbol becomes the plain wild;
						// SetTargetSymbolShowInfo gets 1-based wheel and symbol indices, while
						// GetSymbolByVisibleSortedIndex takes the 0-based j.
						m_LockItemList[i].WildItemAry[j].Clear();
						wheelIndex = i + 1;
						symbolIndex = j + 1;

						UGUI_SymbolEx mySymbol = G87_GameManager.Instance.WheelCtrl.GetSymbolByVisibleSortedIndex(wheelIndex, j);
						mySymbol.ChangeSymbol(wildInfo);
						//host版換符號 和 不換符號是不一樣的設定：這邊本來就是要換符號，否則她不會播到Loop
						G87_GameManager.Instance.SymbolShowCtrl.SetTargetSymbolShowInfo(wheelIndex, symbolIndex, mySymbol);
					}
				}
			}
		}

		/// <summary>
		/// 顯示 輪軸上所有的Lock Wild
		/// </summary>
		/// <param name="WheelIndex">輪軸index</param>
		/// <param name="IsPlayAudio">是否播放音效</param>
		public void ShowLockWildOnWheel(int WheelIndex, bool IsPlayAudio = true)
		{
			short[] lockList = m_LockedList[WheelIndex - 1];
			for (int i = 0; i < m_LockItemCount; i++)
			{
				if (lockList[i] > 0)
				{
					// The audio plays once per locked cell, so three locked cells on one wheel
					// trigger it three times.
					G87_GameManager.Instance.SymbolShowCtrl.ShowLockWildEffect(WheelIndex, i + 1);
					if (IsPlayAudio)
					{
						PLayLockWildx1Audio();
					}
				}
			}
		}

		/// <summary>
		/// 替換幾個Animator 為可播放的
		/// </summary>
		public void SetAnimatorOn()
		{
			for (int i = 0; i < m_LockListCount; i++)
			{
				for (int j = 0; j < m_LockItemCount; j++)
				{
					m_LockItemList[i].WildItemAry[j].ShowAnimator();
				}
			}
		}

		/// <summary>
		/// FG時 此輪是否有鎖狗
		/// </summary>
		/// <param name="WheelIndex"></param>
		/// <returns></returns>
		public float LockFreeGameWilds(int WheelIndex)
		{
			// Wheel 0 or lower has no lock row, so it returns 0 without touching any item.
			if (WheelIndex <= 0)
			{
				return 0;
			}

			int listIndex = WheelIndex - 1;
			int temp_Level = 0;
			int temp_MostBingoLevel = 0;

			for (int i = 0; i < m_LockItemCount; i++)
			{
				if (m_LockedList[listIndex][i] > 0)
				{
					m_LockItemList[listIndex].WildItemAry[i].LockFeatureWild();
					temp_Level = m_LockItemList[listIndex].WildItemAry[i].GetLevel();
					PLayLockWildx1Audio();

					// Only the first X2 and the first X3 locked here are kept; later ones of the
					// same level reuse that first wild's loop time.
					if (m_FirstX2Wild == null && temp_Level == 2)
					{
						m_FirstX2Wild = m_LockItemList[listIndex].WildItemAry[i];
					}
					else if (m_FirstX3Wild == null && temp_Level == 3)
					{
						m_FirstX3Wild = m_LockItemList[listIndex].WildItemAry[i];
					}

					if (temp_Level > temp_MostBingoLevel)
					{
						temp_MostBingoLevel = temp_Level;
					}
				}
			}

			// Examples: wheel 2 with a highest level of 3 gives 0.2 * 3 = 0.6; wheel 4 with a
			// highest level of 2 gives 2 + 0.3 = 2.3; a highest level of 1, or no lock, gives 0.2
			// on wheel 3, 0.3 on wheel 4 and 0 on any other wheel.
			if (temp_MostBingoLevel > 1)
			{
				if (WheelIndex < 3)
				{
					return (0.2f * temp_MostBingoLevel);
				}
				else if (WheelIndex >= 3)
				{
					return (temp_MostBingoLevel + 0.3f);
				}
			}
			else
			{
				if (WheelIndex == 3)
				{
					return 0.2f;
				}
				else if(WheelIndex == 4)
				{
					return 0.3f;
				}
			}

			return 0;
		}

		/// <summary>
		/// 鎖定一顆狗 並停止見狗
		/// </summary>
		public void RecoveryLockFreeGameWilds()
		{
			for(int i = 0; i < m_LockListCount; i++)
			{
				for (int j = 0; j < m_LockItemCount; j++)
				{
					if (m_LockedList[i][j] > 0)
					{
						// A positive value other than 1, 2 or 3 shows nothing.
						if (m_LockedList[i][j] == 1)
						{
							m_LockItemList[i].WildItemAry[j].ShowX1Feature();
						}
						else if (m_LockedList[i][j] == 2)
						{
							m_LockItemList[i].WildItemAry[j].ShowX2();

							if (m_FirstX2Wild == null)
							{
								m_FirstX2Wild = m_LockItemList[i].WildItemAry[j];
							}
						}
						else if (m_LockedList[i][j] == 3)
						{
							m_LockItemList[i].WildItemAry[j].ShowX3();

							if (m_FirstX3Wild == null)
							{
								m_FirstX3Wild = m_LockItemList[i].WildItemAry[j];
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// FG輪軸轉動前 設置鎖定箱的顯示
		/// </summary>
		public void BeforeAwardShowSetting()
		{
			if (lv1Info == null)
			{
				lv1Info = G87_GameManager.Instance.WheelCtrl.GetSymbolInfo(5);      // SymbolID == 5為X1
			}
			if (lv2Info == null)
			{
				lv2Info = G87_GameManager.Instance.WheelCtrl.GetSymbolInfo(6);      // SymbolID == 6為X2
			}
			if (lv3Info == null)
			{
				lv3Info = G87_GameManager.Instance.WheelCtrl.GetSymbolInfo(7);      // SymbolID == 7為X3
			}

			int level = 0;
			int wheelIndex = 0;
			int symbolIndex = 0;

			for (int i = 0; i < m_LockListCount; i++)
			{
				for (int j = 0; j < m_LockItemCount; j++)
				{
					level = m_LockItemList[i].WildItemAry[j].GetLevel();
					if (level > 0)
					{
						wheelIndex = i + 1;
						symbolIndex = j + 1;

						UGUI_SymbolEx mySymbol = G87_GameManager.Instance.WheelCtrl.GetSymbolByVisibleSortedIndex(wheelIndex, j);
						// The original symbol ID is stored so that PrepareNextSpin can put it back
						// after the swap.
						m_LockItemList[i].WildItemAry[j].SetOriginSymID(mySymbol.m_SymbolInfo.SymbolID);

						// Any other level keeps the current symbol, but it is still registered and
						// hidden.
						switch (level)
						{
							case 1:
								mySymbol.ChangeSymbol(lv1Info);
								break;
							case 2:
								mySymbol.ChangeSymbol(lv2Info);
								break;
							case 3:
								mySymbol.ChangeSymbol(lv3Info);
								break;
							default:
								break;
						}

						G87_GameManager.Instance.SymbolShowCtrl.SetTargetSymbolShowInfo(wheelIndex, symbolIndex, mySymbol);
						mySymbol.Hide();
					}
				}
			}
		}

		/// <summary>
		/// 為下一Spin Reset時 回復所有原本的符號
		/// </summary>
		public void PrepareNextSpin()
		{
			int level = 0;
			short symbolID = 0;

			for (int i = 0; i < m_LockListCount; i++)
			{
				for (int j = 0; j < m_LockItemCount; j++)
				{
					level = m_LockItemList[i].WildItemAry[j].GetLevel();
					if (level > 0)
					{
						UGUI_SymbolEx mySymbol = G87_GameManager.Instance.WheelCtrl.GetSymbolByVisibleSortedIndex(i + 1, j);

						symbolID = m_LockItemList[i].WildItemAry[j].GetOriginSymID();
						// An origin ID of 0 or less leaves the reel symbol unchanged and hidden;
						// the lock item is shown either way.
						if (symbolID > 0)
						{
							mySymbol.ChangeSymbol(G87_GameManager.Instance.WheelCtrl.GetSymbolInfo(symbolID));
							mySymbol.Show();
						}

						m_LockItemList[i].WildItemAry[j].Show();
					}
				}
			}
		}

		/// <summary>
		/// 所有Wild變為半透明
		/// </summary>
		public void AllBeTranslucent()
		{
			for (int i = 0; i < m_LockListCount; i++)
			{
				for (int j = 0; j < m_LockItemCount; j++)
				{
					m_LockItemList[i].WildItemAry[j].Translucent();
				}
			}
		}

		/// <summary>
		/// 所有Wild變為不透明
		/// </summary>
		public void AllBeSolid()
		{
			for (int i = 0; i < m_LockListCount; i++)
			{
				for (int j = 0; j < m_LockItemCount; j++)
				{
					m_LockItemList[i].WildItemAry[j].Solid();
				}
			}
		}

		/// <summary>
		/// 指定位置的 Wild 變為不顯示 並關閉 頭上的賠率顯示
		/// </summary>
		/// <param name="WheelIndex"></param>
		/// <param name="SymbolIndex"></param>
		public void OneWildBeHide(int WheelIndex, int SymbolIndex)
		{
			if (WheelIndex > 0)
			{
				// A wheel index of 0 or lower is ignored; both indices are 1-based.
				m_LockItemList[WheelIndex - 1].WildItemAry[SymbolIndex - 1].Hide();
			}
		}

		/// <summary>
		/// X2X3的Wild 變為顯示 並 打開 頭上的賠率顯示
		/// </summary>
		public void WildsBeShow()
		{
			for (int i = 0; i < m_LockListCount; i++)
			{
				for (int j = 0; j < m_LockItemCount; j++)
				{
					m_LockItemList[i].WildItemAry[j].Show();
				}
			}
		}

		/// <summary>
		/// X2X3的Wild 播放 顯示 Bingo 表現
		/// </summary>
		/// <param name="WheelIndex"></param>
		/// <param name="SymbolIndex"></param>
		public void ShowBingo(int WheelIndex, int SymbolIndex)
		{
			if (WheelIndex > 0)
			{
				// Same 1-based indexing and wheel guard as OneWildBeHide.
				m_LockItemList[WheelIndex - 1].WildItemAry[SymbolIndex - 1].ShowFGBingo();
			}
		}

		/// <summary>
		/// X2X3的Wild 的 Bingo 表現 關閉
		/// </summary>
		/// <param name="WheelIndex"></param>
		/// <param name="SymbolIndex"></param>
		public void StopBingo(int WheelIndex, int SymbolIndex)
		{
			if(WheelIndex > 0)
			{
				m_LockItemList[WheelIndex - 1].WildItemAry[SymbolIndex - 1].StopFGBingo();
			}
		}

		/// <summary>
		/// X2X3Wild 恢復Loop動畫的 Time
		/// </summary>
		/// <param name="Item">要恢復的Wild</param>
		private void SetWildX2X3LoopTime(G87_WildItem Item)
		{
			// Only levels 2 and 3 get a loop; the first wild of that level supplies the start
			// time, and when none is recorded the loop starts at 0.
			int level = Item.GetLevel();

			if (level == 2)
			{
				if (m_FirstX2Wild != null)
				{
					Item.ShowLoop(m_FirstX2Wild.GetLoopTime());
				}
				else
				{
					Item.ShowLoop(0);
				}
			}
			else if (level == 3)
			{
				if (m_FirstX3Wild != null)
				{
					Item.ShowLoop(m_FirstX3Wild.GetLoopTime());
				}
				else
				{
					Item.ShowLoop(0);
				}
			}
		}

		// --------------------------------------------------------------
		// 事件
		// --------------------------------------------------------------
		/// <summary>
		/// Wild播放完出場動畫時，恢復他loop的Time
		/// </summary>
		/// <param name="Item"></param>
		private void OnWildAppearComplete(G87_WildItem Item)
		{
			SetWildX2X3LoopTime(Item);
		}

		// --------------------------------------------------------------
		// 音效相關
		// --------------------------------------------------------------
		/// <summary>
		/// 觸發 播放 X1 X2 X3 狗鎖定音效
		/// </summary>
		private void PlayLockNormalWildAudio()
		{
			// Each time player successfully triggered DOG X1X2X3 wilds,dog smash counted for all
			SlotAudioManager.Instance.PlayOnce("87_feature_trigger", null, true);
		}

		/// <summary>
		/// 每列鎖定 播放 X1狗x1音效
		/// </summary>
		private void PLayLockWildx1Audio()
		{
			// Every wild dog X1 appeared,dog lock count for all signal playing once.
			SlotAudioManager.Instance.PlayOnce("87_fg_dog_lock", null, true);
		}
	}
}
