/*
 * A terms popup whose title, message and text pivots are set by InitUI. InitUI also records a
 * target object and a method name. Closing with X sends that message to the target, raises the
 * static finish event, then runs the base close.
 */
using UnityEngine;


public class PassCardeTermsWindow : PopUpMessageBase
{
	public UILabel 						m_TitleUILabel;
	public UILabel 						m_MsgUIlabel;
	public GameObject 					m_XButton;

	private GameObject					m_TargetObj = null;
	private string 						m_sCallBackFunction = string.Empty;

	public static event VoidEmptyCallBack			s_FinishCallback;

	public void InitUI(string _sTitle, UIWidget.Pivot _TitlePivot, 
	                   string _sMsg, UIWidget.Pivot _MsgPivot, 
	                   GameObject _TargetGObj, string _sFunction)
	{
		Debug.Log ("InitUI: " + _sMsg + ", sFunction: " + _sFunction, Debug.PrintLevel.all);
		m_TitleUILabel.text = _sTitle;
		m_MsgUIlabel.text = _sMsg;
		m_TitleUILabel.pivot = _TitlePivot;
		m_MsgUIlabel.pivot = _MsgPivot;

		m_TargetObj = _TargetGObj;
		m_sCallBackFunction = _sFunction;
	}

	public override void ClickXButton(JSON _PopupStatus)
	{
		if (m_TargetObj != null && m_sCallBackFunction != null) {
			// SendMessage calls the named method on the target's components.
			m_TargetObj.SendMessage (m_sCallBackFunction);
		}

		if (s_FinishCallback != null) {
			s_FinishCallback ();
		}

		base.ClickXButton (null);
	}
}
