/*
 * Looks up inspector-configured symbol entries by ID with a linear search over m_SymbolIDAry. An
 * entry's position in that array serves as its sprite index.
 */
using System;
using UnityEngine;

namespace QUAVATO
{
	public class SymbolSetting : MonoBehaviour
	{
		[SerializeField]
		private SymbolSetting.SymbolSettingItem[] m_SymbolIDAry;

		public SlotGameEx.SymbolType CheckSymbolType(int SymbolIndex)
		{
			// Unknown IDs default to Normal; with duplicate IDs the first entry wins.
			SymbolSetting.SymbolSettingItem symbolSettingItem = Array.Find<SymbolSetting.SymbolSettingItem>(this.m_SymbolIDAry, (SymbolSetting.SymbolSettingItem i) => i.SymbolID == SymbolIndex);
			if (symbolSettingItem != null)
			{
				return symbolSettingItem.SymbolType;
			}
			return SlotGameEx.SymbolType.Normal;
		}

		public int CheckSymbolSpriteIndex(int SymbolIndex)
		{
			// Returns -1 when the ID is absent.
			return Array.FindIndex<SymbolSetting.SymbolSettingItem>(this.m_SymbolIDAry, (SymbolSetting.SymbolSettingItem i) => i.SymbolID == SymbolIndex);
		}

		public int CheckSymbolDepth(int SymbolIndex)
		{
			SymbolSetting.SymbolSettingItem symbolSettingItem = Array.Find<SymbolSetting.SymbolSettingItem>(this.m_SymbolIDAry, (SymbolSetting.SymbolSettingItem i) => i.SymbolID == SymbolIndex);
			// Unknown IDs and non-positive configured depths both give 0.
			if (symbolSettingItem != null && symbolSettingItem.SymbolDepth > 0)
			{
				return symbolSettingItem.SymbolDepth;
			}
			return 0;
		}

		public SlotGameEx.SymbolInfomation CreateSymbolInfo(int SymbolID, int SymbolAmount = 0)
		{
			int spriteIndex = Array.FindIndex<SymbolSetting.SymbolSettingItem>(this.m_SymbolIDAry, (SymbolSetting.SymbolSettingItem i) => i.SymbolID == SymbolID);
			if (spriteIndex > -1)
			{
				SymbolSetting.SymbolSettingItem symbolSettingItem = this.m_SymbolIDAry[spriteIndex];
				if (symbolSettingItem != null)
				{
					int symbolDepth = 0;
					// Depth scales with the amount, e.g. amount 3 with depth 2 gives 6; an amount
					// of 0 always gives depth 0.
					if (SymbolAmount != 0)
					{
						symbolDepth = SymbolAmount * symbolSettingItem.SymbolDepth;
					}
					return new SlotGameEx.SymbolInfomation(symbolSettingItem.SymbolType, spriteIndex, SymbolID, symbolDepth);
				}
			}
			// Null when no entry has this ID.
			return null;
		}

		[Serializable]
		public class SymbolSettingItem
		{
			public SlotGameEx.SymbolType SymbolType;

			public int SymbolID;

			public int SymbolDepth;
		}
	}
}
