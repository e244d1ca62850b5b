// Stand-in for DOTween (DG.Tweening), the tweening package: tweens, their settings and the runner.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    public delegate void TweenCallback();

    /// <summary>
    /// Only five ease types exist in this stub; real DOTween has many more, such as Linear and
    /// InOutQuad.
    /// </summary>
    public enum Ease
    {
        Unset,
        InBack,
        OutBack,
        InExpo,
        OutExpo
    }

    public enum RotateMode
    {
        Fast,
        FastBeyond360
    }

    public abstract class Tween
    {
        internal object target;
        internal object id;
        internal float duration;
        internal Ease ease;
        internal bool isRelative;
        internal TweenCallback onComplete;
        internal bool started;
        internal bool killed;
        internal float startTime;

        // Reads the start value and works out the end value (relative tweens add to the start).
        internal abstract void Begin();

        // Moves to the fraction t of the way (ease ignored: linear); t >= 1 sets the end value.
        internal abstract void Goto(float t);
    }

    public abstract class Tweener : Tween
    {
    }

    internal sealed class ValueTweener<T> : Tweener
    {
        private readonly Func<T> getter;
        private readonly Action<T> setter;
        private readonly T endValue;
        private readonly Func<T, T, float, T> lerp;
        private readonly Func<T, T, T> add;
        private readonly bool endsAtStart;
        private T from;
        private T to;

        internal ValueTweener(object target, Func<T> getter, Action<T> setter, T endValue, float duration,
            Func<T, T, float, T> lerp, Func<T, T, T> add, bool endsAtStart)
        {
            this.target = target;
            this.getter = getter;
            this.setter = setter;
            this.endValue = endValue;
            this.duration = duration;
            this.lerp = lerp;
            this.add = add;
            this.endsAtStart = endsAtStart;
        }

        internal override void Begin()
        {
            from = getter();
            if (endsAtStart)
            {
                to = from;
            }
            else
            {
                to = isRelative && add != null ? add(from, endValue) : endValue;
            }
        }

        internal override void Goto(float t)
        {
            if (t >= 1f)
            {
                setter(to);
            }
            else if (!endsAtStart)
            {
                setter(lerp(from, to, t));
            }
        }
    }

    public static class DOTween
    {
        private static readonly List<Tween> tweens = new List<Tween>();

        static DOTween()
        {
            Engine.Tick += Update;
            Engine.Cleared += Clear;
        }

        internal static Tweener Add(Tweener tween)
        {
            tweens.Add(tween);
            return tween;
        }

        // Kills the tweens with this id or target; with complete, sends them to their end first (callbacks run).
        public static int Kill(object targetOrId, bool complete = false)
        {
            List<Tween> found = Find(targetOrId);
            foreach (Tween tween in found)
            {
                if (complete)
                {
                    Finish(tween, true);
                }
                else
                {
                    Drop(tween);
                }
            }
            return found.Count;
        }

        // Sends the tweens with this id or target to their end now; OnComplete runs only with withCallbacks.
        public static int Complete(object targetOrId, bool withCallbacks = false)
        {
            List<Tween> found = Find(targetOrId);
            foreach (Tween tween in found)
            {
                Finish(tween, withCallbacks);
            }
            return found.Count;
        }

        private static List<Tween> Find(object targetOrId)
        {
            List<Tween> found = new List<Tween>();
            foreach (Tween tween in tweens)
            {
                if (!tween.killed && targetOrId != null && (Equals(tween.id, targetOrId) || ReferenceEquals(tween.target, targetOrId)))
                {
                    found.Add(tween);
                }
            }
            return found;
        }

        private static void Update()
        {
            if (tweens.Count == 0)
            {
                return;
            }
            float now = Time.time;
            foreach (Tween tween in tweens.ToArray())
            {
                if (tween.killed)
                {
                    continue;
                }
                try
                {
                    if (tween.target is UnityEngine.Object unityObject && unityObject == null)
                    {
                        Drop(tween);
                        continue;
                    }
                    if (!tween.started)
                    {
                        tween.started = true;
                        tween.startTime = now;
                        tween.Begin();
                    }
                    float elapsed = tween.duration > 0f ? (now - tween.startTime) / tween.duration : 1f;
                    if (elapsed >= 1f)
                    {
                        Finish(tween, true);
                    }
                    else
                    {
                        tween.Goto(elapsed);
                    }
                }
                catch (Exception e)
                {
                    Drop(tween);
                    Debug.LogException(e);
                }
            }
        }

        private static void Finish(Tween tween, bool withCallbacks)
        {
            if (tween.killed)
            {
                return;
            }
            if (!tween.started)
            {
                tween.started = true;
                tween.Begin();
            }
            tween.Goto(1f);
            Drop(tween);
            if (withCallbacks && tween.onComplete != null)
            {
                tween.onComplete();
            }
        }

        private static void Drop(Tween tween)
        {
            tween.killed = true;
            tweens.Remove(tween);
        }

        private static void Clear()
        {
            foreach (Tween tween in tweens)
            {
                tween.killed = true;
            }
            tweens.Clear();
        }
    }

    public static class TweenSettingsExtensions
    {
        public static T SetEase<T>(this T t, Ease ease) where T : Tween
        {
            t.ease = ease;
            return t;
        }

        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween
        {
            t.onComplete = action;
            return t;
        }

        /// <summary>
        /// Ids are string or int only here; real DOTween also accepts any object as an id.
        /// </summary>
        public static T SetId<T>(this T t, string stringId) where T : Tween
        {
            t.id = stringId;
            return t;
        }

        public static T SetId<T>(this T t, int intId) where T : Tween
        {
            t.id = intId;
            return t;
        }

        public static T SetRelative<T>(this T t) where T : Tween
        {
            t.isRelative = true;
            return t;
        }
    }
}
