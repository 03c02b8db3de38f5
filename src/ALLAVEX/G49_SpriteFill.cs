/*
 * Copies fillAmount onto the UISprite on the same object each frame, in edit mode too.
 */
using UnityEngine;

namespace ALLAVEX
{
	[ExecuteInEditMode]
	[RequireComponent (typeof(UIWidget))]
	public class G49_SpriteFill : MonoBehaviour
	{
		private UISprite m_UISprite;

		[Range(0.0f, 1.0f)]
		public float fillAmount = 1f;

		void Awake ()
		{
			m_UISprite = GetComponent<UISprite>();
		}

		void Update ()
		{
			m_UISprite.fillAmount = fillAmount;
		}

		public void SynchrSpriteFill()
		{
			// Skips the copy when no UISprite has been cached.
			if (m_UISprite != null) {
				m_UISprite.fillAmount = fillAmount;
			}
		}
	}
}
