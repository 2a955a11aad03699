// Unity エンジンの代わり（スタンドイン）。Unity のコードではなく、スクリプトとホストが呼ぶ分だけを書いたもの。
// オブジェクト、コンポーネント、プレイヤーループ
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        public string name;
        internal bool destroyed;

        public static T Instantiate<T>(T original) where T : Object
        {
            var map = new Dictionary<object, object>();
            GameObject src = original as GameObject ?? (original as Component).gameObject;
            GameObject copy = Copy(src, map);
            copy.transform.parentTransform = null;
            // 複製元の階層を指すフィールドは複製先を指すようにする
            foreach (var c in map.Values.OfType<Component>())
                for (Type t = c.GetType(); t != typeof(Object); t = t.BaseType)
                    foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        object v = f.GetValue(c);
                        if (v != null && map.TryGetValue(v, out object to)) f.SetValue(c, to);
                    }
            PlayerLoop.Activate(copy);
            return (T)map[original];
        }

        static GameObject Copy(GameObject src, Dictionary<object, object> map)
        {
            var g = (GameObject)src.MemberwiseClone();
            map[src] = g;
            g.components = src.components.Select(c =>
            {
                var k = (Component)c.MemberwiseClone();
                k.gameObject = g;
                if (k is Behaviour b) b.awoken = b.started = false;
                map[c] = k;
                return k;
            }).ToList();
            g.transform = (Transform)map[src.transform];
            g.transform.children = src.transform.children.Select(ch => Copy(ch.gameObject, map).transform).ToList();
            PlayerLoop.objects.Add(g);
            return g;
        }

        /// <summary>
        /// Unity destroys at the end of the frame, and only the component when a component is
        /// passed. Here the whole GameObject and its children go at once, and neither OnDisable nor
        /// OnDestroy is sent.
        /// </summary>
        public static void Destroy(Object o)
        {
            GameObject g = o as GameObject ?? (o as Component).gameObject;
            g.transform.parent = null;
            Gone(g);
        }

        static void Gone(GameObject g)
        {
            g.destroyed = true;
            PlayerLoop.objects.Remove(g);
            foreach (var ch in g.transform.children) Gone(ch.gameObject);
        }

        public static T[] FindObjectsOfType<T>() =>
            PlayerLoop.objects.Where(g => g.activeInHierarchy).SelectMany(g => g.components.OfType<T>()).ToArray();
    }

    public class GameObject : Object
    {
        internal List<Component> components = new List<Component>();
        bool active = true;
        public Transform transform;

        public GameObject(string name)
        {
            this.name = name;
            transform = AddComponent<Transform>();
            PlayerLoop.objects.Add(this);
        }

        public GameObject gameObject => this;
        public bool activeSelf => active;
        public bool activeInHierarchy => active && !destroyed && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        /// <summary>
        /// Deactivating sends no OnDisable here, unlike Unity; only a change from inactive to
        /// active leads to Awake and OnEnable.
        /// </summary>
        public void SetActive(bool value)
        {
            bool was = activeInHierarchy;
            active = value;
            if (!was) PlayerLoop.Activate(this);
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

        public T AddComponent<T>() where T : Component, new()
        {
            var c = new T { gameObject = this };
            components.Add(c);
            return c;
        }
    }

    public class Component : Object
    {
        public GameObject gameObject;
        public Transform transform => gameObject.transform;
        public T GetComponent<T>() => gameObject.GetComponent<T>();
    }

    public class Behaviour : Component
    {
        bool on = true;
        internal bool awoken, started;

        public bool enabled
        {
            get => on;
            set
            {
                bool was = on;
                on = value;
                if (value && !was && awoken && gameObject.activeInHierarchy) PlayerLoop.Send(this, "OnEnable");
            }
        }
    }

    public class MonoBehaviour : Behaviour { }

    public class Transform : Component
    {
        internal Transform parentTransform;
        internal List<Transform> children = new List<Transform>();
        Vector3 pos;
        float angle;
        /// <summary>
        /// Unlike Unity, localScale is only stored and never scales children or their positions.
        /// forward is a separate field that localEulerAngles does not change.
        /// </summary>
        public Vector3 localScale = Vector3.one;
        public Vector3 forward = Vector3.forward;

        // ワールド座標。子も一緒に動く
        public Vector3 position
        {
            get => pos;
            set
            {
                Vector3 d = value - pos;
                pos = value;
                foreach (var c in children) c.position += d;
            }
        }

        // z 回転だけ。子の位置を回す
        public Vector3 localEulerAngles
        {
            get => new Vector3(0f, 0f, angle);
            set
            {
                float a = (value.z - angle) * Mathf.Deg2Rad;
                angle = value.z;
                foreach (var c in children)
                {
                    Vector3 d = c.position - pos;
                    c.position = pos + new Vector3(d.x * Mathf.Cos(a) - d.y * Mathf.Sin(a), d.x * Mathf.Sin(a) + d.y * Mathf.Cos(a), d.z);
                }
            }
        }

        // 親を変えてもワールド座標はそのまま
        public Transform parent
        {
            get => parentTransform;
            set
            {
                parentTransform?.children.Remove(this);
                parentTransform = value;
                value?.children.Add(this);
            }
        }

        public void LookAt(Vector3 target) { forward = (target - pos).normalized; }
    }

    public class Renderer : Behaviour
    {
        public Color color = Color.white;
        public int sortingOrder;
    }

    public class SpriteRenderer : Renderer { }

    public class Animator : Behaviour
    {
        public float speed = 1f;
    }

    public class AudioSource : Behaviour
    {
        public float time;
        // 音の代わりに名前を表示する
        public void Play() { Console.WriteLine("sound " + gameObject.name); }
    }

    public class Camera : Behaviour
    {
        /// <summary>
        /// Unlike Unity, there is no MainCamera tag and no enabled check: this returns the first
        /// Camera on an active object in object-list order.
        /// </summary>
        public static Camera main => FindObjectsOfType<Camera>().FirstOrDefault();
    }

    /// <summary>
    /// Unity プレイヤーのフレームループ。ホストがフレームを進める
    /// </summary>
    public static class PlayerLoop
    {
        internal static List<GameObject> objects = new List<GameObject>();
        static Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
        static float fixedTime;
        static bool building;

        /// <summary>
        /// Unlike Unity, there is no cap on the number of fixed steps per frame and no LateUpdate.
        /// Start runs before the fixed steps of the first frame in which an enabled behaviour is
        /// seen active.
        /// </summary>
        public static void Frame(float dt)
        {
            Time.deltaTime = dt * Time.timeScale;
            Time.time += Time.deltaTime;
            Each(b => { if (!b.started) { b.started = true; Send(b, "Start"); } });
            for (fixedTime += Time.deltaTime; fixedTime >= Time.fixedDeltaTime - 1e-5f; fixedTime -= Time.fixedDeltaTime)
            {
                Each(b => Send(b, "FixedUpdate"));
                Physics2D.Step();
            }
            Each(b => Send(b, "Update"));
            SceneManagement.SceneManager.Load();
        }

        static void Each(Action<MonoBehaviour> message)
        {
            foreach (var g in objects.ToArray())
                foreach (var b in g.components.OfType<MonoBehaviour>().ToArray())
                    if (b.enabled && g.activeInHierarchy) message(b);
        }

        // 新しいシーンを作る。Awake と OnEnable は作り終えてから
        internal static void Build(Action builder)
        {
            foreach (var g in objects.ToArray()) g.destroyed = true;
            objects.Clear();
            building = true;
            builder();
            building = false;
            foreach (var g in objects.ToArray()) if (g.transform.parent == null) Activate(g);
        }

        // 有効になったオブジェクトと子に Awake と OnEnable
        internal static void Activate(GameObject g)
        {
            if (building || !g.activeInHierarchy) return;
            foreach (var b in g.components.OfType<Behaviour>().ToArray())
            {
                if (!b.awoken) { b.awoken = true; Send(b, "Awake"); }
                if (b.enabled) Send(b, "OnEnable");
            }
            foreach (var c in g.transform.children.ToArray()) Activate(c.gameObject);
        }

        // private のメッセージメソッドを名前で呼ぶ
        internal static void Send(Component c, string message, object arg = null)
        {
            if (c.gameObject.destroyed) return;
            var key = (c.GetType(), message);
            if (!methods.TryGetValue(key, out MethodInfo m))
                methods[key] = m = c.GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            m?.Invoke(c, m.GetParameters().Length == 0 ? null : new[] { arg });
        }

        internal static void SendAll(GameObject g, string message, object arg)
        {
            foreach (var b in g.components.OfType<MonoBehaviour>().ToArray()) Send(b, message, arg);
        }
    }
}
