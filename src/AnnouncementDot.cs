/*
 * Shows or hides a page dot's highlight sprite for its selection state.
 */
using UnityEngine;

public class AnnouncementDot : MonoBehaviour {

    public UISprite m_SelectSprite;

    public void SetSelect(bool _isSelect)
    {
        m_SelectSprite.enabled = _isSelect;
    }
}
