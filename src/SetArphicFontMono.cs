using UnityEngine;

/// <summary>
/// Marks the labels of a page that use the Arphic compact font (the loading page holds one). The
/// font is part of the page's art, so the component holds no state of its own.
/// </summary>
public class SetArphicFontMono : MonoBehaviour
{
}
