/*
 * A notice appears at the top bar's mailbox symbol. It stays at zero scale for 0.1 seconds before
 * showing, and then follows the base fade-in, show and fade-out schedule. A click closes it early.
 */
using UnityEngine;

public class GiftNoticePop : PopupNoticeBase
{
	// Use this for initialization
	void Start () 
	{
		Invoke("InvokeShow", 0.1f); // 等NetCmdCheckFrame
	
		// Zero scale keeps the notice invisible until InvokeShow restores it.
		transform.localScale = Vector3.zero;
		
		SetPosition();
		StartShowAndSetSchedule( m_fFadeInDurationTime, m_fShowDurationTime, m_fFadeOutDurationTime );
	}
	
	void SetPosition()
	{
		if ( TopBarMainRoot.MonoRef != null )
		{
			transform.position = TopBarMainRoot.MonoRef.GetMailBoxSymbolTransform().position;
		}
	}
	
	void InvokeShow()
	{
		transform.localScale = Vector3.one;
	}

	public void OnClick()
	{
		CancelInvoke("ShowFinished");
		Close();
	}

	void ShowFinished()
	{
		Close();
	}
}
