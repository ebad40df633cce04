// Stand-in for Unity's 2D physics: circle colliders that send OnCollisionEnter2D, OnCollisionStay2D and
// OnCollisionExit2D to both objects while they overlap, checked once a frame by the player loop.
// Nothing moves by physics. Not Unity itself.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Collider2D : Behaviour
    {
        public Vector2 offset { get; set; }
    }

    public sealed class CircleCollider2D : Collider2D
    {
        public float radius { get; set; } = 0.5f;

        internal Vector3 WorldCenter
        {
            get { var s = transform.lossyScale; return transform.position + new Vector3(offset.x * s.x, offset.y * s.y, 0); }
        }
        internal float WorldRadius
        {
            get { var s = transform.lossyScale; return radius * Math.Max(Math.Abs(s.x), Math.Abs(s.y)); }
        }
    }

    /// <summary>What each object of a touching pair is told: the other object and its collider.</summary>
    public class Collision2D
    {
        internal Collision2D(Collider2D other) { collider = other; }
        public Collider2D collider { get; }
        public GameObject gameObject => collider.gameObject;
    }

    public static class Physics2D
    {
        static HashSet<(CircleCollider2D, CircleCollider2D)> touching = new HashSet<(CircleCollider2D, CircleCollider2D)>();

        /// <summary>One frame of contacts: Enter on the first overlapping frame, Stay after, Exit when apart.</summary>
        internal static void Step()
        {
            var all = Engine.LiveComponents(typeof(CircleCollider2D)).Cast<CircleCollider2D>().Where(c => c.enabled).ToList();
            var now = new HashSet<(CircleCollider2D, CircleCollider2D)>();
            for (int i = 0; i < all.Count; i++)
                for (int j = i + 1; j < all.Count; j++)
                {
                    CircleCollider2D a = all[i], b = all[j];
                    if (a.gameObject == b.gameObject) continue;
                    var d = a.WorldCenter - b.WorldCenter;
                    var reach = a.WorldRadius + b.WorldRadius;
                    if (d.x * d.x + d.y * d.y < reach * reach)
                        now.Add(a.GetInstanceID() < b.GetInstanceID() ? (a, b) : (b, a));
                }
            var before = touching;
            touching = now;
            foreach (var p in now) Tell(p, before.Contains(p) ? "OnCollisionStay2D" : "OnCollisionEnter2D");
            foreach (var p in before) if (!now.Contains(p)) Tell(p, "OnCollisionExit2D");
        }

        static void Tell((CircleCollider2D a, CircleCollider2D b) p, string message)
        {
            if (p.a.gameObject) Engine.SendMessage(p.a.gameObject, message, new Collision2D(p.b));
            if (p.b.gameObject) Engine.SendMessage(p.b.gameObject, message, new Collision2D(p.a));
        }
    }
}
