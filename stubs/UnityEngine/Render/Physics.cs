// Stand-in for the Unity engine (UnityEngine): physics data (Rigidbody, Rigidbody2D with its angular step, PolygonCollider2D).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum ForceMode2D { Force, Impulse }

    public class Rigidbody : Component
    {
        public Vector3 velocity { get; set; }
        public Vector3 angularVelocity { get; set; }
        public bool isKinematic { get; set; }
    }

    public sealed class Rigidbody2D : Component
    {
        static readonly Action<float> step = Step;
        float torque;

        public float mass { get; set; } = 1f;
        public float inertia { get; set; } = 1f;
        // Degrees per second about Z.
        public float angularVelocity { get; set; }
        public bool simulated { get; set; } = true;

        public Rigidbody2D()
        {
            if (!Engine.FixedStepHooks.Contains(step)) Engine.FixedStepHooks.Add(step);
        }

        // Force is kept until the next fixed step; an impulse changes angularVelocity at once.
        public void AddTorque(float torque, ForceMode2D mode = ForceMode2D.Force)
        {
            if (mode == ForceMode2D.Force) this.torque += torque;
            else angularVelocity += torque / inertia;
        }

        // Each live simulated body: forces change angularVelocity, which then turns it about world Z.
        static void Step(float dt)
        {
            foreach (var b in FindObjectsByType<Rigidbody2D>(FindObjectsInactive.Exclude, FindObjectsSortMode.None))
            {
                if (!b.simulated) continue;
                b.angularVelocity += b.torque / b.inertia * dt;
                b.torque = 0;
                b.transform.rotation = Quaternion.Euler(0, 0, b.angularVelocity * dt) * b.transform.rotation;
            }
        }
    }

    public class Collider2D : Behaviour { }

    public sealed class PolygonCollider2D : Collider2D
    {
        readonly List<Vector2[]> paths = new List<Vector2[]>();

        public int pathCount => paths.Count;
        public Vector2[] points => paths.Count > 0 ? (Vector2[])paths[0].Clone() : new Vector2[0];

        // On being added it takes its shape from the SpriteRenderer's sprite: here one path around
        // the box of the sprite's pixels with alpha > 0, in units about the pivot (none if no sprite
        // or no such pixel).
        void Reset()
        {
            paths.Clear();
            var sr = GetComponent<SpriteRenderer>();
            var s = sr != null ? sr.sprite : null;
            if (s == null || s.texture == null) return;
            int rx = (int)s.rect.x, ry = (int)s.rect.y, x0 = int.MaxValue, y0 = int.MaxValue, x1 = -1, y1 = -1;
            for (int y = 0; y < (int)s.rect.height; y++)
                for (int x = 0; x < (int)s.rect.width; x++)
                    if (s.texture.GetPixel(rx + x, ry + y).a > 0)
                    {
                        x0 = Math.Min(x0, x); y0 = Math.Min(y0, y); x1 = Math.Max(x1, x + 1); y1 = Math.Max(y1, y + 1);
                    }
            if (x1 < 0) return;
            float ppu = s.pixelsPerUnit, px = s.pivot.x, py = s.pivot.y;
            Vector2 P(int x, int y) => new Vector2((x - px) / ppu, (y - py) / ppu);
            paths.Add(new[] { P(x0, y0), P(x1, y0), P(x1, y1), P(x0, y1) });
        }
    }
}
