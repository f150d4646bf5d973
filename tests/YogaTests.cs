/*
 * Builds every object and inspector field that scene "Yoga" needs, filling private fields by
 * reflection. The nested Yoga class then steps the match frame by frame and triggers what the
 * animation clips' events would. Step records each pose the bot shows and answers every new frame
 * "move". Once the pose buttons are up, it presses three buttons chosen by a pick function. Match
 * resets the static player and prize state before each game. Right picks press the shown pose and
 * Wrong picks press the next one. Tests run to the end window or to a round count, then check
 * scores, frame hits, clips played, prizes and PlayerPrefs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Backtory.Core.Public;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// The pose match in scene "Yoga" against the bot, played as a user would.
public class YogaTests
{
    /// <summary>
    /// Compared verbatim with endText; the draw test expects Lost as well.
    /// </summary>
    const string Won = "!ﻯﺩﺮﺑ";
    const string Lost = "!ﻰﺘﺧﺎﺑ";

    // The objects of scene "Yoga", with the fields the inspector sets; Step plays the clips' events.
    internal class Yoga
    {
        public YogaWorldController c;
        /// <summary>
        /// Four characters a side; the one in use is indexed by myChar, which is why a match with
        /// myChar 2 checks lps[2].
        /// </summary>
        public GameObject[] lps = new GameObject[4], rps = new GameObject[4];
        public FrameScript[] leftFrames = new FrameScript[5], rightFrames = new FrameScript[5];
        public Button[] poseButtons = new Button[5];
        public Button replay, delete, shield;
        public Animator pos, wey;
        /// <summary>
        /// The four stroke sprite sets; Step finds the set that holds the Pos sprite, and the
        /// sprite's index in that set gives the pose number 1 to 5.
        /// </summary>
        public Sprite[][] strokes = new Sprite[4][];
        public List<int> shown = new List<int>();
        /// <summary>
        /// Maps a shown pose to the button number to press; when it is null, Step never presses
        /// anything.
        /// </summary>
        public Func<int, int> pick;
        public Action beforePicks;
        /// <summary>
        /// How many "move" triggers of each frame Animator have been answered, so that each trigger
        /// gets its messages exactly once.
        /// </summary>
        readonly Dictionary<Animator, int> handled = new Dictionary<Animator, int>();
        int picked;
        /// <summary>
        /// Flips on each frame that has an unanswered "show": the first such frame only sets it,
        /// and the second one presses.
        /// </summary>
        bool waited;

        public Yoga()
        {
            SceneKit.Fresh();
        }

        public void Open()
        {
            SceneKit.Open("Yoga", Build);
        }

        static Sprite[] Sprites(int n)
        {
            // Each element is a distinct Sprite object, so identity lookups such as Contains,
            // IndexOf and Assert.Same can tell them apart.
            return Enumerable.Range(0, n).Select(i => new Sprite()).ToArray();
        }

        static GameObject Player(string name, GameObject parent)
        {
            // Built inactive; the clip names set below are what Played counts.
            GameObject p = SceneKit.Obj(name, parent, false);
            p.AddComponent<Animator>();
            p.AddComponent<AudioSource>();
            AroosiPlayer a = p.AddComponent<AroosiPlayer>();
            a.sadClip = new AudioClip("sad", 1f);
            a.happyClip = new AudioClip("happy", 1f);
            a.winClip = new AudioClip("win", 1f);
            a.loseClip = new AudioClip("lose", 1f);
            return p;
        }

        static GameObject Slots(string name, int n, bool active = true)
        {
            GameObject g = SceneKit.Obj(name);
            for (int i = 0; i < n; i++) SceneKit.Obj(name + i, g, active);
            return g;
        }

        static void Set(object o, string field, object value)
        {
            // Writes a private instance field by name; a misspelt name makes GetField return null,
            // and the SetValue call then throws.
            o.GetType().GetField(field, BindingFlags.NonPublic | BindingFlags.Instance).SetValue(o, value);
        }

        static Button Item(string name, GameObject parent, UnityEngine.Events.UnityAction click)
        {
            Button b = SceneKit.Add<Button>(name, parent);
            b.onClick.AddListener(click);
            return b;
        }

        void Build()
        {
            SceneKit.Obj("Canvas");
            SceneKit.Add<LevelLoader>("LoadingObject");
            SceneKit.Add<api>("api").leaderBoardID = "aroosi";
            c = SceneKit.Add<YogaWorldController>("manager");

            GameObject lp = SceneKit.Obj("LPs"), rp = SceneKit.Obj("RPs");
            for (int i = 0; i < 4; i++)
            {
                lps[i] = Player("left" + i, lp);
                rps[i] = Player("right" + i, rp);
            }
            c.LPs = lp;
            c.RPs = rp;
            c.leftFrames = SceneKit.Obj("leftFrames");
            c.rightFrames = SceneKit.Obj("rightFrames");
            for (int i = 0; i < 5; i++)
            {
                foreach (bool left in new[] { true, false })
                {
                    GameObject f = SceneKit.Obj("frame" + i, left ? c.leftFrames : c.rightFrames, false);
                    f.AddComponent<Animator>();
                    f.AddComponent<SpriteRenderer>();
                    (left ? leftFrames : rightFrames)[i] = f.AddComponent<FrameScript>();
                }
            }

            c.leftButtons = SceneKit.Obj("leftButtons", null, false);
            c.leftButtons.AddComponent<Animator>();
            for (int i = 0; i < 5; i++)
            {
                // A per-pass copy, because a lambda that captured i would see its value after the
                // loop ends and every button would send 6.
                int pose = i + 1;
                poseButtons[i] = Item("pose" + pose, c.leftButtons, () => c.selectButtons(pose));
            }
            c.Choices = SceneKit.Obj("Choices");
            for (int i = 0; i < 5; i++)
            {
                GameObject icon = SceneKit.Obj("icon", SceneKit.Obj("choice" + i, c.Choices));
                icon.AddComponent<RectTransform>();
                icon.AddComponent<Image>();
            }
            GameObject pieces = SceneKit.Obj("pieces");
            c.leftPossesSprites = Enumerable.Range(0, 5).Select(i => SceneKit.Add<SpriteRenderer>("piece" + i, pieces).gameObject).ToArray();
            c.showPanel = Slots("showPanel", 4);
            c.rightShowPanel = Slots("rightShowPanel", 4);
            c.Spectator1 = Slots("spectators1", 4);
            c.Spectator2 = Slots("spectators2", 4);

            c.FrameSprites1 = Sprites(5); c.FrameSprites2 = Sprites(5); c.FrameSprites3 = Sprites(5); c.FrameSprites4 = Sprites(5);
            c.PosSprites1 = Sprites(5); c.PosSprites2 = Sprites(5); c.PosSprites3 = Sprites(5); c.PosSprites4 = Sprites(5);
            strokes = new[] { Sprites(5), Sprites(5), Sprites(5), Sprites(5) };
            // Kept in strokes as well, so Step can map the Pos sprite back to a pose.
            c.PosSpritesStroke1 = strokes[0]; c.PosSpritesStroke2 = strokes[1];
            c.PosSpritesStroke3 = strokes[2]; c.PosSpritesStroke4 = strokes[3];
            c.Avatars = Sprites(4);
            c.AvatarsL = Sprites(4);
            c.leftAvatar = SceneKit.Add<Image>("leftAvatar");
            c.rightAvatar = SceneKit.Add<Image>("rightAvatar");

            pos = SceneKit.Add<Animator>("Pos");
            pos.gameObject.AddComponent<SpriteRenderer>();
            c.Pos = pos.gameObject;
            wey = SceneKit.Add<Animator>("Wey");
            wey.gameObject.AddComponent<AudioSource>();
            Wey_Controller judge = wey.gameObject.AddComponent<Wey_Controller>();
            judge.hitClip = new AudioClip("hit", 1f);
            c.Wey = wey.gameObject;
            // wey_ is private and has no inspector slot here, so the Wey_Controller is written in
            // directly.
            Set(c, "wey_", judge);

            c.readyText = SceneKit.Text("readyText").gameObject;
            c.leftScore = SceneKit.Text("leftScore", null, "0").gameObject;
            c.rightScore = SceneKit.Text("rightScore", null, "0").gameObject;
            c.leftScoreP = SceneKit.Text("leftScoreP", null, "0").gameObject;
            c.rightScoreP = SceneKit.Text("rightScoreP", null, "0").gameObject;
            c.p1NameUI = SceneKit.Text("p1Name");
            c.p2NameUI = SceneKit.Text("p2Name");
            c.WaitImage = SceneKit.Obj("WaitImage");
            c.Confetti = SceneKit.Add<ParticleSystem>("Confetti");
            foreach (string cd in new[] { "cd3", "cd2", "cd1", "cdStart" }) Set(c, cd, SceneKit.Obj(cd, null, false));

            c.ItemsL = SceneKit.Obj("ItemsL");
            replay = Item("Item1", c.ItemsL, c.replay);
            delete = Item("Item2", c.ItemsL, c.Delete);
            shield = Item("Item3", c.ItemsL, () => c.Shield(true));
            // The item buttons also go into the controller's private Item fields; with
            // power2Active false, Item2 starts hidden.
            Set(c, "Item1", replay.gameObject);
            Set(c, "Item2", delete.gameObject);
            Set(c, "Item3", shield.gameObject);

            c.EndWindow = SceneKit.Obj("EndWindow", null, false);
            c.SekkeImage = SceneKit.Obj("SekkeImage", c.EndWindow, false);
            c.EndWindowAvatar = SceneKit.Add<Image>("avatar", c.EndWindow).gameObject;
            c.prizeText = SceneKit.Text("prize", c.EndWindow);
            c.trophyText = SceneKit.Text("trophy", c.EndWindow);
            c.xpText = SceneKit.Text("xp", c.EndWindow);
            c.endText = SceneKit.Text("endText", c.EndWindow);
            c.endEffect = SceneKit.Obj("endEffect", c.EndWindow, false);
            c.prizeUI = SceneKit.Obj("prizeUI", c.EndWindow, false);
            c.popup2X = SceneKit.Obj("popup2X", null, false);
        }

        static int Count(Animator a, string trigger)
        {
            return a.TriggerHistory.Count(t => t == trigger);
        }

        // One frame; then what the clips' events do: the pose shown, a frame's "move" reaching and touching the character.
        public void Step()
        {
            EngineHost.Step();
            // A "move" count on Pos above the number of recorded poses means a new pose is on
            // show. For example, a sprite at index 2 of its set records pose 3. First throws if no
            // set holds the sprite.
            if (Count(pos, "move") > shown.Count)
                shown.Add(Array.IndexOf(strokes.First(s => s.Contains(pos.GetComponent<SpriteRenderer>().sprite)), pos.GetComponent<SpriteRenderer>().sprite) + 1);
            foreach (FrameScript f in leftFrames.Concat(rightFrames))
            {
                Animator a = f.GetComponent<Animator>();
                handled.TryGetValue(a, out int done);
                // Inactive frames are skipped and keep their count, so a move they missed is
                // answered once they are active.
                if (!f.gameObject.activeInHierarchy || Count(a, "move") == done) continue;
                handled[a] = done + 1;
                f.gameObject.SendMessage("ItsNear");
                f.gameObject.SendMessage("StartEvent");
            }
            // The buttons and items show on the frame after the "show" trigger.
            if (pick == null || Count(c.leftButtons.GetComponent<Animator>(), "show") == picked) return;
            waited = !waited;
            if (waited) return;
            picked++;
            if (beforePicks != null) beforePicks();
            // Presses for the last three shown poses, oldest first: with shown ending 2, 5, 1,
            // Right presses buttons 2, 5, 1 and Wrong presses 3, 1, 2.
            for (int i = 0; i < 3; i++) poseButtons[pick(shown[shown.Count - 3 + i]) - 1].Press();
        }

        public bool RunUntil(Func<bool> cond, float maxSeconds = 300f)
        {
            // Counts engine time, so 300 is seconds of simulated play, not wall-clock time.
            float end = Time.time + maxSeconds;
            while (!cond())
            {
                if (Time.time > end) return false;
                Step();
            }
            return true;
        }

        public int Rounds { get { return picked; } }
        public GameObject Left { get { return lps[0]; } }
        public string Text(GameObject g) { return g.GetComponent<Text>().text; }
        /// <summary>
        /// A hit is a "break" trigger on one of that side's five frames.
        /// </summary>
        public int Hits(bool left) { return (left ? leftFrames : rightFrames).Sum(f => Count(f.GetComponent<Animator>(), "break")); }
        public int Played(GameObject p, string clip) { return p.GetComponent<AudioSource>().OneShots.Count(a => a.name == clip); }
    }

    internal static Yoga Match(int myChar, Func<int, int> pick)
    {
        // These are statics that outlive a test, so every match sets them again; all three powers
        // are on, so all three items are offered.
        myBacktory.myChar = myChar;
        myBacktory.isLogin = false;
        myBacktory.power1Active = myBacktory.power2Active = myBacktory.power3Active = true;
        ghasrManager.wonGame = false;
        Yoga y = new Yoga();
        y.pick = pick;
        return y;
    }

    static int Right(int shown) { return shown; }
    /// <summary>
    /// The next pose around the cycle, so a Wrong pick never matches: 1 gives 2 and 5 gives 1.
    /// </summary>
    static int Wrong(int shown) { return shown % 5 + 1; }

    [Fact]
    public void ABotMatchWithRightPicksIsWonAndPaysTheWinner()
    {
        Yoga y = Match(0, Right);
        y.Open();
        Assert.True(y.RunUntil(() => y.c.EndWindow.activeSelf));

        Assert.Equal("Player1", y.c.p1NameUI.text);
        Assert.NotEqual("", y.c.p2NameUI.text);
        // Nine poses means three rounds of three.
        Assert.Equal(9, y.shown.Count);
        Assert.Equal(18, y.wey.TriggerHistory.Count(t => t == "hit"));
        Assert.Equal(18, y.Played(y.wey.gameObject, "hit"));
        Assert.Equal("9", y.Text(y.c.leftScoreP));
        Assert.Equal(9, y.Played(y.Left, "happy"));
        Assert.Equal(0, y.Hits(true));
        Assert.Equal(0, y.Left.GetComponent<Animator>().TriggerHistory.Count(t => t == "rotate"));
        Assert.Equal(Won, y.c.endText.text);
        Assert.Equal("+1000", y.c.prizeText.text);
        Assert.Equal("+8", y.c.trophyText.text);
        // Starting from empty prefs, the first win pays 1000 coins, 8 trophies and 15 xp and sets
        // firstWin but not secondWin.
        Assert.Equal(15, PlayerPrefs.GetInt("xp"));
        Assert.Equal(1000, PlayerPrefs.GetInt("coins"));
        Assert.Equal(8, PlayerPrefs.GetInt("trophy"));
        Assert.Equal(1, PlayerPrefs.GetInt("firstWin"));
        Assert.False(PlayerPrefs.HasKey("secondWin"));
        Assert.True(ghasrManager.wonGame);
        Assert.Equal(1, y.Played(y.Left, "win"));
        Assert.Same(y.c.Avatars[0], y.c.EndWindowAvatar.GetComponent<Image>().sprite);
        Assert.Contains("Log: SubmitScore", EngineHost.Logs);
        Assert.False(y.c.popup2X.activeSelf);
        EngineHost.Run(2f);
        // popup2X appears only after two more seconds, and by then the character has moved past
        // -11 on x.
        Assert.True(y.c.popup2X.activeSelf);
        Assert.True(y.Left.transform.position.x < -11f);
    }

    [Fact]
    public void ABotMatchWithWrongPicksIsLostAfterTheBotsTwoFreeWins()
    {
        Yoga y = Match(2, Wrong);
        PlayerPrefs.SetInt("firstWin", 1);
        PlayerPrefs.SetInt("secondWin", 1);
        PlayerPrefs.SetInt("coins", 500);
        BacktoryServer.AddUser("sara", "secret");
        BacktoryServer.SetCurrentUser("sara");
        myBacktory.isLogin = true;
        // A fixed seed makes the bot's random choices the same on every run, so the points on the
        // right side are repeatable.
        UnityEngine.Random.InitState(7);
        y.Open();
        Assert.True(y.RunUntil(() => y.c.EndWindow.activeSelf));

        GameObject left = y.lps[2];
        Assert.Equal("sara", y.c.p1NameUI.text);
        Assert.Equal("0", y.Text(y.c.leftScoreP));
        Assert.True(int.Parse(y.Text(y.c.rightScoreP)) > 0);
        // leftScore counts the hits on the left frames: nine wrong picks give nine breaks, nine
        // sad clips and nine rotations.
        Assert.Equal("9", y.Text(y.c.leftScore));
        Assert.Equal(9, y.Hits(true));
        Assert.Equal(9, y.Played(left, "sad"));
        Assert.Equal(9, left.GetComponent<Animator>().TriggerHistory.Count(t => t == "rotate"));
        for (int i = 0; i < 3; i++)
            Assert.Equal(Color.gray, y.c.showPanel.transform.GetChild(i).GetChild(0).GetComponent<SpriteRenderer>().color);
        Assert.Equal(Lost, y.c.endText.text);
        Assert.Equal("0", y.c.prizeText.text);
        Assert.Equal("0", y.c.trophyText.text);
        Assert.Equal(1, y.Played(left, "lose"));
        Assert.Same(y.c.AvatarsL[2], y.c.EndWindowAvatar.GetComponent<Image>().sprite);
        Assert.Equal(500, PlayerPrefs.GetInt("coins"));
        Assert.Equal(0, PlayerPrefs.GetInt("trophy"));
        Assert.False(ghasrManager.wonGame);
        myBacktory.isLogin = false;
    }

    [Fact]
    public void AShieldTurnsTheRoundsWrongPicksIntoPointsAndLastsOneRound()
    {
        Yoga y = Match(1, Wrong);
        myBacktory.power2Active = false;
        // picked is incremented before beforePicks runs, so Rounds is 1 during the first round's
        // presses and the shield covers that round.
        y.beforePicks = () => { if (y.Rounds == 1) y.shield.Press(); };
        y.Open();
        Assert.False(y.delete.gameObject.activeSelf);
        Assert.True(y.shield.gameObject.activeSelf);

        // Rounds reaching 2 means the first round is scored: its three wrong picks counted as
        // points with no hits.
        Assert.True(y.RunUntil(() => y.Rounds == 2));
        Assert.Equal("3", y.Text(y.c.leftScoreP));
        Assert.Equal("0", y.Text(y.c.leftScore));
        Assert.Equal(0, y.Hits(true));
        Assert.Equal(3, y.Played(y.lps[1], "happy"));

        // The second round is unshielded, so its three wrong picks become three hits while the
        // points stay at 3.
        Assert.True(y.RunUntil(() => y.Rounds == 3));
        Assert.Equal("3", y.Text(y.c.leftScoreP));
        Assert.Equal("3", y.Text(y.c.leftScore));
        Assert.Equal(3, y.Hits(true));
        Assert.Equal(3, y.Played(y.lps[1], "sad"));
        Assert.Equal(3, y.lps[1].GetComponent<Animator>().TriggerHistory.Count(t => t == "rotate"));
    }

    [Fact]
    public void ReplayShowsTheRoundAgainAndDeleteHidesAWrongPose()
    {
        // No pick function, so every press in this test is made by hand.
        Yoga y = Match(3, null);
        y.Open();
        Animator buttons = null;
        Assert.True(y.RunUntil(() => (buttons = y.c.leftButtons.GetComponent<Animator>()).WasTriggered("show")));
        List<int> round = y.shown.ToList();
        // The buttons appear one frame after "show", so one more step is needed before pressing.
        y.Step();

        // Delete hides one of buttons 1 to 3, and never the first pose of the round.
        y.delete.Press();
        Button[] hidden = y.poseButtons.Where(b => !b.gameObject.activeSelf).ToArray();
        Assert.Single(hidden);
        int gone = Array.IndexOf(y.poseButtons, hidden[0]) + 1;
        Assert.InRange(gone, 1, 3);
        Assert.NotEqual(round[0], gone);

        y.replay.Press();
        // During the replay this press is ignored, and the first panel slot stays empty.
        y.poseButtons[round[0] - 1].Press();
        Assert.Equal(0, y.c.showPanel.transform.GetChild(0).childCount);
        Assert.True(y.RunUntil(() => buttons.TriggerHistory.Count(t => t == "show") == 2, 20f));
        // The replay shows the same three poses again, so shown holds the round twice.
        Assert.Equal(round.Concat(round), y.shown);
        Assert.Equal(0, y.c.showPanel.transform.GetChild(0).childCount);
        Assert.True(y.poseButtons[round[0] - 1].Press());
        Assert.Equal(1, y.c.showPanel.transform.GetChild(0).childCount);
        Assert.True(hidden[0].gameObject.activeSelf);
    }

    [Fact]
    public void BeforeItsSecondWinTheBotMissesEveryPose()
    {
        Yoga y = Match(0, Right);
        PlayerPrefs.SetInt("firstWin", 1);
        y.Open();
        Assert.True(y.RunUntil(() => y.c.EndWindow.activeSelf));
        // With firstWin already set, the bot misses every pose: no points and nine hits on the
        // right frames.
        Assert.Equal("0", y.Text(y.c.rightScoreP));
        Assert.Equal("9", y.Text(y.c.rightScore));
        Assert.Equal(9, y.Hits(false));
        Assert.Equal(Won, y.c.endText.text);
        Assert.Equal(1, PlayerPrefs.GetInt("secondWin"));
    }

    [Fact]
    public void EqualPointsEndInADraw()
    {
        // Both sides end with 0 points: myChar 0 with no prior wins makes the bot miss, and the
        // Wrong picks score nothing.
        Yoga y = Match(0, Wrong);
        y.Open();
        Assert.True(y.RunUntil(() => y.c.EndWindow.activeSelf));
        Assert.Equal("0", y.Text(y.c.leftScoreP));
        Assert.Equal("0", y.Text(y.c.rightScoreP));
        Assert.Equal(Lost, y.c.endText.text);
        Assert.Equal("0", y.c.prizeText.text);
        Assert.Equal("0", y.c.trophyText.text);
        // A draw sets the Animator's win integer to 2, plays neither the win nor the lose clip,
        // pays nothing and shows the Lost text.
        Assert.Equal(2, y.Left.GetComponent<Animator>().GetInteger("win"));
        Assert.Equal(0, y.Played(y.Left, "win") + y.Played(y.Left, "lose"));
        Assert.False(PlayerPrefs.HasKey("firstWin"));
        Assert.Equal(0, PlayerPrefs.GetInt("coins"));
    }
}
