// Stand-in for the DOTween plug-in (DG.Tweening): tweens on transforms, images and canvas groups,
// ticked once a frame by the engine stand-in's player loop.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public delegate void TweenCallback();

    /// <summary>
    /// A tween runs from its start value, taken when it first plays, to its end value over its
    /// duration; playing backwards returns it to the start and fires OnRewind.
    /// </summary>
    public class Tween
    {
        internal Component Target;
        internal float Duration;
        internal float Position;
        internal bool IsBackwards;
        internal bool IsPlaying = true;
        internal bool AutoKill = true;
        internal bool IsStarted;
        internal bool IsFrom;
        internal bool IsKilled;
        internal AnimationCurve EaseCurve;
        internal TweenCallback OnCompleteCallback;
        internal TweenCallback OnRewindCallback;
        internal Action<bool> Startup;
        internal Action<float> Apply;

        internal float Evaluate(float t)
        {
            // Without SetEase the value moves linearly in this stub, whereas DOTween's default
            // ease is OutQuad.
            return EaseCurve != null ? EaseCurve.Evaluate(t) : t;
        }
    }

    public class Tweener : Tween
    {
    }

    /// <summary>
    /// This DOVirtual has no members, while DOTween's offers virtual float tweens and delayed
    /// calls, among others.
    /// </summary>
    public static class DOVirtual
    {
    }

    internal static class TweenManager
    {
        private static readonly List<Tween> mTweens = new List<Tween>();

        static TweenManager()
        {
            EngineHost.AddFrameCallback(Update);
        }

        internal static Tweener Create<T>(Component target, float duration, Func<T> getter, Action<T> setter, T endValue, Func<T, T, float, T> lerp)
        {
            T start = default(T);
            T end = endValue;
            Tweener tweener = new Tweener() { Target = target, Duration = duration };
            tweener.Startup = (isFrom) =>
            {
                start = getter();
                if (isFrom)
                {
                    T tmp = start;
                    start = end;
                    end = tmp;
                }
            };
            tweener.Apply = (t) => setter(lerp(start, end, t));
            mTweens.Add(tweener);
            return tweener;
        }

        internal static int ForEachOf(Component target, Action<Tween> action)
        {
            int count = 0;
            foreach (Tween tween in mTweens.ToArray())
            {
                if (!tween.IsKilled && (object)tween.Target == (object)target)
                {
                    action(tween);
                    count++;
                }
            }
            return count;
        }

        internal static void Kill(Tween tween)
        {
            tween.IsKilled = true;
            mTweens.Remove(tween);
        }

        private static void Update()
        {
            foreach (Tween tween in mTweens.ToArray())
            {
                if (tween.IsKilled)
                {
                    continue;
                }
                if (tween.Target == null)
                {
                    Kill(tween);
                    continue;
                }
                if (!tween.IsPlaying)
                {
                    continue;
                }
                if (!tween.IsStarted)
                {
                    tween.IsStarted = true;
                    tween.Startup(tween.IsFrom);
                }
                tween.Position += tween.IsBackwards ? -Time.deltaTime : Time.deltaTime;
                tween.Position = Mathf.Clamp(tween.Position, 0, tween.Duration);
                tween.Apply(tween.Evaluate(tween.Duration > 0 ? tween.Position / tween.Duration : 1));
                if (!tween.IsBackwards && tween.Position >= tween.Duration)
                {
                    tween.IsPlaying = false;
                    tween.OnCompleteCallback?.Invoke();
                    if (tween.AutoKill)
                    {
                        Kill(tween);
                    }
                }
                else if (tween.IsBackwards && tween.Position <= 0)
                {
                    tween.IsPlaying = false;
                    tween.OnRewindCallback?.Invoke();
                }
            }
        }
    }

    internal class TweenWait : YieldInstruction
    {
        internal Tween Tween;

        public override bool keepWaiting
        {
            get { return !Tween.IsKilled && Tween.Target != null && (Tween.IsPlaying || !Tween.IsStarted); }
        }
    }

    public static class ShortcutExtensions
    {
        public static Tweener DOScale(this Transform target, float endValue, float duration)
        {
            return TweenManager.Create(target, duration, () => target.localScale, (v) => target.localScale = v, new Vector3(endValue, endValue, endValue), Vector3.Lerp);
        }

        /// <summary>
        /// The snapping argument here and in DOMoveX and DOMoveY below is ignored, whereas in
        /// DOTween it rounds the tweened values to integers.
        /// </summary>
        public static Tweener DOLocalMove(this Transform target, Vector3 endValue, float duration, bool snapping = false)
        {
            return TweenManager.Create(target, duration, () => target.localPosition, (v) => target.localPosition = v, endValue, Vector3.Lerp);
        }

        public static Tweener DOMoveX(this Transform target, float endValue, float duration, bool snapping = false)
        {
            return TweenManager.Create(target, duration, () => target.position.x, (v) => target.position = new Vector3(v, target.position.y, target.position.z), endValue, Mathf.Lerp);
        }

        public static Tweener DOMoveY(this Transform target, float endValue, float duration, bool snapping = false)
        {
            return TweenManager.Create(target, duration, () => target.position.y, (v) => target.position = new Vector3(target.position.x, v, target.position.z), endValue, Mathf.Lerp);
        }

        public static Tweener DOFade(this CanvasGroup target, float endValue, float duration)
        {
            return TweenManager.Create(target, duration, () => target.alpha, (v) => target.alpha = v, endValue, Mathf.Lerp);
        }

        public static Tweener DOColor(this Image target, Color endValue, float duration)
        {
            return TweenManager.Create(target, duration, () => target.color, (v) => target.color = v, endValue, Color.Lerp);
        }

        /// <summary>
        /// Kills every tween of the target without completing it, unless complete is set.
        /// </summary>
        public static int DOKill(this Component target, bool complete = false)
        {
            return TweenManager.ForEachOf(target, (tween) =>
            {
                if (complete && tween.IsStarted)
                {
                    tween.Apply(tween.Evaluate(1));
                    tween.OnCompleteCallback?.Invoke();
                }
                TweenManager.Kill(tween);
            });
        }

        public static int DOPlayForward(this Component target)
        {
            return TweenManager.ForEachOf(target, (tween) =>
            {
                tween.IsBackwards = false;
                tween.IsPlaying = true;
            });
        }

        public static int DOPlayBackwards(this Component target)
        {
            return TweenManager.ForEachOf(target, (tween) =>
            {
                tween.IsBackwards = true;
                tween.IsPlaying = tween.IsStarted && tween.Position > 0;
            });
        }
    }

    public static class TweenSettingsExtensions
    {
        public static T SetAutoKill<T>(this T t, bool autoKillOnCompletion) where T : Tween
        {
            t.AutoKill = autoKillOnCompletion;
            return t;
        }

        public static T SetEase<T>(this T t, AnimationCurve animCurve) where T : Tween
        {
            t.EaseCurve = animCurve;
            return t;
        }

        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween
        {
            t.OnCompleteCallback = action;
            return t;
        }

        public static T OnRewind<T>(this T t, TweenCallback action) where T : Tween
        {
            t.OnRewindCallback = action;
            return t;
        }

        /// <summary>
        /// The tween runs from the given end value to the target's current value.
        /// </summary>
        public static T From<T>(this T t) where T : Tweener
        {
            t.IsFrom = true;
            return t;
        }

        public static T Pause<T>(this T t) where T : Tween
        {
            t.IsPlaying = false;
            return t;
        }

        public static YieldInstruction WaitForCompletion(this Tween t)
        {
            return new TweenWait() { Tween = t };
        }
    }
}
