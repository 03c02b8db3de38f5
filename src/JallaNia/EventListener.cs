using UnityEngine;
using UnityEngine.EventSystems;

namespace JallaNia
{
    /// <summary>
    /// Pointer events of a UI object as plain delegates: onClick when a press on it is released,
    /// onEnter and onExit when the pointer moves onto or off it. Get adds the listener on first use.
    /// </summary>
    public class EventListener : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IPointerEnterHandler, IPointerExitHandler
    {
        public delegate void VoidDelegate(GameObject go);

        public VoidDelegate onClick;
        public VoidDelegate onEnter;
        public VoidDelegate onExit;
        bool m_Pressed;

        public static EventListener Get(GameObject go)
        {
            EventListener listener = go.GetComponent<EventListener>();
            return listener != null ? listener : go.AddComponent<EventListener>();
        }

        public void OnPointerDown(PointerEventData eventData)
        {
            m_Pressed = true;
        }

        public void OnPointerUp(PointerEventData eventData)
        {
            if (m_Pressed && onClick != null)
            {
                onClick(gameObject);
            }
            m_Pressed = false;
        }

        public void OnPointerEnter(PointerEventData eventData)
        {
            if (onEnter != null)
            {
                onEnter(gameObject);
            }
        }

        public void OnPointerExit(PointerEventData eventData)
        {
            if (onExit != null)
            {
                onExit(gameObject);
            }
        }
    }
}
