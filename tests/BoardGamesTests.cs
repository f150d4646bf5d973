/*
 * Plays two board minigames end to end by building their scenes by hand and driving them with
 * taps, button calls and engine frames. Risk builds the jump board for mini6 and steps it with
 * Until, which also fires StartMove and EndMove on the animEventRisk components when a jump clip
 * is cross-faded. AwaitRound and Jump wait on positions and flags rather than fixed times. Dig
 * builds the digging board for mAshghal, with an enemyMove walking a list of points, and BotTurn
 * feeds player 1's three moves and runs long enough for a turn to finish. The asserted coins, XP,
 * trophies, scores and end texts follow from the traps, rewards and enemy positions each fact sets
 * up.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

// The jump board "m_risk" (mini6) and the digging board "m_ashghal" (mAshghal), played as a user would.
public class BoardGamesTests
{
    /// <summary>
    /// Helpers that fill inspector fields: four one-second clips, n blank sprites, and objects that
    /// carry a single sound or animator.
    /// </summary>
    static AudioClip[] Clips() { return Enumerable.Range(0, 4).Select(i => new AudioClip("c" + i, 1f)).ToArray(); }
    static Sprite[] Sprites(int n) { return Enumerable.Range(0, n).Select(i => new Sprite()).ToArray(); }
    static AudioSource Sound(string name) { return SceneKit.Add<AudioSource>(name); }
    static Animator Anim(string name) { return SceneKit.Add<Animator>(name); }

    /// <summary>
    /// Objects both boards need: an api object, a canvas, and a LevelLoader whose loading page
    /// starts hidden.
    /// </summary>
    static void Shared()
    {
        SceneKit.Add<api>("api");
        SceneKit.Obj("Canvas");
        LevelLoader loader = SceneKit.Add<LevelLoader>("LoadingObject");
        loader.loadingPage = SceneKit.Obj("loadingPage", loader.gameObject, false);
    }

    // Scene "m_risk": one lane of six tiles (rows = 0) the characters jump along from the right; column 0 ends a round.
    internal class Risk
    {
        public mini6 m;
        public GameObject endMenu, popup2X;
        /// <summary>
        /// Each player has its own Clip, so each keeps its own place in its own animator's call
        /// list.
        /// </summary>
        Clip clip1 = new Clip(), clip2 = new Clip();

        // The jump clip: StartMove when it starts, EndMove 0.4 s later.
        class Clip
        {
            /// <summary>
            /// seen is the index of the next unread animator call. An endAt of -1 means no jump is
            /// running.
            /// </summary>
            int seen; double endAt = -1;
            public void Play(Animator a, Action start, Action stop)
            {
                // Returns while the manager has no animator for that player yet.
                if (a == null) return;
                for (; seen < a.Calls.Count; seen++)
                    if (a.Calls[seen] == "CrossFade jump") { start(); endAt = Time.time + 0.4; }
                if (endAt >= 0 && Time.time >= endAt) { endAt = -1; stop(); }
            }
        }

        public Risk(int[] nulls, int[] rewards)
        {
            SceneKit.Fresh();
            // The statics are reset so that the game is offline for the local player. All three
            // powers are on so that the tests can use the shield and the insurance.
            mini6.onlineGameStarted = false;
            myBacktory.myChar = 0;
            myBacktory.isLogin = false;
            myBacktory.power1Active = myBacktory.power2Active = myBacktory.power3Active = true;
            SceneKit.Open("m_risk", () => Build(nulls, rewards));
        }

        void Build(int[] nulls, int[] rewards)
        {
            Shared();
            SceneKit.Obj("PageLoading");
            GameObject soosi = EngineHost.NewPrefab("soosi", typeof(Animator), typeof(MeshRenderer));
            soosi.tag = "Respawn";
            GameObject reward = EngineHost.NewPrefab("reward", typeof(MeshRenderer));
            GameObject tile = EngineHost.NewPrefab("block", typeof(Animator), typeof(MeshRenderer), typeof(BoxCollider), typeof(block));
            tile.tag = "block";
            tile.GetComponent<block>().soosi = soosi;
            tile.GetComponent<block>().rewardPrefab = reward;

            m = SceneKit.Add<mini6>("manager");
            m.gameObject.AddComponent<AudioSource>();
            m.blockPrefab = tile;
            m.soosiPrefab = soosi;
            m.rewardPrefab = reward;
            // Starting from basePos (-6, 2), rows 0 and columns 5 give one lane of six tiles named
            // bl0 to bl5. Both characters start at x 5, to the right of the lane.
            m.basePos = new Vector2(-6, 2);
            m.rows = 0;
            m.columns = 5;
            // One score per column. Banking after landing on column 5 gives 6, and the win test's
            // 15 is 5+4+3+2+1 from columns 4 to 0.
            m.scores = new[] { 1, 2, 3, 4, 5, 6 };
            // A 1 in nulls marks a trap column, and a 1 in rewards marks a reward column.
            m.nulls = nulls;
            m.rewards = rewards;
            m.char1Transform = SceneKit.Obj("char1").transform;
            m.char2Transform = SceneKit.Obj("char2").transform;
            m.char1Transform.position = m.char2Transform.position = new Vector3(5, 2, 0);
            m.chars1 = new GameObject[4];
            m.chars2 = new GameObject[4];
            for (int i = 0; i < 4; i++)
            {
                m.chars1[i] = Character("p1_" + i, m.char1Transform, typeof(animEventRisk1));
                m.chars2[i] = Character("p2_" + i, m.char2Transform, typeof(animEventRisk2));
            }
            m.avatarSprites = Sprites(4);
            m.avatarLoseSprites = Sprites(4);
            m.avatarImage1 = SceneKit.Add<Image>("avatar1");
            m.avatarImage2 = SceneKit.Add<Image>("avatar2");
            m.avatarImageEnd = SceneKit.Add<Image>("avatarEnd");
            m.fadeAnimator = Anim("fade");
            m.buttonPowerAnim1 = Anim("power1");
            m.buttonPowerAnim2 = Anim("power2");
            m.buttonPowerShow = SceneKit.Obj("powerShow");
            m.plus3R = Anim("plus3R");
            m.plus3L = Anim("plus3L");
            m.scoreText1 = SceneKit.Text("score1");
            m.scoreText2 = SceneKit.Text("score2");
            m.nameText1 = SceneKit.Text("name1");
            m.nameText2 = SceneKit.Text("name2");
            m.LogText = SceneKit.Text("log");
            endMenu = SceneKit.Obj("endMenu", null, false);
            m.endMenu = endMenu;
            m.prizeText = SceneKit.Text("prize", endMenu);
            m.finalText = SceneKit.Text("final", endMenu);
            m.finalTropyText = SceneKit.Text("trophy", endMenu);
            m.xpText = SceneKit.Text("xp", endMenu);
            m.endText = SceneKit.Text("endText");
            m.winEffect = SceneKit.Obj("winEffect", null, false);
            m.prizeUI = SceneKit.Obj("prizeUI", null, false);
            popup2X = SceneKit.Obj("popup2X", null, false);
            m.popup2X = popup2X;
            m.OnlineMatchUI = SceneKit.Obj("OnlineMatchUI");
            m.playerLeftUI = SceneKit.Obj("playerLeft", null, false);
            m.playerLeftText = SceneKit.Text("playerLeftText");
            m.jump = Sound("jump"); m.die = Sound("die"); m.click = Sound("click"); m.end = Sound("end"); m.coin = Sound("coin");
            m.audioP1 = Sound("audioP1"); m.audioP2 = Sound("audioP2"); m.audioClick = Sound("audioClick");
            m.jumpSfx = Clips(); m.chomaghSfx = Clips(); m.sekkeSfx = Clips(); m.soosmarSfx = Clips();
            m.cancelSfx = Clips(); m.winSfx = Clips(); m.loseSfx = Clips();
        }

        /// <summary>
        /// Characters start inactive under their player's transform. Each carries the
        /// animEventRisk1 or animEventRisk2 component that Clip calls.
        /// </summary>
        static GameObject Character(string name, Transform parent, Type events)
        {
            GameObject c = SceneKit.Obj(name, parent.gameObject, false);
            c.AddComponent<Animator>();
            c.AddComponent<MeshRenderer>();
            c.AddComponent<Spine.Unity.SkeletonAnimator>();
            c.AddComponent(events);
            return c;
        }

        /// <summary>
        /// The condition is checked before each frame, so one that is already true returns at once.
        /// It returns false once Time.time passes the start plus max.
        /// </summary>
        public bool Until(Func<bool> cond, float max = 20f)
        {
            double end = Time.time + max;
            while (!cond())
            {
                if (Time.time > end) return false;
                EngineHost.Step();
                clip1.Play(m.char1Animator, () => m.char1Animator.GetComponent<animEventRisk1>().StartMove(), () => m.char1Animator.GetComponent<animEventRisk1>().EndMove());
                clip2.Play(m.char2Animator, () => m.char2Animator.GetComponent<animEventRisk2>().StartMove(), () => m.char2Animator.GetComponent<animEventRisk2>().EndMove());
            }
            return true;
        }

        public GameObject Tile(int column)
        {
            // Tiles are matched by the name "bl" plus the column. The result is null if the lane
            // does not hold that tile.
            return GameObject.FindGameObjectsWithTag("block").FirstOrDefault(b => b.name == "bl" + column);
        }

        // A new round's lane is built and laid out (the trap or reward column typed when there is one).
        public void AwaitRound(int typedColumn = -1)
        {
            // A round is ready when the bot game runs, player 1 is back at x 5, all six tiles
            // exist, and the given column has received a non-zero type.
            Assert.True(Until(() => m.isAI && m.char1Transform.position.x == 5 && GameObject.FindGameObjectsWithTag("block").Length == 6
                && (typedColumn < 0 || Tile(typedColumn).GetComponent<block>().type != 0), 30));
            // A further 0.1 s of frames runs before the first tap.
            Until(() => false, 0.1f);
        }

        // Taps the column's tile and plays on until player 1 has landed there.
        public void Jump(int column)
        {
            // The tile's position is taken before the tap. The jump counts as done once player 1
            // is within 0.1 units of it and canMove has gone false.
            GameObject t = Tile(column);
            Vector2 pos = t.transform.position;
            EngineHost.Tap(t);
            Assert.True(m.selected);
            Assert.True(Until(() => Vector2.Distance(m.char1Transform.position, pos) < 0.1f && !m.canMove, 6));
        }
    }

    /// <summary>
    /// The trap is on column 5 only, and the shield is used in round 1, so the player ends on 15
    /// and the bot on 0. Coins go from 500 to 1500 (+1000), XP matches the 15 points, and the
    /// trophy gain is 7. Retry then loads "ghasr".
    /// </summary>
    [Fact]
    public void JumpBoardWinAgainstTheBotPaysCoinsXpAndTrophyAndRetryGoesToThePalace()
    {
        Risk r = new Risk(new[] { 0, 0, 0, 0, 0, 1 }, new int[6]);
        PlayerPrefs.SetInt("coins", 500);
        r.AwaitRound(5);
        Assert.False(GameObject.Find("PageLoading"));
        r.m.Powre1Enable();
        // Round 1: the shield takes the trap on column 5, the bot falls in; then the player runs the lane alone.
        r.Jump(5);
        // The player shows the shield animation while the bot shows the trap animation.
        Assert.Equal("chomagh_zadan", r.m.char1Animator.CurrentState);
        Assert.Equal("gire_temsa", r.m.char2Animator.CurrentState);
        for (int c = 4; c >= 0; c--) r.Jump(c);
        Assert.Equal("15", r.m.scoreText1.text);
        // Rounds 2 and 3: no shield left, the trap ends both runs on zero.
        for (int round = 2; round <= 3; round++)
        {
            r.AwaitRound(5);
            r.Jump(5);
            Assert.Equal("gire_temsa", r.m.char1Animator.CurrentState);
            Assert.Equal("15", r.m.scoreText1.text);
            Assert.Equal("0", r.m.scoreText2.text);
        }
        // The end menu must appear within 5 s of the last round.
        Assert.True(r.Until(() => r.endMenu.activeSelf, 5));
        Assert.Equal("! ﻯﺪﺷ ﻩﺪﻧﺮﺑ", r.m.finalText.text);
        Assert.Equal(1500, PlayerPrefs.GetInt("coins"));
        Assert.Equal(15, PlayerPrefs.GetInt("xp"));
        Assert.Equal(7, PlayerPrefs.GetInt("trophy"));
        Assert.Equal("+7", r.m.finalTropyText.text);
        Assert.Equal("+1000", r.m.prizeText.text);
        Assert.Contains("Log: SubmitScore", EngineHost.Logs);
        // The double-reward popup only appears after the end menu, within 2.5 s.
        Assert.True(r.Until(() => r.popup2X.activeSelf, 2.5f));
        r.m.Retry();
        EngineHost.Step();
        Assert.Equal("ghasr", SceneManager.GetActiveScene().name);
    }

    [Fact]
    public void JumpBoardLossWhenThePlayerBanksEarlyCostsTrophiesAndPaysNothing()
    {
        // There are no traps, and banking at 6 points each round gives 18. The bot keeps jumping
        // and ends above 18, so the player loses, gets prize "0", and coins and XP stay unchanged.
        Risk r = new Risk(new int[6], new int[6]);
        PlayerPrefs.SetInt("coins", 500);
        PlayerPrefs.SetInt("trophy", 30);
        for (int round = 1; round <= 3; round++)
        {
            r.AwaitRound();
            r.Jump(5);
            // CancelTurn banks the round's 6 points; the bot jumps on alone.
            r.m.CancelTurn();
            Assert.Equal("enseraf", r.m.char1Animator.CurrentState);
            Assert.Equal((6 * round).ToString(), r.m.scoreText1.text);
            Assert.True(r.Until(() => r.m.char1Transform.position.x == 5 || r.endMenu.activeSelf, 30));
        }
        Assert.True(r.Until(() => r.endMenu.activeSelf, 5));
        // bot > 18 confirms that the player's 18 lost.
        int bot = int.Parse(r.m.scoreText2.text);
        Assert.True(bot > 18);
        Assert.Equal("! ﻰﺘﺧﺎﺑ ", r.m.finalText.text);
        Assert.Equal("0", r.m.prizeText.text);
        Assert.Equal(500, PlayerPrefs.GetInt("coins"));
        Assert.Equal(0, PlayerPrefs.GetInt("xp"));
        // The loser's change is -10 plus a tenth of their own total (18).
        Assert.Equal(21, PlayerPrefs.GetInt("trophy"));
        // -10 + 18 / 10 = -10 + 1 = -9 in integer division, and 30 - 9 = 21 trophies.
        Assert.Equal("-9", r.m.finalTropyText.text);
        Assert.False(r.popup2X.activeSelf);
    }

    [Fact]
    public void JumpBoardRewardPaysThreeInsuranceKeepsPointsOnATrapAndBankingNeedsPoints()
    {
        // Column 5 holds a reward and column 4 a trap. Banking with no points does not play the
        // bank animation.
        Risk r = new Risk(new[] { 0, 0, 0, 0, 1, 0 }, new[] { 0, 0, 0, 0, 0, 1 });
        r.AwaitRound(4);
        r.m.CancelTurn();
        Assert.NotEqual("enseraf", r.m.char1Animator.CurrentState);
        // Show reveals the reward and the trap for three seconds.
        r.m.Show();
        // While revealed, the renderers of the reward tile 5 and the trap tile 4 are off. After
        // 3.1 s, tile 5's renderer is back on.
        Assert.False(r.Tile(5).GetComponent<MeshRenderer>().enabled);
        Assert.False(r.Tile(4).GetComponent<MeshRenderer>().enabled);
        r.Until(() => false, 3.1f);
        Assert.True(r.Tile(5).GetComponent<MeshRenderer>().enabled);
        r.Jump(5);
        // 9 = 6 for column 5 + 3 for its reward, shown by the +3R animation.
        Assert.Equal("9", r.m.scoreText1.text);
        Assert.Equal("+3R_come", r.m.plus3R.CurrentState);
        r.m.Powre2Enable();
        r.Jump(4);
        Assert.Equal("gire_temsa", r.m.char1Animator.CurrentState);
        Assert.Equal("9", r.m.scoreText1.text);
        // The insurance keeps the 9 points through the trap on column 4, and its button is hidden
        // once used.
        Assert.False(r.m.buttonPowerAnim2.gameObject.activeSelf);
    }

    // Scene "m_ashghal": a 12x5 board, player 1 on the left, player 2 on the right, an enemy walking its points.
    internal class Dig
    {
        public mAshghal m;
        public enemyMove enemy;

        /// <summary>
        /// The scores are static and are reset so that each match starts from 0 to 0.
        /// </summary>
        public Dig(Vector2[] enemyPoints, Action<mAshghal> extra = null)
        {
            SceneKit.Fresh();
            mAshghal.score1 = mAshghal.score2 = 0;
            SceneKit.Open("m_ashghal", () => Build(enemyPoints, extra));
        }

        /// <summary>
        /// Pieces are tagged so that the game can tell gold, trash and stone apart when they are
        /// dug up.
        /// </summary>
        internal static GameObject Piece(string name, string tag)
        {
            GameObject p = EngineHost.NewPrefab(name, typeof(SpriteRenderer), typeof(BoxCollider));
            if (tag != null) p.tag = tag;
            return p;
        }

        static Transform Character(string name, float x, int id)
        {
            GameObject c = SceneKit.Obj(name);
            // Every character starts at y -1.9, the row the tests' gold, trash and enemy points
            // use.
            c.transform.position = new Vector3(x, -1.9f, 0);
            c.AddComponent<Animator>();
            c.AddComponent<BoxCollider>();
            c.AddComponent<charTrigger>().id = id;
            SceneKit.Add<TextMesh>("label", c);
            return c.transform;
        }

        void Build(Vector2[] enemyPoints, Action<mAshghal> extra)
        {
            Shared();
            m = SceneKit.Add<mAshghal>("manager");
            m.char1 = Character("char1", -5.4f, 1);
            m.char2 = Character("char2", 5.4f, 2);
            m.logText = SceneKit.Text("logText");
            m.LogText = SceneKit.Text("LogText");
            m.scoreText1 = SceneKit.Text("score1");
            m.scoreText2 = SceneKit.Text("score2");
            m.endText = SceneKit.Text("endText");
            m.endText.gameObject.SetActive(false);
            GameObject cell = Piece("cell", null);
            // Ten cells of the same plain prefab and sixty zero squares, matching the 12x5 board.
            m.types = Enumerable.Repeat(cell, 10).ToArray();
            m.squares = new int[60];
            m.trueSquares = new int[0];
            m.soilPrefab = EngineHost.NewPrefab("soil");
            m.prizePrefab = EngineHost.NewPrefab("prize");
            m.goldPrefab = Piece("gold", "gold");
            m.trashPrefab = Piece("trash", "trash");
            m.stonePrefab = Piece("stone", "stone");
            // Each bot entry holds three moves separated by "&". Player 2 has two move choices
            // unless a test narrows it to one.
            m.aiMovesL = new[] { "U&D&U" };
            m.aiMovesR = new[] { "U&D&U", "D&U&D" };
            // Six input icons, three moves for each of the two players.
            m.inputUIs = Enumerable.Range(0, 6).Select(i => SceneKit.Add<Image>("input" + i)).ToArray();
            m.inputSprites = Sprites(5);
            m.jump = Sound("jump"); m.die = Sound("die"); m.click = Sound("click");
            m.end = Sound("end"); m.coin = Sound("coin"); m.treasure = Sound("treasure");
            m.powerButtonAnim1 = Anim("power1"); m.powerButtonAnim2 = Anim("power2"); m.powerButtonAnim3 = Anim("power3");
            m.OnlineMatchUI = SceneKit.Obj("OnlineMatchUI");
            GameObject e = SceneKit.Obj("enemy");
            e.tag = "enemy";
            e.AddComponent<Animator>();
            e.AddComponent<BoxCollider>().isTrigger = true;
            enemy = e.AddComponent<enemyMove>();
            enemy.points = enemyPoints;
            // extra runs after everything else, so a test can override fields or place pieces on
            // the board.
            if (extra != null) extra(m);
        }

        // Player 1's three moves against the bot, played until the enemies have gone back in.
        public void BotTurn(string a, string b, string c)
        {
            // 5.5 s lets the three moves and the enemy's walk finish before the next turn.
            foreach (string d in new[] { a, b, c }) m.ButtonOnline(d);
            EngineHost.Run(5.5f);
        }
    }

    /// <summary>
    /// A point below the board, placed first in every enemy path.
    /// </summary>
    static readonly Vector2 Off = new Vector2(0, -6);

    /// <summary>
    /// -5.4 + 3 × 1.2 = -1.8, so three right moves take player 1 onto the enemy's second point.
    /// After that the bot plays alone to the fifteenth turn, and 4.1 s after the end the scene
    /// reloads with a new manager.
    /// </summary>
    [Fact]
    public void DiggingBotMatchPlaysOnAfterPlayerOneIsCaughtToTheEndAndRestarts()
    {
        Dig d = new Dig(new[] { Off, new Vector2(-1.8f, -1.9f) });
        // Sent by name, as the matchmaking does. It hides OnlineMatchUI and starts the bot game.
        d.m.SendMessage("StartGameAI");
        Assert.False(d.m.OnlineMatchUI.activeSelf);
        d.BotTurn("R", "R", "R");
        Assert.Equal("die", d.m.char1.GetComponent<Animator>().CurrentState);
        // Player 1 is out: taps are refused and the bot plays its turns alone.
        d.m.ButtonOnline("L");
        Assert.Empty(d.m.p1Moves);
        Assert.True(EngineHost.RunUntil(() => d.m.endText.gameObject.activeSelf, 80));
        Assert.Equal(15, d.m.totalTurns);
        int s1 = mAshghal.score1, s2 = mAshghal.score2;
        Assert.Equal(s1 > s2 ? "player1 WINS" : s1 < s2 ? "BOT WINS" : "DRAW !", d.m.endText.text);
        mAshghal old = d.m;
        EngineHost.Run(4.1f);
        // A destroyed Unity object compares false, so this shows the old manager is gone.
        Assert.False(old);
        Assert.Equal("m_ashghal", SceneManager.GetActiveScene().name);
        Debug.Log("next match");
        // Debug.Log output no longer reaches the destroyed manager's LogText.
        Assert.NotEqual("next match", old.LogText.text);
    }

    [Fact]
    public void DiggingBotMatchWithTheBotCaughtEndsAfterThePlayersFifteenTurns()
    {
        // With player 2 limited to "U&D&U", its moves are known. It ends one 1.2 step above -1.9,
        // at -0.7, where the enemy waits.
        Dig d = new Dig(new[] { Off, new Vector2(5.4f, -0.7f) }, m => m.aiMovesR = new[] { "U&D&U" });
        d.m.SendMessage("StartGameAI");
        d.BotTurn("U", "D", "U");
        Assert.Equal("die", d.m.char2.GetComponent<Animator>().CurrentState);
        // The first move alternates between turns, so player 1 keeps going up and down and is
        // never caught.
        for (int turn = 2; turn <= 15; turn++) d.BotTurn(turn % 2 == 0 ? "D" : "U", "U", "D");
        Assert.True(d.m.endText.gameObject.activeSelf);
        Assert.Equal(15, d.m.totalTurns);
        Assert.Equal(mAshghal.score1 > mAshghal.score2 ? "player1 WINS" : mAshghal.score1 < mAshghal.score2 ? "BOT WINS" : "DRAW !", d.m.endText.text);
    }

    [Fact]
    public void DiggingLocalMatchScoresWhatEachDigsUpAndEndsAfterFifteenTurns()
    {
        // Gold sits one step left of player 1 (-5.4 - 1.2 = -6.6) and trash one step right of
        // player 2. L R L and L R R each make a net single step onto them, which gives 30 and 10
        // on the first turn.
        Dig d = new Dig(new[] { Off, new Vector2(0, -5.5f) }, m =>
        {
            UnityEngine.Object.Instantiate(m.goldPrefab, new Vector3(-6.6f, -1.9f, -1), Quaternion.identity);
            UnityEngine.Object.Instantiate(m.trashPrefab, new Vector3(6.6f, -1.9f, -1), Quaternion.identity);
        });
        // Each player reaches the outer column (gold and trash) on the first turn and never walks past it.
        for (int turn = 1; turn <= 15; turn++)
        {
            foreach (string dir in new[] { "L", "R", "L" }) d.m.Button(dir);
            Assert.Equal(2, d.m.turn);
            foreach (string dir in new[] { "L", "R", "R" }) d.m.Button(dir);
            Assert.Equal(3, d.m.turn);
            // A tap while the moves run is refused.
            d.m.Button("U");
            if (turn == 15) break;
            Assert.True(EngineHost.RunUntil(() => d.m.turn == 1, 8));
            Assert.Equal("30", d.m.scoreText1.text);
        }
        Assert.True(EngineHost.RunUntil(() => d.m.endText.gameObject.activeSelf, 5));
        Assert.Equal("30", d.m.scoreText1.text);
        Assert.Equal("10", d.m.scoreText2.text);
        // Player 2 ends at x 6.6, compared to one decimal place.
        Assert.Equal(6.6f, d.m.char2.position.x, 1);
        Assert.EndsWith("WINS", d.m.endText.text);
        Assert.Equal(15, d.m.totalTurns);
    }

    [Fact]
    public void DiggingShieldAbsorbsOneCatchAndTheNextCatchPutsPlayerOneOut()
    {
        // The first three right moves meet the enemy at -1.8, where the shield absorbs the catch
        // and is spent. The next three (-1.8 + 3.6 = 1.8) meet it again at its third point, and
        // player 1 is out.
        Dig d = new Dig(new[] { Off, new Vector2(-1.8f, -1.9f), new Vector2(1.8f, -1.9f) });
        d.m.SendMessage("StartGameAI");
        d.m.PowerShield();
        d.BotTurn("R", "R", "R");
        Assert.False(d.m.hasPowerShield1);
        Assert.False(d.m.powerButtonAnim3.gameObject.activeSelf);
        Assert.NotEqual("die", d.m.char1.GetComponent<Animator>().CurrentState);
        d.BotTurn("R", "R", "R");
        Assert.Equal("die", d.m.char1.GetComponent<Animator>().CurrentState);
        Assert.Contains("Log: ENEMY CATCH P1", EngineHost.Logs);
    }
}
