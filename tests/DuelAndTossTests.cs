/*
 * Exercises the armour shop, the bot duel, the chicken toss, the catapult and the timing circle in
 * scenes built by hand. Clean resets the Duel_init, debuger and StaticVars statics that these
 * scenes share across loads. Every test starts with it, either directly or through Circle's
 * constructor. DuelScene wires the duel's manager, controller and interface, and is used both by
 * OpenDuel and as the sceneLoaded handler when the shop loads Duel. Tests send the animation-event
 * messages themselves (StartRunAnim, Start_Fight, Fight_Calc, EndGame, Event), then assert health,
 * texts, scores, turn hand-off and transforms.
 */
using System.Linq;
using Backtory.Core.Public;
using Spine.Unity;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

// The armour shop, the duel against the bot, the chicken toss with its catapult, and the timing circle.
public class DuelAndTossTests
{
    /// <summary>
    /// Fighter registers each name both as a trigger and as the state it leads to, so a fired
    /// trigger shows up as that state.
    /// </summary>
    static readonly string[] FightStates = { "Neyz_Neyz", "Neyz_Dmg", "Separ_Def", "Neyz_Def", "Mag_Dmg", "Separ_Separ", "Separ_Dmg", "Mag_Def", "Mag_Mag" };

    /// <summary>
    /// Each Sprite is a new object, so Assert.Same can tell which array entry ended up on an Image.
    /// </summary>
    static Sprite[] Sprites(int n) { return Enumerable.Range(0, n).Select(i => new Sprite()).ToArray(); }

    /// <summary>
    /// A parent named name with n Image children named name0 to name(n - 1), active or not; the
    /// panels, cards and result groups are built from it.
    /// </summary>
    static Transform Slots(string name, int n, GameObject parent = null, bool active = true)
    {
        GameObject g = SceneKit.Obj(name, parent);
        for (int i = 0; i < n; i++) SceneKit.Add<Image>(name + i, g, active);
        return g.transform;
    }

    // An orthographic camera at z -10 (size 5): screen (640 + 72x, 360 + 72y) is world (x, y).
    static void MainCamera(GameObject parent)
    {
        GameObject camera = SceneKit.Obj("Main Camera", parent);
        camera.tag = "MainCamera";
        camera.transform.position = new Vector3(0, 0, -10);
        camera.AddComponent<Camera>().orthographic = true;
    }

    internal static void Clean()
    {
        // Duel_init, debuger and StaticVars are static and outlive scene loads, so leftover picks,
        // flags, a debug message or the turn owner from an earlier test would leak in without this
        // reset.
        SceneKit.Fresh();
        Duel_init.PL_Num = Duel_init.Separ = Duel_init.Neyze = Duel_init.Zereh = 0;
        Duel_init.F_Separ = Duel_init.F_Neyze = Duel_init.F_Zereh = false;
        debuger.MSG = "";
        StaticVars.Player1 = true;
    }

    // Scene "Duel": duel.cs on "manager", Duel_Ctrl on "Controller" (its clips call StartRunAnim and Start_Fight).
    internal class DuelScene
    {
        public duel m;
        public Duel_Ctrl c;
        public Duel_UI ui;
        public myBacktory b;
        /// <summary>
        /// Only the left-hand buttons are kept here, and only they get a click listener; the
        /// right-hand ones exist just for the manager's p2Buttons.
        /// </summary>
        public Button[] p1 = new Button[4];
        public SkeletonAnimator sk;
        public Animation cam;
        /// <summary>
        /// The default materials can be replaced before Build, as the shop test does, so that slot
        /// materials can be compared by reference.
        /// </summary>
        public Material[] items = Enumerable.Range(0, 4).Select(i => new Material()).ToArray();

        static Animator Fighter(string name, bool player1)
        {
            Animator a = SceneKit.Add<Animator>(name);
            foreach (string s in FightStates)
            {
                a.TriggerStates[s] = s;
                // Every state carries an Anim behaviour that knows which player it belongs to.
                a.AddStateBehaviour(s, new Anim { Player1 = player1 });
            }
            return a;
        }

        static Transform[] Cards(string name, GameObject parent)
        {
            return Enumerable.Range(0, 3).Select(i => Slots(name + i, 1, parent)).ToArray();
        }

        /// <summary>
        /// An Animation whose first child holds the TextMesh that Left and Right read.
        /// </summary>
        static Animation Joon(string name)
        {
            Animation anim = SceneKit.Add<Animation>(name);
            SceneKit.Add<TextMesh>("text", anim.gameObject);
            return anim;
        }

