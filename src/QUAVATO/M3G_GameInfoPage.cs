/*
 * Fills the odds page. SetOdds runs only on an ODDS-type page with a non-null dictionary, and it
 * formats odds into every odd box underneath, including inactive ones. Boxes with a negative index
 * are skipped.
 */
using QUAVATO.GenericGameDataSet;
using System.Collections.Generic;
using UnityEngine;

namespace QUAVATO
{
	public class M3G_GameInfoPage : UGUI_GameInfoPage
	{
		[SerializeField]
		private int m_iOddsShowAmount = 11;

		/// <summary>
		/// 設定參數的賠付
		/// </summary>
		/// <param name="OddsDic"></param>
		public override void SetOdds(Dictionary<int, float[]> OddsDic)
		{
			if (PageType != PageTypeList.ODDS)
			{
				return;
			}

			if (OddsDic == null)
			{
				return;
			}

			UGUI_GameInfoOddBox[] allOdds = GetComponentsInChildren<UGUI_GameInfoOddBox>(true);
			foreach (var odd in allOdds)
			{
				string _infoValue = string.Empty;

				if (odd.OddIndex > -1)
				{
					_infoValue = ConvertOdds(OddsDic[odd.OddIndex]);
					odd.SetValue(_infoValue);
				}
			}
		}

		/// <summary>
		/// Lists positive entries as "x(i+1). value" lines; the m_iOddsShowAmount-th positive entry
		/// folds the rest into a range and stops. So 15 positive values with the default 11 give x1
		/// to x10, then "x11~x15. value". Non-positive entries are skipped and not counted.
		/// </summary>
		private string ConvertOdds(float[] _ary)
		{
			string _str = string.Empty;
			int _checkCount = 0;
			for (int i = 0; i < _ary.Length; i++)
			{
				if (_ary[i] > 0)
				{
					_checkCount++;
					if (_checkCount < m_iOddsShowAmount)
					{
						_str += "x" + (i + 1) + ". " + _ary[i] + "\n";
					}
					else
					{
						_str += "x" + (i + 1) + "~x" + _ary.Length + ". " + _ary[i];
						break;
					}
				}
			}

			return _str;
		}
	}
}
