// Unity エンジンの代わり（スタンドイン）。Unity のコードではなく、スクリプトとホストが呼ぶ分だけを書いたもの。
using System;
using System.Collections.Generic;

namespace UnityEngine.UI
{
    public class Image : Behaviour
    {
        public Color color = Color.white;
    }
}

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public class UnityEvent
    {
        event UnityAction listeners;
        public void AddListener(UnityAction call) { listeners += call; }
        public void Invoke() { listeners?.Invoke(); }
    }
}

namespace UnityEngine.InputSystem
{
    // 値はホストが入れる
    public class PlayerInput : Behaviour
    {
        public InputActionAsset actions = new InputActionAsset();
    }

    public class InputActionAsset
    {
        readonly Dictionary<string, InputAction> actions = new Dictionary<string, InputAction>();
        /// <summary>
        /// An unknown action name creates and stores an empty action in this stub, unlike the Input
        /// System, which throws KeyNotFoundException.
        /// </summary>
        public InputAction this[string name] => actions.TryGetValue(name, out var a) ? a : actions[name] = new InputAction();
    }

    public class InputAction
    {
        public object value;
        /// <summary>
        /// A stored value of another type gives default in this stub, where the Input System
        /// throws.
        /// </summary>
        public T ReadValue<T>() where T : struct => value is T v ? v : default;
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        static readonly Dictionary<string, Action> builders = new Dictionary<string, Action>();
        static string next;

        // ホストがシーンごとに組み立てる処理を登録
        public static void Register(string name, Action builder) { builders[name] = builder; }

        // フレームの終わりに読み込む。同じフレームでは最初の要求
        public static void LoadScene(string name) { next = next ?? name; }

        internal static void Load()
        {
            if (next == null) return;
            Action builder = builders[next];
            next = null;
            PlayerLoop.Build(builder);
        }
    }
}
