/*
 * Draws the in-match rank bar: a rank label, a marker that slides along a 350-unit track according
 * to rank, arrows for the change since the last update, and a front bar whose height covers the
 * prize-winning ranks. Init picks the rank cap for the player's level from the league controller
 * and resets the display. UpdateUI then reads the rank, player count and prize list length from
 * the controller on each refresh.
 */
using UnityEngine;

namespace League
{
	public class LGIngameRacingBarWindow : MonoBehaviour 
	{
		private enum ArrowSide
		{
			UP,
			DOWN
		}

		[SerializeField]
		private UILabel               m_RankLabel;
		[SerializeField]
		private NumberAnimationCurve  m_RankLabelAnimation;
		[SerializeField]
		private UISprite              m_BarFrontSprite;
		[SerializeField]
		private TweenPosition         m_YourRankTweenPosition;
		[SerializeField]
		private UITweener[]           m_ArrowTweenAry;

		[SerializeField]
		private int                   m_iScrollBarMin = 20;
		[SerializeField]
		private int                   m_iScrollBarMax = 352;

		/// <summary>
		/// Ranks above this are shown as the cap followed by a plus; Init sets it per level.
		/// </summary>
		private int                   m_iRankDisplayThrehold = 500;
		private bool                  m_isArrowUp = true;
		/// <summary>
		/// The large starting value makes the first update count as a rise.
		/// </summary>
		private int                   m_iLastRank = 99999999;


		public void Init()
		{
			if(LGCtrl.s_monoRef.LGLevel == LGLevel.ELITE)
			{
				m_iRankDisplayThrehold = LGCtrl.s_monoRef.RankDisplayEliteThrehold;
			}
			else
			{
				m_iRankDisplayThrehold = LGCtrl.s_monoRef.RankDisplayMasterThrehold;
			}
				
			m_iLastRank = 99999999;
			m_YourRankTweenPosition.transform.transform.localPosition = new Vector3(30, 352);
			m_RankLabel.text = " - ";
			m_BarFrontSprite.height = m_iScrollBarMin;

		}

		public void UpdateUI()
		{
			SetYourRank(LGCtrl.s_monoRef.UserRank);
			SetPrizeLen();
		}


		void SetPrizeLen()
		{
			// The bar is scaled by the smaller of the cap and the player count. Example with the
			// default 20 to 352 range, 500 ranks shown and 50 prizes: 332 / 500 × 50 = 33.2,
			// truncated to 33. No prizes or no players gives the minimum height.
			int iDisplayRank = (m_iRankDisplayThrehold < LGCtrl.s_monoRef.TotalPlayerNum) ? m_iRankDisplayThrehold : LGCtrl.s_monoRef.TotalPlayerNum;

			int iPrizeAryLen = LGCtrl.s_monoRef.PrizeListLen;

			int iBarLen = 0;

			if(iPrizeAryLen >= 1 && iDisplayRank != 0)
			{
				float fGap = (float)(m_iScrollBarMax - m_iScrollBarMin) / (float)iDisplayRank;
				iBarLen = (int)(fGap * Mathf.Min(iPrizeAryLen, iDisplayRank));
			}
			else
			{
				iBarLen = m_iScrollBarMin;
			}

			m_BarFrontSprite.height = iBarLen;
		}

		void SetYourRank(int _iRank)
		{
			if(_iRank > m_iRankDisplayThrehold)
			{
                m_RankLabel.text = m_iRankDisplayThrehold.ToString() + "+";
			}
			else
			{
                m_RankLabelAnimation.Play(_iRank);
			}

			// An unchanged rank also counts as a rise.
			bool _isRankUp = (_iRank <= m_iLastRank) ? true : false;
			m_iLastRank = _iRank;
			ArrowSide _ArrowSide = (_isRankUp) ? ArrowSide.UP : ArrowSide.DOWN;
			SetArrowSide(_ArrowSide);

			// set y for ranlabel
            if(_iRank < m_iRankDisplayThrehold)
            {
				// Marker y runs from 175 for rank 1 down to -175. Example: 1000 players and a cap
				// of 500 give 0.7 per rank, so rank 101 sits at 175 − 70 = 105. With one player
				// the gap is zero, a rank of 0 or less goes to the bottom, and ranks at or above
				// the cap go to -175.
				float fTotal = ( m_iRankDisplayThrehold < LGCtrl.s_monoRef.TotalPlayerNum) ? m_iRankDisplayThrehold : LGCtrl.s_monoRef.TotalPlayerNum;
				// fGap is the length of a player
				float fGap = (fTotal == 1) ? 0 : 350 / fTotal;

				int iY = (_iRank <= 0) ? 175 * (-1) : 175 - (int)(fGap * (_iRank - 1));
				iY = Mathf.Clamp(iY, -175, 175);
				Vector3 _fromPosition = m_YourRankTweenPosition.transform.localPosition;
				Vector3 _ToPosition = new Vector3(30, iY);
				// The tween restarts from the marker's current position, so each new rank starts
				// from wherever the marker is now.
				m_YourRankTweenPosition.ResetToBeginning(true);
				m_YourRankTweenPosition.from = _fromPosition;
				m_YourRankTweenPosition.to = _ToPosition;
				m_YourRankTweenPosition.PlayForward();
            }
            else
            {
				Vector3 _fromPosition = m_YourRankTweenPosition.transform.localPosition;
				Vector3 _ToPosition = new Vector3(30, -175);
				m_YourRankTweenPosition.ResetToBeginning(true);
				m_YourRankTweenPosition.from = _fromPosition;
				m_YourRankTweenPosition.to = _ToPosition;
				m_YourRankTweenPosition.PlayForward();
            }
		}
			
		void SetArrowSide(ArrowSide _Side)
		{
			// Arrow tweens play only when the direction changes: PlayForward points the arrows
			// down and PlayReverse points them up.
			switch(_Side)
			{
			case ArrowSide.UP:
				{
					if(m_isArrowUp == false)
					{
						for(int i = 0 ; i < m_ArrowTweenAry.Length ; i++)
						{
							m_ArrowTweenAry[i].PlayReverse();
							m_isArrowUp = true;
						}
					}
				}
				break;

			case ArrowSide.DOWN:
				{
					if(m_isArrowUp == true)
					{
						for(int i = 0 ; i < m_ArrowTweenAry.Length ; i++)
						{
							m_ArrowTweenAry[i].PlayForward();
							m_isArrowUp = false;
						}
					}
				}
				break;
			}
		}
	}
}