        public void Build()
        {
            GameObject canvas = SceneKit.Obj("Canvas");
            b = SceneKit.Add<myBacktory>("backtory");
            b.loadingPage = SceneKit.Obj("loadingPage", canvas, false);
            b.LogText = SceneKit.Text("LogText", canvas);
            m = SceneKit.Add<duel>("manager");
            c = SceneKit.Add<Duel_Ctrl>("Controller");
            c.gameObject.AddComponent<AudioSource>();
            cam = c.gameObject.AddComponent<Animation>();
            MainCamera(c.gameObject);
            sk = SceneKit.Add<SkeletonAnimator>("skeleton", SceneKit.Obj("Fighter1", c.gameObject));
            SceneKit.Obj("Fighter2", c.gameObject);

            // The controller and the manager share the same two Animators, so triggers from either
            // one land in the same history.
            c.P1_Anim = m.P1_Anim = Fighter("P1", true);
            c.P2_Anim = m.P2_Anim = Fighter("P2", false);
            c.P1_Item = new int[3];
            c.P2_Item = new int[3];
            // The damage values behind the Loss table below.
            c.WD = new[] { 10, 20, 30 };
            c.P1_Joon = SceneKit.Text("P1_Joon", canvas, "100");
            c.P2_Joon = SceneKit.Text("P2_Joon", canvas, "100");
            c.Panel1 = Slots("Panel1", 9, canvas, false);
            c.Panel2 = Slots("Panel2", 9, canvas, false);
            c.Btns = SceneKit.Obj("Btns", canvas).transform;
            // Three card groups, each with one Image given its own sprite; the card-panel test
            // checks that a picked card's sprite is copied into Panel1.
            for (int i = 0; i < 3; i++) Slots("kard" + i, 1, c.Btns.gameObject).GetChild(0).GetComponent<Image>().sprite = new Sprite();
            c.Res = SceneKit.Obj("Res", canvas, false).transform;
            // Two inactive groups of two images; the end of a duel shows one child of group 0 for
            // the winner.
            for (int i = 0; i < 2; i++) Slots("Res" + i, 2, c.Res.gameObject, false);
            c.Panel_2 = SceneKit.Obj("Panel_2", canvas, false);
            c.JoonML = Joon("JoonML");
            c.JoonMR = Joon("JoonMR");
            c.Items = items;
            c.Horn = new AudioClip("horn", 1f);
            c.Tashviq = new AudioClip("tashviq", 1f);
            c.manager = m;
            c.bar1 = SceneKit.Obj("bar1").transform;
            c.bar2 = SceneKit.Obj("bar2").transform;

            m.buttonSprites = Sprites(3);
            m.button4Image = SceneKit.Add<Image>("button4", canvas);
            m.button4Image2 = SceneKit.Add<Image>("button4b", canvas);
            m.p1Cadrs = Cards("p1Card", canvas);
            m.p2Cadrs = Cards("p2Card", canvas);
            m.p1Buttons = new Transform[4];
            m.p2Buttons = new Transform[4];
            for (int i = 0; i < 4; i++)
            {
                foreach (bool left in new[] { true, false })
                {
                    Button btn = SceneKit.Add<Button>((left ? "p1Button" : "p2Button") + i, canvas);
                    duelButton db = btn.gameObject.AddComponent<duelButton>();
                    // i % 3 gives ids 0, 1, 2, 0, so pressing p1[turn] for turns 0 to 2 picks id
                    // turn, which is why the bot test expects currentSelect1 to equal turn.
                    db.id = i % 3;
                    db.index = i;
                    (left ? m.p1Buttons : m.p2Buttons)[i] = btn.transform;
                    if (left)
                    {
                        // db is declared inside the loop, so each listener passes its own button
                        // to ButtonSelect.
                        btn.onClick.AddListener(() => m.ButtonSelect(db));
                        p1[i] = btn;
                    }
                }
            }
            m.itemContact1 = SceneKit.Add<SpriteRenderer>("itemContact1");
            m.itemContact2 = SceneKit.Add<SpriteRenderer>("itemContact2");
            m.itemContactAnim = SceneKit.Add<Animation>("itemContact");
            m.controllerAnim = cam;
            m.avatarSprites = Sprites(4);
            m.avatarImage1 = SceneKit.Add<Image>("avatar1", canvas);
            m.avatarImage2 = SceneKit.Add<Image>("avatar2", canvas);
            m.nameText1 = SceneKit.Text("name1", canvas);
            m.nameText2 = SceneKit.Text("name2", canvas);
            m.backtoryManager = b;
            m.OnlineMatchUI = SceneKit.Obj("OnlineMatchUI", canvas);

            ui = SceneKit.Add<Duel_UI>("UI");
            ui.Ctrl = c;
            ui.Panel = c.Panel1;
            ui.Btns = c.Btns;
            ui.Btn_S = new AudioClip("btn", 1f);
        }

        public TextMesh Left { get { return c.JoonML.transform.GetChild(0).GetComponent<TextMesh>(); } }
        public TextMesh Right { get { return c.JoonMR.transform.GetChild(0).GetComponent<TextMesh>(); } }
    }

