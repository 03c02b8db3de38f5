/*
 * Holds one tab's look and input. A click or hover, depending on _EventType, raises
 * OnTabSelectEvent carrying m_iID. SetButtonState shows the selected or unselected look by
 * swapping a sprite name, toggling a pair of on/off objects and toggling an extra active object,
 * each gated by its own flag. Start caches the widgets and 2D colliders under the on/off objects,
 * so one mode can switch them off without deactivating the objects. TabButtonManager assigns m_iID
 * and subscribes to the event.
 */
using UnityEngine;

//
// FUI 專用的 TabButton!
//

public class TabButton : MonoBehaviour
{
    /// <summary>
    /// Defaults to NONE, so neither clicks nor hovers raise the event until a type is chosen.
    /// </summary>
    public m_EventType _EventType = new m_EventType();
    public enum m_EventType
    {
        NONE,
        CLICK,
        ENTER,
    };

    #region delegate
    public System.EventHandler OnTabSelectEvent;
    #endregion

    // UILabel
    public UILabel m_TabLabel;

    // Button OnSelect OffSelect
    [HideInInspector]
    public bool m_IsChangeSprite;
    [HideInInspector]
    public UISprite m_TargetSprite;
    [HideInInspector]
    public string m_sOnSelectSpriteName;
    [HideInInspector]
    public string m_sOffSelectSpriteName;

    // Object
    [HideInInspector]
    public bool m_IsChangeObject;
    [HideInInspector]
    public GameObject m_OnSelectObject;
    UIWidget[] m_OnSelectObjectWidgets;
    Collider2D[] m_OnSelectObjectColliders;
    [HideInInspector]
    public GameObject m_OffSelectObject;
    UIWidget[] m_OffSelectObjectWidgets;
    Collider2D[] m_OffSelectObjectColliders;

    [HideInInspector]
    public bool m_IsActiveObject;
    [HideInInspector]
    public GameObject m_ActiveObject;

    // OutData
    bool m_isHover = false;
    /// <summary>
    /// Stays -1 until a manager assigns it; it is the index reported in OnTabSelectArgs.
    /// </summary>
    public int m_iID = -1;

    public class OnTabSelectArgs : System.EventArgs
    {
        public int _iID;

        public OnTabSelectArgs(int _ID)
        {
            _iID = _ID;
        }
    }

    void OnClick()
    {
        if (_EventType == m_EventType.CLICK)
        {
            Send();
        }
    }

    /// <summary>
    /// Only the hover-enter edge counts; leaving the tab (false) sends nothing.
    /// </summary>
    void OnHover(bool _isHover)
    {
        if (_EventType == m_EventType.ENTER && _isHover)
        {
            Send();
        }
    }

    /// <summary>
    /// Null arrays and null entries are skipped, so calling this or SwitchCollider2D before Start
    /// has filled the caches does nothing.
    /// </summary>
    void SwitchUIWidget(UIWidget[] ws, bool isOn)
    {
        if (ws == null) return;

        for (int i = 0; i < ws.Length; ++i)
        {
            if (ws[i] == null) continue;

            ws[i].enabled = isOn;
        }
    }

    void SwitchCollider2D(Collider2D[] c2ds, bool isOn)
    {
        if (c2ds == null) return;

        for (int i = 0; i < c2ds.Length; ++i)
        {
            if (c2ds[i] == null) continue;

            c2ds[i].enabled = isOn;
        }
    }

    /// <summary>
    /// Each of the three parts acts only when its flag is set and its references are non-null; the
    /// object pair needs both objects. With useObjModeButOnlySetSprite both objects stay active and
    /// only their cached widgets and colliders are enabled or disabled. This changes appearance and
    /// input without SetActive.
    /// </summary>
    public void SetButtonState(bool _isSelect, bool useObjModeButOnlySetSprite = false)
    {
        if (m_TargetSprite != null && m_IsChangeSprite)
        {
            if (_isSelect)
            {
                m_TargetSprite.spriteName = m_sOnSelectSpriteName;
            }
            else
            {
                m_TargetSprite.spriteName = m_sOffSelectSpriteName;
            }
        }
        if (m_OnSelectObject != null && m_OffSelectObject != null && m_IsChangeObject)
        {
            if (_isSelect)
            {
                if (!useObjModeButOnlySetSprite)
                {
                    m_OnSelectObject.SetActive(true);
                    m_OffSelectObject.SetActive(false);
                }
                else
                {
                    SwitchUIWidget(m_OnSelectObjectWidgets, true);
                    SwitchCollider2D(m_OnSelectObjectColliders, true);
                    SwitchUIWidget(m_OffSelectObjectWidgets, false);
                    SwitchCollider2D(m_OffSelectObjectColliders, false);
                }
            }
            else
            {
                if (!useObjModeButOnlySetSprite)
                {
                    m_OnSelectObject.SetActive(false);
                    m_OffSelectObject.SetActive(true);
                }
                else
                {
                    SwitchUIWidget(m_OnSelectObjectWidgets, false);
                    SwitchCollider2D(m_OnSelectObjectColliders, false);
                    SwitchUIWidget(m_OffSelectObjectWidgets, true);
                    SwitchCollider2D(m_OffSelectObjectColliders, true);
                }
            }
        }
        if (m_ActiveObject != null && m_IsActiveObject)
        {
            if (_isSelect)
            {
                m_ActiveObject.SetActive(true);
            }
            else
            {
                m_ActiveObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Invoking the delegate with no subscriber throws a NullReferenceException. That and any
    /// exception from a handler are caught and logged with the GameObject name instead of
    /// propagating.
    /// </summary>
    private void Send()
    {
        try
        {
            OnTabSelectArgs _args = new OnTabSelectArgs(m_iID);
            OnTabSelectEvent(this, _args);
        }
        catch (System.Exception _exception)
        {
            Debug.LogError("GameObjName: " + this.gameObject.name + ", " + _exception.ToString());
        }
    }

    /// <summary>
    /// TabButtonManager reads this from its first tab as the depth anchor, so that tab needs
    /// m_TargetSprite set when sorting is on.
    /// </summary>
    public int GetSpriteDepth()
    {
        return m_TargetSprite.depth;
    }

    public void SetSpriteDepth(int _iDepth)
    {
        if (m_TargetSprite != null)
        {
            m_TargetSprite.depth = _iDepth;
        }
    }

    public void SetUILabel(string _sName)
    {
        if (m_TabLabel != null)
        {
            m_TabLabel.text = _sName;
        }
    }

    /// <summary>
    /// The true argument includes inactive children, so the caches are complete even when an object
    /// is currently hidden.
    /// </summary>
    private void Start()
    {
        // For Object Mode Style
        if (m_OnSelectObject != null)
        {
            m_OnSelectObjectWidgets = m_OnSelectObject.GetComponentsInChildren<UIWidget>(true);
            m_OnSelectObjectColliders = m_OnSelectObject.GetComponentsInChildren<Collider2D>(true);
        }

        if (m_OffSelectObject != null)
        {
            m_OffSelectObjectWidgets = m_OffSelectObject.GetComponentsInChildren<UIWidget>(true);
            m_OffSelectObjectColliders = m_OffSelectObject.GetComponentsInChildren<Collider2D>(true);
        }
    }
}
