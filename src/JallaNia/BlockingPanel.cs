/*
 * Shows or hides one blocker object per seat for pop items and bet changes, plus a single
 * bet-upgrade blocker. All per-seat blockers start hidden, and the index into each array is the
 * main player's seat folded onto 0 or 1.
 */
using ValriZo;
using UnityEngine;
using UnityEngine.UI;

namespace JallaNia
{
	public class BlockingPanel : MonoBehaviour
	{
		[SerializeField]
		private GameObject[] m_PopItem;
		[SerializeField]
		private GameObject[] m_ChangeBet;
        [SerializeField]
        private GameObject m_BetUpgrade;
		private int playerSeat = -1;

		private void Start()
		{
			int i = 0;
			while (i < this.m_PopItem.Length)
			{
				this.m_PopItem[i].SetActive(false);
				i++;
			}
			int j = 0;
			while (j < this.m_ChangeBet.Length)
			{
				this.m_ChangeBet[j].SetActive(false);
				j++;
			}
		}

		private void SetPlayerSeat()
		{
			if (this.playerSeat < 0)
			{
				this.playerSeat = GameClient.Instance.getGameSystem().getMainPlayerSeat();
			}
			// Seats 2 and 3 fold onto indexes 1 and 0 (3 - 2 = 1, 3 - 3 = 0). Once the seat is
			// cached and folded, later calls leave it unchanged.
			if (this.playerSeat > 1)
			{
				this.playerSeat = 3 - this.playerSeat;
			}
		}

		public void BlockPopItem(bool isBlocked)
		{
			this.SetPlayerSeat();
			this.m_PopItem[this.playerSeat].SetActive(isBlocked);
		}

		public void BlockChangeBet(bool isBlocked)
		{
            // This logs the cached seat before it is resolved, so the first call prints -1.
            Global.DebugLog(this.playerSeat.ToString());
            this.SetPlayerSeat();
			if (this.playerSeat >= this.m_ChangeBet.Length)
			{
				Debug.LogError("BlockChangeBet: Length ERROR!!" + this.playerSeat);
			}
			else
			{
				this.m_ChangeBet[this.playerSeat].SetActive(isBlocked);
			}
		}
        public void BlockBetUpgrade(bool isBlocked)
        {
            this.m_BetUpgrade.SetActive(isBlocked);
        }
    }
}
