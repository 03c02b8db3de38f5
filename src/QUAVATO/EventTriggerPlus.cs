/*
 * Relays lifecycle and input messages on this GameObject to inspector-assigned UnityEvents, one
 * event list per message. On first activation OnEnable runs before Start, so enable events fire
 * before start events.
 */
using UnityEngine;
using UnityEngine.Events;

namespace QUAVATO
{
    public class EventTriggerPlus : MonoBehaviour
    {
        public UnityEvent OnStartEvents = new UnityEvent();

        public UnityEvent OnEnableEvents = new UnityEvent();

        public UnityEvent OnDisableEvents = new UnityEvent();

        public UnityEvent OnHoverOverEvents = new UnityEvent();

        public UnityEvent OnHoverOutEvents = new UnityEvent();

        public UnityEvent OnClickEvents = new UnityEvent();

        public UnityEvent OnTouchDownEvents = new UnityEvent();

        public UnityEvent OnTouchUpEvents = new UnityEvent();

        void Start()
        {
            OnStartEvents.Invoke();
        }

        void OnEnable()
        {
            OnEnableEvents.Invoke();
        }

        void OnDisable()
        {
            OnDisableEvents.Invoke();
        }

        /// <summary>
        /// Unity has no built-in OnHover, OnClick or OnPress messages, so these three run only when
        /// something invokes them by name.
        /// </summary>
        void OnHover(bool isOver)
        {
            if(isOver)
            {
                OnHoverOverEvents.Invoke();
            }
            else
            {
                OnHoverOutEvents.Invoke();
            }
        }

        void OnClick()
        {
            OnClickEvents.Invoke();
        }

        void OnPress(bool pressed)
        {
            if(pressed)
            {
                OnTouchDownEvents.Invoke();
            }
            else
            {
                OnTouchUpEvents.Invoke();
            }
        }

        /// <summary>
        /// Unity sends this and OnMouseUp for mouse input on this object's collider. They fire the
        /// same events as OnPress, so both input paths share one set of listeners.
        /// </summary>
        void OnMouseDown()
        {
            OnTouchDownEvents.Invoke();
        }

        void OnMouseUp()
        {
            OnTouchUpEvents.Invoke();
        }
    }
}
