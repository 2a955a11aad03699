// ゲームのジョブのテスト。ホストが組み立てたシーンを、ホストのコマンドで動かす
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

/// <summary>
/// Host, Time and Random are all static, so every test starts by sending console output to its own
/// writer, setting timeScale back to 1 and setting the held move input to 0. Without the reset, a
/// test that paused the game would leave timeScale at 0 and stop every later test's frames.
/// </summary>
public class GameTests
{
    /// <summary>
    /// This captures every line that Host and the engine print, such as "scene …", "sound …",
    /// "panel …" and "not a command …", and the tests assert on these lines.
    /// </summary>
    readonly StringWriter output = new StringWriter();

    public GameTests()
    {
        Console.SetOut(output);
        Time.timeScale = 1f;
        Host.Do("move 0");
    }

    static NPC Npc => Host.gameplay.NPC;
    static Avatar Player => Host.gameplay.avatar;
    static T[] All<T>() => UnityEngine.Object.FindObjectsOfType<T>();
    /// <summary>
    /// The second argument is a regular expression rather than plain text, so "sound
    /// (hit|hurt|death)" counts all three kinds of line together.
    /// </summary>
    static int Count(string text, string line) => Regex.Matches(text, line).Count;

    /// <summary>
    /// Random is seeded before the scene is built, so the generated level and the rockets repeat
    /// from run to run; seed 2 is the layout the rocket tests use.
    /// </summary>
    static void Load(string scene, int seed = 1)
    {
        UnityEngine.Random.InitState(seed);
        Host.Start(scene);
    }

    // コマンドを実行して、表示された行を返す
    string Run(params string[] commands)
    {
        // The buffer is cleared first, so the returned text holds only what these commands
        // printed.
        output.GetStringBuilder().Clear();
        foreach (string command in commands) Host.Do(command);
        return output.ToString();
    }

    // 条件を満たすまで 1 フレームずつ進める
    string Until(Func<bool> done, float seconds = 60f)
    {
        output.GetStringBuilder().Clear();
        // "wait 0.0167" is exactly one frame, because 0.0167 × 60 = 1.002 rounds to 1. The check
        // runs before each frame, so no frame passes if done is already true. The loop stops
        // silently after seconds × 60 frames (60 for 1f), so callers must assert the outcome
        // themselves.
        for (int i = 0; i < seconds * 60f && !done(); i++) Host.Do("wait 0.0167");
        return output.ToString();
    }

    [Fact]
    public void SplashFadesToTitle()
    {
        Load("splash");
        // Still on the splash after 174 frames but on the title by 186, so the scene switch falls
        // between those frames.
        Run("wait 2.9");
        Assert.Equal("splash", Host.scene);
        Assert.Contains("scene title", Run("wait 0.2"));
    }

    [Fact]
    public void TitleStartFadesToLevelSelect()
    {
        Load("title");
        // Pressing start keeps the title for 24 frames and reaches level select by 36.
        Run("press start", "wait 0.4");
        Assert.Equal("title", Host.scene);
        Assert.Contains("scene level_select", Run("wait 0.2"));
    }

    [Fact]
    public void LevelSelectPlaysOrGoesBack()
    {
        Load("level_select");
        Assert.Contains("scene gameplay", Run("press play", "wait 0.6"));
        Load("level_select");
        Assert.Contains("scene title", Run("press back", "wait 0.6"));
    }

    [Fact]
    public void LevelHasPlatformGroupsWithLaunchersAndEnemies()
    {
        // Clones made by Instantiate keep the template's name and go to the end of the object
        // list. The inactive templates are skipped, so plats and gens come back in the order they
        // were generated.
        Load("gameplay");
        Plat[] plats = All<Plat>();
        for (int i = 1; i < plats.Length; i++)
        {
            float gap = plats[i].transform.position.x - plats[i - 1].endpoint.position.x;
            Assert.True(gap == 0f || (gap > 0.999f && gap < 2.001f), "gap " + gap);
            // グループの最後の足場だけにジャンプ装置、力はすき間 * 40
            Assert.Equal(gap > 0f, plats[i - 1].launcher.gameObject.activeSelf);
            // For example, a gap of 1.5 between two groups needs a launcher amount of 60 on the
            // last plat before it.
            if (gap > 0f) Assert.Equal(gap * 40f, plats[i - 1].launcher.amount, 0.01f);
        }
        Assert.True(plats.Last().launcher.gameObject.activeSelf);
        // The last launcher must throw far enough to reach x = 128, where the 32-wide floor
        // centred at 144 begins.
        Assert.True(plats.Last().endpoint.position.x + plats.Last().launcher.amount / 40f >= 128f);

        Gen[] gens = All<Gen>();
        Assert.All(gens, g => Assert.True(g.transform.position.x >= 8f && g.transform.position.y == 2.2f));
        Assert.True(gens.Max(g => g.transform.position.x) < 128f);
        // Two enemies less than one unit apart must come from different templates, "far" and
        // "near".
        for (int i = 1; i < gens.Length; i++)
            if (gens[i].transform.position.x - gens[i - 1].transform.position.x < 1.001f)
                Assert.NotEqual(gens[i - 1].gameObject.name, gens[i].gameObject.name);
    }

