using UnityEngine;

namespace League
{
	/// <summary>
	/// In-game league panel shown while a round is on: the rank bar, and a second panel (prize and
	/// rank details) that the main window's button toggles with the bar.
	/// </summary>
	public class LGIngameRacingWindow : MonoBehaviour
	{
		[SerializeField]
		private LGIngameRacingBarWindow m_RacingBar;
		[SerializeField]
		private GameObject              m_RacingPanel;
		[SerializeField]
		private GameObject              m_DetailPanel;

		public void Init()
		{
			m_RacingBar.Init();
		}

		public void On()
		{
			gameObject.SetActive(true);
			ChangeDisplayPanel(false);
		}

		public void Off()
		{
			gameObject.SetActive(false);
		}

		public void UpdateUI()
		{
			m_RacingBar.UpdateUI();
		}

		/// <summary>True while the racing bar shows: switches to the detail panel, and back.</summary>
		public void ChangeDisplayPanel(bool _isShowingRacingPanel)
		{
			if (m_RacingPanel != null)
			{
				m_RacingPanel.SetActive(!_isShowingRacingPanel);
			}
			if (m_DetailPanel != null)
			{
				m_DetailPanel.SetActive(_isShowingRacingPanel);
			}
		}
	}
}
