/*
 * Drives a reel whose symbols each carry an award value. While spinning, each symbol passes its
 * symbol and award one slot down, and the entering slot gets either a fake symbol with a random
 * award or a result symbol whose award is popped from AwardList. None and Wild symbols get award 0
 * except on the result path. ResetAwardOnRecovery reads AwardList by slot index instead of popping
 * it.
 */
namespace QUAVATO
{
	using SlotGameEx;
	using UnityEngine;

	/// <summary>
	/// 轉軸
	/// </summary>
	public class G82_WheelEx : UGUI_WheelEx
	{
		/// <summary>
		/// 轉輪資訊陣列
		/// </summary>
		[HideInInspector]
		public DynamicList<double> AwardList = new DynamicList<double>();

		/// <summary>
		/// 刪除
		/// </summary>
		protected override void CustomDestroy()
		{
			AwardList.Clear();
		}

		/// <summary>
		/// 設置結果
		/// </summary>
		/// <param name="_infoAry"></param>
		public override void SetResultWheelSymbolAry(SymbolInfomation[] _infoAry)
		{
			// Uses _isResult false, so awards are random rather than popped; _infoAry needs at
			// least as many entries as there are slots.
			for (int i = 0; i < m_SymbolAryUGUI.Length; i++)
			{
				SetAwardAndInfo(i, _infoAry[i], false);
			}
		}

		/// <summary>
		/// 滾動符號
		/// </summary>
		/// <param name="_info"></param>
		protected override void PassTheSymbol(SymbolInfomation _info = null)
		{
			// Steps the reel back by one symbol distance while the symbol data shifts, so the
			// visible content appears to keep moving.
			m_ThisLocalPosition -= m_RotationDistance;
			m_ThisTransform.localPosition = m_ThisLocalPosition;

         // Only Down and Right shift symbol data; other directions only move the transform and
         // raise the event.
         switch (m_Direction)
         {
            case RotateDirection.Down:
            case RotateDirection.Right:
               // Runs from the last slot to the first so each slot copies its upper neighbour
               // before that neighbour is overwritten: with four slots, 3 takes 2, 2 takes 1, 1
               // takes 0, then slot 0 receives the new symbol.
               for (int i = m_SymbolAryUGUI.Length - 1; i >= 0; i--) 
               {
						if (i != 0) 
						{
							G82_SymbolEx m_LastSymbol = (G82_SymbolEx)m_SymbolAryUGUI[i - 1];
							SetAwardAndInfoByLastAward(i, m_LastSymbol.m_SymbolInfo, m_LastSymbol.GetNowAwardValue);
						}
						else if(_info == null) 
               	{
							SymbolInfomation _NewInfo = null;
							// Slot 0 gets a fake symbol, filtered through GoldSymbolCtrl, with a
							// random award.
							_NewInfo = MainGameHostEx.MonoRef.GetSymbolSetting.CreateSymbolInfo(G82_GameManager.MonoRef.GoldSymbolCtrl.GetFiltSymbolId(GetNextFakeSymbol().SymbolID), 0);
							SetAwardAndInfo(i, _NewInfo, false);
               	}
						else
						{
							// A result symbol takes its award from AwardList regardless of its
							// type.
							_info = MainGameHostEx.MonoRef.GetSymbolSetting.CreateSymbolInfo(G82_GameManager.MonoRef.GoldSymbolCtrl.GetFiltSymbolId(_info.SymbolID), 0);
							SetAwardAndInfo(i, _info, true);
						}
               }
               break;
            default:break;
         }

			if (Event_SymbolChanged != null)
			{
				Event_SymbolChanged(WheelIndex, m_SymbolAryUGUI);
			}
		}

		/// <summary>
		/// 第一次滾動重新獲取獎金
		/// </summary>
		public void ResetAwardOnStart()
		{
			for (int i = 0; i < m_SymbolAryUGUI.Length; i++)
			{
				G82_SymbolEx m_Symbol = (G82_SymbolEx)m_SymbolAryUGUI[i];
				// None and Wild keep their award; every other symbol gets a new random one.
				if (m_Symbol.m_SymbolInfo.Type != SymbolType.None && m_Symbol.m_SymbolInfo.Type != SymbolType.Wild)
				{
					m_Symbol.ChangeAward(G82_GameManager.MonoRef.FeatureSymManager.GetRandomAward());
				}
			}
		}

		/// <summary>
		/// 斷線回復重新取得獎金
		/// </summary>
		public void ResetAwardOnReocvery()
		{
			for (int i = 0; i < m_SymbolAryUGUI.Length; i++)
			{
				G82_SymbolEx m_Symbol = (G82_SymbolEx)m_SymbolAryUGUI[i];
				if (m_Symbol.m_SymbolInfo.Type != SymbolType.None && m_Symbol.m_SymbolInfo.Type != SymbolType.Wild)
				{
					// AwardList must hold at least one entry per slot, indexed by slot.
					m_Symbol.ChangeAward(AwardList[i]);
				}
			}
		}

		/// <summary>
		/// 設置符號資訊資料
		/// </summary>
		/// <param name="_index"></param>
		/// <param name="_info"></param>
		/// <param name="_isResult"></param>
		private void SetAwardAndInfo(int _index, SymbolInfomation _info, bool _isResult)
		{
			G82_SymbolEx m_Symbol = (G82_SymbolEx)m_SymbolAryUGUI[_index];
			double m_NewAward = 0;
			if (_isResult)
			{
				m_NewAward = AwardList.Pop();
			}
			else
			{
				// Non-result None and Wild symbols get award 0.
				if (_info.Type != SymbolType.None && _info.Type != SymbolType.Wild) 
				{
					m_NewAward = G82_GameManager.MonoRef.FeatureSymManager.GetRandomAward();
				}
			}
			m_Symbol.ChangeSymbol(m_NewAward, _info);
		}

		/// <summary>
		/// 設置符號資訊資料(上一格獎金)
		/// </summary>
		/// <param name="_index"></param>
		/// <param name="_info"></param>
		/// <param name="_lastAward"></param>
		private void SetAwardAndInfoByLastAward(int _index, SymbolInfomation _info, double _lastAward)
		{
			G82_SymbolEx m_Symbol = (G82_SymbolEx)m_SymbolAryUGUI[_index];
			m_Symbol.ChangeSymbol(_lastAward, _info);
		}

	}
}
