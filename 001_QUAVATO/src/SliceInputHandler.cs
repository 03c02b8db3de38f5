using UnityEngine;

public class SliceInputHandler : MonoBehaviour
{
    #region EventCallBack
    /// <summary>
    /// Static, so subscribers hear every handler instance.
    /// </summary>
    public static event VoidEmptyCallBack s_SliceCallback;
    #endregion

    bool m_bIsSlice = false;
    bool m_bIsEnable = false;
    const float c_fSliceLimit = 100f;

    public void SetEnable(bool bEnable)
    {
        m_bIsEnable = bEnable;
    }

    void OnDrag(Vector2 delta)
    {
        // Fires on each drag step moving down more than 100 units, so one swipe can raise it
        // several times.
        if (m_bIsEnable && (-delta.y > c_fSliceLimit))
        {
            m_bIsSlice = true;
            if (SliceInputHandler.s_SliceCallback != null)
            {
                SliceInputHandler.s_SliceCallback();
            }
        }
        else
        {
            m_bIsSlice = false;
        }
    }
}
