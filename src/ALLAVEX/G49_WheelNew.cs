/*
 * Extends the wheel so that, before stopping, it counts how many leading symbols share sprite
 * index 0 or 1, and replaces the first symbol with a random normal one when that run is odd. It
 * also maps frame IDs to symbol slots for showing and hiding, and moves white symbols under a
 * shiny parent after init.
 */
using UnityEngine;


namespace ALLAVEX
{
	public class G49_WheelNew : WheelNew
	{
		[SerializeField]
		private GameObject m_Shinyparent;


        [HideInInspector]
        public int m_BottomBigSymCount = 0;
		[HideInInspector]
		public int m_BigSymbolIndex = -1;
		int FrameMax = 20;

		public override void Stop(Symbol.Infomation[] changeSymbolInfo, SlotGame.StopType type)
		{
            m_BottomBigSymCount = 0;
			m_BigSymbolIndex = -1;

			// Example: sprite indexes 0,0,0,5 give count 3 and index 0; the count is odd, so slot
			// 0 is replaced.
			if (changeSymbolInfo[0].SpriteIndex == 0)
			{
				m_BottomBigSymCount++;
				m_BigSymbolIndex = 0;
				for (int i = 1; i < changeSymbolInfo.Length; i++) {
					if (changeSymbolInfo[i].SpriteIndex == 0) {
						m_BottomBigSymCount++;
					} else {
						break;
					}
				}
			}
			else if (changeSymbolInfo[0].SpriteIndex == 1)
			{
				m_BigSymbolIndex = 1;
				m_BottomBigSymCount++;
				for (int j = 1; j < changeSymbolInfo.Length; j++) {
					if (changeSymbolInfo[j].SpriteIndex == 1) {
						m_BottomBigSymCount++;
					} else {
						break;
					}
				}
			}

			if (m_BottomBigSymCount % 2 == 1) {
                // Random.Range with ints excludes the upper bound, so the new sprite index is 2 to
                // 9.
                Symbol.Infomation information = new Symbol.Infomation(Symbol.Types.Normal, Random.Range(2, 10));
                changeSymbolInfo[0] = information;
            }

            base.Stop(changeSymbolInfo, type);
                       
        }

		public override void HideSymbolFromFrameID (int iFrameIndex)
		{
			if(iFrameIndex>FrameMax)
				Debug.Log("Frame ID is Out Of Range == "+iFrameIndex, Debug.PrintLevel.all);
			
			// Example: with 3 visible symbols and 10 slots, frame 4 gives 10-1-(4%3+2)=6.
			int i = Symbols.Length - 1 - ((iFrameIndex) % GameData.Instance.VisibleSymbolAmount + 2);
			if (GetSymbolTypeByID (i) != Symbol.Types.Blank) {
				HideSymbolForSingle (i);
			}
		}

		public override void ShowSymbolFromFrameID (int iFrameIndex)
		{
			if(iFrameIndex>FrameMax)
				Debug.Log("Frame ID is Out Of Range == "+iFrameIndex, Debug.PrintLevel.all);
			
			int i = Symbols.Length - 1 - ((iFrameIndex) % GameData.Instance.VisibleSymbolAmount + 2);

			if (GetSymbolTypeByID (i) != Symbol.Types.Blank) {
				ShowSymbolForSingle (i);
			}
		}


		protected override void Init()
		{
			base.Init();

			for (int i = 0; i < m_WhiteSymbol.Length; i++)
			{
				if (m_WhiteSymbol[i] != null)
				{
					m_WhiteSymbol[i].transform.parent = m_Shinyparent.transform;
				}
			}

		}
	}
}