    [Fact]
    public void NpcRunsIsLaunchedAndComesBackAfterFalling()
    {
        Load("gameplay");
        Run("wait 1");
        // 平らな足場では決めた速さで右へ走る
        Assert.Equal(Npc.velocity.x, Npc.body.velocity.x, 3);
        Assert.Contains("sound launch", Run("wait 11"));
        Assert.True(Npc.transform.position.x > 15f);

        // After the NPC is dropped below -3, it must come back within one second at the camera's x
        // and above the platforms.
        Npc.transform.position = new Vector3(Npc.transform.position.x, -3.1f, 0f);
        float cameraX = Camera.main.transform.position.x;
        Until(() => Npc.transform.position.y > -3f, 1f);
        Assert.Equal(cameraX, Npc.transform.position.x, 3);
        Assert.True(Npc.transform.position.y > 1.9f);
    }

    [Fact]
    public void PlayerMovesFallsAndTakesRockets()
    {
        Load("gameplay");
        Run("wait 2");
        Assert.Equal(Player.velocity.x, Player.body.velocity.x, 3);
        float lead = Player.transform.position.x - Npc.transform.position.x;
        // Half a second of moving left must cut the lead over the NPC by more than 0.5; moving
        // right afterwards must win it back.
        Run("move -1", "wait 0.5");
        Assert.True(Player.transform.position.x - Npc.transform.position.x < lead - 0.5f);
        Run("move 1", "wait 0.5", "move 0");
        Assert.True(Player.transform.position.x - Npc.transform.position.x > lead);

        // 落ちたら NPC の横に戻り、着地まで点滅
        Player.transform.position = new Vector3(Player.transform.position.x, -3.1f, 0f);
        Assert.Contains("sound fall", Until(() => Player.transform.position.y > -3f, 1f));
        Assert.Equal(Npc.transform.position.x - 1f, Player.transform.position.x, 1);
        bool blinked = false;
        // The |= keeps blinked true once any frame has shown the renderer switched off. The wait
        // ends once the player stands on a plat, and by then the renderer must be on again.
        Until(() => (blinked |= !Player.render.enabled) && Player.CurrentPlat() != null, 3f);
        Assert.True(blinked && Player.render.enabled);

        // 当たったロケットは消える
        int before = All<Bullet>().Length;
        string heard = Run("wait 10");
        Assert.Contains("sound hit", heard);
        // Both rocket1 and rocket2 match "sound rocket". This equation expects each fired rocket
        // to add one Bullet and each hit, hurt or death sound to remove one.
        Assert.Equal(before + Count(heard, "sound rocket") - Count(heard, "sound (hit|hurt|death)"), All<Bullet>().Length);
    }

    [Fact]
    public void RocketsHurtTheNpcUntilGameOver()
    {
        Load("gameplay", 2);
        string heard = Run("move -0.2", "wait 20");
        Assert.Contains("sound rocket", heard);
        Assert.Contains("sound hurt", heard);
        Assert.InRange(Npc.HP, 1, 99);
        // The gauge width follows HP out of 100, so HP 60 would give a scale of 0.6.
        Assert.Equal(Npc.HP / 100f, Host.gameplay.lifeGauge.localScale.x, 3);

        // 被弾で HP は 0 より下にならず、倒れる
        foreach (Bullet b in All<Bullet>().Concat(All<Gen>().Select(g => g.bullet))) b.damage = 5;
        Npc.HP = 3;
        Assert.Contains("sound death", Until(() => Npc.dying.activeSelf));
        Assert.Equal(0, Npc.HP);
        float x = Player.transform.position.x;
        Assert.All(All<Gen>(), g => Assert.False(g.enabled));
        // The game-over panel must not show by 1.9 s after death but must show by 2.1 s. During
        // that time no rocket is fired and the player does not move.
        Run("wait 1.9");
        Assert.False(Host.gameplay.over.activeSelf);
        heard = Run("wait 0.2");
        Assert.Contains("panel over", heard);
        Assert.DoesNotContain("sound rocket", heard);
        Assert.Equal(x, Player.transform.position.x);
    }

