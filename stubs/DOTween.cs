// Stand-in for DOTween (DG.Tweening): the DO... shortcuts that the scripts call. A tween starts
// from the value when it is made, moves toward its end value over its duration in scaled time
// (linearly, whatever the ease) and ends exactly on it; punches shake and come back. Loops, Yoyo
// and the completion callback work as in DOTween. Not DOTween's code.
using System;
using System.Collections.Generic;
using DG.Tweening.Core;
using DG.Tweening.Plugins.Options;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening.Core
{
    public delegate T DOGetter<out T>();
    public delegate void DOSetter<in T>(T pNewValue);

    /// <summary>A tween of one value of type T, read and written through its getter and setter.</summary>
    public sealed class TweenerCore<T> : Tweener
    {
        readonly DOSetter<T> _setter;
        readonly T _from;
        readonly Func<T, float, T> _at;

        internal TweenerCore(UnityEngine.Object target, DOGetter<T> getter, DOSetter<T> setter, Func<T, float, T> at, float duration)
        {
            this.target = target;
            this.duration = duration;
            _setter = setter;
            // The start value is read when the tween is made. DOTween reads it when the tween
            // starts playing, usually on the next update, so a change made in between counts there
            // but not here.
            _from = getter();
            _at = at;
        }

        internal override void Apply(float t) => _setter(_at(_from, t));
    }
}

namespace DG.Tweening.Plugins.Options
{
    public struct VectorOptions
    {
        /// <summary>Values are rounded to whole numbers.</summary>
        public bool snapping;
    }
}

namespace DG.Tweening
{
    public delegate void TweenCallback();

    public enum Ease { Unset, Linear, InOutBack, OutBack, OutBounce }
    public enum LoopType { Restart, Yoyo }
    public enum RotateMode { Fast, LocalAxisAdd }

    public abstract class Tween
    {
        public TweenCallback onComplete;
        internal UnityEngine.Object target;
        internal float duration, elapsed;
        internal int loops = 1, loopsDone;
        internal LoopType loopType;

        internal abstract void Apply(float t);

        /// <summary>False once the tween is over.</summary>
        internal bool Advance(float dt)
        {
            if (target is UnityEngine.Object o && o == null) return false;
            elapsed += dt;
            while (elapsed >= duration)
            {
                loopsDone++;
                if (loops >= 0 && loopsDone >= loops)
                {
                    Apply(loopType == LoopType.Yoyo && loopsDone % 2 == 0 ? 0 : 1);
                    onComplete?.Invoke();
                    return false;
                }
                if (duration <= 0) return true;
                elapsed -= duration;
            }
            float t = elapsed / duration;
            Apply(loopType == LoopType.Yoyo && loopsDone % 2 == 1 ? 1 - t : t);
            return true;
        }
    }

    public abstract class Tweener : Tween { }

    public static class DOTween
    {
        static readonly List<Tween> _tweens = new List<Tween>();

        internal static T Add<T>(T tween) where T : Tween
        {
            _tweens.Add(tween);
            return tween;
        }

        /// <summary>Kills every tween, without their callbacks.</summary>
        public static int Clear(bool destroy = false)
        {
            // The destroy argument is ignored. In DOTween, true also destroys DOTween's own object
            // and resets its settings.
            int count = _tweens.Count;
            _tweens.Clear();
            return count;
        }

        internal static void Update(float dt)
        {
            foreach (Tween tween in _tweens.ToArray())
            {
                if (!_tweens.Contains(tween)) continue;
                bool alive = false;
                Host.Guard(() => alive = tween.Advance(dt));
                if (!alive) _tweens.Remove(tween);
            }
        }
    }

    public static class TweenSettingsExtensions
    {
        /// <summary>Every tween here is linear, so the ease changes nothing.</summary>
        public static T SetEase<T>(this T t, Ease ease) where T : Tween => t;

        /// <summary>-1 loops for ever.</summary>
        public static T SetLoops<T>(this T t, int loops, LoopType loopType = LoopType.Restart) where T : Tween
        {
            t.loops = loops;
            t.loopType = loopType;
            return t;
        }

        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween
        {
            t.onComplete = action;
            return t;
        }
    }

    public static class ShortcutExtensions
    {
        static Tweener To<T>(UnityEngine.Object target, DOGetter<T> getter, DOSetter<T> setter, Func<T, float, T> at, float duration) =>
            DOTween.Add(new TweenerCore<T>(target, getter, setter, at, duration));

        static Tweener Move(UnityEngine.Object target, DOGetter<Vector3> getter, DOSetter<Vector3> setter, Vector3 end, float duration) =>
            To(target, getter, setter, (from, t) => Vector3.Lerp(from, end, t), duration);

        static Vector3 Snap(Vector3 v, VectorOptions options) =>
            options.snapping ? new Vector3((float)Math.Round(v.x), (float)Math.Round(v.y), (float)Math.Round(v.z)) : v;

        static Tweener Fade(UnityEngine.Object target, DOGetter<Color> getter, DOSetter<Color> setter, float end, float duration) =>
            To(target, getter, setter, (from, t) => new Color(from.r, from.g, from.b, from.a + (end - from.a) * t), duration);

