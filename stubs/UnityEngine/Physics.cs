// Unity エンジンの代わり（スタンドイン）。Unity のコードではなく、スクリプトが呼ぶ分だけを書いた素朴な 2D 物理。
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Rigidbody2D : Component
    {
        public Vector2 velocity;
        public float gravityScale = 1f;
        public bool isKinematic;
        internal List<BoxCollider2D> touching = new List<BoxCollider2D>();

        // 質量 1、1 回の固定ステップ分の力
        public void AddForce(Vector2 force) { velocity = velocity + force * Time.fixedDeltaTime; }
    }

    public class Collider2D : Behaviour
    {
        public bool isTrigger;
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size = new Vector2(1f, 1f);

        internal float X => transform.position.x;
        internal float Y => transform.position.y;

        internal bool Overlaps(BoxCollider2D o) =>
            Mathf.Abs(X - o.X) < (size.x + o.size.x) / 2f && Mathf.Abs(Y - o.Y) < (size.y + o.size.y) / 2f;

        // 自分か親の Rigidbody2D
        internal Rigidbody2D body
        {
            get
            {
                for (Transform t = transform; t != null; t = t.parent)
                    if (t.GetComponent<Rigidbody2D>() is Rigidbody2D b) return b;
                return null;
            }
        }
    }

    public class Collision2D
    {
        public Collider2D collider;
        /// <summary>
        /// Every contact has an upward normal whatever the index, unlike Unity, which gives the
        /// real contact's normal.
        /// </summary>
        public ContactPoint2D GetContact(int index) => new ContactPoint2D { normal = Vector2.up };
    }

    public struct ContactPoint2D
    {
        public Vector2 normal;
    }

    static class Physics2D
    {
        static HashSet<(BoxCollider2D, BoxCollider2D)> triggered = new HashSet<(BoxCollider2D, BoxCollider2D)>();

        internal static void Step()
        {
            float dt = Time.fixedDeltaTime;
            var boxes = Object.FindObjectsOfType<BoxCollider2D>().Where(b => b.enabled).ToArray();
            var ground = boxes.Where(b => !b.isTrigger && b.body == null).ToArray();

            foreach (var body in Object.FindObjectsOfType<Rigidbody2D>().Where(b => !b.isKinematic))
            {
                // 重力と速度で動く
                body.velocity.y -= 9.81f * body.gravityScale * dt;
                body.transform.position += new Vector3(body.velocity.x * dt, body.velocity.y * dt, 0f);

                // 落下中か静止中なら、重なった足場の上に乗せる
                var now = new List<BoxCollider2D>();
                // Only non-rising bodies are pushed, and only upward onto colliders without a
                // Rigidbody2D, unlike Unity, which also resolves sideways and body-to-body
                // contacts.
                if (body.velocity.y <= 0f)
                    foreach (var own in boxes.Where(b => !b.isTrigger && b.body == body))
                        foreach (var g in ground.Where(own.Overlaps))
                        {
                            body.transform.position += Vector3.up * (g.Y + g.size.y / 2f - (own.Y - own.size.y / 2f));
                            body.velocity.y = 0f;
                            now.Add(g);
                        }
                var was = body.touching;
                body.touching = now;
                foreach (var g in now.Except(was)) PlayerLoop.SendAll(body.gameObject, "OnCollisionEnter2D", new Collision2D { collider = g });
                foreach (var g in was.Except(now)) PlayerLoop.SendAll(body.gameObject, "OnCollisionExit2D", new Collision2D { collider = g });
            }

            // トリガーが重なり始めたとき
            var bodies = boxes.Select(b => b.body).ToArray();
            // Only OnTriggerEnter2D is sent, unlike Unity, which also sends OnTriggerStay2D and
            // OnTriggerExit2D.
            var overlapping = new HashSet<(BoxCollider2D, BoxCollider2D)>();
            for (int i = 0; i < boxes.Length; i++)
                for (int j = 0; j < boxes.Length; j++)
                {
                    BoxCollider2D t = boxes[i], o = boxes[j];
                    if (!t.isTrigger || i == j || (o.isTrigger && j < i) || (bodies[i] == null && bodies[j] == null) || !t.Overlaps(o)) continue;
                    overlapping.Add((t, o));
                    if (triggered.Contains((t, o)) || t.gameObject.destroyed || o.gameObject.destroyed) continue;
                    Enter(t, bodies[i], o);
                    Enter(o, bodies[j], t);
                }
            triggered = overlapping;
        }

        // コライダーのオブジェクトと、その Rigidbody2D のオブジェクトに通知
        static void Enter(BoxCollider2D self, Rigidbody2D body, BoxCollider2D other)
        {
            PlayerLoop.SendAll(self.gameObject, "OnTriggerEnter2D", other);
            if (body != null && body.gameObject != self.gameObject) PlayerLoop.SendAll(body.gameObject, "OnTriggerEnter2D", other);
        }
    }
}