    [Fact]
    public void PillIsKnockedDownAndHealsTheNpc()
    {
        Load("gameplay");
        Pill pill = All<Pill>()[0];
        // Assigning HP does not raise OnDamage, so the gauge is refreshed by hand to match 50.
        Npc.HP = 50;
        Host.gameplay.RefreshLifeGauge();
        Run("move 1");
        Until(() => Player.transform.position.x > pill.transform.position.x - 1.2f);
        Run("move 0", "jump");
        // The jump knocks the pill loose: its body stops being kinematic and its bouncer is
        // switched off until the pill settles at a height of at least 1.45.
        Until(() => !pill.body.isKinematic, 1f);
        Assert.False(pill.bouncer.enabled);
        Until(() => pill.body.isKinematic, 2f);
        Assert.True(pill.bouncer.enabled && pill.transform.position.y >= 1.45f);
        // 切り離しは一度だけ
        Player.transform.position = pill.transform.position;
        Run("wait 0.05");
        Assert.True(pill.bouncer.enabled);

        // The pill must heal the NPC to 100 and refresh the gauge to full through OnCured.
        Assert.Contains("sound heal", Until(() => !pill.gameObject.activeInHierarchy, 5f));
        Assert.Equal(100, Npc.HP);
        Assert.Equal(1f, Host.gameplay.lifeGauge.localScale.x);
    }

    [Fact]
    public void FloatingPlatIsSolidOnlyWhileThePlayerFallsOrStandsOnIt()
    {
        Load("gameplay");
        FloatingPlat floating = All<FloatingPlat>()[0];
        Until(() => Player.transform.position.x > floating.transform.position.x - 2.5f);
        // The box stays off while the player approaches and while they rise from the jump. It
        // turns on only once vertical velocity goes negative, and it stays on while the player
        // stands there.
        Assert.False(floating.box.enabled);
        Run("jump");
        Assert.False(floating.box.enabled);
        Until(() => Player.body.velocity.y < 0f, 1f);
        Assert.True(floating.box.enabled);
        Until(() => Player.CurrentPlat() != null, 1f);
        Assert.Equal(floating.gameObject, Player.CurrentPlat());
        Run("wait 0.3");
        Assert.True(floating.box.enabled && Player.CurrentPlat() == floating.gameObject);
    }

    [Fact]
    public void CameraFollowsThePlayerAboveItsFloor()
    {
        Load("gameplay");
        Run("wait 5");
        Transform camera = Camera.main.transform;
        Assert.Equal(Player.transform.position.x, camera.position.x);
        Assert.Equal(Player.transform.position.y + 1f, camera.position.y, 3);
        // Player y of -2.9 plus the 1 offset would give -1.9, but the camera stops at its floor of
        // -1.3.
        Player.transform.position = new Vector3(Player.transform.position.x, -2.9f, 0f);
        Run("wait 0.0167");
        Assert.Equal(-1.3f, camera.position.y);
    }

    [Fact]
    public void NpcPastTheEndWins()
    {
        Load("gameplay");
        // x > 145 is past the end of the 128–160 floor. The win must play the warp sound, show the
        // idle pose and the heart, and switch off player input.
        string heard = Run("move 1") + Until(() => Npc.transform.position.x > 145f, 100f);
        Assert.Contains("sound warp", heard);
        Assert.True(Npc.idle.activeSelf && Host.gameplay.heart.activeSelf);
        Assert.False(Player.input.enabled);
        Run("wait 1.9");
        Assert.False(Host.gameplay.win.activeSelf);
        Assert.Contains("panel win", Run("wait 0.2"));
    }