    internal static DuelScene OpenDuel()
    {
        DuelScene d = new DuelScene();
        // Build runs as the scene's content while Duel opens; the returned object gives access to
        // everything wired.
        SceneKit.Open("Duel", d.Build);
        return d;
    }

    // Health lost by player 1 and player 2 for picks (0 spear, 1 shield, 2 mace) with WD = {10, 20, 30}.
    static readonly int[,,] Loss =
    {
        { { 10, 10 }, { 20, 0 }, { 0, 10 } },
        { { 0, 20 }, { 0, 0 }, { 30, 0 } },
        { { 10, 0 }, { 0, 30 }, { 0, 0 } },
    };

    [Fact]
    public void ShopDressingIsReadBackByTheDuel()
    {
        Clean();
        Player_setup s = null;
        SkeletonAnimation[] chars = new SkeletonAnimation[2];
        Material[] items = Enumerable.Range(0, 4).Select(i => new Material()).ToArray();
        System.Action shop = () =>
        {
            s = SceneKit.Add<Player_setup>("setup");
            s.PL_Select = SceneKit.Obj("PL_Select", null, false);
            s.PL_Char = SceneKit.Obj("PL_Char", null, false);
            for (int i = 0; i < 2; i++) chars[i] = SceneKit.Add<SkeletonAnimation>("char" + i, s.PL_Char, false);
            s.PL_Shop = SceneKit.Obj("PL_Shop", null, false);
            s.Items = items;
        };
        SceneKit.Open("Shop", shop);
        Assert.True(s.PL_Select.activeSelf);
        Assert.False(s.PL_Shop.activeSelf);

        // Button 1 selects character 2: it is stored as CharNum and PL_Num, hides the selection
        // and shows the second character with the shop.
        s.UI_Buttons(1);
        Assert.Equal(2, PlayerPrefs.GetInt("CharNum"));
        Assert.Equal(2, Duel_init.PL_Num);
        Assert.False(s.PL_Select.activeSelf);
        Assert.True(chars[1].gameObject.activeInHierarchy && s.PL_Shop.activeSelf);
        Assert.False(chars[0].gameObject.activeSelf);
        s.UI_Buttons(2);
        // Buttons 2 and 7 dress separ, then zereh and sholder, with items[1] and items[3], and set
        // F_Separ and F_Zereh but not F_Neyze.
        s.UI_Buttons(7);
        Spine.Skeleton look = chars[1].Skeleton;
        Assert.Same(items[1], chars[1].CustomSlotMaterials[look.FindSlot("separ")]);
        Assert.Same(items[3], chars[1].CustomSlotMaterials[look.FindSlot("zereh")]);
        Assert.Same(items[3], chars[1].CustomSlotMaterials[look.FindSlot("sholder")]);
        Assert.True(Duel_init.F_Separ && Duel_init.F_Zereh && !Duel_init.F_Neyze);

        DuelScene d = new DuelScene { items = items };
        // Builds the duel with the shop's own materials when the shop's button 8 loads Duel, so
        // the duel's character can be checked against them.
        System.Action<Scene, LoadSceneMode> h = (sc, mode) => { if (sc.name == "Duel") d.Build(); };
        SceneManager.sceneLoaded += h;
        s.UI_Buttons(8);
        // Two steps let the load finish; the handler is then removed so later loads in this test
        // do not rebuild the duel.
        EngineHost.Step();
        EngineHost.Step();
        SceneManager.sceneLoaded -= h;
        Assert.Equal("Duel", SceneManager.GetActiveScene().name);
        Spine.Skeleton duelLook = d.sk.Skeleton;
        Assert.Same(items[1], d.sk.CustomSlotMaterials[duelLook.FindSlot("separ")]);
        Assert.Same(items[3], d.sk.CustomSlotMaterials[duelLook.FindSlot("zereh")]);
        Assert.Same(items[3], d.sk.CustomSlotMaterials[duelLook.FindSlot("sholder")]);
        // No spear was bought, so the nize slot gets no material.
        Assert.False(d.sk.CustomSlotMaterials.ContainsKey(duelLook.FindSlot("nize")));

        // Back in the shop, the stored character is shown at once.
        SceneKit.Open("Shop", shop);
        Assert.False(s.PL_Select.activeSelf);
        Assert.True(chars[1].gameObject.activeInHierarchy && s.PL_Shop.activeSelf);
    }

