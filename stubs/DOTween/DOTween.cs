// Stand-in for the DOTween tween plug-in: DOMove and DORotate on a Transform, and the count of
// playing tweens. Tweens ease out over their duration in game time, advanced each frame by a
// hidden component that the first tween creates.
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    public class Tween
    {
        internal Transform target;
        internal float duration, elapsed;
        internal System.Action<float> apply;
    }

    public static class DOTween
    {
        internal static readonly List<Tween> tweens = new List<Tween>();
        static TweenRunner runner;

        public static int TotalPlayingTweens() { return tweens.Count; }

        internal static Tween Add(Transform target, float duration, System.Action<float> apply)
        {
            if (!runner)
            {
                tweens.Clear();
                runner = new GameObject("[DOTween]").AddComponent<TweenRunner>();
            }
            Tween t = new Tween { target = target, duration = duration, apply = apply };
            tweens.Add(t);
            return t;
        }

        internal static void Update(float dt)
        {
            foreach (Tween t in tweens.ToArray())
            {
                if (!t.target)
                {
                    tweens.Remove(t);
                    continue;
                }
                t.elapsed += dt;
                float k = t.duration <= 0 ? 1 : Mathf.Clamp01(t.elapsed / t.duration);
                // Out-quad ease, the plug-in's default.
                t.apply(k * (2 - k));
                if (k >= 1)
                    tweens.Remove(t);
            }
        }
    }

    public class TweenRunner : MonoBehaviour
    {
        void Update() { DOTween.Update(Time.deltaTime); }
    }

    public static class ShortcutExtensions
    {
        public static Tween DOMove(this Transform target, Vector3 endValue, float duration)
        {
            Vector3 start = target.position;
            return DOTween.Add(target, duration, k => target.position = start + (endValue - start) * k);
        }

        public static Tween DORotate(this Transform target, Vector3 endValue, float duration)
        {
            Quaternion start = target.rotation, end = Quaternion.Euler(endValue);
            return DOTween.Add(target, duration, k => target.rotation = Quaternion.Lerp(start, end, k));
        }
    }
}
