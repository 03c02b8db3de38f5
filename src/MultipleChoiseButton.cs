/*
 * A clickable option in a multiple-choice group: a click calls Send, which raises
 * OnMultipleChoiseEvent carrying m_iIndex, and the listener decides the checked state and calls
 * SetSprite back to show it. The button keeps no checked state of its own.
 */
using System;
using UnityEngine;

public class MultipleChoiseButton : MonoBehaviour {

	public class MultipleChoiseArgs : EventArgs
	{
		public int _iSelectIndex;
		public MultipleChoiseArgs( int _iIndex)
		{
			_iSelectIndex = _iIndex;
		}
	}

	public UISprite m_TargetSprite;
	public int m_iIndex; 	//用來判斷該 Button 在第幾個 Index
	public string m_sChoiseSprintName;
	public string m_sUnChoiseSprintName;
	public GameObject m_SelectObj;

	//如果是多選框的 Sprite狀態需要 true/false 要做處理的話
    public EventHandler OnMultipleChoiseEvent;

	void OnClick()
	{
		Send();
	}

    void Send()
    {
        MultipleChoiseArgs e = new MultipleChoiseArgs(m_iIndex);
        OnMultipleChoiseEvent(this, e);
    }

	public void SetSprite( bool _isCheck)
	{
		// Sprite names are swapped only when both names are set; m_SelectObj is shown or hidden in
		// either case.
		if((m_sChoiseSprintName != string.Empty && m_sUnChoiseSprintName != string.Empty) || m_TargetSprite == null)
		{
			if( _isCheck)
			{
				if(m_TargetSprite != null && m_sChoiseSprintName != string.Empty)
				{
					m_TargetSprite.spriteName = m_sChoiseSprintName;
				}
			}
			else
			{
				if(m_TargetSprite != null && m_sUnChoiseSprintName != string.Empty)
				{
					m_TargetSprite.spriteName = m_sUnChoiseSprintName;
				}
			}
		}

		if( m_SelectObj != null)
		{
			m_SelectObj.SetActive(_isCheck);
		}
	}

}
