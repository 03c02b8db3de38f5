/*
 * Shows or hides a text bar by switching its GameObject on or off, remembering the last requested
 * visibility in a flag.
 */
using UnityEngine;

namespace ALLAVEX
{
	public class NewYearFeverBar : MonoBehaviour
	{
		public UILabelPlus _content;

		private bool _bIsDisplay;

		public bool IsDisplay
		{
			get
			{
				return this._bIsDisplay;
			}
		}

		private void Awake()
		{
			// Starts hidden, matching the flag's default of false.
			base.gameObject.SetActive(false);
		}

		private void Start()
		{
		}

		public void SetContent(string sContent)
		{
			this._content.text = sContent;
		}

		public void Display(bool bIsDisplay)
		{
			// DisplayEnd hides the object without changing this flag.
			this._bIsDisplay = bIsDisplay;
			if (bIsDisplay)
			{
				base.gameObject.SetActive(true);
				return;
			}
			base.gameObject.SetActive(false);
		}

		private void DisplayEnd()
		{
			base.gameObject.SetActive(false);
		}
	}
}
