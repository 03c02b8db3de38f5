/*
 * Turns downward drag steps into slice notifications: while enabled, each drag step moving down by
 * more than the limit raises the static event shared by all instances, then this instance's own
 * event. AddToParentAndSetTransform reparents the object with zero local position, unit scale and
 * a widget depth.
 */
using UnityEngine;

public class SliceInputHandler : MonoBehaviour
{
    #region EventCallBack
    /// <summary>
    /// Static, so subscribers hear every handler instance.
    /// </summary>
    public static event VoidEmptyCallBack s_SliceCallback;
    public event VoidEmptyCallBack OnSliceTrigger;
    #endregion

    bool m_bIsSlice = false;
    bool m_bIsEnable = false;
    /// <summary>
    /// Compared with the negated y delta, so only downward moves count; delta.y of -150 gives 150
    /// and passes.
    /// </summary>
    const float c_fSliceLimit = 100f;

    public void SetEnable(bool bEnable)
    {
        // SetEnable and IsEnable share one flag; while it is false, drags only clear m_bIsSlice.
        m_bIsEnable = bEnable;
    }

    public bool IsEnable
    {
        get { return m_bIsEnable; }
        set { m_bIsEnable = value; }
    }

    public void AddToParentAndSetTransform(Transform parent, int depth)
    {
        transform.parent = parent;
        transform.localPosition = Vector3.zero;
        transform.localScale = Vector3.one;
        UIWidget widget = GetComponent<UIWidget>();
        // Objects without a UIWidget keep their depth.
        if (widget != null)
            widget.depth = depth;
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
            if (OnSliceTrigger != null)
            {
                OnSliceTrigger();
            }
        }
        else
        {
            m_bIsSlice = false;
        }
    }
}
