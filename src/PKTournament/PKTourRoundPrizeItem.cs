/*
 * Fills one row of a round-by-round prize table. InitData sets the prize text and hides the
 * background on even rounds so rows alternate. A coroutine then waits briefly before writing the
 * localized round label and lining up the coin and number on x with transforms from the prize info
 * window.
 */
using UnityEngine;
using System.Collections;

namespace PKTournament {
	public class PKTourRoundPrizeItem : MonoBehaviour {
		public UILabel m_BattleRoundLabel;
		public UILabel m_WinPrizeLabel;
		public UISprite m_BGSprite;

		public Transform m_CoinTrans;
		public Transform m_NumTrans;

		private int m_iRound = 0;
		private double m_dPrize = 0;
		private PKTourMsgRoomPrizeInfo m_btmrp;

		public void InitData(int _round, double _prize, PKTourMsgRoomPrizeInfo _btmrp){
			m_iRound = _round;
			m_dPrize = _prize;
			m_WinPrizeLabel.text = string.Format("{0:N0}", m_dPrize);

			if(_round%2 == 0){
				m_BGSprite.gameObject.SetActive(false);
			}

			m_btmrp = _btmrp;
			StartCoroutine(RecorrectNextFrame());
		}

		public IEnumerator RecorrectNextFrame(){
			yield return new WaitForSeconds(0.01f);
			RecorrectMultiLang();
			RecorrectPosition();
		}

		private void RecorrectPosition()
		{
			m_CoinTrans.position = new Vector3(m_btmrp.m_finalCoinTrans.position.x, m_CoinTrans.position.y, m_CoinTrans.position.z);
			m_NumTrans.position = new Vector3(m_btmrp.m_finalNumTrans.position.x, m_NumTrans.position.y, m_NumTrans.position.z);
		}

		private void RecorrectMultiLang()
		{
			try
			{
				// A malformed localized format string throws here, and the row shows "-" instead.
				m_BattleRoundLabel.text = string.Format(MultLang.GetText(Txt.PK_ROUND), m_iRound);
			}
			catch
			{
				m_BattleRoundLabel.text = "-";
				Debug.LogError("Format Exception");
			}		
		}
	}
}
