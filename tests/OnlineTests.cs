/*
 * Plays online matches from end to end. Each test builds a game scene with the helper kits and
 * connects the local player through Online. It then plays the rival by sending messages through
 * BacktoryServer.Rival and stepping the engine until the scene reacts. D builds the key/value maps
 * that the sent messages and the assertions both use, and Event and Transfer wrap the two message
 * shapes. Got filters what the rival has received by type and sender, so a test can wait for the
 * local client's outgoing event before it answers, in turn order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Backtory.Core.Public;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// Online matches: the local player against a rival driven through the Backtory stand-in's server side,
// the rival sending what the other client would, in the formats the code itself sends.
public class OnlineTests
{
    /// <summary>
    /// Expected end-screen text for a local win. It is compared with finalText character for
    /// character.
    /// </summary>
    const string Won = "! ﻯﺪﺷ ﻩﺪﻧﺮﺑ";

    // The scene's backend object.
    static myBacktory Backend()
    {
        // Each call adds a new backend object with its own log text to the current scene. Callers
        // assign it to the game's backtoryManager so the game and the test share one connection.
        myBacktory b = SceneKit.Add<myBacktory>("backtory");
        b.LogText = SceneKit.Text("backtoryLog");
        return b;
    }

    // The local player ("ali") logs in and presses the online button; a rival ("reza") joining first is player 1.
    static BacktoryServer.Rival Online(string room, bool rivalFirst, myBacktory b)
    {
        // The local user is registered and selected before connecting, so ConnectToServer runs as
        // that user.
        BacktoryServer.AddUser("ali", "pw");
        BacktoryServer.SetCurrentUser("ali");
        // When the rival joins before the local connect, it is the first in the room and the local
        // player becomes player 2. Otherwise it joins only after the connect and two engine steps.
        BacktoryServer.Rival rival = rivalFirst ? BacktoryServer.JoinAsRival(room, "reza") : null;
        b.ConnectToServer(room);
        EngineHost.Step();
        EngineHost.Step();
        return rival ?? BacktoryServer.JoinAsRival(room, "reza");
    }

    /// <summary>
    /// Pairs consecutive arguments as key then value: D("type", "char", "player", "2") gives {type:
    /// char, player: 2}. A repeated key keeps the later value, and an odd argument count throws on
    /// the last key.
    /// </summary>
    static Dictionary<string, string> D(params string[] kv)
    {
        var d = new Dictionary<string, string>();
        for (int i = 0; i < kv.Length; i += 2) d[kv[i]] = kv[i + 1];
        return d;
    }

    // What mini6 sends through SendEvent.
    static void Event(BacktoryServer.Rival r, string type, string content) { r.Send("event", D("type", type, "content", content)); }

    // What the games send through SendEventArray.
    static void Transfer(BacktoryServer.Rival r, params string[] kv) { r.Send("EventTransfer", D(kv)); }

    // The events of that type the rival received from the given player (its own come back to it too); null: from anyone.
    static List<Dictionary<string, string>> Got(BacktoryServer.Rival r, string type, string player = "2")
    {
        // The sender is read from the "player" key when there is one. Otherwise it is the first
        // non-empty '&' field of "content", so the pos content "&2&5&-1" counts as player 2. A
        // message without "type", or without either sender source, throws instead of being
        // skipped.
        return r.Received.Select(m => m.Data).Where(e => e["type"] == type && (player == null
            || (e.TryGetValue("player", out string p) ? p : e["content"].Split('&').First(x => x != "")) == player)).ToList();
    }

    static string Pos(int player, GameObject tile)
    {
        // Builds pos content as "&player&x&y" from the tile's world position. For example, player
        // 1 on a tile at (5, -1) gives "&1&5&-1". The floats are formatted with the current
        // culture.
        return "&" + player + "&" + tile.transform.position.x + "&" + tile.transform.position.y;
    }

    /// <summary>
    /// Positions within 0.1 world units count as the same, so a character that ends up near a tile
    /// still matches.
    /// </summary>
    static bool At(Transform t, Vector2 p) { return Vector2.Distance(t.position, p) < 0.1f; }

    [Fact]
    public void JumpBoardAsPlayerTwoTakesPlayerOnesDesignPlaysBothSidesJumpsAndEndsAfterThreeRounds()
    {
        // Two six-element arrays of zeros go to the Risk kit.
        var r = new BoardGamesTests.Risk(new int[6], new int[6]);
        // Coins start at 500 so that the win reward can be checked at the end: 500 + 1000 = 1500.
        PlayerPrefs.SetInt("coins", 500);
        // The rival joins first, so the local side must end up as player 2 with the rival's name
        // in the first slot.
        var rival = Online("risk", true, r.m.backtoryManager = Backend());
        Assert.True(r.Until(() => mini6.onlineGameStarted, 2));
        Assert.Equal(2, r.m.myTurn);
        Assert.Equal("reza", r.m.nameText1.text);
        Assert.Equal("ali", r.m.nameText2.text);
        // The local client announces its character (0) as player 2. The rival answers with
        // character 2 as player 1, which must switch on chars1[2].
        Assert.True(r.Until(() => Got(rival, "char").Count == 1, 1));
        Assert.Equal(D("type", "char", "char", "0", "player", "2"), Got(rival, "char")[0]);
        Transfer(rival, "type", "char", "char", "2", "player", "1");
        Assert.True(r.Until(() => r.m.chars1[2].activeSelf, 1));

        for (int round = 1; round <= 3; round++)
        {
            // Each round begins only when six blocks exist and player 2 stands at x 5. Only then
            // does the rival send player 1's design.
            Assert.True(r.Until(() => GameObject.FindGameObjectsWithTag("block").Length == 6 && r.m.char2Transform.position.x == 5, 30));
            // In the design, tile 4 is type 1 and every other tile is 0.
            Event(rival, "design", "&0=0&1=0&2=0&3=0&4=1&5=0");
            Assert.True(r.Until(() => r.Tile(4).GetComponent<block>().type == 1, 1));
            // In round 1 the rival holds the shield against the trap.
            if (round == 1) Transfer(rival, "type", "power1", "player", "1");
            // The local tap on tile 5 must be sent as a pos event. Player 2 must still be at x 5
            // half a second later, so no move happens on one input alone.
            GameObject five = r.Tile(5), four = r.Tile(4);
            EngineHost.Tap(five);
            Assert.True(r.Until(() => Got(rival, "pos").Count == round, 1));
            Assert.Equal(Pos(2, five), Got(rival, "pos").Last()["content"]);
            r.Until(() => false, 0.5f);
            Assert.Equal(5, r.m.char2Transform.position.x);
            Event(rival, "pos", Pos(1, five));
            // After the rival's pos, both characters must reach tile 5 with movement locked.
            // Player 2's score grows by 6 each round: 6, 12, 18.
            Assert.True(r.Until(() => At(r.m.char1Transform, five.transform.position) && At(r.m.char2Transform, five.transform.position) && !r.m.canMove, 6));
            Assert.Equal((6 * round).ToString(), r.m.scoreText2.text);
            // The local cancel must be sent before the rival moves player 1 onto tile 4, the
            // type-1 tile. Player 1 plays chomagh_zadan in round 1, when the power1 shield is
            // held, and gire_temsa in later rounds.
            r.m.CancelTurn();
            Assert.True(r.Until(() => Got(rival, "cancel").Count == round, 1));
            Event(rival, "pos", Pos(1, four));
            Assert.True(r.Until(() => r.m.char1Animator.CurrentState == (round == 1 ? "chomagh_zadan" : "gire_temsa"), 6));
            if (round == 1) Event(rival, "cancel", "1");
        }
        // After three rounds, player 1 holds 6 and player 2 holds 18. The local player wins, which
        // raises coins to 1500 and trophy to 7.
        Assert.True(r.Until(() => r.endMenu.activeSelf, 5));
        Assert.Equal("6", r.m.scoreText1.text);
        Assert.Equal("18", r.m.scoreText2.text);
        Assert.Equal(Won, r.m.finalText.text);
        Assert.Equal(1500, PlayerPrefs.GetInt("coins"));
        Assert.Equal(7, PlayerPrefs.GetInt("trophy"));
        // The match stays online to the end and never switches to the AI.
        Assert.False(r.m.isAI);
    }

    [Fact]
    public void JumpBoardRivalLeavingMidMatchHandsPlayerOneTheWinAtOnce()
    {
        // The first board gives tile 4 type 1. The local client builds and sends it as player 1.
        var r = new BoardGamesTests.Risk(new[] { 0, 0, 0, 0, 1, 0 }, new int[6]);
        PlayerPrefs.SetInt("coins", 500);
        // The local player connects before the rival joins, so it is player 1 and is the one that
        // sends the design.
        var rival = Online("risk", false, r.m.backtoryManager = Backend());
        Assert.True(r.Until(() => Got(rival, "design", null).Count == 1, 3));
        Assert.Equal(1, r.m.myTurn);
        // The design sent is the board player 1 built: "&id=type" for each tile.
        var design = Got(rival, "design", null)[0]["content"].Split('&').Skip(1).Select(p => p.Split('='))
            .ToDictionary(p => int.Parse(p[0]), p => int.Parse(p[1]));
        var tiles = GameObject.FindGameObjectsWithTag("block").Select(t => t.GetComponent<block>()).ToDictionary(t => t.id, t => t.type);
        Assert.Equal(tiles.OrderBy(t => t.Key), design.OrderBy(t => t.Key));
        Assert.Equal(new[] { 4 }, design.Where(t => t.Value == 1).Select(t => t.Key));

        // The rival picks character 1 as player 2, which must show chars2[1].
        Transfer(rival, "type", "char", "char", "1", "player", "2");
        Assert.True(r.Until(() => r.m.chars2[1].activeSelf, 1));
        // The rival's insurance keeps a fifth of player 1's 6 points on its first trap fall only.
        Transfer(rival, "type", "power2", "player", "2");
        for (int round = 1; round <= 2; round++)
        {
            // A round is ready when a new design has gone out (one per round) and player 1 stands
            // at x 5.
            Assert.True(r.Until(() => Got(rival, "design", null).Count == round && r.m.char1Transform.position.x == 5, 30));
            GameObject five = r.Tile(5);
            EngineHost.Tap(five);
            // Both players go to tile 5: player 2's score reads 6 in round 1 and 1 + 6 = 7 in
            // round 2. After the rival then moves onto the trap tile 4, it reads 1 both times.
            Event(rival, "pos", Pos(2, five));
            Assert.True(r.Until(() => At(r.m.char1Transform, five.transform.position) && At(r.m.char2Transform, five.transform.position) && !r.m.canMove, 6));
            Assert.Equal(round == 1 ? "6" : "7", r.m.scoreText2.text);
            r.m.CancelTurn();
            Assert.True(r.Until(() => Got(rival, "cancel", "1").Count == round, 1));
            Event(rival, "pos", Pos(2, r.Tile(4)));
            Assert.True(r.Until(() => r.m.char2Animator.CurrentState == "gire_temsa", 6));
            Assert.Equal("1", r.m.scoreText2.text);
        }

        // The rival leaves mid-match. The left notice names it, and the end menu then gives the
        // local player the win and the 1000-coin reward.
        rival.Leave();
        Assert.True(r.Until(() => r.m.playerLeftUI.activeSelf, 1));
        Assert.Equal("reza left game", r.m.playerLeftText.text);
        Assert.True(r.Until(() => r.endMenu.activeSelf, 3));
        Assert.Equal(Won, r.m.finalText.text);
        Assert.Equal(1500, PlayerPrefs.GetInt("coins"));
        // The pending bot game never takes over.
        r.Until(() => false, 15);
        Assert.False(r.m.isAI);
    }

    [Fact]
    public void DiggingAsPlayerTwoBuildsTheReceivedLevelPlaysMovesWhenBothArriveAndEndsWhenBothAreCaught()
    {
        // The four positions go to the Dig kit.
        Vector2 a = new Vector2(-5.4f, -0.7f), b = new Vector2(0.6f, -1.9f), c = new Vector2(-3f, -3.1f);
        // The setup callback replaces every types entry with a fresh "cell" piece that has its own
        // sprite. This keeps the types' sprites apart for the sprite count below.
        var d = new BoardGamesTests.Dig(new[] { new Vector2(0, -6), a, b, c }, m => m.types = m.types.Select(t =>
        {
            GameObject type = BoardGamesTests.Dig.Piece("cell", null);
            type.GetComponent<SpriteRenderer>().sprite = new Sprite();
            return type;
        }).ToArray());
        // The rival joins first, so the local player is player 2 and must wait for player 1's
        // level.
        var rival = Online("dig", true, d.m.backtoryManager = Backend());
        Assert.True(EngineHost.RunUntil(() => !d.m.OnlineMatchUI.activeSelf, 2));
        // Player 1's level: its tile 2 in place of each cell but a gold at square 47 and a trash at 48, next to player 2.
        string level = string.Concat(Enumerable.Range(0, 60).Select(i => i == 47 ? "&3=0" : i == 48 ? "&1=0" : "&5=2"));
        Transfer(rival, "type", "design", "value", level);
        // Two engine steps let the received level be built before it is counted.
        EngineHost.Step();
        EngineHost.Step();
        Assert.Single(GameObject.FindGameObjectsWithTag("gold"));
        Assert.Single(GameObject.FindGameObjectsWithTag("trash"));
        Assert.Equal(60, UnityEngine.Object.FindObjectsOfType<SpriteRenderer>().Count(s => s.name == "cell"));
        // 58 cells use types[2]'s sprite: the 60 cells minus the gold and the trash.
        Assert.Equal(58, UnityEngine.Object.FindObjectsOfType<SpriteRenderer>().Count(s => s.sprite == d.m.types[2].GetComponent<SpriteRenderer>().sprite));

        // Round 1: the rival's shield takes the enemy's catch; player 2 digs the gold and the trash.
        Transfer(rival, "type", "power", "powerType", "shield", "player", "1");
        // Three moves are queued and sent together as one input, joined in press order: "&L&U&D".
        foreach (string m in new[] { "L", "U", "D" }) d.m.ButtonOnline(m);
        Assert.True(EngineHost.RunUntil(() => Got(rival, "input").Count == 1, 1));
        Assert.Equal(D("type", "input", "player", "2", "inputString", "&L&U&D"), Got(rival, "input")[0]);
        // After 1.5 s player 2 is still at x 5.4, so the moves wait for the rival's input.
        EngineHost.Run(1.5f);
        Assert.Equal(5.4f, d.m.char2.position.x);
        // Once both inputs are in, the round plays until the enemy enters "goin". Player 2 scores
        // 40, player 1's shield is used up, and player 1 is not killed.
        Transfer(rival, "type", "input", "player", "1", "inputString", "&U&D&U");
        Assert.True(EngineHost.RunUntil(() => d.enemy.GetComponent<Animator>().CurrentState == "goin", 8));
        Assert.Equal("40", d.m.scoreText2.text);
        Assert.False(d.m.hasPowerShield1);
        Assert.NotEqual("die", d.m.char1.GetComponent<Animator>().CurrentState);
        // Round 2: the enemy catches player 2, who can send no more moves.
        foreach (string m in new[] { "L", "L", "L" }) d.m.ButtonOnline(m);
        Transfer(rival, "type", "input", "player", "1", "inputString", "&U&R&R");
        Assert.True(EngineHost.RunUntil(() => d.m.char2.GetComponent<Animator>().CurrentState == "die", 8));
        Assert.NotEqual("die", d.m.char1.GetComponent<Animator>().CurrentState);
        EngineHost.Run(2f);
        // A caught player's input is not sent: the input count stays at 2.
        d.m.ButtonOnline("U");
        EngineHost.Step();
        Assert.Equal(2, Got(rival, "input").Count);
        // Round 3: player 1's moves play alone; the enemy catches it and the match ends.
        Transfer(rival, "type", "input", "player", "1", "inputString", "&D&D&D");
        Assert.True(EngineHost.RunUntil(() => d.m.endText.gameObject.activeSelf, 8));
        Assert.Equal("die", d.m.char1.GetComponent<Animator>().CurrentState);
        // The local player, who was caught first, is still named the winner.
        Assert.Equal("ali WINS", d.m.endText.text);
    }

    [Theory]
    [InlineData(false, "ali WINS")]
    [InlineData(true, "reza WINS")]
    public void DiggingOnlineEndsAfterFifteenTurnsWithNobodyCaught(bool rivalFirst, string winner)
    {
        // Plain cells only, a gold next to player 1, and the enemy far from both players.
        var d = new BoardGamesTests.Dig(new[] { new Vector2(0, -6), new Vector2(0, -5.5f) }, m =>
        {
            // Every square is 1, and one gold is placed by hand at (-4.2, -1.9).
            m.squares = Enumerable.Repeat(1, 60).ToArray();
            UnityEngine.Object.Instantiate(m.goldPrefab, new Vector3(-4.2f, -1.9f, -1), Quaternion.identity);
        });
        var rival = Online("dig", rivalFirst, d.m.backtoryManager = Backend());
        Assert.True(EngineHost.RunUntil(() => !d.m.OnlineMatchUI.activeSelf, 2));
        // The player numbers follow join order: whoever joins second is player 2.
        string me = rivalFirst ? "2" : "1", them = rivalFirst ? "1" : "2";
        // As player 2, the local client needs player 1's level first: 60 "&9" fields.
        if (rivalFirst) Transfer(rival, "type", "design", "value", string.Concat(Enumerable.Repeat("&9", 60)));
        for (int turn = 1; turn <= 15; turn++)
        {
            // Each turn both sides send "&R&L&R" and the engine runs for 4 s. totalTurns must
            // equal the turn number, and the end text must show only after turn 15.
            foreach (string m in new[] { "R", "L", "R" }) d.m.ButtonOnline(m);
            Assert.True(EngineHost.RunUntil(() => Got(rival, "input", me).Count == turn, 1));
            Transfer(rival, "type", "input", "player", them, "inputString", "&R&L&R");
            EngineHost.Run(4f);
            Assert.Equal(turn, d.m.totalTurns);
            Assert.Equal(turn == 15, d.m.endText.gameObject.activeSelf);
        }
        // Player 1, next to the gold, ends with 30 in both orders. The winner text therefore names
        // whoever joined first.
        Assert.Equal("30", d.m.scoreText1.text);
        Assert.Equal(winner, d.m.endText.text);
    }

    [Fact]
    public void YogaAsPlayerTwoShowsPlayerOnesPosesWaitsForTheRivalsPicksAndIsJudged()
    {
        // YogaTests.Match(0, s => s) is given an identity function.
        YogaTests.Yoga y = YogaTests.Match(0, s => s);
        y.Open();
        // The rival joins first, so the local player is player 2 and the rival is shown in the
        // first name slot.
        var rival = Online("yoga", true, y.c.backtoryManager = Backend());
        Assert.True(y.RunUntil(() => !y.c.WaitImage.activeSelf, 2));
        Animator wey = y.wey;
        // In round 3 the replay item shows player 2's own poses again, in its own palette.
        Sprite own = null;
        // Runs before the local picks. In round 3 it records the sprite shown for pos and presses
        // replay, and the last assertion expects that same sprite.
        y.beforePicks = () => { if (y.Rounds == 3) { own = y.pos.GetComponent<SpriteRenderer>().sprite; y.replay.Press(); } };
        for (int round = 1; round <= 3; round++)
        {
            // Left poses 2,3,1 and right poses 1,2,3 (the local player's).
            Transfer(rival, "type", "initialRandomValues", "1", "2", "2", "3", "3", "1", "4", "1", "5", "2", "6", "3");
            Assert.True(y.RunUntil(() => Got(rival, "selectedValues").Count == round, 60));
            // The local picks 1, 2, 3 must be sent as player 2 in keys "1" to "3".
            Assert.Equal(D("type", "selectedValues", "player", "2", "1", "1", "2", "2", "3", "3"), Got(rival, "selectedValues").Last());
            // y.shown gains the three poses 1, 2, 3 each round. In round 3 the replay adds them
            // again, making six entries.
            Assert.Equal(round < 3 ? new[] { 1, 2, 3 } : new[] { 1, 2, 3, 1, 2, 3 }, y.shown.Skip(3 * (round - 1)));
            // Nothing is judged until the rival's picks arrive.
            y.RunUntil(() => false, 3);
            // Each judged round adds six "hit" triggers on wey, so before the rival answers the
            // count still equals that of the earlier rounds.
            Assert.Equal(6 * (round - 1), wey.TriggerHistory.Count(t => t == "hit"));
            if (round == 1) Transfer(rival, "type", "PowerUp", "PUType", "Shield", "player", "1");
            // The rival's picks are 3, 1, 2 as player 1.
            Transfer(rival, "type", "selectedValues", "player", "1", "1", "3", "2", "1", "3", "2");
            // The round is over once the next round is set up (after the third, the winner is shown).
            Assert.True(y.RunUntil(() => wey.TriggerHistory.Count(t => t == "hit") == 6 * round && (round == 3 || !y.c.showPanel.transform.GetChild(3).gameObject.activeSelf), 60));
        }
        Assert.True(y.RunUntil(() => y.c.EndWindow.activeSelf, 10));
        // Final scores: player 1 (the rival) has 3 and player 2 (local) has 9.
        Assert.Equal("3", y.Text(y.c.leftScoreP));
        Assert.Equal("9", y.Text(y.c.rightScoreP));
        Assert.Equal(6, y.Hits(true));
        Assert.Same(own, y.pos.GetComponent<SpriteRenderer>().sprite);
        Assert.Equal("!ﻯﺩﺮﺑ", y.c.endText.text);
        Assert.Equal("reza", y.c.p1NameUI.text);
        Assert.Equal("ali", y.c.p2NameUI.text);
    }

    [Fact]
    public void DuelAsPlayerTwoShowsPlayerOnesSpinAndRevealsEachTurnOnlyWithBothInputs()
    {
        // Resets the duel state and sets the local character to 1 before the duel opens.
        DuelAndTossTests.Clean();
        myBacktory.myChar = 1;
        var d = DuelAndTossTests.OpenDuel();
        var rival = Online("duel", true, d.b);
        Assert.True(EngineHost.RunUntil(() => Got(rival, "char").Count == 1, 2));
        // The local client sends its character 1 as player 2.
        Assert.Equal(D("type", "char", "player", "2", "value", "1"), Got(rival, "char")[0]);
        Transfer(rival, "type", "char", "player", "1", "value", "2");
        // Player 1's spin result is "1&2". It must appear on the fourth button's two images, give
        // p2Buttons[3] id 2, and swap the avatars so that avatar 1 shows the rival's 2.
        Transfer(rival, "type", "random", "player", "1", "value", "1&2");
        Assert.True(EngineHost.RunUntil(() => d.m.canSelect, 1));
        EngineHost.Run(0.1f);
        Assert.Same(d.m.buttonSprites[1], d.m.button4Image.sprite);
        Assert.Same(d.m.buttonSprites[2], d.m.button4Image2.sprite);
        Assert.Equal(2, d.m.p2Buttons[3].GetComponent<duelButton>().id);
        Assert.Same(d.m.avatarSprites[2], d.m.avatarImage1.sprite);
        Assert.Same(d.m.avatarSprites[1], d.m.avatarImage2.sprite);

        // Player 2 picks spear, shield, mace; player 1 mace, spear, shield: player 1 loses 10, 20, 30.
        int[] rivalPicks = { 2, 0, 1 };
        for (int turn = 0; turn < 3; turn++)
        {
            // A local pick locks selection and is sent with value and index both equal to the
            // button number.
            d.m.ButtonSelect(d.m.p2Buttons[turn].GetComponent<duelButton>());
            Assert.False(d.m.canSelect);
            Assert.True(EngineHost.RunUntil(() => Got(rival, "input").Count == turn + 1, 1));
            Assert.Equal(D("type", "input", "player", "2", "value", "" + turn, "index", "" + turn), Got(rival, "input")[turn]);
            // Half a second later Played has no new entry, so nothing is revealed while only one
            // side has chosen.
            EngineHost.Run(0.5f);
            Assert.Equal(turn, d.cam.Played.Count);
            Transfer(rival, "type", "input", "player", "1", "value", "" + rivalPicks[turn], "index", "" + rivalPicks[turn]);
            int t = turn;
            Assert.True(EngineHost.RunUntil(() => d.cam.Played.Count == t + 1, 1));
            // The rival's pick hides its p1 button. Both picks' sprites then fill the cards for
            // this turn.
            Assert.False(d.m.p1Buttons[rivalPicks[turn]].gameObject.activeSelf);
            Assert.Same(d.m.buttonSprites[rivalPicks[turn]], d.m.p1Cadrs[turn].GetChild(0).GetComponent<Image>().sprite);
            Assert.Same(d.m.buttonSprites[turn], d.m.p2Cadrs[turn].GetChild(0).GetComponent<Image>().sprite);
            // StartRunAnim and Start_Fight are invoked directly by message before the next turn or
            // the result screen.
            d.c.SendMessage("StartRunAnim");
            d.c.SendMessage("Start_Fight");
            Assert.True(EngineHost.RunUntil(() => t < 2 ? d.m.currentTurn == t + 1 && d.m.canSelect : d.c.Res.gameObject.activeSelf, 5));
        }
        // Player 1 health is 100 − 10 − 20 − 30 = 40, player 2 is untouched, and player 2 wins all
        // three turns.
        Assert.Equal(40, d.c.P1_H);
        Assert.Equal(100, d.c.P2_H);
        Assert.Equal(0, StaticVars.Score1);
        Assert.Equal(3, StaticVars.Score2);
        Assert.True(d.c.Res.GetChild(1).GetChild(0).gameObject.activeSelf);
    }
}
