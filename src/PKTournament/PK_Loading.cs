/*
 * Loading screen with a tip label and a progress sprite. SetLoadingTip activates the label if it
 * is hidden, then sets its text through MultLang.
 */
using UnityEngine;

namespace PKTournament{
	public class PK_Loading : MonoBehaviour
	{
		public UILabel m_TipLabel;
		public UISprite m_ProgressBar;

		public void PatchEvent(int nType, int gameID , object Args  = null)
		{

		}

		private void SetLoadingTip( string strMsg ){
			if(!m_TipLabel.gameObject.activeSelf)
				m_TipLabel.gameObject.SetActive(true);

			MultLang.SetLabel(m_TipLabel , strMsg);
		}

		void Start () {

		}
	}
}
