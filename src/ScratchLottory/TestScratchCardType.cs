/*
 * Keyboard harness for a card type: Start loads m_DataString into a JSON, then S feeds that data
 * every frame while held, D once per press, F shows bingo marks, G animates them and H hides them.
 */
using UnityEngine;

namespace ScratchLottory
{
	public class TestScratchCardType : MonoBehaviour
	{
		[SerializeField]
		private ScratchCardTypeBase m_ScratchCardTypeBasel;

		private JSON m_sDataJson = new JSON();

		public string m_DataString = string.Empty;

		void Start()
		{
			m_sDataJson.serialized = m_DataString;
		}

		void Update()
		{
			if (Input.GetKey(KeyCode.S)) {

				m_ScratchCardTypeBasel.ReceiveNumberData(m_sDataJson);
			}

			if (Input.GetKeyDown(KeyCode.D)) {

				m_ScratchCardTypeBasel.ReceiveNumberData(m_sDataJson);
			}

			if (Input.GetKeyDown(KeyCode.F)) {
				
				m_ScratchCardTypeBasel.ShowBingo();
			}

			if (Input.GetKeyDown(KeyCode.G)) {

				m_ScratchCardTypeBasel.ShowBingoAnima();
			}

			if (Input.GetKeyDown(KeyCode.H)) {
				
				m_ScratchCardTypeBasel.HideBingo();
			}
		} 
	}
}
