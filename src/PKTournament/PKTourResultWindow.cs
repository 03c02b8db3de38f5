/*
 * Base for result windows: subclasses override InitData, called from the constructor, and SetData,
 * which takes JSON, and report their kind through m_type. Closing raises a static event, then
 * hides the window.
 */
using UnityEngine;

namespace PKTournament
{
	public class PKTourResultWindow : MonoBehaviour
	{
		public delegate void ClickCloseBtnAction();
		public static event ClickCloseBtnAction OnClickCloseBtnEvent;

		protected string m_type;


		public PKTourResultWindow()
		{
			InitData();
		}

		public string GetResultType()
		{
			return m_type;
		}

		public void SetObjActive(bool isActive)
		{
			gameObject.SetActive(isActive);
		}

		public void OnClickCloseWindow()
		{
			OnClickCloseBtnEvent();
			this.gameObject.SetActive(false);
		}

		public virtual void InitData()
		{

		}
        public virtual void SetData(JSON _data)
		{

		}

	}
}
