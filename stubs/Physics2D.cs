// Stand-in for Unity's 2D physics (UnityEngine): bodies move by their velocity in steps short enough
// not to pass through a block, bounce off solid colliders, and OnCollisionEnter2D / OnTriggerEnter2D
// go to both sides when two colliders start to overlap. Circles and upright boxes only.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine;

public class Rigidbody2D : Component
{
    public Vector2 velocity;
}

public class Collider2D : Component
{
    static int count;
    [NonSerialized] internal int id = ++count;
    public bool isTrigger;
}

public class CircleCollider2D : Collider2D
{
    public float radius = 0.5f;
}

public class BoxCollider2D : Collider2D
{
    public Vector2 size = new Vector2(1, 1);
}

public class Collision2D
{
    public Collider2D collider;
    public GameObject gameObject { get { return collider.gameObject; } }
}

public static class Physics2D
{
    static readonly HashSet<long> ignored = new HashSet<long>();
    static readonly Dictionary<long, Collider2D[]> touching = new Dictionary<long, Collider2D[]>();

    static long Key(Collider2D a, Collider2D b) { return ((long)Math.Min(a.id, b.id) << 32) | (uint)Math.Max(a.id, b.id); }

    public static void IgnoreCollision(Collider2D a, Collider2D b) { ignored.Add(Key(a, b)); }

    internal static void Step(float dt)
    {
        List<Collider2D> all = Engine.objects.Where(g => g.activeInHierarchy).SelectMany(g => g.components.OfType<Collider2D>()).ToList();
        foreach (Collider2D c in all)
        {
            Rigidbody2D body = c.GetComponent<Rigidbody2D>();
            if (body == null || body.velocity == Vector2.zero) continue;
            Vector2 half = Half(c);
            float reach = Math.Max(Radius(c), Math.Min(half.x, half.y));
            int steps = 1 + (int)(body.velocity.magnitude * dt * 2 / reach);
            for (int s = 0; s < steps && c.gameObject.activeInHierarchy && body.velocity != Vector2.zero; ++s)
            {
                c.transform.position += (Vector3)(body.velocity * (dt / steps));
                foreach (Collider2D o in all) Touch(c, o, body);
            }
        }
        for (int i = 0; i < all.Count; ++i)
        {
            for (int j = i + 1; j < all.Count; ++j) Touch(all[i], all[j], null);
        }
        foreach (var pair in touching.ToArray())
        {
            Collider2D a = pair.Value[0], b = pair.Value[1];
            if (!a || !b || !a.gameObject.activeInHierarchy || !b.gameObject.activeInHierarchy || !Overlap(a, b, out _, out _)) touching.Remove(pair.Key);
        }
    }

    static void Touch(Collider2D a, Collider2D b, Rigidbody2D body)
    {
        if (a == b || !a.gameObject.activeInHierarchy || !b.gameObject.activeInHierarchy || ignored.Contains(Key(a, b))) return;
        if (!Overlap(a, b, out Vector2 normal, out float depth)) return;
        if (body != null && !a.isTrigger && !b.isTrigger)
        {
            a.transform.position += (Vector3)(normal * depth);
            float along = Vector2.Dot(body.velocity, normal);
            if (along < 0) body.velocity -= normal * (2 * along);
        }
        if (touching.ContainsKey(Key(a, b))) return;
        touching[Key(a, b)] = new[] { a, b };
        if (a.isTrigger || b.isTrigger)
        {
            a.gameObject.SendMessage("OnTriggerEnter2D", b);
            b.gameObject.SendMessage("OnTriggerEnter2D", a);
        }
        else
        {
            a.gameObject.SendMessage("OnCollisionEnter2D", new Collision2D { collider = b });
            b.gameObject.SendMessage("OnCollisionEnter2D", new Collision2D { collider = a });
        }
    }

    // Circles are points grown by their radius, boxes are upright; normal points from b to a.
    static bool Overlap(Collider2D a, Collider2D b, out Vector2 normal, out float depth)
    {
        Vector2 d = a.transform.position - b.transform.position;
        Vector2 half = Half(a) + Half(b);
        float radius = Radius(a) + Radius(b);
        var gap = new Vector2(Math.Max(Math.Abs(d.x) - half.x, 0), Math.Max(Math.Abs(d.y) - half.y, 0));
        if (gap.sqrMagnitude > 0)
        {
            normal = new Vector2(Math.Sign(d.x) * gap.x, Math.Sign(d.y) * gap.y) / gap.magnitude;
            depth = radius - gap.magnitude;
        }
        else
        {
            float ox = half.x - Math.Abs(d.x), oy = half.y - Math.Abs(d.y);
            normal = ox < oy ? new Vector2(Math.Sign(d.x), 0) : new Vector2(0, Math.Sign(d.y));
            depth = Math.Min(ox, oy) + radius;
        }
        return depth > 0.001f;
    }

    static Vector2 Half(Collider2D c) { return c is BoxCollider2D box ? box.size / 2 : Vector2.zero; }
    static float Radius(Collider2D c) { return c is CircleCollider2D circle ? circle.radius : 0; }
}
