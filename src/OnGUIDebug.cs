/*
 * Declares a component holding a window field and a visibility flag.
 */
using UnityEngine;

public class OnGUIDebug : MonoBehaviour
{
	GUIWidget_Window _wnd = null;
	bool _showWnd = false;
}
