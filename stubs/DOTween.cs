// Stand-in for DOTween (DG.Tweening), which no registry serves: tweens run over the engine's frames with their easing.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    public delegate void TweenCallback();

    /// <summary>
    /// Only four eases exist here, with OutQuad as the default as in DOTween; DOTween itself has
    /// many more, such as InQuad or OutBounce.
    /// </summary>
    public enum Ease { Linear, OutQuad, InOutSine, OutExpo }

    public class Tween
    {
        internal UnityEngine.Object target;
        internal float duration;
        internal Ease ease = Ease.OutQuad;
        internal TweenCallback onComplete;
        internal Action onStart;
        internal Action<float> apply;
        float elapsed;
        bool started;

        /// <summary>Puts the tween at this time; true once it has ended and called OnComplete.</summary>
        internal virtual bool Goto(float time)
        {
            if (!started)
            {
                started = true;
                onStart?.Invoke();
            }
            float k = duration <= 0 ? 1 : Math.Min(time / duration, 1);
            apply?.Invoke(Evaluate(k));
            if (time < duration)
                return false;
            onComplete?.Invoke();
            return true;
        }

        internal bool Tick(float deltaTime)
        {
            elapsed += deltaTime;
            return Goto(elapsed);
        }

        float Evaluate(float k)
        {
            switch (ease)
            {
                case Ease.Linear:
                    return k;
                case Ease.InOutSine:
                    return -(MathF.Cos(MathF.PI * k) - 1) / 2;
                case Ease.OutExpo:
                    return k >= 1 ? 1 : 1 - MathF.Pow(2, -10 * k);
                default:
                    return 1 - (1 - k) * (1 - k);
            }
        }
    }

    public class Tweener : Tween
    {
    }

    public class Sequence : Tween
    {
        readonly List<(float start, Tween tween)> items = new List<(float, Tween)>();
        readonly HashSet<Tween> done = new HashSet<Tween>();

        public Sequence PrependInterval(float interval)
        {
            for (int i = 0; i < items.Count; i++)
                items[i] = (items[i].start + interval, items[i].tween);
            duration += interval;
            return this;
        }

        /// <summary>The tween then plays inside the sequence, after what is already in it.</summary>
        public Sequence Append(Tween tween)
        {
            DOTween.active.Remove(tween);
            items.Add((duration, tween));
            duration += tween.duration;
            return this;
        }

        internal override bool Goto(float time)
        {
            foreach ((float start, Tween tween) in items)
            {
                if (time >= start && !done.Contains(tween) && tween.Goto(time - start))
                    done.Add(tween);
            }
            if (time < duration)
                return false;
            onComplete?.Invoke();
            return true;
        }
    }

    public static class DOTween
    {
        internal static readonly List<Tween> active = new List<Tween>();
        static DOTweenComponent runner;

        /// <summary>
        /// Empty here, where DOTween's Init sets up its settings and its [DOTween] object; this
        /// stub makes that object on the first Add instead.
        /// </summary>
        public static void Init()
        {
        }

        public static Sequence Sequence() => Add(new Sequence());

        internal static T Add<T>(T tween) where T : Tween
        {
            if (!runner)
            {
                var go = new GameObject("[DOTween]");
                UnityEngine.Object.DontDestroyOnLoad(go);
                runner = go.AddComponent<DOTweenComponent>();
            }
            active.Add(tween);
            return tween;
        }

        /// <summary>A tween whose target was destroyed stops without calling OnComplete.</summary>
        internal static void Update()
        {
            foreach (Tween t in active.ToArray())
            {
                if (active.Contains(t) && ((t.target is not null && !t.target) || t.Tick(Time.deltaTime)))
                    active.Remove(t);
            }
        }
    }

    class DOTweenComponent : MonoBehaviour
    {
        void Update()
        {
            DOTween.Update();
        }
    }

    public static class ShortcutExtensions
    {
        static Tweener To<T>(UnityEngine.Object target, Func<T> get, Action<T> set, T end, float duration, Func<T, T, float, T> lerp)
        {
            T start = default;
            var tween = new Tweener { target = target, duration = duration };
            tween.onStart = () => start = get();
            tween.apply = k => set(lerp(start, end, k));
            return DOTween.Add(tween);
        }

        public static Tweener DOAnchorPosX(this RectTransform r, float end, float duration) =>
            To(r, () => r.anchoredPosition.x, x => r.anchoredPosition = new Vector2(x, r.anchoredPosition.y), end, duration, (a, b, k) => a + (b - a) * k);

        public static Tweener DOAnchorPos(this RectTransform r, Vector2 end, float duration) =>
            To(r, () => r.anchoredPosition, v => r.anchoredPosition = v, end, duration, (a, b, k) => a + (b - a) * k);

        public static Tweener DOSizeDelta(this RectTransform r, Vector2 end, float duration) =>
            To(r, () => r.sizeDelta, v => r.sizeDelta = v, end, duration, (a, b, k) => a + (b - a) * k);

        public static Tweener DOMove(this Transform t, Vector3 end, float duration) =>
            To(t, () => t.position, v => t.position = v, end, duration, (a, b, k) => a + (b - a) * k);

        public static Tweener DOColor(this SpriteRenderer s, Color end, float duration) =>
            To(s, () => s.color, c => s.color = c, end, duration, (a, b, k) => a + (b - a) * k);

        public static T SetEase<T>(this T tween, Ease ease) where T : Tween
        {
            tween.ease = ease;
            return tween;
        }

        public static T OnComplete<T>(this T tween, TweenCallback action) where T : Tween
        {
            tween.onComplete = action;
            return tween;
        }
    }
}
