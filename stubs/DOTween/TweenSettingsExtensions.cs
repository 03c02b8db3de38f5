// Stand-in for the DOTween library (DG.Tweening): the chained settings and callbacks of a tween, and
// Play/Pause (TweenExtensions).
using UnityEngine;

namespace DG.Tweening
{
    public static class TweenSettingsExtensions
    {
        public static T SetId<T>(this T t, object id) where T : Tween { t.id = id; return t; }
        public static T SetTarget<T>(this T t, object target) where T : Tween { t.target = target; return t; }
        public static T SetEase<T>(this T t, Ease ease) where T : Tween { t.easeType = ease; t.easeCurve = null; return t; }
        public static T SetEase<T>(this T t, AnimationCurve animCurve) where T : Tween { t.easeCurve = animCurve; return t; }
        public static T SetDelay<T>(this T t, float delay) where T : Tween
        {
            t.delay = Mathf.Max(0f, delay);
            return t;
        }
        public static T SetLoops<T>(this T t, int loops, LoopType loopType = LoopType.Restart) where T : Tween
        {
            t.loops = loops == 0 ? 1 : loops < 0 ? -1 : loops;
            t.loopType = loopType;
            return t;
        }
        public static T SetAutoKill<T>(this T t, bool autoKillOnCompletion = true) where T : Tween { t.autoKill = autoKillOnCompletion; return t; }
        public static T SetUpdate<T>(this T t, bool isIndependentUpdate) where T : Tween { t.isIndependentUpdate = isIndependentUpdate; return t; }
        /// <summary>
        /// Only Fixed is recorded here, and every other update type runs as a normal update.
        /// DOTween also runs tweens in LateUpdate for UpdateType.Late.
        /// </summary>
        public static T SetUpdate<T>(this T t, UpdateType updateType, bool isIndependentUpdate = false) where T : Tween
        {
            t.isFixedUpdate = updateType == UpdateType.Fixed;
            t.isIndependentUpdate = isIndependentUpdate;
            return t;
        }

        /// <summary>Plays from the given end value to the current one; the start value is applied at once.</summary>
        public static Tweener From(this Tweener t)
        {
            if (!t.started) t.makeFrom?.Invoke();
            return t;
        }

        public static T OnStart<T>(this T t, TweenCallback action) where T : Tween { t.onStart = action; return t; }
        public static T OnPlay<T>(this T t, TweenCallback action) where T : Tween { t.onPlay = action; return t; }
        public static T OnUpdate<T>(this T t, TweenCallback action) where T : Tween { t.onUpdate = action; return t; }
        public static T OnStepComplete<T>(this T t, TweenCallback action) where T : Tween { t.onStepComplete = action; return t; }
        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween { t.onComplete = action; return t; }
        public static T OnKill<T>(this T t, TweenCallback action) where T : Tween { t.onKill = action; return t; }
    }

    public static class TweenExtensions
    {
        public static T Play<T>(this T t) where T : Tween { if (t.active) t.isPlaying = true; return t; }
        public static T Pause<T>(this T t) where T : Tween { if (t.active) t.isPlaying = false; return t; }
        /// <summary>As DOTween's: a tween not made yet (null) is let be.</summary>
        public static void Kill(this Tween t, bool complete = false) { if (t != null) t.KillTween(complete); }
    }
}
