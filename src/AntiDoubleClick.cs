/*
 * Stops an NGUI button from being clicked repeatedly. One physics step after a click, its
 * BoxCollider is turned off and the button is shown as Disabled. It is restored after
 * m_fReactiveTime seconds.
 */
using UnityEngine;
using System.Collections;

[RequireComponent(typeof(UIButton))]
public class AntiDoubleClick:MonoBehaviour {
	
	BoxCollider m_ButtonCollider;
	UIButton m_Button;

	public float m_fReactiveTime = 2;

	void Start()
	{
		m_Button = gameObject.GetComponent<UIButton> ();
		m_ButtonCollider = gameObject.GetComponent<BoxCollider>();

	}

	void OnClick()
	{
		

		if(this.isActiveAndEnabled)
		{
			
			StartCoroutine(ReactiveButtonInTime());
		}
	}
	IEnumerator ReactiveButtonInTime()
	{
		yield return new WaitForFixedUpdate ();
		if(m_ButtonCollider != null)
		{
				
			m_ButtonCollider.enabled = false;
			m_Button.SetState(UIButtonColor.State.Disabled, true);

			yield return new WaitForSeconds(m_fReactiveTime);
			ReactiveButton ();
		}
	}

	public void ReactiveButton()
	{
		StopCoroutine(ReactiveButtonInTime());

			if(m_ButtonCollider != null)
			{
				
				m_ButtonCollider.enabled = true;
				m_Button.SetState(UIButtonColor.State.Normal, true);
			}

	}
	/// <summary>
	/// Restores the button so it is not left locked when this component is turned off during the
	/// wait.
	/// </summary>
	public void OnDisable()
	{
		this.ReactiveButton ();
	}
}