    [Fact]
    public void BotDuelFromMatchmakingPlaysThreeTurnsToTheEnd()
    {
        Clean();
        PlayerPrefs.SetInt("Score", 10);
        // A registered current user with Score 10 lets ConnectToServer go through; the score at
        // the end must be 10 plus this run's Score1.
        BacktoryServer.AddUser("ali", "pw");
        BacktoryServer.SetCurrentUser("ali");
        DuelScene d = OpenDuel();
        d.b.ConnectToServer("duel");
        // Matchmaking must fall back to a bot within 15 s: isAI set, the match interface hidden
        // and the opponent named BOT.
        Assert.True(EngineHost.RunUntil(() => d.m.isAI, 15));
        Assert.False(d.m.OnlineMatchUI.activeSelf);
        Assert.Equal("BOT", d.m.nameText2.text);
        Assert.True(EngineHost.RunUntil(() => d.m.canSelect, 2.5f));
        // The image for button 4 shows the sprite of the fourth button's id.
        Assert.Same(d.m.buttonSprites[d.m.p1Buttons[3].GetComponent<duelButton>().id], d.m.button4Image.sprite);

        int h1 = 100, h2 = 100;
        for (int turn = 0; turn < 3; turn++)
        {
            // The press must go through and hide the picked button; pressing the fourth button
            // afterwards leaves it shown.
            Assert.True(d.p1[turn].Press());
            Assert.False(d.p1[turn].gameObject.activeSelf);
            d.p1[3].Press();
            Assert.True(d.p1[3].gameObject.activeSelf);
            // Each turn plays one more camera clip once both picks are in.
            Assert.True(EngineHost.RunUntil(() => d.cam.Played.Count == turn + 1, 2));
            int s1 = d.m.currentSelect1, s2 = d.m.currentSelect2;
            Assert.Equal(turn, s1);
            // The bot's pick is shown face up on its card for this turn.
            Assert.Same(d.m.buttonSprites[s2], d.m.p2Cadrs[turn].GetChild(0).GetComponent<Image>().sprite);

            // Clip events sent by hand: StartRunAnim sets P2's Run flag and Start_Fight clears
            // P1's.
            d.c.SendMessage("StartRunAnim");
            Assert.True(d.c.P2_Anim.GetBool("Run"));
            d.c.SendMessage("Start_Fight");
            Assert.False(d.c.P1_Anim.GetBool("Run"));
            // Running health tallies from the Loss table, checked against the controller once both
            // fighters are ready and a frame has passed.
            h1 -= Loss[s1, s2, 0];
            h2 -= Loss[s1, s2, 1];
            int t = turn;
            Assert.True(EngineHost.RunUntil(() => d.c.P2_Anim.TriggerHistory.Count == t + 1, 2.5f));
            Assert.True(d.c.P1_ready && d.c.P2_ready);
            EngineHost.Step();
            Assert.True(h1 == d.c.P1_H && h2 == d.c.P2_H);
            Assert.Equal(h1 + "", d.c.P1_Joon.text);
            Assert.Equal(h2 + "", d.c.P2_Joon.text);
            // After turns 0 and 1 the next turn must open for picking; after the last one the
            // result panel must show.
            Assert.True(EngineHost.RunUntil(() => t < 2 ? d.m.currentTurn == t + 1 && d.m.canSelect : d.c.Res.gameObject.activeSelf, 2.5f));
        }

        int w = System.Math.Max(h1, h2), l = System.Math.Min(h1, h2);
        // Worked scores: 100 to 0 gives 4 and 0; 100 to 50 or 60 to 0 gives 3 and 0; 60 to 40
        // gives 3 and 1; a draw gives 0 to both.
        int win = h1 == h2 ? 0 : w == 100 && l == 0 ? 4 : 3;
        int lose = h1 != h2 && w < 100 && l > 0 ? 1 : 0;
        Assert.Equal(h1 >= h2 ? win : lose, StaticVars.Score1);
        Assert.Equal(h1 >= h2 ? lose : win, StaticVars.Score2);
        Assert.Equal(10 + StaticVars.Score1, PlayerPrefs.GetInt("Score"));
        // The result shows child 0 when player 1 wins and child 1 otherwise, and nothing on a
        // draw.
        Assert.Equal(h1 != h2, d.c.Res.GetChild(0).GetChild(h1 > h2 ? 0 : 1).gameObject.activeSelf);
    }

