// Stand-in for the DOTween library (DG.Tweening): the DO... shortcuts on engine types the game tweens
// (Transform, Camera, SpriteRenderer, Component; UI in ShortcutExtensions46). Each tween's target is
// the component, so DOTween.Kill(component) and DOKill() find it.
using System;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public static class ShortcutExtensions
    {
        static Vector3 Lerp(Vector3 a, Vector3 b, float f) => a + (b - a) * f;
        static Color Lerp(Color a, Color b, float f) => a + (b - a) * f;
        static Vector3 Snap(Vector3 v, bool snapping) => snapping ? new Vector3(Mathf.Round(v.x), Mathf.Round(v.y), Mathf.Round(v.z)) : v;

        // ---- Transform: move, scale, rotate
        public static Tweener DOMove(this Transform target, Vector3 endValue, float duration, bool snapping = false)
            => Tweener.Make(() => target.position, x => target.position = Snap(x, snapping), endValue, duration, Lerp, target);
        public static Tweener DOMoveX(this Transform target, float endValue, float duration, bool snapping = false)
            => Tweener.Make(() => target.position.x, x => { var p = target.position; p.x = snapping ? Mathf.Round(x) : x; target.position = p; }, endValue, duration, Mathf.LerpUnclamped, target);
        public static Tweener DOMoveY(this Transform target, float endValue, float duration, bool snapping = false)
            => Tweener.Make(() => target.position.y, y => { var p = target.position; p.y = snapping ? Mathf.Round(y) : y; target.position = p; }, endValue, duration, Mathf.LerpUnclamped, target);
        public static Tweener DOLocalMove(this Transform target, Vector3 endValue, float duration, bool snapping = false)
            => Tweener.Make(() => target.localPosition, x => target.localPosition = Snap(x, snapping), endValue, duration, Lerp, target);
        public static Tweener DOLocalMoveX(this Transform target, float endValue, float duration, bool snapping = false)
            => Tweener.Make(() => target.localPosition.x, x => { var p = target.localPosition; p.x = snapping ? Mathf.Round(x) : x; target.localPosition = p; }, endValue, duration, Mathf.LerpUnclamped, target);
        public static Tweener DOLocalMoveY(this Transform target, float endValue, float duration, bool snapping = false)
            => Tweener.Make(() => target.localPosition.y, y => { var p = target.localPosition; p.y = snapping ? Mathf.Round(y) : y; target.localPosition = p; }, endValue, duration, Mathf.LerpUnclamped, target);

        public static Tweener DOScale(this Transform target, Vector3 endValue, float duration)
            => Tweener.Make(() => target.localScale, x => target.localScale = x, endValue, duration, Lerp, target);
        public static Tweener DOScale(this Transform target, float endValue, float duration)
            => DOScale(target, new Vector3(endValue, endValue, endValue), duration);
        public static Tweener DOScaleX(this Transform target, float endValue, float duration)
            => Tweener.Make(() => target.localScale.x, x => { var s = target.localScale; s.x = x; target.localScale = s; }, endValue, duration, Mathf.LerpUnclamped, target);
        public static Tweener DOScaleY(this Transform target, float endValue, float duration)
            => Tweener.Make(() => target.localScale.y, y => { var s = target.localScale; s.y = y; target.localScale = s; }, endValue, duration, Mathf.LerpUnclamped, target);

        public static Tweener DORotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast)
            => Rotate(target, endValue, duration, mode, false);
        public static Tweener DOLocalRotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast)
            => Rotate(target, endValue, duration, mode, true);
        public static Tweener DORotateQuaternion(this Transform target, Quaternion endValue, float duration)
            => Tweener.Make(() => target.rotation, x => target.rotation = x, endValue, duration, Quaternion.Slerp, target);

        /// <summary>Fast: the shortest way to the end angles; FastBeyond360: the full angle difference;
        /// LocalAxisAdd: the end angles are added around the local axes.</summary>
        static Tweener Rotate(Transform target, Vector3 endValue, float duration, RotateMode mode, bool local)
        {
            var tw = new Tweener(duration) { target = target };
            Quaternion startRot = Quaternion.identity;
            Vector3 from = Vector3.zero, delta = Vector3.zero;
            tw.startup = () =>
            {
                startRot = local ? target.localRotation : target.rotation;
                from = startRot.eulerAngles;
                if (mode == RotateMode.LocalAxisAdd) return;
                delta = endValue - from;
                if (mode == RotateMode.Fast)
                    delta = new Vector3(Mathf.DeltaAngle(from.x, endValue.x), Mathf.DeltaAngle(from.y, endValue.y), Mathf.DeltaAngle(from.z, endValue.z));
            };
            tw.apply = f =>
            {
                Quaternion q = mode == RotateMode.LocalAxisAdd ? startRot * Quaternion.Euler(endValue * f) : Quaternion.Euler(from + delta * f);
                if (local) target.localRotation = q; else target.rotation = q;
            };
            return tw;
        }

        /// <summary>Moves along the waypoints, starting at the current position; CatmullRom curves through them.</summary>
        public static Tweener DOPath(this Transform target, Vector3[] path, float duration, PathType pathType = PathType.Linear,
            PathMode pathMode = PathMode.Full3D, int resolution = 10)
        {
            var tw = new Tweener(duration) { target = target };
            Vector3[] pts = null; float[] lens = null;
            tw.startup = () =>
            {
                var wp = new Vector3[path.Length + 1];
                wp[0] = target.position;
                Array.Copy(path, 0, wp, 1, path.Length);
                int steps = pathType == PathType.CatmullRom ? Math.Max(1, resolution) : 1;
                pts = new Vector3[(wp.Length - 1) * steps + 1];
                pts[0] = wp[0];
                for (int i = 0; i < wp.Length - 1; i++)
                {
                    Vector3 p0 = wp[Math.Max(0, i - 1)], p1 = wp[i], p2 = wp[i + 1], p3 = wp[Math.Min(wp.Length - 1, i + 2)];
                    for (int s = 1; s <= steps; s++)
                    {
                        float u = (float)s / steps;
                        pts[i * steps + s] = steps == 1 ? p2 : 0.5f * (2f * p1 + (p2 - p0) * u + (2f * p0 - 5f * p1 + 4f * p2 - p3) * (u * u) + (3f * p1 - p0 - 3f * p2 + p3) * (u * u * u));
                    }
                }
                lens = new float[pts.Length];
                for (int i = 1; i < pts.Length; i++) lens[i] = lens[i - 1] + Vector3.Distance(pts[i - 1], pts[i]);
            };
            tw.apply = f =>
            {
                float total = lens[lens.Length - 1], d = Mathf.Clamp01(f) * total;
                int i = 1;
                while (i < pts.Length - 1 && lens[i] < d) i++;
                float seg = lens[i] - lens[i - 1];
                target.position = pts.Length == 1 ? pts[0] : Lerp(pts[i - 1], pts[i], seg > 0f ? (d - lens[i - 1]) / seg : 1f);
            };
            return tw;
        }

        // ---- Transform: shake and punch (offsets around the start, back to it at the end)
        public static Tweener DOShakePosition(this Transform target, float duration, Vector3 strength, int vibrato = 10,
            float randomness = 90, bool snapping = false, bool fadeOut = true)
            => Shake(target, duration, strength, vibrato, fadeOut, false, snapping);
        public static Tweener DOShakePosition(this Transform target, float duration, float strength = 1, int vibrato = 10,
            float randomness = 90, bool snapping = false, bool fadeOut = true)
            => Shake(target, duration, new Vector3(strength, strength, strength), vibrato, fadeOut, false, snapping);
        public static Tweener DOShakeRotation(this Transform target, float duration, Vector3 strength, int vibrato = 10,
            float randomness = 90, bool fadeOut = true)
            => Shake(target, duration, strength, vibrato, fadeOut, true, false);
        public static Tweener DOShakeRotation(this Transform target, float duration, float strength = 90, int vibrato = 10,
            float randomness = 90, bool fadeOut = true)
            => Shake(target, duration, new Vector3(strength, strength, strength), vibrato, fadeOut, true, false);

        /// <summary>
        /// The randomness argument of the shake shortcuts never reaches this method. Each point
        /// instead gets an independent random offset per axis within plus or minus strength.
        /// DOTween uses randomness (0 to 180) to vary the shake direction, and 0 there shakes along
        /// a single direction.
        /// </summary>
        static Tweener Shake(Transform target, float duration, Vector3 strength, int vibrato, bool fadeOut, bool rotation, bool snapping)
        {
            var tw = new Tweener(duration) { target = target, easeType = Ease.Linear };
            Vector3 start = Vector3.zero; Vector3[] offs = null;
            tw.startup = () =>
            {
                start = rotation ? target.localEulerAngles : target.localPosition;
                int n = Math.Max(2, (int)(vibrato * Mathf.Max(duration, 0.01f)));
                offs = new Vector3[n + 1];
                for (int i = 1; i < n; i++)
                {
                    float k = fadeOut ? 1f - (float)i / n : 1f;
                    offs[i] = new Vector3(UnityEngine.Random.Range(-1f, 1f) * strength.x, UnityEngine.Random.Range(-1f, 1f) * strength.y,
                        UnityEngine.Random.Range(-1f, 1f) * strength.z) * k;
                }
            };
            tw.apply = f =>
            {
                float p = Mathf.Clamp01(f) * (offs.Length - 1);
                int i = Math.Min((int)p, offs.Length - 2);
                Vector3 v = start + Lerp(offs[i], offs[i + 1], p - i);
                if (rotation) target.localEulerAngles = v; else target.localPosition = Snap(v, snapping);
            };
            return tw;
        }

        public static Tweener DOPunchPosition(this Transform target, Vector3 punch, float duration, int vibrato = 10,
            float elasticity = 1, bool snapping = false)
        {
            var tw = new Tweener(duration) { target = target, easeType = Ease.Linear };
            Vector3 start = Vector3.zero;
            tw.startup = () => start = target.localPosition;
            tw.apply = f =>
            {
                float s = Mathf.Sin(Mathf.Clamp01(f) * Mathf.PI * Math.Max(1, vibrato)) * (1f - Mathf.Clamp01(f));
                if (s < 0f) s *= Mathf.Clamp01(elasticity);
                target.localPosition = Snap(start + punch * s, snapping);
            };
            return tw;
        }

        // ---- Camera (shakes its transform)
        public static Tweener DOShakePosition(this Camera target, float duration, Vector3 strength, int vibrato = 10,
            float randomness = 90, bool fadeOut = true)
            => DOShakePosition(target.transform, duration, strength, vibrato, randomness, false, fadeOut).SetTarget(target);
        public static Tweener DOShakePosition(this Camera target, float duration, float strength = 3, int vibrato = 10,
            float randomness = 90, bool fadeOut = true)
            => DOShakePosition(target.transform, duration, strength, vibrato, randomness, false, fadeOut).SetTarget(target);
        public static Tweener DOShakeRotation(this Camera target, float duration, Vector3 strength, int vibrato = 10,
            float randomness = 90, bool fadeOut = true)
            => DOShakeRotation(target.transform, duration, strength, vibrato, randomness, fadeOut).SetTarget(target);
        public static Tweener DOShakeRotation(this Camera target, float duration, float strength = 90, int vibrato = 10,
            float randomness = 90, bool fadeOut = true)
            => DOShakeRotation(target.transform, duration, strength, vibrato, randomness, fadeOut).SetTarget(target);

        // ---- SpriteRenderer
        public static Tweener DOFade(this SpriteRenderer target, float endValue, float duration)
            => Tweener.Make(() => target.color.a, a => { var c = target.color; c.a = a; target.color = c; }, endValue, duration, Mathf.LerpUnclamped, target);
        public static Tweener DOColor(this SpriteRenderer target, Color endValue, float duration)
            => Tweener.Make(() => target.color, c => target.color = c, endValue, duration, Lerp, target);

        // ---- any component: kill or complete the tweens whose target it is
        public static int DOKill(this Component target, bool complete = false) => DOTween.Kill(target, complete);
        public static int DOComplete(this Component target) => DOTween.Complete(target);
    }

    public static class ShortcutExtensions46
    {
        public static Tweener DOFade(this CanvasGroup target, float endValue, float duration)
            => Tweener.Make(() => target.alpha, a => target.alpha = a, endValue, duration, Mathf.LerpUnclamped, target);
        public static Tweener DOFade(this Graphic target, float endValue, float duration)
            => Tweener.Make(() => target.color.a, a => { var c = target.color; c.a = a; target.color = c; }, endValue, duration, Mathf.LerpUnclamped, target);
        public static Tweener DOColor(this Graphic target, Color endValue, float duration)
            => Tweener.Make(() => target.color, c => target.color = c, endValue, duration, (a, b, f) => a + (b - a) * f, target);

        public static Tweener DOAnchorPos(this RectTransform target, Vector2 endValue, float duration, bool snapping = false)
            => Tweener.Make(() => target.anchoredPosition, v => target.anchoredPosition = snapping ? new Vector2(Mathf.Round(v.x), Mathf.Round(v.y)) : v,
                endValue, duration, (a, b, f) => a + (b - a) * f, target);
        public static Tweener DOAnchorPosX(this RectTransform target, float endValue, float duration, bool snapping = false)
            => Tweener.Make(() => target.anchoredPosition.x, x => { var p = target.anchoredPosition; p.x = snapping ? Mathf.Round(x) : x; target.anchoredPosition = p; },
                endValue, duration, Mathf.LerpUnclamped, target);
        public static Tweener DOAnchorPosY(this RectTransform target, float endValue, float duration, bool snapping = false)
            => Tweener.Make(() => target.anchoredPosition.y, y => { var p = target.anchoredPosition; p.y = snapping ? Mathf.Round(y) : y; target.anchoredPosition = p; },
                endValue, duration, Mathf.LerpUnclamped, target);
    }
}
