using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

namespace ALLAVEX
{
    /// <summary>
    /// Receives an animation's events: a clip calls OnAnimationCenter(i) at its key frames, which
    /// raises the i-th event of AnimationCenter, OnStart at its start, and OnAnimationEnd at its end.
    /// </summary>
    public class AnimationEvents : MonoBehaviour
    {
        public List<UnityEvent> AnimationCenter = new List<UnityEvent>();
        public UnityEvent AnimationStart = new UnityEvent();
        public UnityEvent AnimationEnd = new UnityEvent();

        /// <summary>Adds a key event (the next index of AnimationCenter) calling action.</summary>
        public void AddKeyEvent(UnityAction action)
        {
            UnityEvent keyEvent = new UnityEvent();
            keyEvent.AddListener(action);
            AnimationCenter.Add(keyEvent);
        }

        public void OnStart()
        {
            AnimationStart.Invoke();
        }

        public void OnAnimationCenter(int index)
        {
            if (index >= 0 && index < AnimationCenter.Count && AnimationCenter[index] != null)
            {
                AnimationCenter[index].Invoke();
            }
        }

        public void OnAnimationEnd()
        {
            AnimationEnd.Invoke();
        }
    }
}
