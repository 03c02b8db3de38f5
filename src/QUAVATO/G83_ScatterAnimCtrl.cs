namespace QUAVATO
{
	using UnityEngine;

	/// <summary>
	/// G83 Scatter anim ctrl.
	/// </summary>
	public class G83_ScatterAnimCtrl : MonoBehaviour
	{
		[SerializeField] 
		private UGUI_Sprite_Animation m_Stop;

		[SerializeField] 
		private UGUI_Sprite_Animation m_Loop;

		#region MonoBehaviour
		/// <summary>
		/// Start this instance.
		/// </summary>
		private void Start()
		{
			m_Stop.m_OnFinish += Event_StopAnimeEnd;
		}

		/// <summary>
		/// On enable.
		/// </summary>
		private void OnEnable()
		{
			// Every enable replays the stop animation first and switches the loop on only when it
			// ends.
			m_Loop.gameObject.SetActive(false);
			m_Stop.gameObject.SetActive(true);
		}

		/// <summary>
		/// On destroy.
		/// </summary>
		private void OnDestroy()
		{
			m_Stop.m_OnFinish -= Event_StopAnimeEnd;
		}
		#endregion

		#region Event

		/// <summary>
		/// event stop anime end
		/// </summary>
		private void Event_StopAnimeEnd()
		{
			m_Loop.gameObject.SetActive(true);
		}
		#endregion
	}
}
