/*
 * Lets a GameObject forward its press and drag messages to one drag handler and one press handler.
 * Each call wraps the press state or the drag delta in a nested EventArgs subclass. AddTo attaches
 * the component when it is missing and installs the handlers, and DetachEvent clears them.
 */
using System;
using UnityEngine;

namespace QUAVATO
{
    public class UIDragEventSender : MonoBehaviour
    {
        bool mStarted;

        //cuz this class need to be use everywhere, make it has one meeting lisener is better.
        public event EventHandler OnDragEvent;
        public event EventHandler OnPressEvent;
        void Start ()
        {
            mStarted = true;
        }

        /// <summary>
        /// Assigning with = replaces any handlers already subscribed, so each object keeps at most
        /// one listener per event. Passing null for either handler leaves that event silent.
        /// </summary>
        public static void AddTo(GameObject target,EventHandler dragHandler, EventHandler pressHandler)
        {
            UIDragEventSender sender = target.GetComponent<UIDragEventSender>();

            if(sender == null)
            {
                target.AddComponent<UIDragEventSender>();
                sender = target.GetComponent<UIDragEventSender>();
            }

            sender.OnDragEvent = dragHandler;
            sender.OnPressEvent = pressHandler;
        }

        public static void DetachEvent(GameObject target)
        {
            UIDragEventSender sender = target.GetComponent<UIDragEventSender>();

            if(sender != null)
            {
                sender.OnDragEvent = null;
                sender.OnPressEvent = null;
            }
        }

        /// <summary>
        /// Nothing fires while the component is disabled or has no press listener. Listeners
        /// receive the base EventArgs and must cast it to OnPressArgs to read the state.
        /// </summary>
        void OnPress(bool isPress)
        {
            if (this.enabled && OnPressEvent != null)
            {
                var args = new OnPressArgs(isPress);
                OnPressEvent(this, args);
            }
        }

        void OnDrag(Vector2 delta)
        {
            if (this.enabled && OnDragEvent != null)
            {
                var args = new OnDragArgs(delta);
                OnDragEvent(this, args);
            }
        }

        public class OnDragArgs : EventArgs
        {
            public Vector2 delta;
            public OnDragArgs(Vector2 diff){
                delta = diff;
            }
        }

        public class OnPressArgs : EventArgs
        {
            public bool isPressed;
            public OnPressArgs(bool pressed){
                isPressed = pressed;
            }
        }
    }
}
