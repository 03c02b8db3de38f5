/*
 * A Unity component holding an inspector-editable list of serializable entries, each pairing a
 * load file path, a function name, an error message and JSON data.
 */
using UnityEngine;
using System.Collections.Generic;

public class PassFakeData : MonoBehaviour 
{
	public List<FakeCommand> m_FakeCommandList = new List<FakeCommand>();

	[System.Serializable]
	public class FakeCommand
	{
		public string m_JsonLoadFilePath = string.Empty;
		public string m_FunctionName = string.Empty;
		public string m_ErrorMsg = string.Empty;
		public JSON m_JsonData = null;

		public FakeCommand()
		{
			m_JsonLoadFilePath = string.Empty;
			m_FunctionName = string.Empty;
			m_ErrorMsg = string.Empty;
			m_JsonData = new JSON();
		}
	}
} 
