using UnityEngine;

/// <summary>
/// The golden daily bonus window's widget-alpha switcher, set in the inspector; the window's code
/// holds it and calls none of its members.
/// </summary>
public class MultiUIWidgetAlphaChange : MonoBehaviour
{
}
