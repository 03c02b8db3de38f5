using System;
using DG.Tweening;
using UnityEngine;

namespace QUAVATO
{
    /// <summary>
    /// A scene piece that is shown and hidden with or without a fade. Event_OnTheWay is raised
    /// part way through a change (where the subclass says), Event_Finish when it is over. Exit
    /// runs when the object is destroyed, to kill the subclass's tweens.
    /// </summary>
    public abstract class CanvasObjectEffectBase : MonoBehaviour
    {
        public Action<CanvasObjectEffectBase> Event_OnTheWay;
        public Action<CanvasObjectEffectBase> Event_Finish;

        /// <summary>The running show or hide tween.</summary>
        protected Tween m_DoProcessTween;

        public abstract void Init();
        public abstract void ShowWithFade();
        public abstract void ShowImmediately();
        public abstract void HideWithFade();
        public abstract void HideImmediately();
        protected abstract void Exit();

        protected virtual void OnDestroy()
        {
            Event_OnTheWay = null;
            Event_Finish = null;
            Exit();
        }
    }
}
