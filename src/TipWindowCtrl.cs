/*
 * Toggles a tip window on each press, replaying its position and scale tweens from the start
 * whenever it opens.
 */
using UnityEngine;

public class TipWindowCtrl : MonoBehaviour
{
    private bool m_bIsOpenTipWindow = false;

    public GameObject m_TipWindowGobj;

	public void OnPress(bool _bIsPress)
	{
        if (m_TipWindowGobj == null)
        {
            return;
        }

        // Release events are ignored, so only presses flip the state.
        if (_bIsPress)
        {
            m_bIsOpenTipWindow = !m_bIsOpenTipWindow;
            if (m_bIsOpenTipWindow)
            {
                // The window needs both tween components.
                TweenPosition tp = m_TipWindowGobj.GetComponent<TweenPosition>();
                TweenScale ts = m_TipWindowGobj.GetComponent<TweenScale>();

                // Resetting before playing makes every opening run the full tween again.
                tp.ResetToBeginning(true);
                ts.ResetToBeginning(true);

                tp.PlayForward();
                ts.PlayForward();

                tp.enabled = true;
                ts.enabled = true;

                m_TipWindowGobj.SetActive(true);
            }
            else
            {
                m_TipWindowGobj.SetActive(false);
            }
        }
	}
}
