// Unity プレイヤーの代わり（スタンドイン）。Unity のコードではない。
// シーンのオブジェクトをコードで組み立て（絵はなし）、標準入力のコマンドでフレームループを回す。
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.InputSystem;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public static class Host
{
    public static string scene;
    public static Gameplay gameplay;
    static PlayerInput input;
    static float move, jump;
    static readonly List<(GameObject button, UnityAction click)> buttons = new List<(GameObject, UnityAction)>();
    static readonly List<GameObject> shown = new List<GameObject>();

    public static void Main(string[] args)
    {
        if (args.Length > 0) UnityEngine.Random.InitState(int.Parse(args[0]));
        Start("splash");
        for (string line; (line = Console.ReadLine()) != null;) Do(line);
    }

    public static void Start(string first)
    {
        Scene("splash", () =>
        {
            Add<Camera>("camera");
            var splash = Add<Splash>("splash");
            splash.veil = MakeVeil(true, splash.GotoTitle);
        });
        Scene("title", () =>
        {
            Add<Camera>("camera");
            var title = Add<Title>("title");
            title.veil = MakeVeil(false, title.StartGame);
            Button("start", title.FadeOut);
            Add<Noise>("logo");
        });
        Scene("level_select", () =>
        {
            Add<Camera>("camera");
            var select = Add<LevelSelect>("levelSelect");
            select.veil = MakeVeil(false, select.GoNext);
            Button("play", select.FadeToGame);
            Button("back", select.FadeToTitle);
        });
        Scene("gameplay", BuildGameplay);
        SceneManager.LoadScene(first);
        PlayerLoop.Frame(0f);
    }

    public static void Do(string line)
    {
        string[] word = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        float value = word.Length == 2 && float.TryParse(word[1], NumberStyles.Float, CultureInfo.InvariantCulture, out float v) ? v : float.NaN;
        switch (word.FirstOrDefault())
        {
            case "wait" when value >= 0f: Wait(value); break;
            case "move" when Math.Abs(value) <= 1f: move = value; break;
            // A jump holds the Jump action at 1 for 0.1 s, which rounds to six frames, and then
            // releases it, so one command acts as a short tap.
            case "jump" when word.Length == 1: jump = 1f; Wait(0.1f); jump = 0f; break;
            case "press" when word.Length == 2: Press(word[1]); break;
            case "show" when word.Length == 1: Show(); break;
            default: Console.WriteLine("not a command: " + line); break;
        }
    }

    // 1/60 秒のフレームで進める
    static void Wait(float seconds)
    {
        // Unlike a running Unity player, every frame here lasts exactly 1/60 s, and the frame
        // count is seconds × 60 rounded, so "wait 2.9" is 174 frames. Move and Jump are written
        // into the PlayerInput actions before each frame instead of coming from a device.
        for (int i = 0; i < Math.Round(seconds * 60f); i++)
        {
            if (input != null)
            {
                input.actions["Move"].value = new Vector2(move, 0f);
                input.actions["Jump"].value = jump;
            }
            PlayerLoop.Frame(1f / 60f);
            foreach (var panel in Panels().Where(p => p.activeSelf && !shown.Contains(p)))
            {
                shown.Add(panel);
                Console.WriteLine("panel " + panel.name);
            }
        }
    }

    static void Press(string name)
    {
        // A press calls the registered action directly, without pointer events or an event system.
        // The first button of that name whose object is active in the hierarchy receives it.
        foreach (var (button, click) in buttons)
            if (button.name == name && button.activeInHierarchy)
            {
                click();
                return;
            }
        Console.WriteLine("no button " + name + " on screen");
    }

    static void Show()
    {
        string line = $"{scene} time {Time.time:0.00}";
        if (gameplay != null)
            line += $" npc {gameplay.NPC.transform.position} hp {gameplay.NPC.HP} gauge {gameplay.lifeGauge.localScale.x:0.00}" +
                $" player {gameplay.avatar.transform.position} panels [{string.Join(" ", Panels().Where(p => p.activeSelf).Select(p => p.name))}]";
        Console.WriteLine(line + $" timeScale {Time.timeScale}");
    }

    static IEnumerable<GameObject> Panels() => gameplay == null ? new GameObject[0] : new[] { gameplay.heart, gameplay.win, gameplay.over };

    /// <summary>
    /// Scenes are built by code when loaded, not read from scene assets, and the host's per-scene
    /// state is cleared first.
    /// </summary>
    static void Scene(string name, Action build) => SceneManager.Register(name, () =>
    {
        Console.WriteLine("scene " + name);
        scene = name;
        gameplay = null;
        input = null;
        buttons.Clear();
        shown.Clear();
        build();
    });

    static void BuildGameplay()
    {
        var player = Make("player", null, 0f, 1.5f);
        var cam = Add<Cam>("camera", null, 0f, 2.5f);
        cam.gameObject.AddComponent<Camera>();
        cam.target = player.transform;

        // SE の順番は Audio.PlayAt の番号
        var audio = Add<Audio>("audio");
        audio.channels = new[] { "hurt1", "hurt2", "hit", "launch", "death", "rocket1", "rocket2", "heal", "jump", "warp", "fall" }
            .Select(n => Add<AudioSource>(n, audio.transform)).ToArray();

        var npc = Add<NPC>("npc", null, 1f, 2f);
        npc.velocity = new Vector2(2f, 0f);
        npc.body = npc.gameObject.AddComponent<Rigidbody2D>();
        Box(npc.gameObject, 1f, 1.5f);
        npc.render = npc.gameObject.AddComponent<SpriteRenderer>();
        npc.running = Make("running", npc.transform);
        npc.jumping = Make("jumping", npc.transform, active: false);
        npc.dying = Make("dying", npc.transform, active: false);
        npc.idle = Make("idle", npc.transform, active: false);

        var avatar = player.AddComponent<Avatar>();
        avatar.body = player.AddComponent<Rigidbody2D>();
        Box(player, 0.5f, 1f);
        input = avatar.input = player.AddComponent<PlayerInput>();
        avatar.render = player.AddComponent<SpriteRenderer>();
        avatar.running = Make("running", player.transform);
        avatar.jumping = Make("jumping", player.transform, active: false);
        avatar.jumpAnimator = avatar.jumping.AddComponent<Animator>();
        avatar.NPC = npc;

        // 足場の型: 長さ 2、右端にジャンプ装置
        var level = Add<LevelGen>("levelGen");
        var plat = Add<Plat>("plat");
        plat.inner = Make("inner", plat.transform, 1f, -0.25f);
        plat.inner.AddComponent<SpriteRenderer>();
        Box(plat.inner, 2f, 0.5f);
        plat.endpoint = Make("endpoint", plat.transform, 2f, 0f).transform;
        plat.launcher = Add<Launcher>("launcher", plat.transform, 1.8f, 0.25f);
        Box(plat.launcher.gameObject, 0.3f, 0.5f, true);
        plat.gameObject.SetActive(false);
        level.plats = new[] { plat };
        var rockets = Make("rockets").transform;
        level.enemies = new[] { Enemy("far", player.transform, rockets), Enemy("near", player.transform, rockets) };
        Box(Make("floor", null, 144f, -1.5f), 32f, 1f);

        var pill = Add<Pill>("pill", null, 6f, 2.1f);
        pill.bouncer = pill.gameObject.AddComponent<Bouncer>();
        pill.body = pill.gameObject.AddComponent<Rigidbody2D>();
        pill.body.isKinematic = true;
        Box(pill.gameObject, 0.5f, 0.5f, true);

        var floating = Add<FloatingPlat>("floatingPlat", null, 12f, 0.9f);
        floating.box = Box(floating.gameObject, 3f, 0.2f);
        floating.avatar = avatar;

        var gp = gameplay = Add<Gameplay>("gameplay");
        gp.NPC = npc;
        gp.avatar = avatar;
        gp.heart = Make("heart", active: false);
        gp.win = Panel("win", gp);
        gp.over = Panel("over", gp);
        gp.lifeGauge = Make("lifeGauge").transform;
        gp.veil = MakeVeil(false, gp.GoNext);
        Button("pause", gp.TogglePause);
        npc.OnDamage = On(gp.RefreshLifeGauge);
        npc.OnDeath = On(gp.GameOver);
        pill.OnCured = On(gp.RefreshLifeGauge);
    }

    // 敵の型: 弾丸の型を子に持つ
    static Gen Enemy(string name, Transform player, Transform rockets)
    {
        var gen = Add<Gen>(name);
        gen.target = player;
        gen.container = rockets;
        gen.bullet = Add<Bullet>("rocket", gen.transform);
        gen.bullet.body = gen.bullet.gameObject.AddComponent<Rigidbody2D>();
        gen.bullet.body.gravityScale = 0f;
        Box(Make("hit", gen.bullet.transform), 0.3f, 0.3f, true);
        gen.bullet.gameObject.SetActive(false);
        gen.gameObject.SetActive(false);
        return gen;
    }

    static GameObject Panel(string name, Gameplay gp)
    {
        var panel = Make(name, active: false);
        Button("replay", gp.FadeAndReplay, panel.transform);
        Button("back", gp.FadeBack, panel.transform);
        return panel;
    }

    static Veil MakeVeil(bool fadingIn, UnityAction onFadeOut)
    {
        var veil = Add<Veil>("veil", active: fadingIn);
        veil.image = veil.gameObject.AddComponent<Image>();
        veil.OnFadeOut = On(onFadeOut);
        return veil;
    }

    static void Button(string name, UnityAction click, Transform parent = null) => buttons.Add((Make(name, parent), click));

    static UnityEvent On(UnityAction call)
    {
        var e = new UnityEvent();
        e.AddListener(call);
        return e;
    }

    static BoxCollider2D Box(GameObject g, float width, float height, bool trigger = false)
    {
        var box = g.AddComponent<BoxCollider2D>();
        box.size = new Vector2(width, height);
        box.isTrigger = trigger;
        return box;
    }

    static T Add<T>(string name, Transform parent = null, float x = 0f, float y = 0f, bool active = true) where T : Component, new() =>
        Make(name, parent, x, y, active).AddComponent<T>();

    static GameObject Make(string name, Transform parent = null, float x = 0f, float y = 0f, bool active = true)
    {
        var g = new GameObject(name);
        g.transform.position = new Vector3(x, y, 0f);
        g.transform.parent = parent;
        g.SetActive(active);
        return g;
    }
}