    [Fact]
    public void CardPanelsThirdPickStartsTheFightAndTheResetClearsIt()
    {
        Clean();
        DuelScene d = OpenDuel();
        foreach (int k in new[] { 2, 0, 1 }) d.ui.SelectKard(k);
        // Picks 2, 0, 1 are stored in order; the first pick's card sprite lands in Panel1 slot 3,
        // and slot 5 is active once all three picks are placed.
        Assert.Equal(new[] { 2, 0, 1 }, d.c.P1_Item);
        Assert.Same(d.c.Btns.GetChild(2).GetChild(0).GetComponent<Image>().sprite, d.c.Panel1.GetChild(3).GetComponent<Image>().sprite);
        Assert.True(d.c.Panel1.GetChild(5).gameObject.activeSelf);
        Assert.False(d.c.Btns.gameObject.activeSelf);
        Assert.Equal("Cam_Duel", d.cam.Played.Single());
        Assert.True(d.c.P1_Anim.GetBool("Run") && d.c.Panel_2.activeSelf);
        // Three button sounds and then the horn that starts the fight, all as one-shots on the
        // controller's source.
        Assert.Equal(new[] { "btn", "btn", "btn", "horn" }, d.c.GetComponent<AudioSource>().OneShots.Select(a => a.name));

        // The reset clears the picks and the shown panels, brings back the card buttons and counts
        // turn 1.
        d.c.SendMessage("NextTurnReset");
        Assert.Equal(new[] { 0, 0, 0 }, d.c.P1_Item);
        Assert.False(d.c.Panel1.GetChild(3).gameObject.activeSelf || d.c.Panel_2.activeSelf);
        Assert.True(d.c.Btns.gameObject.activeSelf);
        Assert.Equal(1, d.c.Turn_Num);

        d.ui.GotoRoom(1);
        EngineHost.Step();
        // GotoRoom(1) loads Menu on the next step.
        Assert.Equal("Menu", SceneManager.GetActiveScene().name);
    }

    [Fact]
    public void FightRulesTakeHealthByBothPicksAndEndGameScoresTheResult()
    {
        Clean();
        DuelScene d = OpenDuel();
        for (int s1 = 0; s1 < 3; s1++)
        {
            for (int s2 = 0; s2 < 3; s2++)
            {
                // Health, texts and bar positions are reset before each pair, so every case is
                // checked on its own.
                d.c.P1_H = d.c.P2_H = 100;
                d.Left.text = d.Right.text = "";
                d.c.bar1.position = d.c.bar2.position = Vector3.zero;
                d.m.currentSelect1 = s1;
                d.m.currentSelect2 = s2;
                d.c.SendMessage("Fight_Calc", 0);
                // Example: s1 2 against s2 1 gives l1 0 and l2 30, so P2_H becomes 70, Left reads
                // "-30", bar2 moves to x 60, and Right stays empty with bar1 at 0.
                int l1 = Loss[s1, s2, 0], l2 = Loss[s1, s2, 1];
                string pair = "" + s1 + s2;
                Assert.True(100 - l1 == d.c.P1_H && 100 - l2 == d.c.P2_H, pair);
                // Player 1's loss shows on the right, player 2's on the left; bars move twice the loss.
                Assert.Equal(l1 > 0 ? "-" + l1 : "", d.Right.text);
                Assert.Equal(l2 > 0 ? "-" + l2 : "", d.Left.text);
                Assert.Equal(-2 * l1, d.c.bar1.position.x, 3);
                Assert.Equal(2 * l2, d.c.bar2.position.x, 3);
            }
        }
        d.c.P1_H = 25;
        d.m.currentSelect1 = 1;
        d.m.currentSelect2 = 2;
        d.c.SendMessage("Fight_Calc", 0);
        // Shield against mace costs player 1 30, more than its 25 left, yet the shown health stops
        // at "0".
        Assert.Equal("0", d.c.P1_Joon.text);

        // Each row is P1_H, P2_H, expected Score1, expected Score2.
        int[][] ends = { new[] { 100, 0, 4, 0 }, new[] { 100, 50, 3, 0 }, new[] { 60, 0, 3, 0 }, new[] { 60, 40, 3, 1 },
            new[] { 0, 100, 0, 4 }, new[] { 80, 100, 0, 3 }, new[] { 40, 60, 1, 3 }, new[] { 70, 70, 0, 0 } };
        foreach (int[] e in ends)
        {
            d.c.P1_H = e[0];
            d.c.P2_H = e[1];
            d.c.SendMessage("EndGame");
            Assert.True(e[2] == StaticVars.Score1 && e[3] == StaticVars.Score2, e[0] + "-" + e[1]);
        }
        // The Score pref adds each end's Score1: 4 + 3 + 3 + 3 + 0 + 0 + 1 + 0 = 14.
        Assert.Equal(4 + 3 + 3 + 3 + 1, PlayerPrefs.GetInt("Score"));
        // Across these ends both sides have lost at least once.
        Assert.True(d.c.P2_Anim.WasTriggered("Lose") && d.c.P1_Anim.WasTriggered("Lose"));
    }

    static Touch Touch(TouchPhase phase, Vector2 pos = default(Vector2), Vector2 delta = default(Vector2))
    {
        // A touch with only a phase, a position and a delta set; the host returns whatever
        // SetTouches was last given.
        return new Touch { phase = phase, position = pos, deltaPosition = delta };
    }