        /// <summary>Shakes around the start with a shrinking swing, and ends on the start.</summary>
        static Tweener Punch(UnityEngine.Object target, DOGetter<Vector3> getter, DOSetter<Vector3> setter, Vector3 punch, float duration, int vibrato) =>
            To(target, getter, setter, (from, t) => t >= 1 ? from : from + punch * ((float)Math.Sin(t * Math.PI * vibrato) * (1 - t)), duration);

        public static Tweener DOMove(this Transform target, Vector3 endValue, float duration) =>
            Move(target, () => target.position, v => target.position = v, endValue, duration);
        public static Tweener DOMoveX(this Transform target, float endValue, float duration) =>
            To(target, () => target.position.x, x => target.position = new Vector3(x, target.position.y, target.position.z), (from, t) => from + (endValue - from) * t, duration);
        public static Tweener DOMoveY(this Transform target, float endValue, float duration) =>
            To(target, () => target.position.y, y => target.position = new Vector3(target.position.x, y, target.position.z), (from, t) => from + (endValue - from) * t, duration);
        public static Tweener DOLocalMove(this Transform target, Vector3 endValue, float duration) =>
            Move(target, () => target.localPosition, v => target.localPosition = v, endValue, duration);
        public static Tweener DOLocalMoveX(this Transform target, float endValue, float duration, bool snapping = false) =>
            To(target, () => target.localPosition.x, x => target.localPosition = new Vector3(x, target.localPosition.y, target.localPosition.z),
                (from, t) => Snap(new Vector3(from + (endValue - from) * t, 0, 0), new VectorOptions { snapping = snapping }).x, duration);
        public static Tweener DOLocalMoveY(this Transform target, float endValue, float duration, bool snapping = false) =>
            To(target, () => target.localPosition.y, y => target.localPosition = new Vector3(target.localPosition.x, y, target.localPosition.z),
                (from, t) => Snap(new Vector3(0, from + (endValue - from) * t, 0), new VectorOptions { snapping = snapping }).y, duration);
        public static Tweener DOAnchorPosY(this RectTransform target, float endValue, float duration) =>
            To(target, () => target.anchoredPosition.y, y => target.anchoredPosition = new Vector2(target.anchoredPosition.x, y), (from, t) => from + (endValue - from) * t, duration);

        public static Tweener DOScale(this Transform target, Vector3 endValue, float duration) =>
            Move(target, () => target.localScale, v => target.localScale = v, endValue, duration);
        public static Tweener DOScale(this Transform target, float endValue, float duration) =>
            target.DOScale(new Vector3(endValue, endValue, endValue), duration);
        public static Tweener DOScaleY(this Transform target, float endValue, float duration) =>
            To(target, () => target.localScale.y, y => target.localScale = new Vector3(target.localScale.x, y, target.localScale.z), (from, t) => from + (endValue - from) * t, duration);

        /// <summary>Fast turns the short way to the end angles; LocalAxisAdd adds them to the rotation.</summary>
        public static Tweener DORotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast)
        {
            Quaternion start = target.localRotation;
            Vector3 from = target.rotation.eulerAngles;
            Vector3 turn = mode == RotateMode.LocalAxisAdd ? endValue
                : new Vector3(Shortest(from.x, endValue.x), Shortest(from.y, endValue.y), Shortest(from.z, endValue.z));
            return To(target, () => 0f, t =>
                {
                    if (mode == RotateMode.LocalAxisAdd) target.localRotation = start * Quaternion.Euler(turn * t);
                    else target.rotation = Quaternion.Euler(from + turn * t);
                }, (_, t) => t, duration);
        }

        static float Shortest(float from, float to)
        {
            float d = (to - from) % 360;
            if (d > 180) d -= 360;
            if (d < -180) d += 360;
            return d;
        }

        /// <summary>
        /// Vibrato sets how many half-swings fit in the duration, and elasticity is ignored. In
        /// DOTween, elasticity sets how far the shake goes past the start on its way back.
        /// </summary>
        public static Tweener DOPunchPosition(this Transform target, Vector3 punch, float duration, int vibrato = 10, float elasticity = 1) =>
            Punch(target, () => target.localPosition, v => target.localPosition = v, punch, duration, vibrato);
        public static Tweener DOPunchScale(this Transform target, Vector3 punch, float duration, int vibrato = 10, float elasticity = 1) =>
            Punch(target, () => target.localScale, v => target.localScale = v, punch, duration, vibrato);
        public static Tweener DOPunchRotation(this Transform target, Vector3 punch, float duration, int vibrato = 10, float elasticity = 1) =>
            Punch(target, () => target.localRotation.eulerAngles, v => target.localRotation = Quaternion.Euler(v), punch, duration, vibrato);

        public static Tweener DOFade(this Graphic target, float endValue, float duration) =>
            Fade(target, () => target.color, c => target.color = c, endValue, duration);
        public static Tweener DOFade(this SpriteRenderer target, float endValue, float duration) =>
            Fade(target, () => target.color, c => target.color = c, endValue, duration);
        public static Tweener DOFade(this Material target, float endValue, float duration) =>
            Fade(target, () => target.color, c => target.color = c, endValue, duration);
        public static Tweener DOFillAmount(this Image target, float endValue, float duration) =>
            To(target, () => target.fillAmount, f => target.fillAmount = f, (from, t) => from + (endValue - from) * t, duration);
    }
}
