// Stand-in for Unity's 2D physics (Rigidbody2D, box colliders, collision and trigger messages): a
// minimal step of gravity, velocity, push-out from solid colliders and overlap events. Not Unity's
// code.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    /// <summary>
    /// Each Simulate step applies gravity and velocity to every Rigidbody2D on an active object,
    /// pushes it out of solid colliders that have no body, then compares overlapping pairs with the
    /// previous step's contacts to send enter and exit messages.
    /// </summary>
    public enum ForceMode2D
    {
        Force,
        Impulse
    }

    public sealed class Rigidbody2D : Component
    {
        public float gravityScale = 1;
        public float mass = 1;
        public Vector2 velocity;

        public void AddForce(Vector2 force, ForceMode2D mode = ForceMode2D.Force)
        {
            velocity = velocity + force * ((mode == ForceMode2D.Impulse ? 1 : Time.deltaTime) / mass);
        }
    }

    public class Collider2D : Behaviour
    {
        public bool isTrigger;
        public Vector2 offset;

        internal virtual Vector2 Size => new Vector2(0, 0);
    }

    public sealed class BoxCollider2D : Collider2D
    {
        public Vector2 size = new Vector2(1, 1);

        internal override Vector2 Size => size;
    }

    public sealed class Collision2D
    {
        internal Collision2D(GameObject other)
        {
            gameObject = other;
        }

        public GameObject gameObject { get; }
    }

    internal static class Physics2D
    {
        private const float Gravity = -9.81f;
        // Solid colliders that are this close count as touching, so a body at rest stays in contact.
        private const float ContactMargin = 0.01f;
        internal static readonly HashSet<(Collider2D, Collider2D)> contacts = new HashSet<(Collider2D, Collider2D)>();

        internal static void Simulate(float dt)
        {
            if (dt <= 0)
            {
                return;
            }
            List<GameObject> live = Engine.SceneObjects().Where(go => go.activeInHierarchy).ToList();
            List<Collider2D> colliders = live.SelectMany(go => go.components.OfType<Collider2D>()).Where(c => c.enabled).ToList();
            foreach (Rigidbody2D body in live.SelectMany(go => go.components.OfType<Rigidbody2D>()).ToList())
            {
                body.velocity.y += Gravity * body.gravityScale * dt;
                body.transform.position = body.transform.position + (Vector3)(body.velocity * dt);
                foreach (Collider2D own in colliders.Where(c => c.gameObject == body.gameObject && !c.isTrigger))
                {
                    // Only colliders without a Rigidbody2D push a body out, so two bodies pass
                    // through each other, unlike Unity.
                    foreach (Collider2D wall in colliders.Where(c => !c.isTrigger && c.GetComponent<Rigidbody2D>() == null))
                    {
                        PushOut(body, own, wall);
                    }
                }
            }
            HashSet<(Collider2D, Collider2D)> now = new HashSet<(Collider2D, Collider2D)>();
            for (int i = 0; i < colliders.Count; i++)
            {
                for (int j = i + 1; j < colliders.Count; j++)
                {
                    Collider2D a = colliders[i], b = colliders[j];
                    bool trigger = a.isTrigger || b.isTrigger;
                    bool moving = a.GetComponent<Rigidbody2D>() != null || b.GetComponent<Rigidbody2D>() != null;
                    if (a.gameObject != b.gameObject && moving && Overlap(a, b, trigger ? 0 : ContactMargin))
                    {
                        now.Add((a, b));
                    }
                }
            }
            List<(Collider2D, Collider2D)> began = now.Where(p => !contacts.Contains(p)).ToList();
            // Only trigger pairs end: no OnCollisionExit2D is sent, unlike Unity.
            List<(Collider2D, Collider2D)> ended = contacts.Where(p => !now.Contains(p) && (p.Item1.isTrigger || p.Item2.isTrigger)).ToList();
            contacts.Clear();
            contacts.UnionWith(now);
            foreach ((Collider2D a, Collider2D b) in began)
            {
                if (a.isTrigger || b.isTrigger)
                {
                    Engine.SendMessage(a.gameObject, "OnTriggerEnter2D", b);
                    Engine.SendMessage(b.gameObject, "OnTriggerEnter2D", a);
                }
                else
                {
                    Engine.SendMessage(a.gameObject, "OnCollisionEnter2D", new Collision2D(b.gameObject));
                    Engine.SendMessage(b.gameObject, "OnCollisionEnter2D", new Collision2D(a.gameObject));
                }
            }
            foreach ((Collider2D a, Collider2D b) in ended)
            {
                Engine.SendMessage(a.gameObject, "OnTriggerExit2D", b);
                Engine.SendMessage(b.gameObject, "OnTriggerExit2D", a);
            }
        }

        private static (Vector2 center, Vector2 half) Box(Collider2D c)
        {
            // Boxes stay axis-aligned and ignore rotation, unlike Unity's BoxCollider2D.
            Vector3 scale = c.transform.lossyScale;
            Vector2 center = c.transform.position + Vector3.Scale(scale, c.offset);
            return (center, new Vector2(Math.Abs(scale.x * c.Size.x) / 2, Math.Abs(scale.y * c.Size.y) / 2));
        }

        private static bool Overlap(Collider2D a, Collider2D b, float margin)
        {
            (Vector2 ca, Vector2 ha) = Box(a);
            (Vector2 cb, Vector2 hb) = Box(b);
            return Math.Abs(ca.x - cb.x) < ha.x + hb.x + margin && Math.Abs(ca.y - cb.y) < ha.y + hb.y + margin;
        }

        /// <summary>Moves the body out of the wall along the shallower axis and stops it along that axis.</summary>
        private static void PushOut(Rigidbody2D body, Collider2D own, Collider2D wall)
        {
            (Vector2 c1, Vector2 h1) = Box(own);
            (Vector2 c2, Vector2 h2) = Box(wall);
            float px = h1.x + h2.x - Math.Abs(c1.x - c2.x), py = h1.y + h2.y - Math.Abs(c1.y - c2.y);
            if (px <= 0 || py <= 0)
            {
                return;
            }
            if (py <= px)
            {
                body.transform.position = body.transform.position + new Vector3(0, c1.y < c2.y ? -py : py, 0);
                if (body.velocity.y * (c2.y - c1.y) > 0)
                {
                    body.velocity.y = 0;
                }
            }
            else
            {
                body.transform.position = body.transform.position + new Vector3(c1.x < c2.x ? -px : px, 0, 0);
                if (body.velocity.x * (c2.x - c1.x) > 0)
                {
                    body.velocity.x = 0;
                }
            }
        }
    }
}
