// Stand-in for DOTween (DG.Tweening): the one tween the game calls (Transform.DOScale), run over its duration
// on the engine's frames by a hidden DontDestroyOnLoad runner. Not DOTween itself.
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    /// <summary>Kept for the call's sake; tweens run linearly.</summary>
    public enum Ease { OutBack }

    public sealed class Tweener
    {
        internal Transform target;
        internal Vector3 from, to;
        internal float duration, elapsed;
        internal bool started;

        public Tweener SetEase(Ease ease) => this;

        /// <summary>One frame's step; true when done (end value set) or the target is gone.</summary>
        internal bool Step(float dt)
        {
            if (target == null) return true;
            if (!started) { started = true; from = target.localScale; }
            elapsed += dt;
            var done = elapsed >= duration;
            target.localScale = done ? to : Vector3.Lerp(from, to, elapsed / duration);
            return done;
        }
    }

    public static class ShortcutExtensions
    {
        public static Tweener DOScale(this Transform target, Vector3 endValue, float duration)
        {
            var t = new Tweener { target = target, to = endValue, duration = duration };
            TweenRunner.Add(t);
            return t;
        }
    }

    /// <summary>The hidden runner: steps every live tween once a frame from its Update.</summary>
    sealed class TweenRunner : MonoBehaviour
    {
        static TweenRunner runner;
        readonly List<Tweener> tweens = new List<Tweener>();

        internal static void Add(Tweener t)
        {
            if (runner == null)
            {
                var go = new GameObject("[DOTween]");
                go.hideFlags = HideFlags.HideInHierarchy;
                DontDestroyOnLoad(go);
                runner = go.AddComponent<TweenRunner>();
            }
            runner.tweens.Add(t);
        }

        void Update()
        {
            foreach (var t in tweens.ToArray())
                if (t.Step(Time.deltaTime)) tweens.Remove(t);
        }
    }
}
