/*
 * Passes UI pointer enter and exit events on to the optional OnMouseEnter and OnMouseExit
 * callbacks, and does nothing when no callback is assigned.
 */
using UnityEngine;
using UnityEngine.EventSystems;
namespace JallaNia {
#region MouseEvent

public class TriggerEnterEvent : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
{
    public System.Action OnMouseEnter;
    public System.Action OnMouseExit;

    public void OnPointerEnter(PointerEventData eventData)
    {
        if (OnMouseEnter != null)
            OnMouseEnter();
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        if (OnMouseExit != null)
            OnMouseExit();
    }
}

#endregion
}
