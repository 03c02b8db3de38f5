/*
 * Base tutorial panel: closing hides it and raises a static event carrying m_ret_data, so the
 * listening controller can pick the next step.
 */
using UnityEngine;

namespace PKTournament
{
	public class PKTutorialStep : MonoBehaviour
	{

		public delegate void CloseTutorialStep(JSON _retData);
		public static event CloseTutorialStep OnCloseTutorialEvent;

		protected JSON m_ret_data;

		public virtual void Start()
		{
			m_ret_data = new JSON();
		}

		public virtual void CloseTutorial()
		{
			this.gameObject.SetActive(false);

			OnCloseTutorialEvent(m_ret_data);

		}

	}
}