    static Rigidbody2D Chicken(Vector3 at, GameObject parent = null)
    {
        GameObject g = SceneKit.Obj("Morgh", parent);
        g.transform.position = at;
        g.AddComponent<CircleCollider2D>();
        Rigidbody2D rb = g.AddComponent<Rigidbody2D>();
        // Kinematic at first, so the chicken stays put until a launch sets its velocity.
        rb.isKinematic = true;
        return rb;
    }

    static GameObject Ground(System.Type controller)
    {
        GameObject g = SceneKit.Obj("Ground");
        // A 400-wide ground far below everything, at y -30; landing on it ends a throw.
        g.transform.position = new Vector3(0, -30);
        g.AddComponent<BoxCollider2D>().size = new Vector2(400, 1);
        g.AddComponent<AudioSource>();
        g.AddComponent(controller);
        return g;
    }

    [Fact]
    public void TossIntoABasketScoresAndAHitPassesTheTurnBack()
    {
        Clean();
        MorQ_Controller c = null;
        Morghi morghi = null;
        Rigidbody2D rb = null;
        SceneKit.Open("Morq_Par", () =>
        {
            c = Ground(typeof(MorQ_Controller)).GetComponent<MorQ_Controller>();
            rb = Chicken(StaticVars.MorQ_Par_P1);
            // Static at player 1's spot, so gravity does not move it before the throw.
            rb.bodyType = RigidbodyType2D.Static;
            c.MorQ_Rigid = rb;
            c.Morgh = rb.gameObject;
            c.Anim1 = SceneKit.Add<Animator>("Player1");
            c.Anim2 = SceneKit.Add<Animator>("Player2");
            c.S_Morq = new AudioClip("morq", 1f);
            c.debug = true;
            GameObject basket = SceneKit.Obj("Basket_1");
            // The tag sabad marks a basket for the chicken's collision handling.
            basket.tag = "sabad";
            basket.transform.position = new Vector3(2.43f, -5f);
            basket.AddComponent<BoxCollider2D>().size = new Vector2(1, 0.2f);
            morghi = rb.gameObject.AddComponent<Morghi>();
            morghi.Ctrl = c.gameObject;
            morghi.Par = SceneKit.Add<Animator>("Par").gameObject;
            morghi.Txt = SceneKit.Obj("Txt");
            SceneKit.Add<TextMesh>("text", morghi.Txt).gameObject.AddComponent<Animation>();
            morghi.P1_S = SceneKit.Add<TextMesh>("P1_S").gameObject;
            morghi.P2_S = SceneKit.Add<TextMesh>("P2_S").gameObject;
            morghi.QodQod = new AudioClip("qodqod", 1f);
        });
        debuger.MSG = "aim";
        EngineHost.Step();
        // With debug on, the controller draws debuger.MSG in a box.
        Assert.Contains("Box: Debug:\naim", GUI.Drawn);

        EngineHost.KeyDown(KeyCode.Q);
        EngineHost.Step();
        EngineHost.KeyUp(KeyCode.Q);
        // Q throws for player 1: x velocity -1, y above 6, and Anim1 claps.
        Assert.True(rb.velocity.x == -1 && rb.velocity.y > 6);
        Assert.True(c.Anim1.WasTriggered("clap"));
        Assert.True(EngineHost.RunUntil(() => !StaticVars.Player1, 3));
        // The basket must score 20 for player 1 and hand the turn over within 3 s, with the sound
        // and score effects played.
        Assert.Equal(20, StaticVars.Score1);
        Assert.Equal("20", morghi.P1_S.GetComponent<TextMesh>().text);
        Assert.True(morghi.Par.GetComponent<Animator>().WasTriggered("Par"));
        Assert.Equal(new[] { "morq", "qodqod" }, c.GetComponent<AudioSource>().OneShots.Select(a => a.name));
        // Reset for player 2: static again, at MorQ_Par_P2, and mirrored by a negative x scale.
        Assert.Equal(RigidbodyType2D.Static, rb.bodyType);
        Assert.Equal(StaticVars.MorQ_Par_P2, rb.transform.localPosition);
        Assert.True(rb.transform.localScale.x < 0);

        // Player 2 taps: the chicken goes up and right and falls on the ground, which hands the turn back.
        EngineHost.SetTouches(Touch(TouchPhase.Began));
        EngineHost.Step();
        // Player 2 throws with x velocity +1; landing on the ground must give the turn back within
        // 5 s and put the chicken back at MorQ_Par_P1, unmirrored.
        Assert.True(rb.velocity.x == 1 && c.Anim2.WasTriggered("clap"));
        Assert.True(EngineHost.RunUntil(() => StaticVars.Player1, 5));
        Assert.Equal(StaticVars.MorQ_Par_P1, rb.transform.localPosition);
        Assert.True(rb.transform.localScale.x > 0);
        debuger.MSG = "";
    }

