/*
 * Grows each reel column upward by whole symbol rows and shrinks the game root so the taller board
 * still fits, then restores everything on request. GrowUp captures the resting layout and starts
 * one tween per growing reel. It also starts a root scale tween whose completion raises
 * Event_GrowUpFinished. RevertWheel writes the captured layout back onto every reel and tweens the
 * root back, raising Event_RevertFinished at the end. Reel tweens use a shared id plus the reel
 * index, and the root tween uses the bare id, so OnDestroy can kill them all.
 */
using DG.Tweening;
using UnityEngine;

namespace QUAVATO
{
    public class G54_GrowUpWheels : MonoBehaviour
	{
		#region Public Field
		/// <summary>
		/// Raised when the game root finishes scaling down in GrowUp, not when the reels finish
		/// growing.
		/// </summary>
		public System.Action Event_GrowUpFinished;
        public System.Action Event_RevertFinished;
        #endregion


        #region Inspecter Field

        [SerializeField] GameObject m_GameRoot;

        [Header("Main Game Frame")]
        [SerializeField] GameObject m_HorizontalLine;
        [SerializeField] GameObject m_WheelFrame;

        [Header("Tree")]
        [SerializeField] GameObject m_TreeBG;
        [SerializeField] GameObject m_Tree;

        [Header("Five Wheels")]
        [SerializeField] G54_SymbolCtrl m_SymbolCtrl;
        [SerializeField] ReelItem[] m_ReelItemAry;
        #endregion


        #region Private Field
        int m_ReelItemCount = 0;

		/// <summary>
		/// Resting layout captured by GrowUp from the first reel, the tree and the game root;
		/// RevertWheel writes the reel values back onto every reel.
		/// </summary>
		Vector4 m_WheelPanelRange;
		float m_HeaderY = 0f;
		int m_BackgroundH = 0;
        float m_TreeY = 0f;
        float m_TreeBGY = 0f;
        float m_GameRootOriScale = 0f;
        float m_GameRootOriY = 0f;

		/// <summary>
		/// Tween durations indexed by added row count, so a reel can grow by 0, 1 or 2 rows; a
		/// larger count indexes past the end.
		/// </summary>
		float[] m_GrowUpTimeAry = new float[] { 0.35f, 0.55f, 0.65f };

		float m_GameRootMaxMoveHight = 0f;  //最大時往下移動的高度
		/// <summary>
		/// Height of one symbol row; a reel growing by N rows gains N times this.
		/// </summary>
		const float c_HeightPerGrid = 125;
		#endregion


		#region Private Const
		const string c_GrowUpTweenKey = "GrowUpTween";
		#endregion


		#region Serializable Class
		[System.Serializable]
		public class ReelItem
		{
			public WheelEx WheelObject;
			public GameObject HeaderObject;
			public G54_HeaderFrame FrameObject;
			public UISprite Background;
			[System.NonSerialized] public UIPanel WheelPanel;
		}
		#endregion


		#region Mono method
		void Awake()
		{
			m_ReelItemCount = m_ReelItemAry.Length;

			for (int i = 0; i < m_ReelItemCount; ++i)
			{
				// Caches each reel's clip panel, which the grow tween resizes every frame.
				m_ReelItemAry[i].WheelPanel = m_ReelItemAry[i].WheelObject.GetComponent<UIPanel>();
				m_ReelItemAry[i].FrameObject.MainGameMode();
			}

			// Used both as the per-row height in GrowUp's scale formula and as the factor for how
			// far the root drops as it shrinks.
			m_GameRootMaxMoveHight = 162.5F;
        }

		void OnDestroy()
		{
			for (int i = 0; i < m_ReelItemCount; ++i)
			{
				// Per-reel tween ids are the key plus the reel index, matching the ids set in the
				// private GrowUp.
				if (DOTween.IsTweening(c_GrowUpTweenKey + i))
				{
					DOTween.Kill(c_GrowUpTweenKey + i);
				}
			}

			if (DOTween.IsTweening(c_GrowUpTweenKey))
				DOTween.Kill(c_GrowUpTweenKey);
        }
        #endregion


        #region Public method


