/*
 * On-screen log panel whose Instance is set in Awake and cleared on destroy, so it is null before
 * the panel awakes.
 */
using UnityEngine;
using UnityEngine.UI;

public class DebugLogPanel : MonoBehaviour 
{
	private static DebugLogPanel _Instance = null;
	public static DebugLogPanel Instance
	{
		get
		{
			return _Instance;
		}
	}
	void OnDestroy() 
	{
		_Instance = null;
	}

	public Text m_DebugLabelText;
	public RectTransform m_ViewRectTransform;

	private string m_sAllLogText = string.Empty;
	private string m_sNewLine = "\n============\n";
	

	void Awake()
	{
		_Instance = this;
	}
	
	public void PrintLog(string _sLog)
	{
		string NewStr = _sLog + m_sNewLine;
		StringFactory (NewStr);
	}
	
	private void StringFactory (string _sLog)
	{
		// The newest entry goes on top with its separator below it. The view then grows to the
		// text's preferred width and height.
		m_sAllLogText = _sLog + m_sAllLogText;
		m_DebugLabelText.text = m_sAllLogText;
		m_ViewRectTransform.offsetMax = new Vector2(m_DebugLabelText.preferredWidth, 0);
		m_ViewRectTransform.offsetMin = new Vector2(m_ViewRectTransform.offsetMin.x , -m_DebugLabelText.preferredHeight);
	}
}