    [Fact]
    public void CatapultDragAimsAPreviewAndReleaseLaunchesThenTheOtherTowerPlays()
    {
        Clean();
        Tower_Canon_Controller c = null;
        Rigidbody2D rb = null;
        Rigidbody2D[] previews = new Rigidbody2D[2];
        SceneKit.Open("Morq_Par", () =>
        {
            // Needed for the screen-to-world mapping used to find the chicken under a touch.
            MainCamera(null);
            c = Ground(typeof(Tower_Canon_Controller)).GetComponent<Tower_Canon_Controller>();
            GameObject[] towers = new GameObject[2];
            for (int i = 0; i < 2; i++)
            {
                towers[i] = SceneKit.Obj("Tower" + i);
                SceneKit.Obj("body", towers[i]);
                // Each tower has body, base and arm children in that order; base and arm both
                // start at 318 degrees.
                SceneKit.Obj("base", towers[i]).transform.localRotation = Quaternion.Euler(0, 0, 318);
                GameObject arm = SceneKit.Obj("arm", towers[i]);
                arm.transform.localRotation = Quaternion.Euler(0, 0, 318);
                // The preview body sits on the inactive Neshane object under the arm, so the
                // preview shows only while that parent is active.
                previews[i] = SceneKit.Add<Rigidbody2D>("preview", SceneKit.Obj("Neshane", arm, false));
                previews[i].isKinematic = true;
                previews[i].gameObject.AddComponent<SpriteRenderer>();
            }
            c.M1 = towers[0].transform;
            c.M2 = towers[1].transform;
            // The chicken starts as a child of tower 0's arm (child 2).
            rb = Chicken(Vector3.zero, towers[0].transform.GetChild(2).gameObject);
            c.MorQ_Rigid = rb;
            c.Morgh = rb.gameObject;
            c.Anim1 = SceneKit.Add<Animator>("Player1");
            c.Anim2 = SceneKit.Add<Animator>("Player2");
            c.S_Manjeneq = new AudioClip("manjeneq", 1f);
        });
        Transform base1 = c.M1.GetChild(1), arm1 = c.M1.GetChild(2);

        // A touch on the chicken (the screen's centre) starts the drag and the preview loop.
        EngineHost.SetTouches(Touch(TouchPhase.Began, new Vector2(640, 360)));
        EngineHost.Step();
        Assert.True(previews[0].transform.parent.gameObject.activeSelf);
        EngineHost.SetTouches(Touch(TouchPhase.Moved, default(Vector2), new Vector2(40, 20)));
        EngineHost.Step();
        // A drag delta of (40, 20) turns the base from 318 to 328 and the arm from 318 to 298.
        Assert.Equal(328, base1.localRotation.eulerAngles.z, 2);
        Assert.Equal(298, arm1.localRotation.eulerAngles.z, 2);
        for (int i = 0; i < 28; i++) EngineHost.Step();
        // Worked aim after 28 more frames: force = 62 × 5 / 18 ≈ 17.22 at 148 degrees, giving
        // about (-14.60, 9.13).
        float force = (90 - 28) * 5f / 18;
        Vector2 aim = new Vector2(Mathf.Cos(148 * Mathf.Deg2Rad), Mathf.Sin(148 * Mathf.Deg2Rad)) * force;
        Assert.Equal(aim.x, previews[0].velocity.x, 2);

        EngineHost.SetTouches(Touch(TouchPhase.Ended));
        EngineHost.Step();
        // Release gives the chicken the preview's velocity, detaches it from the arm, hides the
        // preview, fires Anim1's fight trigger and plays the catapult sound once.
        Assert.Equal(aim.x, rb.velocity.x, 2);
        Assert.Null(rb.transform.parent);
        Assert.False(previews[0].transform.parent.gameObject.activeSelf);
        Assert.True(c.Anim1.WasTriggered("fight"));
        Assert.Equal("manjeneq", c.GetComponent<AudioSource>().OneShots.Single().name);
        // The arm swings back to rest.
        EngineHost.Run(0.5f);
        Assert.Equal(359.9f, arm1.localRotation.eulerAngles.z, 2);

        // The chicken lands on the ground: player 2's tower is loaded.
        Assert.True(EngineHost.RunUntil(() => !StaticVars.Player1, 6));
        Assert.Same(c.M2.GetChild(2), rb.transform.parent);
        Assert.Equal(StaticVars.MorQ_Pos, rb.transform.localPosition);
        Assert.True(rb.isKinematic && rb.transform.localScale.x < 0);
        Assert.Equal(318, c.M2.GetChild(1).localRotation.eulerAngles.z, 2);

        // Player 2 aims alike (its arm is mirrored): the chicken leaves up and right with that aim alone.
        Vector3 at = rb.transform.position;
        // The touch lands on the chicken's screen spot at 72 pixels per unit from the centre (640,
        // 360).
        EngineHost.SetTouches(Touch(TouchPhase.Began, new Vector2(640 + at.x * 72, 360 + at.y * 72)));
        EngineHost.Step();
        EngineHost.SetTouches(Touch(TouchPhase.Moved, default(Vector2), new Vector2(-40, 20)));
        EngineHost.Step();
        EngineHost.SetTouches(Touch(TouchPhase.Ended));
        EngineHost.Step();
        // The mirrored drag (-40, 20) gives the same throw flipped in x, about (14.60, 8.96): 9.13
        // less one 1/60 s step of gravity.
        Assert.Equal(-aim.x, rb.velocity.x, 2);
        Assert.Equal(aim.y - 9.81f / 60, rb.velocity.y, 2);
        Assert.True(c.Anim2.WasTriggered("fight"));
    }