        /// <summary>
        /// Grow Up
        /// </summary>
        /// <param name="AddCountAry">Grid count to grow up for each reel</param>
        public void GrowUp(int[] AddCountAry)
		{
			// The resting layout is taken from reel 0 only; AddCountAry needs one entry per reel,
			// each from 0 to 2.
			ReelItem Item1 = m_ReelItemAry[0];
			m_WheelPanelRange = Item1.WheelPanel.baseClipRegion;
			m_HeaderY = Item1.HeaderObject.transform.localPosition.y;
			m_BackgroundH = Item1.Background.height;
            m_TreeY = m_Tree.transform.localPosition.y;
            m_TreeBGY = m_TreeBG.transform.localPosition.y;

			m_GameRootOriScale = m_GameRoot.transform.localScale.x;
			m_GameRootOriY = m_GameRoot.transform.localPosition.y;

			m_HorizontalLine.SetActive(false);
			m_WheelFrame.SetActive(false);

			int GrowMaxCount = 0;
            for (int i = 0; i < m_ReelItemCount; ++i)
            {
                // Every reel's own frame is shown, even for a reel that does not grow.
                m_ReelItemAry[i].FrameObject.gameObject.SetActive(true);
                m_ReelItemAry[i].FrameObject.Show();

                int AddCount = AddCountAry[i];
                if (AddCount > 0)
                {
					int LeftAdd = 0, RightAdd = 0;
					// Neighbour counts decide which side frames of this reel grow; the first and
					// last reels treat a missing neighbour as 0.
					if (i > 0)	LeftAdd = AddCountAry[i - 1];
					if (i + 1 < m_ReelItemCount)	RightAdd = AddCountAry[i + 1];

					GrowUp(i, AddCount, LeftAdd, RightAdd);
				}

				if (AddCount > GrowMaxCount)
					GrowMaxCount = AddCount;
            }

			// If the tallest reel grows 2 rows, 640 / (640 + 2 * 162.5) = 640 / 965, about 0.663;
			// with no growth the target stays 1.
			float ScaleMax = 640F / (640F + GrowMaxCount * m_GameRootMaxMoveHight);

			// Runs 0.15 s shorter than the slowest reel tween, for example 0.65 - 0.15 = 0.5 s for
			// 2 rows, so the finished event fires before that reel ends. The root also sinks by
			// the scale lost times 162.5, plus a fixed 10 units.
			DOVirtual.Float(m_GameRootOriScale, ScaleMax, m_GrowUpTimeAry[GrowMaxCount] - 0.15f, (float p) =>
			{
				m_GameRoot.transform.localScale = new Vector3(p, p, p);
				m_GameRoot.transform.localPosition = new Vector3(0F, -((m_GameRootOriScale - p) * m_GameRootMaxMoveHight) + m_GameRootOriY - 10F);
			}).SetEase(Ease.OutFlash).SetId(c_GrowUpTweenKey).OnComplete(OnGrowUpCompelete);
		}

