// Stand-in for the DOTween plug-in: tweens run on the scaled frame time and call back once at their end.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace DG.Tweening
{
    public delegate void TweenCallback();

    public class Tween
    {
        internal static List<Tween> running = new List<Tween>();
        private readonly Action<float> apply;
        private readonly float duration;
        private float elapsed;
        private TweenCallback onComplete;

        internal Tween(float from, float to, float duration, Action<float> setter)
        {
            // Progress maps linearly to the value here, whereas DOTween eases with OutQuad by
            // default.
            apply = progress => setter(from + (to - from) * progress);
            this.duration = duration;
            running.Add(this);
        }

        public Tween OnComplete(TweenCallback action)
        {
            onComplete = action;
            return this;
        }

        internal static void Step(float deltaTime)
        {
            foreach (Tween tween in running.ToList())
            {
                tween.elapsed = Math.Min(tween.elapsed + deltaTime, tween.duration);
                tween.apply(tween.duration > 0 ? tween.elapsed / tween.duration : 1);
                if (tween.elapsed >= tween.duration)
                {
                    running.Remove(tween);
                    tween.onComplete?.Invoke();
                }
            }
        }
    }

    public static class ShortcutExtensions
    {
        public static Tween DOFade(this AudioSource target, float endValue, float duration)
        {
            return new Tween(target.volume, endValue, duration, value => target.volume = value);
        }

        public static Tween DOScaleY(this Transform target, float endValue, float duration)
        {
            return new Tween(target.localScale.y, endValue, duration, value => target.localScale.y = value);
        }
    }
}
