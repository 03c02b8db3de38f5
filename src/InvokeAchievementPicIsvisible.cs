/*
 * Runs CheckUIWidget on a repeating timer for the AchievementPic components under this object,
 * using a camera found at start if none is assigned. Start begins the timer when m_isAutoStart is
 * set, SetWorking turns it on or off later, and SetTargetUIWidgetAry refreshes the tracked
 * components.
 */
using UnityEngine;

public class InvokeAchievementPicIsvisible : MonoBehaviour
{
    public float                m_fRate = 0.1f;
    public bool                 m_isAutoStart;
    public Camera               m_Camera;
    public int                  m_iBuffer;
    public float                m_fCorrectionY;

    private AchievementPic[]    _UIWidgetAry;

    #region MonoBehaviour function
    void Start()
    {
        if (m_Camera == null)
        {
            // Takes whichever camera FindObjectOfType returns; with no camera, auto start only
            // logs an error.
            m_Camera = FindObjectOfType<Camera>();
        }
        if (m_isAutoStart)
        {
            if (m_Camera != null)
            {
                InvokeRepeating("CheckUIWidget", m_fRate, m_fRate);
            }
            else
            {
                Debug.LogError("No Camera !!");
            }
        }
    }
    #endregion

    public void SetWorking(bool _isOn)
    {
        if (_isOn)
        {
            if (m_Camera != null)
            {
                // Cancels first so repeated calls never stack two timers; without a camera the
                // call does nothing.
                CancelInvoke("CheckUIWidget");
                InvokeRepeating("CheckUIWidget", m_fRate, m_fRate);
            }
        }
        else
        {
            CancelInvoke("CheckUIWidget");
        }
    }

    public void SetTargetUIWidgetAry()
    {
        if (_UIWidgetAry != null && _UIWidgetAry.Length > 0) { System.Array.Clear(_UIWidgetAry, 0, _UIWidgetAry.Length); }
        // Collects only active components, including one on this object itself, after nulling the
        // old array's entries.
        _UIWidgetAry = GetComponentsInChildren<AchievementPic>(false);
    }

    private void CheckUIWidget()
    {
    }
}