		/// <summary>
		/// Grows one reel by AddCount rows over m_GrowUpTimeAry[AddCount] seconds; LeftAdd and
		/// RightAdd are the neighbouring reels' counts.
		/// </summary>
		void GrowUp(int Index, int AddCount, int LeftAdd = 0, int RightAdd = 0)
		{
			ReelItem Item = m_ReelItemAry[Index];

            bool isLongSymInBottom = false;

			// When the symbol at sorted index 5 has an ID from 10 to 14, the added rows come from
			// the bottom off-screen slots instead of the top ones.
			SymbolEx BottomSymbol = Item.WheelObject.GetSymbolBySortedIndex(5);
			if (BottomSymbol.SymbolInfo.SymbolID < 15 && BottomSymbol.SymbolInfo.SymbolID >= 10)
			{
				isLongSymInBottom = true;
			}
            
			int VisibleCount = Item.WheelObject.VisibleSymbolAmount + AddCount;
			int OutTopCount = Item.WheelObject.OutOfTopSymbolAmount;
			int OutBottomCount = Item.WheelObject.OutOfBottomSymbolAmount;

			if (isLongSymInBottom)
				OutBottomCount -= AddCount;
			else
				OutTopCount -= AddCount;
			Item.WheelObject.ChangeVisibleSymbolAmount(VisibleCount, OutTopCount, OutBottomCount);
			Item.WheelObject.SetSymbolArrayOrderByPosition();

			// Growing 2 rows beside a neighbour with 0 gives upLeftCount == AddCount, so the side
			// frame grows the full way. Beside a neighbour with 1 it gives 1, so the frame grows
			// only in the second half. An equal or taller neighbour gives 0 or less, and that side
			// frame stays put.
			int upLeftCount = AddCount - LeftAdd;
			int upRightCount = AddCount - RightAdd;

            float upHeight = (AddCount * c_HeightPerGrid);

            DOVirtual.Float(0f, 1f, m_GrowUpTimeAry[AddCount], (float p) =>
            {
                float heightUp = upHeight * p;
                float panelCenterYOffset = heightUp * 0.5f;

                if (isLongSymInBottom)
                {
                    // Here the panel itself rides up by heightUp while the clip centre shifts down
                    // by half of it. The clipped area lands where the top-growing case puts it,
                    // but the contents move up.
                    Item.WheelPanel.transform.localPosition = new Vector3(Item.WheelPanel.transform.localPosition.x, heightUp);
                    panelCenterYOffset *= -1;
                }                

                m_SymbolCtrl.GrowSymbolUp(Index, heightUp);

                //Y + Height / 2, Down must move down half of height to fix ClipRange, Up will never move.
                Item.WheelPanel.baseClipRegion = new Vector4(0f, panelCenterYOffset, m_WheelPanelRange.z, m_WheelPanelRange.w + heightUp);
                Item.HeaderObject.transform.localPosition = new Vector3(Item.HeaderObject.transform.localPosition.x, m_HeaderY + heightUp);

                Item.Background.height = m_BackgroundH + (int)heightUp;

				if (upLeftCount == AddCount)
				{
					Item.FrameObject.GrowLeftFrameUp((int)heightUp);
				}
				else if (upLeftCount == 1)
				{
					if(p >= 0.5F)
					{
						// At p = 1 with 2 rows this is (1 - 0.5) * 250 = 125, exactly one row,
						// which meets the neighbour's top edge.
						float height = (p - 0.5F) * upHeight;
						Item.FrameObject.GrowLeftFrameUp((int)height); 
					}
				}
				
				if (upRightCount == AddCount)
				{
					Item.FrameObject.GrowRightFrameUp((int)heightUp);
				}
				else if (upRightCount == 1)
				{
					if(p >= 0.5F)
					{
						float height = (p - 0.5F) * upHeight;
						Item.FrameObject.GrowRightFrameUp((int)height);	
					}
				}

                // Only the reel at index 2 carries the tree and its background up with it.
                if (Index == 2)
                {
                    m_Tree.transform.localPosition = new Vector3(m_Tree.transform.localPosition.x, m_TreeY + heightUp);
                    m_TreeBG.transform.localPosition = new Vector3(m_TreeBG.transform.localPosition.x, m_TreeBGY + heightUp);
                }

            }).SetEase(Ease.OutCubic).SetId(c_GrowUpTweenKey + Index);					
		}

		/// <summary>
		/// Needs a prior GrowUp, because the layout restored here is captured there; reel changes
		/// snap back at once and only the root scale is tweened, over 0.35 s.
		/// </summary>
		public void RevertWheel()
		{
			m_HorizontalLine.SetActive(true);
			m_WheelFrame.SetActive(true);

			for (int i = 0; i < m_ReelItemCount; ++i)
			{
				ReelItem Item = m_ReelItemAry[i];

				Item.WheelObject.ChangeVisibleSymbolAmountToOrigin();

				Item.WheelPanel.baseClipRegion = m_WheelPanelRange;
				Item.WheelPanel.transform.localPosition = new Vector3(Item.WheelPanel.transform.localPosition.x, 0f);
				Item.HeaderObject.transform.localPosition = new Vector3(Item.HeaderObject.transform.localPosition.x, m_HeaderY);

				Item.Background.height = m_BackgroundH;

				Item.FrameObject.Hide();

				m_SymbolCtrl.RevertSymbolDown(i);
			}

            m_Tree.transform.localPosition = new Vector3(m_Tree.transform.localPosition.x, m_TreeY);
            m_TreeBG.transform.localPosition = new Vector3(m_TreeBG.transform.localPosition.x, m_TreeBGY);

            DOVirtual.Float(m_GameRoot.transform.localScale.x, m_GameRootOriScale, m_GrowUpTimeAry[0], (float p) =>
            {
                m_GameRoot.transform.localScale = new Vector3(p, p, p);
                // Uses the same drop formula as GrowUp but without the 10-unit offset;
                // OnRevertComplete then sets the exact original height.
                m_GameRoot.transform.localPosition = new Vector3(0F, -((m_GameRootOriScale - p) * m_GameRootMaxMoveHight) + m_GameRootOriY);
            }).SetId(c_GrowUpTweenKey).OnComplete(OnRevertComplete);
        }
		#endregion


		#region Callback method


		void OnGrowUpCompelete()
		{
			if (Event_GrowUpFinished != null)   Event_GrowUpFinished();
		}
		void OnRevertComplete()
		{
			m_GameRoot.transform.localPosition = new Vector3(0F, m_GameRootOriY);
            if (Event_RevertFinished != null)   Event_RevertFinished();
        }
		#endregion
	}
}
