/*
 * Holds an inspector-editable, reorderable list of debug buttons. Each entry has a title, a screen
 * rectangle and a UnityEvent for its click.
 */
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;

namespace QUAVATO
{
	public class TestDebugButton : MonoBehaviour
	{
		/// <summary>
		/// The concrete subclass gives the generic ReorderableList a non-generic, serializable type
		/// for the field below.
		/// </summary>
		[Serializable]
		public class DebugButtonReorderableList : ReorderableList<DebugButtonClass> { }
		
		[Serializable]
		public class DebugButtonClass
		{
			public string ButtonTitle = "Test";
			/// <summary>
			/// The Rect arguments are x, y, width and height, so the default is a 100 by 40 box at
			/// 20, 20.
			/// </summary>
			public Rect ButtonRect = new Rect(20f,20f,100f,40f);
			public UnityEvent ClickEvent = new UnityEvent();			
		}

		public void ApplicationPause()
		{
		}

		public void JumpToTargetScene(string SceneName)
		{
		}

		//=== Structure design. Do not alter anything below ===
		
		public DebugButtonReorderableList m_ButtonList = new DebugButtonReorderableList();
	}
}
