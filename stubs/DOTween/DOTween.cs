// Stand-in for DOTween (DG.Tweening): tweens that move a value over frames, run by a hidden runner object.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    /// <summary>Easing curves.</summary>
    public enum Ease
    {
        /// <summary>
        /// Only four easing curves exist here; DOTween's own Ease has many more, with Unset as its
        /// first member.
        /// </summary>
        Linear,
        OutQuad,
        InBack,
        OutBack
    }

    /// <summary>A running animation of a value.</summary>
    public abstract class Tween
    {
        internal object id;
        internal object target;
        internal Ease ease = Ease.OutQuad;
        internal float duration;
        internal float elapsed;
        internal bool started;

        /// <summary>Moves the tween by deltaTime; true once it has finished.</summary>
        internal abstract bool Advance(float deltaTime);

        internal float EasedPosition()
        {
            float t = duration > 0f ? Mathf.Clamp01(elapsed / duration) : 1f;
            const float s = 1.70158f;
            switch (ease)
            {
                case Ease.Linear:
                    return t;
                case Ease.InBack:
                    return t * t * ((s + 1f) * t - s);
                case Ease.OutBack:
                    t -= 1f;
                    return t * t * ((s + 1f) * t + s) + 1f;
                default:
                    return 1f - (1f - t) * (1f - t);
            }
        }
    }

    /// <summary>A tween from the value at its start to an end value.</summary>
    public class Tweener : Tween
    {
        private readonly Func<float> getter;
        private readonly Action<float> setter;
        private readonly float endValue;
        private float startValue;

        /// <summary>
        /// A tween here runs once, from its first Advance to its end, and is then dropped;
        /// DOTween's tweens can also loop, wait for a delay or fire callbacks such as OnComplete,
        /// none of which is kept here.
        /// </summary>
        internal Tweener(object target, Func<float> getter, Action<float> setter, float endValue, float duration)
        {
            this.target = target;
            this.getter = getter;
            this.setter = setter;
            this.endValue = endValue;
            this.duration = duration;
        }

        internal override bool Advance(float deltaTime)
        {
            if (target is UnityEngine.Object unityTarget && unityTarget == null)
            {
                return true;
            }
            if (!started)
            {
                started = true;
                startValue = getter();
            }
            elapsed += deltaTime;
            float p = EasedPosition();
            setter(startValue + (endValue - startValue) * p);
            return elapsed >= duration;
        }
    }

    /// <summary>Settings chained onto a tween.</summary>
    public static class TweenSettingsExtensions
    {
        public static T SetEase<T>(this T t, Ease ease) where T : Tween
        {
            t.ease = ease;
            return t;
        }

        public static T SetId<T>(this T t, object id) where T : Tween
        {
            t.id = id;
            return t;
        }
    }

    /// <summary>Tween shortcuts on engine components.</summary>
    public static class ShortcutExtensions
    {
        public static Tweener DOLocalMoveX(this Transform target, float endValue, float duration)
        {
            Tweener tween = new Tweener(target,
                () => target.localPosition.x,
                x =>
                {
                    Vector3 p = target.localPosition;
                    p.x = x;
                    target.localPosition = p;
                },
                endValue, duration);
            DOTween.Add(tween);
            return tween;
        }
    }

    /// <summary>The tween engine: tweens advance each Update by Time.deltaTime until done or killed.</summary>
    public static class DOTween
    {
        private static readonly List<Tween> tweens = new List<Tween>();
        private static DOTweenComponent runner;

        static DOTween()
        {
            Engine.RegisterReset(() =>
            {
                tweens.Clear();
                runner = null;
            });
        }

        /// <summary>Kills the tweens whose id or target is targetOrId; returns how many.</summary>
        public static int Kill(object targetOrId)
        {
            // DOTween.Kill also takes a complete flag that jumps tweens to their end; here killed
            // tweens stay where they stopped.
            return tweens.RemoveAll(t => Equals(t.id, targetOrId) || Equals(t.target, targetOrId));
        }

        internal static void Add(Tween tween)
        {
            if (runner == null)
            {
                GameObject host = new GameObject("[DOTween]");
                UnityEngine.Object.DontDestroyOnLoad(host);
                runner = host.AddComponent<DOTweenComponent>();
            }
            tweens.Add(tween);
        }

        internal static void Update(float deltaTime)
        {
            foreach (Tween tween in tweens.ToArray())
            {
                if (tweens.Contains(tween) && tween.Advance(deltaTime))
                {
                    tweens.Remove(tween);
                }
            }
        }
    }

    /// <summary>The hidden object that advances the tweens every frame.</summary>
    internal sealed class DOTweenComponent : MonoBehaviour
    {
        private void Update()
        {
            DOTween.Update(Time.deltaTime);
        }
    }
}