    [Fact]
    public void PauseAndPanelButtons()
    {
        Load("gameplay");
        Run("wait 3", "press pause");
        Vector3 position = Npc.transform.position;
        Run("wait 1");
        // A timeScale of 0 makes each frame's deltaTime 0, so the NPC must not move while paused.
        Assert.Equal(0f, Time.timeScale);
        Assert.Equal(position, Npc.transform.position);
        Run("press pause", "wait 1");
        Assert.True(Npc.transform.position.x > position.x);

        // Putting the NPC at 146 wins as in the test above, and after 2.1 s the win panel's replay
        // and back buttons can be pressed.
        Npc.transform.position = new Vector3(146f, 1f, 0f);
        Run("wait 2.1");
        Assert.Contains("scene gameplay", Run("press replay", "wait 0.6"));
        Npc.transform.position = new Vector3(146f, 1f, 0f);
        Run("wait 2.1");
        Assert.Contains("scene level_select", Run("press back", "wait 0.6"));
    }

    [Fact]
    public void SoundsPlayByIndex()
    {
        Load("gameplay");
        Run("wait 0.1");
        output.GetStringBuilder().Clear();
        // Index i must play the i-th AudioSource in the order Host gave the channels.
        for (int i = 0; i < 11; i++) Audio.instance.PlayAt(i);
        Assert.Equal("hurt1 hurt2 hit launch death rocket1 rocket2 heal jump warp fall".Split(), output.ToString().Replace("sound ", "").Split(Environment.NewLine, StringSplitOptions.RemoveEmptyEntries));
    }

    [Fact]
    public void NoiseFlipsInThreePhases()
    {
        Load("title");
        Transform logo = All<Noise>()[0].transform;
        var scales = new System.Collections.Generic.List<(float, float)>();
        for (int i = 0; i < 12; i++)
        {
            Run("wait 0.0167");
            scales.Add((logo.localScale.x, logo.localScale.y));
        }
        // Over 12 frames the logo scale takes only these three values, first seen in this order,
        // and the flipped-y phase lasts four frames.
        Assert.Equal(new[] { (1f, 1f), (1f, -1f), (-1f, 1f) }, scales.Distinct());
        Assert.Equal(4, scales.Count(s => s == (1f, -1f)));
    }

    [Fact]
    public void JumpOnlyFromTheGround()
    {
        Load("gameplay");
        Run("wait 2");
        Assert.Contains("sound jump", Run("jump", "wait 0.2"));
        // A second jump straight after the first starts in mid-air and must not play the jump
        // sound.
        Assert.DoesNotContain("sound jump", Run("jump"));
    }

    [Fact]
    public void PlayerIsKeptWithinThreeOfTheNpc()
    {
        Load("gameplay");
        Run("move 1");
        float most = 0f;
        // The condition can never be true, because a maximum of absolute values is never below 0.
        // The loop therefore runs the full 600 frames and records the largest distance between the
        // player and the NPC.
        Until(() => (most = Math.Max(most, Math.Abs(Player.transform.position.x - Npc.transform.position.x))) < 0f, 10f);
        Assert.InRange(most, 2.9f, 3.2f);
    }

    [Fact]
    public void ADyingNpcIsNotHurt()
    {
        Load("gameplay", 2);
        Run("move -0.2", "wait 20");
        // The dying pose is switched on by hand, and the NPC must then take no hurt from the 5 s
        // that follow.
        Npc.dying.SetActive(true);
        int hp = Npc.HP;
        Player.transform.position = Npc.transform.position + Vector3.left;
        string heard = Run("move -0.857", "wait 5");
        Assert.DoesNotContain("sound hurt", heard);
        Assert.Equal(hp, Npc.HP);
    }

    [Fact]
    public void CommandsAndButtonsThatDoNotApplyChangeNothing()
    {
        Load("title");
        // "move 2" is outside -1..1. "wait" with no number gives NaN, which fails the >= 0 guard.
        // Title has no play button, so the press prints that no such button is on screen.
        string said = Run("fly", "move 2", "wait", "press play", "wait 1");
        Assert.Contains("not a command: fly", said);
        Assert.Contains("not a command: move 2", said);
        Assert.Contains("not a command: wait", said);
        Assert.Contains("no button play on screen", said);
        Assert.Equal("title", Host.scene);
        Load("gameplay");
        Gameplay game = Host.gameplay;
        // Replay sits on the inactive win and over panels, so it cannot be pressed, and the same
        // Gameplay instance remains.
        Assert.Contains("no button replay on screen", Run("press replay", "wait 1"));
        Assert.Same(game, Host.gameplay);
    }
}