    // The timing circle: Controller's clip events move the circle; the host sets the circle's scale as its clip would.
    class Circle
    {
        public Controller c;
        public Handle_Sc h;
        /// <summary>
        /// The camera Animation whose played clips show the hit effect.
        /// </summary>
        public Animation cam;

        public Circle()
        {
            Clean();
            SceneKit.Open("Circle", () =>
            {
                MainCamera(null);
                c = SceneKit.Add<Controller>("Controller");
                c.Char1_Anim = SceneKit.Add<Animator>("Char1");
                c.Char2_Anim = SceneKit.Add<Animator>("Char2");
                h = SceneKit.Add<Handle_Sc>("Circle");
                h.gameObject.AddComponent<Animation>();
                h.gameObject.AddComponent<CircleCollider2D>();
                SceneKit.Add<SpriteRenderer>("ring", h.gameObject);
                c.Circle = h.gameObject;
                h.Ctrl = c.gameObject;
                cam = SceneKit.Add<Animation>("Cam");
                h.Cam = cam;
                // The circle's three positions, taken one per Event in order.
                h.Poses = new[] { new Vector3(1, 1), new Vector3(-2, 0), new Vector3(2, -1) };
                h.Circles = Sprites(3);
            });
            // StartEvent starts the round before any tap.
            c.SendMessage("StartEvent");
        }

        // The next circle comes, and the player taps it when its ring has this scale.
        public void Tap(float scale)
        {
            c.SendMessage("Event");
            // The ring child's scale stands for how far the circle's clip has run when the player
            // taps.
            h.transform.GetChild(0).localScale = new Vector3(scale, scale, 1);
            Vector3 p = h.transform.position;
            EngineHost.MousePosition = new Vector3(640 + p.x * 72, 360 + p.y * 72);
            EngineHost.SetTouches(Touch(TouchPhase.Began));
            EngineHost.Step();
        }
    }

    [Fact]
    public void CircleWonWhenTheThirdTapIsNearScaleOne()
    {
        Circle k = new Circle();
        // Char1's State is 1 once StartEvent has run.
        Assert.Equal(1, k.c.Char1_Anim.GetInteger("State"));
        k.Tap(0.6f);
        Assert.Equal(new Vector3(1, 1), k.h.transform.position);
        // A tap moves the circle to the first pose (1, 1), stops its clip (speed 0) and plays one
        // camera clip.
        Assert.Equal(0f, k.h.GetComponent<Animation>()["Circle"].speed);
        Assert.Single(k.cam.Played);
        k.Tap(1.3f);
        k.Tap(1.2f);
        // A third tap at 1.2, near scale 1, wins: Char1 goes to state 4 and Char2 to state 3.
        Assert.Equal(4, k.c.Char1_Anim.GetInteger("State"));
        Assert.Equal(3, k.c.Char2_Anim.GetInteger("State"));
    }

    [Fact]
    public void CircleLostWhenTheThirdTapIsFarFromScaleOneAndEscapeQuits()
    {
        Circle k = new Circle();
        // A tap at exactly scale 1 on the first circle.
        k.Tap(1f);
        EngineHost.SetTouches(Touch(TouchPhase.Began));     // a tap on the stopped circle counts nothing
        EngineHost.Step();
        k.Tap(1f);
        k.Tap(1.6f);
        EngineHost.SetTouches(Touch(TouchPhase.Began));
        EngineHost.Step();
        // A third tap at 1.6 is too far from scale 1, so Char1 ends in state 3 and Char2 in state
        // 4.
        Assert.Equal(3, k.c.Char1_Anim.GetInteger("State"));
        Assert.Equal(4, k.c.Char2_Anim.GetInteger("State"));
        // Extra taps on a stopped circle must not log an exception.
        Assert.DoesNotContain(EngineHost.Logs, l => l.StartsWith("Exception"));
        EngineHost.KeyDown(KeyCode.Escape);
        EngineHost.Step();
        // Escape calls Application.Quit, which the host records.
        Assert.True(Application.quitCalled);
    }
}
