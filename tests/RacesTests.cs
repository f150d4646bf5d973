/*
 * Plays the runner race scene and the two-lane race scene frame by frame through the test host and
 * checks what a player would see and keep. Nado and Lanes each reset the host with SceneKit.Fresh,
 * set any static state first, and then open their scene with a Build callback that wires every
 * field the scene's manager reads. Nado.Step reacts to the king's turn crossfade by calling
 * StartPull after pullDelay. Lanes.Step sends any animator that has left idle for 0.6 s back to
 * idle. All loops here end on Time.time, so they rely on each Step advancing the clock.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

// The runner race "m_nado" and the two-lane race "DoNaEmdadi", played as a user would.
public class RacesTests
{
    /// <summary>
    /// Expected endText values for a won and a lost runner race; they are compared exactly,
    /// character for character.
    /// </summary>
    const string Won = "!ﻯﺩﺮﺑ";
    const string Lost = "!ﻰﺘﺧﺎﺑ";

    /// <summary>
    /// Makes n one-second clips named name plus index, so Clips("king", 3) gives king0, king1 and
    /// king2; the pull test checks these names to see which clip charAudio received.
    /// </summary>
    static AudioClip[] Clips(string name, int n)
    {
        return Enumerable.Range(0, n).Select(i => new AudioClip(name + i, 1f)).ToArray();
    }

    /// <summary>
    /// Blank sprites that the tests compare only by reference with Assert.Same, so only their
    /// identity and order matter.
    /// </summary>
    static Sprite[] Sprites(int n)
    {
        return Enumerable.Range(0, n).Select(i => new Sprite()).ToArray();
    }

    /// <summary>
    /// Objects both scenes need before their own: a Canvas, a LevelLoader on "LoadingObject" and an
    /// api component; each Build calls this first.
    /// </summary>
    static void Common()
    {
        SceneKit.Obj("Canvas");
        SceneKit.Add<LevelLoader>("LoadingObject");
        SceneKit.Add<api>("api");
    }

    // Scene "m_nado": four runners with four skins each, the king (watcher) and the UI; Step plays his clip's pull event.
    class Nado
    {
        public norunMain m;
        public nadoKing clip;
        public Animator kingAnim;
        /// <summary>
        /// Seconds between a detected king turn and the simulated StartPull; the pull test raises
        /// it to 1000 so that it alone decides when pulls happen.
        /// </summary>
        public float pullDelay = 1f;
        /// <summary>
        /// How many turn crossfades Step has already answered; a higher count in the call log means
        /// a new turn.
        /// </summary>
        int turns;
        /// <summary>
        /// Time of the turn still waiting for its pull, or -1 when none is pending.
        /// </summary>
        float turnAt = -1f;

        /// <summary>
        /// myChar picks the player's skin: with 2, only char1's child skin2 is active. When eased
        /// is true, firstWin and secondWin stay unset, and the win test then finds firstWin written
        /// as 1 and secondWin still absent.
        /// </summary>
        public Nado(int myChar, bool eased)
        {
            // The static flags must be set after Fresh and before Open, because the scene reads
            // them on start: the power buttons' active states are asserted right after
            // construction.
            SceneKit.Fresh();
            myBacktory.myChar = myChar;
            myBacktory.isLogin = false;
            myBacktory.power1Active = myBacktory.power3Active = true;
            myBacktory.power2Active = false;
            ghasrManager.wonGame = false;
            if (!eased)
            {
                PlayerPrefs.SetInt("firstWin", 1);
                PlayerPrefs.SetInt("secondWin", 1);
            }
            SceneKit.Open("m_nado", Build);
        }

        /// <summary>
        /// Places a runner at x = 4 with four Animator children whose child index equals the skin
        /// index, which is what the tests read through GetChild(i). The race runs toward negative
        /// x, and the finish is checked as x &lt; -9.2.
        /// </summary>
        static Transform Runner(string name, float y)
        {
            GameObject r = SceneKit.Obj(name);
            r.transform.position = new Vector3(4f, y, 0f);
            for (int i = 0; i < 4; i++) SceneKit.Add<Animator>("skin" + i, r);
            return r.transform;
        }

        void Build()
        {
            Common();
            m = SceneKit.Add<norunMain>("nadoManager");
            m.char1 = Runner("char1", 0f);
            m.char2 = Runner("char2", 1f);
            m.char3 = Runner("char3", 2f);
            m.char4 = Runner("char4", 3f);
            GameObject king = SceneKit.Obj("king");
            king.transform.position = new Vector3(-11f, 9f, 0f);
            kingAnim = SceneKit.Add<Animator>("kingBody", king);
            clip = kingAnim.gameObject.AddComponent<nadoKing>();
            clip.nadoManager = m;
            m.king = king.transform;
            m.girlAnim = SceneKit.Add<Animator>("girl");
            // Per-runner speeds indexed like char1..char4. Only the player starts with the -0.3
            // creep, which equals speedWalk.
            m.speed = new[] { -0.3f, 0f, 0f, 0f };
            // The king's y for each runner, matching the runners' y values 0 to 3, so Facing turns
            // the king's y back into the index of the runner he watches.
            m.kingPos = new[] { 0f, 1f, 2f, 3f };
            // With speedRun at -0.6, a rival moves -0.3 in half a second. With speedPuniush at 1,
            // a pulled rival moves back +0.5 in the same time. The pull test checks both numbers.
            m.speedRun = -0.6f;
            m.speedWalk = -0.3f;
            m.speedPuniush = 1f;
            // Names and fields are matched by array position, so reordering one list without the
            // other wires the wrong Text.
            Text[] t = new[] { "endText", "score", "highscore", "trophy", "xp", "hudName", "prize" }.Select(x => SceneKit.Text(x)).ToArray();
            m.endText = t[0]; m.scoreText = t[1]; m.highscoretTxt = t[2]; m.trophyText = t[3]; m.xpText = t[4]; m.hudNameText = t[5]; m.prizeText = t[6];
            AudioSource[] a = new[] { "tashvigh", "start", "music", "king", "girl", "char" }.Select(x => SceneKit.Add<AudioSource>(x + "Audio")).ToArray();
            m.tashvigh = a[0]; m.start = a[1]; m.music = a[2]; m.kingAudio = a[3]; m.girlAudio = a[4]; m.charAudio = a[5];
            m.buttonPowerAnim1 = SceneKit.Add<Animator>("Power1");
            m.buttonPowerAnim2 = SceneKit.Add<Animator>("Power2");
            m.buttonPowerAnim3 = SceneKit.Add<Animator>("Power2X");
            m.avatarSprites = Sprites(4);
            m.avatarLoseSprites = Sprites(4);
            m.avatarImage1 = SceneKit.Add<Image>("avatar");
            m.avatarImageEnd = SceneKit.Add<Image>("avatarEnd");
            // Made with the third argument false; the tests later wait for cd1, endPage and
            // popup2X to become active, and expect endEffect and prizeUI active after a win.
            GameObject[] h = new[] { "endPage", "cd3", "cd2", "cd1", "cdStart", "endEffect", "prizeUI", "popup2X" }.Select(x => SceneKit.Obj(x, null, false)).ToArray();
            m.endPage = h[0]; m.cd3 = h[1]; m.cd2 = h[2]; m.cd1 = h[3]; m.cdStart = h[4]; m.endEffect = h[5]; m.prizeUI = h[6]; m.popup2X = h[7];
            m.kingClips = Clips("king", 3);
            m.girlClips = Clips("girl", 4);
            m.charAlfaraClips = Clips("alfara", 4);
            m.charMagarClips = Clips("magar", 4);
            m.charVelamClips = Clips("velam", 4);
            m.charNemikhamClips = Clips("nemikham", 4);
            m.charAyClips = Clips("ay", 4);
        }

        // One frame; a while after each turn of the king his clip calls StartPull.
        public void Step()
        {
            EngineHost.Step();
            // Each CrossFade to idel_jaroo_keshi recorded on the king's Animator counts as one
            // turn.
            int now = kingAnim.Calls.Count(c => c == "CrossFade idel_jaroo_keshi");
            if (now > turns)
            {
                turns = now;
                turnAt = Time.time;
            }
            // Fires StartPull once per pending turn and then clears it. A newer turn seen before
            // the delay ends restarts the wait, so only the latest turn gets a pull.
            if (turnAt >= 0f && Time.time >= turnAt + pullDelay)
            {
                turnAt = -1f;
                clip.StartPull();
            }
        }

        /// <summary>
        /// Checks cond before every frame and returns false once maxSeconds have passed.
        /// RunUntil(() =&gt; false, 2.1f) is simply "play 2.1 seconds".
        /// </summary>
        public bool RunUntil(Func<bool> cond, float maxSeconds = 120f)
        {
            float end = Time.time + maxSeconds;
            while (!cond())
            {
                if (Time.time > end) return false;
                Step();
            }
            return true;
        }

        /// <summary>
        /// Uses exact float equality against kingPos, so the result is -1 whenever the king's y
        /// matches none of the four values.
        /// </summary>
        public int Facing { get { return Array.IndexOf(m.kingPos, m.king.position.y); } }
        public float X { get { return m.char1.position.x; } }
    }

    [Fact]
    public void ARunnerRaceTappedPastTheLineIsWonAndPays()
    {
        Nado n = new Nado(2, true);
        PlayerPrefs.SetInt("coins", 250);
        PlayerPrefs.SetInt("xp", 5);
        // Only skin 2 of the player is shown, and the three rivals take the remaining skins 0, 1
        // and 3 in order.
        Assert.Equal(new[] { false, false, true, false }, Enumerable.Range(0, 4).Select(i => n.m.char1.GetChild(i).gameObject.activeSelf));
        Assert.Equal(new[] { 0, 1, 3 }, new[] { n.m.rndChar2, n.m.rndChar3, n.m.rndChar4 });
        Assert.Same(n.m.avatarSprites[2], n.m.avatarImage1.sprite);
        Assert.Equal("0", n.m.highscoretTxt.text);
        Assert.True(n.m.buttonPowerAnim1.gameObject.activeSelf);
        Assert.False(n.m.buttonPowerAnim2.gameObject.activeSelf);
        Assert.True(n.m.buttonPowerAnim3.gameObject.activeSelf);

        // Taps before the countdown's end do nothing.
        n.m.RunButton();
        Assert.Equal(4f, n.X);
        Assert.True(n.RunUntil(() => n.m.cd1.activeSelf, 5f));
        Assert.True(n.RunUntil(() => n.m.char1Anim.CurrentState == "run", 5f));
        // The countdown takes about four seconds, from the start until char1Anim enters "run".
        Assert.InRange(Time.time, 3.9f, 4.3f);

        // Ten presses a second: hold while the king faces the player, else run.
        int frame = 0;
        Assert.True(n.RunUntil(() =>
        {
            // Only every sixth frame acts. Ten presses a second follows when each Step is one
            // sixtieth of a second; the other frames just check for the end page.
            if (++frame % 6 != 0) return n.m.endPage.activeSelf;
            if (n.Facing == 0) n.m.Hold();
            else { n.m.Release(); n.m.RunButton(); }
            return n.m.endPage.activeSelf;
        }, 30f));

        Assert.True(n.X < -9.2f);
        Assert.True(new[] { n.m.char2, n.m.char3, n.m.char4 }.All(c => c.position.x > -9.2f));
        // The trophy gain follows the score by integer division: a score of "350" gives 12 - 3 =
        // 9.
        int plus = 12 - int.Parse(n.m.scoreText.text) / 100;
        Assert.Equal(Won, n.m.endText.text);
        Assert.Equal("+" + plus, n.m.trophyText.text);
        Assert.Equal("+1000", n.m.prizeText.text);
        // 250 coins set before the race plus the 1000 prize; xp goes from 5 to 15.
        Assert.Equal(1250, PlayerPrefs.GetInt("coins"));
        Assert.Equal(15, PlayerPrefs.GetInt("xp"));
        Assert.Equal(plus, PlayerPrefs.GetInt("trophy"));
        Assert.Equal(1, PlayerPrefs.GetInt("firstWin"));
        Assert.False(PlayerPrefs.HasKey("secondWin"));
        Assert.True(ghasrManager.wonGame);
        Assert.True(n.m.endEffect.activeSelf && n.m.prizeUI.activeSelf);
        Assert.Contains("Log: SubmitScore", EngineHost.Logs);
        Assert.False(n.m.popup2X.activeSelf);
        // After the win the king's Animator receives no further calls, and popup2X appears within
        // 2.1 seconds.
        int pulls = n.kingAnim.Calls.Count;
        n.RunUntil(() => false, 2.1f);
        Assert.True(n.m.popup2X.activeSelf);
        Assert.Equal(pulls, n.kingAnim.Calls.Count);
    }

    [Fact]
    public void ARunnerRaceWithoutTapsIsLostAndPaysNothing()
    {
        Nado n = new Nado(0, false);
        PlayerPrefs.SetInt("coins", 250);
        // A fixed seed makes the rivals' pace repeatable, so one of them crosses -9.2 within
        // RunUntil's default 120 seconds.
        UnityEngine.Random.InitState(3);
        Assert.True(n.RunUntil(() => n.m.endPage.activeSelf));

        Transform[] all = { n.m.char1, n.m.char2, n.m.char3, n.m.char4 };
        Assert.Contains(all.Skip(1), c => c.position.x < -9.2f);
        // The lower bound means the idle player never crossed the finish; the upper bound of 6.6
        // lets pulls drag the player back past the start at x = 4.
        Assert.InRange(n.X, -9.2f, 6.6f);
        Assert.Equal(Lost, n.m.endText.text);
        Assert.Equal("0", n.m.trophyText.text);
        Assert.Equal("0", n.m.prizeText.text);
        // The loss picture is avatarLoseSprites at the player's skin index, here 0.
        Assert.Same(n.m.avatarLoseSprites[0], n.m.avatarImageEnd.sprite);
        Assert.Equal(250, PlayerPrefs.GetInt("coins"));
        Assert.Equal(0, PlayerPrefs.GetInt("xp"));
        Assert.Equal(0, PlayerPrefs.GetInt("trophy"));
        Assert.False(ghasrManager.wonGame);
        Assert.DoesNotContain("Log: SubmitScore", EngineHost.Logs);

        // The race stops: nobody moves on and no popup comes.
        float[] xs = all.Select(c => c.position.x).ToArray();
        n.RunUntil(() => false, 3f);
        Assert.Equal(xs, all.Select(c => c.position.x).ToArray());
        Assert.False(n.m.popup2X.activeSelf);
    }

    [Fact]
    public void APullDragsARunnerBackUnlessThePlayerHolds()
    {
        Nado n = new Nado(1, false);
        // A huge delay keeps Step from pulling on its own; this test calls StartPull by hand.
        n.pullDelay = 1000f;
        Assert.True(n.RunUntil(() => n.Facing == 0));
        // Release first so the pull lands on a player who is not holding.
        n.m.Release();
        n.clip.StartPull();
        Assert.Equal("keshide_shodan3", n.m.char1Anim.CurrentState);
        // The player's cry is index 1 of one of three clip arrays.
        Assert.Contains(n.m.charAudio.clip.name, new[] { "nemikham1", "magar1", "velam1" });

        // Not holding: the pull (2/s) beats the creep (0.3/s).
        float x = n.X;
        n.RunUntil(() => false, 0.5f);
        // Pulled at +2 per second while creeping at -0.3 per second: 0.5 × (2 - 0.3) = 0.85.
        Assert.InRange(n.X - x, 0.8f, 0.9f);

        // Holding: no drift, no pull; a tap while faced costs a step.
        n.m.Hold();
        x = n.X;
        n.RunUntil(() => false, 0.5f);
        // Compared to three decimals; holding stops both the creep and the pull.
        Assert.Equal(x, n.X, 3);
        n.m.RunButton();
        // A tap while the king faces the player moves back 0.1 instead of forward.
        Assert.Equal(x + 0.1f, n.X, 3);

        // A rival runs on until the pull comes, then is dragged back at speedPuniush.
        Assert.True(n.RunUntil(() => n.Facing > 0));
        // Facing 1 to 3 maps to char2..char4, hence the -1.
        Transform rival = new[] { n.m.char2, n.m.char3, n.m.char4 }[n.Facing - 1];
        float before = rival.position.x;
        n.RunUntil(() => false, 0.5f);
        // Before the pull the rival runs at speedRun: -0.6 × 0.5 = -0.3.
        Assert.InRange(rival.position.x - before, -0.32f, -0.28f);
        n.clip.StartPull();
        Assert.Equal("keshide_shodan3", new[] { n.m.char2Anim, n.m.char3Anim, n.m.char4Anim }[n.Facing - 1].CurrentState);
        before = rival.position.x;
        n.RunUntil(() => false, 0.5f);
        // After the pull it goes back at speedPuniush: 1 × 0.5 = 0.5.
        Assert.InRange(rival.position.x - before, 0.45f, 0.55f);
    }

    // Scene "DoNaEmdadi": the player, the bot and the king's daughter in their lanes, the scrollers and the prefabs;
    // Step plays the clips: a jump, crouch or damage clip goes back to idle, the ready text's clip ends.
    class Lanes
    {
        public NaEmdadiController c;
        public NaEmdadi_player player;
        public NaEmdadi_bot bot;
        public Animator ready, playerAnim, botAnim, daughterAnim;
        /// <summary>
        /// The time each animator left idle; Step uses it to return that animator to idle after 0.6
        /// s.
        /// </summary>
        public Dictionary<Animator, float> entered = new Dictionary<Animator, float>();
        public GameObject[] obstacles;
        /// <summary>
        /// Counts Build calls, so the restart test can see that the scene was built a second time.
        /// </summary>
        public int builds;

        public Lanes(float gameTime)
        {
            SceneKit.Fresh();
            // Seeded before the scene opens, so obstacle and scenery spawns repeat from run to
            // run.
            UnityEngine.Random.InitState(11);
            SceneKit.Open("DoNaEmdadi", () => Build(gameTime));
        }

        /// <summary>
        /// Each trigger maps to a state of the same name, so CurrentState shows the last move, and
        /// the body starts in "idle".
        /// </summary>
        static Animator Body(GameObject racer)
        {
            Animator a = SceneKit.Add<Animator>("body", racer);
            foreach (string t in new[] { "jump", "crouch", "damage" }) a.TriggerStates[t] = t;
            a.Play("idle");
            return a;
        }

        /// <summary>
        /// Puts the racer one unit right of its spawn point at z = -5, with a 0.6 by 1.2 box and a
        /// "flower" child that has its own Animator, so flower triggers can be checked.
        /// </summary>
        static GameObject Racer(string name, float y, float spawnX, out Animator body, out Transform spawn, out SpriteRenderer flower)
        {
            GameObject r = SceneKit.Obj(name);
            body = Body(r);
            r.transform.position = new Vector3(spawnX + 1f, y, -5f);
            r.AddComponent<BoxCollider2D>().size = new Vector2(0.6f, 1.2f);
            spawn = SceneKit.Obj(name + "Spawn").transform;
            spawn.position = new Vector3(spawnX, y, 0f);
            flower = SceneKit.Add<SpriteRenderer>("flower", r);
            flower.gameObject.AddComponent<Animator>();
            return r;
        }

        static GameObject Scroller(string name, SpriteScroller.ObjectType type)
        {
            GameObject g = EngineHost.NewPrefab(name, typeof(SpriteRenderer), typeof(SpriteScroller));
            g.GetComponent<SpriteScroller>().objectType = type;
            return g;
        }

        /// <summary>
        /// Tag, layer 8 and a trigger collider; the bot and the daughter use hitLayer 1 &lt;&lt; 8,
        /// the mask of that layer. The prefab's name decides the move it draws: O1 draws a crouch,
        /// O2 and O3 a jump, and "Stone" draws nothing.
        /// </summary>
        public static GameObject Obstacle(string name)
        {
            GameObject o = EngineHost.NewPrefab(name, typeof(SpriteRenderer), typeof(Obstacle), typeof(BoxCollider2D));
            o.tag = "naEmdadi_obs";
            o.layer = 8;
            BoxCollider2D box = o.GetComponent<BoxCollider2D>();
            box.size = new Vector2(0.5f, 1f);
            box.isTrigger = true;
            return o;
        }

        /// <summary>
        /// Runs again when the restart test reloads the scene, rebuilding every object and
        /// reassigning the fields.
        /// </summary>
        public void Build(float gameTime)
        {
            builds++;
            Common();
            c = SceneKit.Add<NaEmdadiController>("controller");
            c.GameTime = gameTime;
            c.SpawnPointLeft = SceneKit.Obj("SpawnPointLeft").transform;
            // Only the left spawn point is moved, to x = 18; the right one stays at the origin.
            c.SpawnPointLeft.position = new Vector3(18f, -4f, 0f);
            c.SpawnPointRight = SceneKit.Obj("SpawnPointRight").transform;
            c.Ground = Scroller("Ground", SpriteScroller.ObjectType.Ground);
            c.Mountain = Scroller("Mountain", SpriteScroller.ObjectType.Mountains);
            c.FLine = Scroller("FLine", SpriteScroller.ObjectType.Cloud);
            c.Cloud = EngineHost.NewPrefab("Cloud", typeof(SpriteRenderer), typeof(Cloud));
            c.Houses = Enumerable.Range(1, 7).Select(i => EngineHost.NewPrefab("H" + i, typeof(SpriteRenderer), typeof(House))).ToArray();
            obstacles = new[] { Obstacle("O1"), Obstacle("O2"), Obstacle("O3") };
            c.Obstacles = obstacles;
            // Scene-level scrollers; the first test reads the x of "ground" to measure the scroll
            // speed.
            SceneKit.Add<SpriteScroller>("ground").objectType = SpriteScroller.ObjectType.Ground;
            SceneKit.Add<SpriteScroller>("mountains").objectType = SpriteScroller.ObjectType.Mountains;

            Transform spawn;
            SpriteRenderer flower;
            GameObject p = Racer("player", -3.5f, -7f, out playerAnim, out spawn, out flower);
            p.AddComponent<NaEmdadi_playerCollision>();
            player = p.AddComponent<NaEmdadi_player>();
            player.SpawnPoint = spawn;
            player.flower = flower;
            c.player = p;

            GameObject b = Racer("bot", -3.5f, -7f, out botAnim, out spawn, out flower);
            bot = b.AddComponent<NaEmdadi_bot>();
            bot.SpawnPoint = spawn;
            bot.flower = flower;
            bot.hitLayer = 1 << 8;
            c.bot = b;

            GameObject d = SceneKit.Obj("kingsDaughter");
            // The daughter stands at x = -6, level with both racers (spawn x -7 plus 1), at her
            // own depth.
            d.transform.position = new Vector3(-6f, -3.5f, -3f);
            daughterAnim = Body(d);
            d.AddComponent<NaEmdadi_KingsDaughter>().hitLayer = 1 << 8;

            ready = SceneKit.Add<Animator>("readyText");
            ready.TriggerStates["ready"] = "ready";
            c.readyText = ready.gameObject;
            c.winStatus = SceneKit.Text("winStatus").gameObject;
        }

        public void Step()
        {
            EngineHost.Step();
            foreach (Animator a in new[] { ready, playerAnim, botAnim, daughterAnim })
            {
                // A null state also counts as idle. A state is timed from the first frame it is
                // seen, so a jump seen at t = 3.4 is set back to idle once Time.time reaches 4.0
                // or later.
                if (a.CurrentState == "idle" || a.CurrentState == null) { entered.Remove(a); continue; }
                if (!entered.ContainsKey(a)) entered[a] = Time.time;
                else if (Time.time - entered[a] >= 0.6f) a.Play("idle");
            }
        }

        public void Run(float seconds)
        {
            // Steps whole frames, so it can run past seconds by up to one frame.
            float end = Time.time + seconds;
            while (Time.time < end) Step();
        }

        // Frames until the result shows; a tapping player taps once every third frame.
        public void UntilDecided(bool tapping)
        {
            float end = Time.time + 40f;
            for (int frame = 1; Status == "" && Time.time < end; frame++)
            {
                if (tapping && frame % 3 == 1) EngineHost.MouseDown(0, new Vector3(600f, 300f, 0f));
                else if (tapping && frame % 3 == 2) EngineHost.MouseUp(0);
                Step();
            }
        }

        /// <summary>
        /// Press at fromY, move to toY, release, over two frames. The first test shows that 200 to
        /// 400 makes a jump and 400 to 200 a crouch.
        /// </summary>
        public void Swipe(float fromY, float toY)
        {
            EngineHost.MouseDown(0, new Vector3(600f, fromY, 0f));
            Step();
            EngineHost.MousePosition = new Vector3(600f, toY, 0f);
            EngineHost.MouseUp(0);
            Step();
        }

        public string Status { get { return c.winStatus.GetComponent<Text>().text; } }
    }

    [Fact]
    public void ATwoLaneRaceTappedAheadOfTheBotIsWonAtTheFinishLine()
    {
        Lanes l = new Lanes(14f);
        float ground = GameObject.Find("ground").transform.position.x;
        l.Run(1.9f);
        // After 1.9 s the ground has moved by about 1.9, that is one unit a second.
        Assert.InRange(ground - GameObject.Find("ground").transform.position.x, 1.89f, 1.93f);  // 1 unit a second
        Assert.False(l.ready.WasTriggered("ready"));
        Assert.True(l.player.transform.position.x < -5.9f);
        l.Run(1.5f);
        // By 3.4 s the ready text has been triggered and Step has put it back to idle; one
        // obstacle, cloud and house exist.
        Assert.Equal("idle", l.ready.CurrentState);
        Assert.Single(UnityEngine.Object.FindObjectsOfType<Obstacle>());
        Assert.Single(UnityEngine.Object.FindObjectsOfType<Cloud>());
        Assert.Single(UnityEngine.Object.FindObjectsOfType<House>());

        l.Swipe(200f, 400f);
        Assert.Equal("jump", l.playerAnim.CurrentState);
        Assert.True(l.player.flower.GetComponent<Animator>().WasTriggered("jump"));
        // 0.7 s is more than the 0.6 s Step waits before returning the jump to idle, so the next
        // swipe starts from idle.
        l.Run(0.7f);
        l.Swipe(400f, 200f);
        Assert.Equal("crouch", l.playerAnim.CurrentState);
        Assert.True(l.player.flower.GetComponent<Animator>().WasTriggered("crouch"));
        l.Run(0.7f);

        l.UntilDecided(true);
        Assert.Equal("you won!", l.Status);
        Assert.True(l.player.transform.position.x > l.c.FLine.transform.position.x);
        Assert.True(l.bot.transform.position.x < l.player.transform.position.x);
        // After a player win the bot's flower shows and the player's does not; the lost test
        // checks the reverse.
        Assert.True(l.bot.flower.enabled);
        Assert.False(l.player.flower.enabled);
        // More than the two scene-level scrollers exist, and every one of them reports finished.
        Assert.True(UnityEngine.Object.FindObjectsOfType<SpriteScroller>().Length > 3);
        Assert.True(UnityEngine.Object.FindObjectsOfType<SpriteScroller>().All(s => s.finished));

        // After the finish the line and the bot stand.
        float line = l.c.FLine.transform.position.x, botX = l.bot.transform.position.x;
        l.Run(3f);
        Assert.Equal(line, l.c.FLine.transform.position.x);
        Assert.True(l.bot.transform.position.x <= botX);

        NaEmdadiController old = l.c;
        // Rebuilds on reload as the scene's loader would. The handler is removed at once so later
        // loads don't build twice.
        Action<Scene, LoadSceneMode> again = (s, m) => l.Build(14f);
        SceneManager.sceneLoaded += again;
        old.restart();
        EngineHost.Step();
        SceneManager.sceneLoaded -= again;
        Assert.Equal(2, l.builds);
        // Unity's bool conversion of the old controller is false once it has been destroyed by the
        // reload.
        Assert.False(old);
        Assert.Equal("", l.Status);
    }

    [Fact]
    public void WithoutTapsTheBotCrossesFirstAndThePlayerHoldsTheFlower()
    {
        Lanes l = new Lanes(14f);
        l.UntilDecided(false);
        Assert.Equal("you Lost!", l.Status);
        Assert.True(l.bot.transform.position.x > l.c.FLine.transform.position.x);
        Assert.True(l.player.transform.position.x < l.c.FLine.transform.position.x);
        Assert.True(l.player.flower.enabled);
        Assert.False(l.bot.flower.enabled);
    }

    [Fact]
    public void TheBotAndTheDaughterJumpOrCrouchByTheObstaclesName()
    {
        // Pairs each obstacle name with the move it draws; null means no trigger at all.
        string[] names = { "O1", "O2", "O3", "Stone" };
        string[] moves = { "crouch", "jump", "jump", null };
        for (int i = 0; i < names.Length; i++)
        {
            Lanes l = new Lanes(100f);
            // Placed at x = -4.7, just ahead of the bot and the daughter at x = -6, so three
            // frames are enough to react.
            UnityEngine.Object.Instantiate(Lanes.Obstacle(names[i]), new Vector3(-4.7f, -3.75f, -4f), Quaternion.identity);
            for (int f = 0; f < 3; f++) l.Step();
            string[] seen = { l.botAnim.TriggerHistory.FirstOrDefault(), l.daughterAnim.TriggerHistory.FirstOrDefault(),
                l.bot.flower.GetComponent<Animator>().TriggerHistory.FirstOrDefault() };
            Assert.Equal(new[] { moves[i], moves[i], moves[i] }, seen);
        }

        // Once the stone has passed, the next obstacle is seen.
        Lanes k = new Lanes(100f);
        UnityEngine.Object.Instantiate(Lanes.Obstacle("Stone"), new Vector3(-4.7f, -3.75f, -4f), Quaternion.identity);
        k.Run(3.5f);
        UnityEngine.Object.Instantiate(k.obstacles[0], new Vector3(-4.7f, -3.75f, -4f), Quaternion.identity);
        k.Run(1f);
        Assert.Contains("crouch", k.botAnim.TriggerHistory);
        Assert.Contains("crouch", k.daughterAnim.TriggerHistory);
    }

    [Fact]
    public void AnObstaclePushesARacerBackAndThenSparesItForAWhile()
    {
        Lanes l = new Lanes(100f);
        // Moves the player to x = 0, so the obstacle at 0.6 reaches it within 30 frames.
        l.player.transform.position = new Vector3(0f, -3.5f, -5f);
        UnityEngine.Object.Instantiate(l.obstacles[1], new Vector3(0.6f, -3.75f, -4f), Quaternion.identity);
        for (int f = 0; f < 30 && !l.playerAnim.WasTriggered("damage"); f++) l.Step();
        Assert.True(l.playerAnim.WasTriggered("damage"));
        float hit = l.player.transform.position.x;
        Assert.True(hit > -0.5f);

        // Another obstacle during the lock does no harm.
        UnityEngine.Object.Instantiate(l.obstacles[2], l.player.transform.position, Quaternion.identity);
        l.Run(2f);
        Assert.Equal(1, l.playerAnim.TriggerHistory.Count(t => t == "damage"));
        // Within two seconds the hit pushes the player back to between -6.4 and -5.5.
        Assert.InRange(l.player.transform.position.x, -6.4f, -5.5f);
        float back = l.player.transform.position.x;
        l.Run(0.5f);
        // Afterwards the player drifts back by at most 0.06 in half a second.
        Assert.InRange(l.player.transform.position.x, back - 0.06f, back);
    }
}
