// Replacement for DOTween: the scale tween and OnComplete that Game calls, stepped once a frame
// by Time.deltaTime from an object of its own.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    public class Tweener
    {
        private readonly Transform m_target;
        private readonly float m_end, m_duration;
        private float m_elapsed;
        private Vector3? m_start;
        private Action m_complete;

        internal Tweener(Transform target, float end, float duration)
        {
            m_target = target;
            m_end = end;
            m_duration = duration;
        }

        public Tweener OnComplete(Action action)
        {
            m_complete = action;
            return this;
        }

        /// <summary>
        /// Moves the scale on by one frame; true once it has ended and OnComplete has run.
        /// </summary>
        internal bool Step(float deltaTime)
        {
            var start = m_start ??= m_target.localScale;
            m_elapsed += deltaTime;
            var t = m_duration <= 0 ? 1 : Math.Min(1, m_elapsed / m_duration);
            m_target.localScale = start + (Vector3.one * m_end - start) * t;
            if (t < 1)
            {
                return false;
            }
            m_complete?.Invoke();
            return true;
        }
    }

    public static class ShortcutExtensions
    {
        /// <summary>
        /// Scales localScale evenly from its value when the tween starts to endValue.
        /// </summary>
        public static Tweener DOScale(this Transform target, float endValue, float duration)
        {
            var tween = new Tweener(target, endValue, duration);
            Core.DOTweenComponent.Add(tween);
            return tween;
        }
    }
}

namespace DG.Tweening.Core
{
    /// <summary>
    /// Steps the running tweens each frame, so a tween goes on while its target is hidden.
    /// </summary>
    public class DOTweenComponent : MonoBehaviour
    {
        private static DOTweenComponent s_instance;
        private readonly List<Tweener> m_tweens = new List<Tweener>();

        internal static void Add(Tweener tween)
        {
            if (s_instance == null)
            {
                s_instance = new GameObject("[DOTween]").AddComponent<DOTweenComponent>();
            }
            s_instance.m_tweens.Add(tween);
        }

        private void Update()
        {
            foreach (var tween in m_tweens.ToArray())
            {
                if (tween.Step(Time.deltaTime))
                {
                    m_tweens.Remove(tween);
                }
            }
        }
    }
}
