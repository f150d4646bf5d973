/*
 * Tests the onion-eating, compliment and tug minigames against the bot by building each scene's
 * objects in code, stepping frames through EngineHost, and then checking score texts, end windows
 * and the saved PlayerPrefs. Fresh resets the shared static state and must run before a scene is
 * opened. SceneKit.Open then calls a builder that wires the fields, including private ones through
 * Set. KingFrame and GirlFrame each step one frame and replay animation events from the animators'
 * histories, both reading from the shared seen cursor. Each Start helper resets, opens the scene
 * and waits until play can begin.
 */
using System;
using System.Reflection;
using Backtory.Core.Public;
using Spine.Unity;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

// Onion eating (PiazKhori), the compliment game (eshghoolaneh) and the tug game (motakka) against the bot.
public class BotGamesOneTests
{
    /// <summary>
    /// Say looks each button's text up here and treats even indexes as good words and odd ones as
    /// bad, so the order of entries decides which buttons count as good; BuildEshgh puts these six
    /// on the six buttons in this order.
    /// </summary>
    static readonly string[] Words = { "ﭗﯿﺗ ﺵﻮﺧ", "ﻖﻤﺣﺍ", "ﺎﺒﯾﺯ", "ﺖﺷﺯ", "ﺵﻮﻫﺎﺑ", "ﻕﺎﭼ" };
    /// <summary>
    /// The end text that the lost PiazKhori and tug tests expect.
    /// </summary>
    const string LoseText = "!ﻰﺘﺧﺎﺑ";

    // ---- scene building ----

    static void Fresh(bool login)
    {
        SceneKit.Fresh();
        // Character index 2 is why the lost tests expect AvatarsSad[2] and avatarLoseSprites[2] on
        // the end window.
        myBacktory.myChar = 2;
        myBacktory.isLogin = login;
        myBacktory.power1Active = myBacktory.power2Active = myBacktory.power3Active = false;
        ghasrManager.wonGame = false;
        // The starting balances of 500 coins, 20 xp and 5 trophies are the base for every
        // AssertPrefs expectation, e.g. a win paying 1000 coins and 10 xp gives 1500 and 30.
        PlayerPrefs.SetInt("coins", 500);
        PlayerPrefs.SetInt("xp", 20);
        PlayerPrefs.SetInt("trophy", 5);
        // Both cursors are static and shared by every test, so they are reset here; otherwise a
        // new scene's fresh history would be read from an old offset and events would be skipped.
        seen = 0;
        pullAt = -1f;
        // Only a logged-in run registers and selects a user, whose name the won PiazKhori test
        // later expects in playerNameTXT.
        if (login)
        {
            BacktoryServer.AddUser("sara", "secret1");
            BacktoryServer.SetCurrentUser("sara");
        }
    }

    // Sets fields by name, as the inspector sets the private [SerializeField] ones: Set(o, "name", value, ...).
    static void Set(object o, params object[] pairs)
    {
        // Pairs alternate name then value, so the array must have an even length; fields are
        // looked up on the object's runtime type, public or not, instance only.
        for (int i = 0; i < pairs.Length; i += 2)
            o.GetType().GetField((string)pairs[i], BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).SetValue(o, pairs[i + 1]);
    }

    /// <summary>
    /// Same lookup as Set, with the field's value cast to T.
    /// </summary>
    static T Get<T>(object o, string field)
    {
        return (T)o.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).GetValue(o);
    }

    /// <summary>
    /// Builds n separate clips, so the code under test has a clip at every index up to n-1 of the
    /// arrays it is given.
    /// </summary>
    static AudioClip[] Clips(int n)
    {
        AudioClip[] a = new AudioClip[n];
        for (int i = 0; i < n; i++) a[i] = new AudioClip("clip" + i, 0.5f);
        return a;
    }

    static Sprite[] Sprites(int n)
    {
        Sprite[] a = new Sprite[n];
        for (int i = 0; i < n; i++) a[i] = new Sprite();
        return a;
    }

    /// <summary>
    /// An inactive object with no parent, used for panels and popups that the games switch on
    /// later.
    /// </summary>
    static GameObject Off(string name) { return Ob(name, null, false); }
    static GameObject Ob(string name, GameObject parent = null, bool active = true) { return SceneKit.Obj(name, parent, active); }
    static T Ad<T>(string name, GameObject parent = null, bool active = true) where T : Component { return SceneKit.Add<T>(name, parent, active); }
    static Text Tx(string name, GameObject parent = null, string text = "") { return SceneKit.Text(name, parent, text); }

    static void AssertPrefs(int coins, int xp, int trophy)
    {
        // Reads the three saved balances that the games pay into at the end of a match.
        Assert.Equal(coins, PlayerPrefs.GetInt("coins"));
        Assert.Equal(xp, PlayerPrefs.GetInt("xp"));
        Assert.Equal(trophy, PlayerPrefs.GetInt("trophy"));
    }

    // The objects every game scene holds: the score service, the canvas and the loading screen.
    static void Common()
    {
        // The api object carries a leaderboard id; "Canvas" is the object the won test expects
        // Exit to remove, and the loading screen's page starts inactive.
        Ad<api>("api").leaderBoardID = "board";
        Ob("Canvas");
        Ad<LevelLoader>("LoadingObject").loadingPage = Off("loadingPage");
    }

    static PiazKhoriController BuildPiaz()
    {
        Common();
        // Manager and king each get an AudioSource next to their script, and the king also gets
        // the Animator whose TriggerHistory KingFrame replays.
        PiazKhoriController c = new GameObject("manager", typeof(AudioSource), typeof(PiazKhoriController)).GetComponent<PiazKhoriController>();
        King king = new GameObject("king", typeof(Animator), typeof(AudioSource), typeof(King)).GetComponent<King>();
        king.piazKhoriController = c;
        king.leftDamage = Off("leftDamage"); king.rightDamage = Off("rightDamage");
        king.Chomagh = Ad<AudioSource>("chomagh");
        // The king's private clip array holds eight entries.
        Set(king, "_audios", Clips(8));
        c.king = king;
        c.LeftPlayers = Ob("LeftPlayers");
        c.RightPlayers = Ob("RightPlayers");
        // Four pairs of characters: each PiazKhor goes under LeftPlayers and each PiazKhorBot
        // under RightPlayers, all inactive at first, each with seven clips in its "audios" field.
        for (int i = 0; i < 4; i++)
        {
            foreach (Type t in new[] { typeof(PiazKhor), typeof(PiazKhorBot) })
            {
                GameObject p = new GameObject(t.Name + i, typeof(Animator), typeof(AudioSource), typeof(SkeletonAnimator), t);
                p.transform.SetParent((t == typeof(PiazKhor) ? c.LeftPlayers : c.RightPlayers).transform);
                p.SetActive(false);
                Set(p.GetComponent(t), "audios", Clips(7));
            }
        }
        // Both scores start as "0", which the tests parse or compare as text.
        c.leftScore = Tx("leftScore", null, "0"); c.rightScore = Tx("rightScore", null, "0");
        c.winStat = Tx("winStat"); c.timer = Tx("timer"); c.highscore = Tx("highscore");
        c.prizeText = Tx("prize"); c.trophyText = Tx("trophy"); c.xpText = Tx("xp");
        c.endText = Tx("endText");
        c.progBarLeft = Ad<Image>("barLeft"); c.progBarRight = Ad<Image>("barRight");
        c.SmokeLeft = Off("smoke"); c.Clock = Ad<Animator>("clock").gameObject;
        // The same three button objects go both into the public buttons array and into the private
        // Item1 to Item3 fields.
        GameObject[] items = { Ad<Button>("item1").gameObject, Ad<Button>("item2").gameObject, Ad<Button>("item3").gameObject };
        c.buttons = items;
        Set(c, "Item1", items[0], "Item2", items[1], "Item3", items[2]);
        c.LeftAvatar = Ad<Image>("leftAvatar"); c.RightAvatar = Ad<Image>("rightAvatar");
        c.Avatars = Sprites(4); c.AvatarsSad = Sprites(4);
        c.left2X = Off("left2X"); c.right2X = Off("right2X");
        c.endEffect = Off("endEffect"); c.prizeUI = Off("prizeUI"); c.EndWindow = Off("endWindow");
        c.EndWindowAvatar = Ad<Image>("endAvatar").gameObject;
        // The double-click item lasts 5 seconds; the double-item test checks that 2X is off after
        // 0.4 + 4.7 = 5.1 seconds.
        c.itemTime = 5f;
        // Private fields; "ready" holds an inactive ReadyScript whose StartGame the tests call to
        // begin the match.
        Set(c, "loading", Off("loading"), "ready", Ad<ReadyScript>("ready", null, false).gameObject, "UI", Off("UI"),
            "playerNameTXT", Tx("playerName").gameObject, "botNameTXT", Tx("botName").gameObject, "popup2X", Off("popup2X"));
        return c;
    }

    // One frame, with the king's clips: his turn clip calls turnAround then See, his angry clip calls ScoreDown.
    static int seen;
    /// <summary>
    /// Walks the animator's TriggerHistory from the shared cursor, so each trigger is replayed
    /// exactly once across calls, then advances one frame.
    /// </summary>
    static void KingFrame(King king)
    {
        Animator a = king.GetComponent<Animator>();
        for (; seen < a.TriggerHistory.Count; seen++)
        {
            if (a.TriggerHistory[seen] == "turnAround") { king.turnAround(); king.See(); }
            else if (a.TriggerHistory[seen] == "angry") king.ScoreDown();
        }
        EngineHost.Step();
    }

    static void RunPiaz(PiazKhoriController c, float seconds, bool clickWhileWatchingBot = false)
    {
        // Loops on unscaled time, so the length of the run in seconds does not depend on the time
        // scale.
        float end = Time.unscaledTime + seconds;
        while (Time.unscaledTime < end)
        {
            // With the flag set, the player clicks in every frame in which the king reports
            // isTurningRight and in no other frame.
            if (clickWhileWatchingBot && c.kingStatus() == King.KingTurn.isTurningRight) EngineHost.MouseUp(0);
            KingFrame(c.king);
        }
    }

    static void WaitKing(PiazKhoriController c, King.KingTurn turn)
    {
        // Gives up after 900 frames, and the assert then fails with the state that was reached.
        for (int i = 0; i < 900 && c.kingStatus() != turn; i++) KingFrame(c.king);
        Assert.Equal(turn, c.kingStatus());
    }

    static PiazKhoriController StartPiaz(bool login)
    {
        Fresh(login);
        PiazKhoriController c = null;
        // The builder runs inside Open, so the returned controller is set only once the scene has
        // been built.
        SceneKit.Open("PiazKhori", () => c = BuildPiaz());
        return c;
    }

    static void AssertSubmitHandled()
    {
        // Checks that a score submission was logged, waits for pending requests, and steps one
        // frame for their callbacks.
        Assert.Contains("Log: SubmitScore", EngineHost.Logs);
        Assert.True(WWW.WaitForRequests());
        EngineHost.Step();
        // When WEB_STANDIN_URL is not set, the request is expected to fail and "fail SubmitScore"
        // to be logged.
        if (Environment.GetEnvironmentVariable("WEB_STANDIN_URL") == null) Assert.Contains("Log: fail SubmitScore", EngineHost.Logs);
        // In either case, no exception may have been logged.
        Assert.DoesNotContain(EngineHost.Logs, l => l.StartsWith("Exception"));
    }

    // ---- PiazKhori ----

    [Fact]
    public void PiazKhoriWonMatchPaysAndExitsToThePalace()
    {
        PiazKhoriController c = StartPiaz(true);
        GameObject loading = Get<GameObject>(c, "loading"), ready = Get<GameObject>(c, "ready");
        // The loading object shows while a logged-in match is being set up.
        Assert.True(loading.activeSelf);
        // After 1.9 seconds the ready screen is still hidden; within 5.2 more it must appear and
        // loading must go.
        RunPiaz(c, 1.9f);
        Assert.False(ready.activeSelf);
        Assert.True(EngineHost.RunUntil(() => ready.activeSelf, 5.2f));
        Assert.False(loading.activeSelf);
        Assert.Equal("sara", Get<GameObject>(c, "playerNameTXT").GetComponent<Text>().text);
        Assert.NotEqual("", Get<GameObject>(c, "botNameTXT").GetComponent<Text>().text);
        // No piaz_HighScore was saved yet, so the high score reads 0.
        Assert.Equal("high: 0", c.highscore.text);

        ready.GetComponent<ReadyScript>().StartGame();
        // 45.5 seconds covers the whole match, with clicks made only while the king is in the
        // isTurningRight state.
        RunPiaz(c, 45.5f, true);
        Assert.Equal("you WON!!", c.winStat.text);
        int left = int.Parse(c.leftScore.text), right = int.Parse(c.rightScore.text);
        Assert.True(right > 0 && left > right);
        Assert.Equal(left, PlayerPrefs.GetInt("piaz_HighScore"));
        RunPiaz(c, 9f);
        // Integer division: for example left 120, right 20 gives 8 + 100/50 = 10 trophies, and a
        // difference of 149 would give 8 + 2.
        int trophies = 8 + (left - right) / 50;
        Assert.True(c.EndWindow.activeSelf);
        Assert.Equal("+" + trophies, c.trophyText.text);
        Assert.Equal("+1000", c.prizeText.text);
        Assert.Equal("+ 10", c.xpText.text);
        Assert.Equal("!ﻯﺩﺮﺑ", c.endText.text);
        // 500 + 1000 coins, 20 + 10 xp, and 5 plus the trophies computed above.
        AssertPrefs(1500, 30, 5 + trophies);
        Assert.True(ghasrManager.wonGame);
        Assert.False(Get<GameObject>(c, "popup2X").activeSelf);
        // The 2X popup appears only about 2 seconds after the end window's results.
        RunPiaz(c, 2.1f);
        Assert.True(Get<GameObject>(c, "popup2X").activeSelf);
        AssertSubmitHandled();

        c.Exit();
        // Exit removes the canvas at once, while the scene switch becomes visible only after the
        // next frame.
        Assert.Null(GameObject.Find("Canvas"));
        EngineHost.Step();
        Assert.Equal("ghasr", SceneManager.GetActiveScene().name);
    }

    [Fact]
    public void PiazKhoriLostMatchShowsTheResultOnlyAndResetReloads()
    {
        PiazKhoriController c = StartPiaz(false);
        GameObject ready = Get<GameObject>(c, "ready");
        // Without login the ready screen is shown immediately.
        Assert.True(ready.activeSelf);
        ready.GetComponent<ReadyScript>().StartGame();
        // No clicks at all, so the player's score stays 0 and the match is lost.
        RunPiaz(c, 45.5f);
        Assert.Equal("you LOST!!", c.winStat.text);
        Assert.Equal("0", c.leftScore.text);
        RunPiaz(c, 11.5f);
        Assert.True(c.EndWindow.activeSelf);
        Assert.Equal(LoseText, c.endText.text);
        Assert.Equal("0", c.prizeText.text);
        Assert.Equal("0", c.trophyText.text);
        // Sad avatar at index 2, matching myChar set in Fresh.
        Assert.Same(c.AvatarsSad[2], c.EndWindowAvatar.GetComponent<Image>().sprite);
        Assert.False(Get<GameObject>(c, "popup2X").activeSelf);
        AssertPrefs(500, 20, 5);
        Assert.False(ghasrManager.wonGame);

        c.reset();
        EngineHost.Step();
        // Unity's overloaded == reports the destroyed controller as null once the reload has run.
        Assert.True(c == null);
        Assert.Equal("PiazKhori", SceneManager.GetActiveScene().name);
    }

    [Fact]
    public void KingPunishesThePlayerEatingInHisSightWithTenPointsAndAFourSecondLock()
    {
        PiazKhoriController c = StartPiaz(false);
        c.king.transform.localScale = new Vector3(-.45f, .45f, 1f);    // he faces the bot at first
        Get<GameObject>(c, "ready").GetComponent<ReadyScript>().StartGame();
        // Waits until the king is turning left before the player eats.
        WaitKing(c, King.KingTurn.isTurningLeft);
        c.player.eat();                                     // caught before any turn sound has started
        RunPiaz(c, 0.1f);
        // Damage on the left appears within 0.1 seconds of being caught.
        Assert.True(c.king.leftDamage.activeSelf);
        // Being caught this early must not log a null-coroutine error.
        Assert.DoesNotContain(EngineHost.Logs, l => l.Contains("coroutine is null"));
        WaitKing(c, King.KingTurn.isTurningRight);
        string botScore = c.rightScore.text;
        // Fifteen clicks while he turns right add one each, and the bot's score does not change.
        for (int i = 0; i < 15; i++) { EngineHost.MouseUp(0); KingFrame(c.king); }
        Assert.Equal("15", c.leftScore.text);
        Assert.Equal(botScore, c.rightScore.text);

        WaitKing(c, King.KingTurn.isTurningLeft);
        // One more click brings the score to 16, before the eat clip's event fires under his gaze.
        EngineHost.MouseUp(0);
        KingFrame(c.king);
        c.player.eat();                                     // event of the player's eat clip
        KingFrame(c.king);
        Assert.True(c.king.leftDamage.activeSelf);
        KingFrame(c.king);
        // The penalty is 10 points: 16 - 10 = 6.
        Assert.Equal("6", c.leftScore.text);
        // The catch also locks clicking.
        Assert.False(c.player.canClick);
        // One second into the lock, a click is still ignored.
        RunPiaz(c, 1f);
        EngineHost.MouseUp(0);
        KingFrame(c.king);
        Assert.Equal("6", c.leftScore.text);
        // After about 4.1 seconds in total the lock and the damage mark have cleared.
        RunPiaz(c, 3.1f);
        Assert.True(c.player.canClick);
        Assert.False(c.king.leftDamage.activeSelf);
    }

    [Fact]
    public void DoubleItemCountsTwoPerClickForItsTimeAndSkipsItsOwnTap()
    {
        PiazKhoriController c = StartPiaz(false);
        Get<GameObject>(c, "ready").GetComponent<ReadyScript>().StartGame();
        // The blind item turns on the left smoke; the tap that picked it does not score.
        c.BlindItem();
        EngineHost.MouseUp(0);                              // the tap on the blind item's button
        KingFrame(c.king);
        Assert.Equal("0", c.leftScore.text);
        Assert.True(c.SmokeLeft.activeSelf);
        // The tap that picks the double item is likewise not counted.
        c.DoubleItem();
        EngineHost.MouseUp(0);                              // the tap on the item button
        KingFrame(c.king);
        Assert.Equal("0", c.leftScore.text);
        Assert.True(c.left2X.activeSelf);
        // While 2X is active, one click adds 2 and fires the player's "double" trigger.
        RunPiaz(c, 0.4f);
        EngineHost.MouseUp(0);
        KingFrame(c.king);
        Assert.Equal("2", c.leftScore.text);
        Assert.True(c.player.GetComponent<Animator>().WasTriggered("double"));
        // After 0.4 + 4.7 = 5.1 seconds, longer than the 5-second itemTime, 2X is off and a click
        // adds 1, so the score is 3.
        RunPiaz(c, 4.7f);
        Assert.False(c.left2X.activeSelf);
        EngineHost.MouseUp(0);
        KingFrame(c.king);
        Assert.Equal("3", c.leftScore.text);
    }

    // ---- compliment game ----

    static eshghoolaneh BuildEshgh()
    {
        Common();
        eshghoolaneh e = Ob("manager").AddComponent<eshghoolaneh>();
        e.chars = Ob("chars").transform;
        e.chars.localPosition = new Vector3(5, 0, 0);
        for (int i = 0; i < 4; i++)
        {
            new GameObject("char" + i, typeof(Animator), typeof(SkeletonAnimator)).transform.SetParent(e.chars);
        }
        e.sentencePos = Ob("sentencePos").transform;
        e.kingAnim = Ad<Animator>("kingAnim"); e.girlAnim = Ad<Animator>("girl");
        e.hudNameText = Tx("hudName"); e.trophyText = Tx("trophy");
        e.xpText = Tx("xp"); e.prizeText = Tx("prize");
        // Six buttons, each a text showing Words[i]; Say finds buttons through these texts.
        e.buttons = new Transform[6]; e.buttonTexts = new Text[6];
        for (int i = 0; i < 6; i++)
        {
            e.buttonTexts[i] = Tx("word" + i, null, Words[i]);
            e.buttons[i] = e.buttonTexts[i].transform;
        }
        e.sentence1 = Off("sentence1"); e.sentence2 = Off("sentence2"); e.sentenceMove = Tx("sentenceMove").gameObject;
        e.wordsPage = Off("wordsPage"); e.sentenceBlob = Off("sentenceBlob");
        e.music = Ad<AudioSource>("music");
        e.buttonPowerAnim1 = Ad<Animator>("power1"); e.buttonPowerAnim2 = Ad<Animator>("power2"); e.buttonPowerAnim3 = Ad<Animator>("power3");
        e.endMenu = Off("endMenu");
        e.avatarSprites = Sprites(4); e.avatarLoseSprites = Sprites(4);
        e.avatarImage = Ad<Image>("avatar"); e.avatarImageEnd = Ad<Image>("avatarEnd");
        e.girlAudio = Ad<AudioSource>("girlAudio"); e.charAudio = Ad<AudioSource>("charAudio");
        e.girlHappyClip = new AudioClip("happy", 1f); e.girlSadClip = new AudioClip("sad", 1f);
        // Four clips for each reaction array.
        e.ahmaghClips = Clips(4); e.bahooshClips = Clips(4); e.chaghClips = Clips(4); e.khoshtipClips = Clips(4);
        e.zeshtClips = Clips(4); e.zibaClips = Clips(4); e.zanNemikhamClips = Clips(4); e.magarZoorClips = Clips(4);
        // A copy, so any change the game makes to e.words leaves Words, which Say uses for its
        // lookups, unchanged.
        e.words = (string[])Words.Clone();
        e.indexTransform = Ob("index").transform;
        e.fillR = Ob("fillR").transform; e.fillL = Ob("fillL").transform;
        e.timerHand = Ob("timerHand").transform;
        e.popup2X = Off("popup2X");
        return e;
    }

    static eshghoolaneh StartEshgh()
    {
        Fresh(false);
        eshghoolaneh e = null;
        SceneKit.Open("m_eshghholaneh", () => e = BuildEshgh());
        // The words page must open within 2 seconds of the scene starting.
        Assert.True(EngineHost.RunUntil(() => e.wordsPage.activeSelf, 2f));
        return e;
    }

    // Presses the word button showing a good (compliment) or bad word.
    static void Say(eshghoolaneh e, bool good)
    {
        // A text not found in Words gives index -1, and -1 % 2 is -1 in C#, so such a button
        // counts as bad.
        foreach (Text t in e.buttonTexts)
        {
            int i = Array.IndexOf(Words, t.text);
            // Presses the first matching button and steps one frame so the press takes effect.
            if ((i % 2 == 0) == good) { e.ButtonText(t); EngineHost.Step(); return; }
        }
        throw new InvalidOperationException("no such word on the buttons");
    }

    [Fact]
    public void ComplimentGameWonWithBadWordsWhileTheKingIsAway()
    {
        eshghoolaneh e = StartEshgh();
        // Waits up to 6 seconds for the king's "sarak_out" state, that is, for him to be away.
        Assert.True(EngineHost.RunUntil(() => e.kingAnim.CurrentState == "sarak_out", 6f));
        for (int i = 0; i < 6; i++) Say(e, false);
        // The fill scale is a tenth of the meter index: 240 gives 24 on fillR, and likewise -40
        // gives -4 on fillL later.
        Assert.Equal(240f, e.indexTransform.localPosition.x, 3);
        Assert.Equal(24f, e.fillR.localScale.x, 3);
        Assert.False(e.wordsPage.activeSelf);
        Assert.True(ghasrManager.wonGame);
        Assert.Equal("+10", e.trophyText.text);
        Assert.Equal("+ 15", e.xpText.text);
        Assert.Equal("+1000", e.prizeText.text);
        // 500 + 1000 coins, 20 + 15 xp, 5 + 10 trophies.
        AssertPrefs(1500, 35, 15);
        // The popup appears after about 2.1 seconds, and the end menu only after about 4.1.
        EngineHost.Run(2.1f);
        Assert.True(e.popup2X.activeSelf);
        Assert.False(e.endMenu.activeSelf);
        EngineHost.Run(2f);
        Assert.True(e.endMenu.activeSelf);
        AssertSubmitHandled();
    }

    [Fact]
    public void ComplimentGameLostWithBadWordsInTheKingsSight()
    {
        eshghoolaneh e = StartEshgh();
        // At the start the king is in sight, in the "sarak_in" state.
        Assert.Equal("sarak_in", e.kingAnim.CurrentState);
        for (int i = 0; i < 3; i++) Say(e, false);
        // Three bad words in his sight push the meter to -240, which ends the game lost.
        Assert.Equal(-240f, e.indexTransform.localPosition.x, 3);
        Assert.Equal("0", e.prizeText.text);
        Assert.Equal("0", e.trophyText.text);
        Assert.Same(e.avatarLoseSprites[2], e.avatarImageEnd.sprite);
        EngineHost.Run(4.1f);
        Assert.True(e.endMenu.activeSelf);
        Assert.False(e.popup2X.activeSelf);
        AssertPrefs(500, 20, 5);
        Assert.False(ghasrManager.wonGame);
    }

    [Fact]
    public void MeterKeepsStillForAComplimentInSightLosesFortyALapAndStopsAtMinus240()
    {
        eshghoolaneh e = StartEshgh();
        // A compliment in sight leaves the meter at 0.
        Say(e, true);
        Assert.Equal(0f, e.indexTransform.localPosition.x, 3);
        // About 3 seconds later it has dropped 40, shown only on the left fill.
        EngineHost.Run(3.1f);
        Assert.Equal(-40f, e.indexTransform.localPosition.x, 3);
        Assert.Equal(-4f, e.fillL.localScale.x, 3);
        Assert.Equal(0f, e.fillR.localScale.x, 3);
        // Left alone, it keeps dropping until the game ends at -240, and it stays there
        // afterwards.
        Assert.True(EngineHost.RunUntil(() => e.endMenu.activeSelf, 25f));
        Assert.Equal(-240f, e.indexTransform.localPosition.x, 3);
        Assert.Equal("0", e.prizeText.text);
        EngineHost.Run(3.5f);
        Assert.Equal(-240f, e.indexTransform.localPosition.x, 3);
    }

    // ---- tug game ----

    static motakka BuildTug()
    {
        Common();
        motakka t = Ob("manager").AddComponent<motakka>();
        t.chars = Ob("chars").transform;
        for (int i = 0; i < 4; i++) Ad<Animator>("char" + i, t.chars.gameObject);
        // The girl's motakkhaGirl points back to the manager; GirlFrame and the tests send
        // StartAngry and EndAngry to this object.
        GameObject girl = new GameObject("girl", typeof(Animator), typeof(SkeletonAnimator), typeof(motakkhaGirl));
        girl.GetComponent<motakkhaGirl>().motakka = t;
        t.girl = girl.transform;
        t.motaka = Ad<Animator>("motaka").transform;
        t.endText = Tx("endText"); t.prizeText = Tx("prize"); t.trophyText = Tx("trophy"); t.xpText = Tx("xp");
        t.buttonPowerAnim1 = Ad<Animator>("power1"); t.buttonPowerAnim2 = Ad<Animator>("power2"); t.buttonPowerAnim3 = Ad<Animator>("power3");
        // The bar's skeleton carries the "maye_bone" whose X position Bar reads.
        t.barAnim = new GameObject("bar", typeof(Animator), typeof(SkeletonAnimator)).GetComponent<Animator>();
        t.avatarImage1 = Ad<SpriteRenderer>("avatar"); t.avatarImageEnd = Ad<Image>("avatarEnd");
        t.avatarSprites = Sprites(4); t.avatarLoseSprites = Sprites(4);
        t.endMenu = Off("endMenu"); t.cd3 = Off("cd3"); t.cd2 = Off("cd2"); t.cd1 = Off("cd1"); t.cdStart = Off("cdStart");
        t.girlAudio = Ad<AudioSource>("girlAudio"); t.charAudio = Ad<AudioSource>("charAudio");
        t.girlStartClips = Clips(2); t.girlLoseClips = Clips(2); t.girlWinClips = Clips(2);
        t.tekanmadeClips = Clips(4); t.arambashClips = Clips(4); t.oftadamClips = Clips(4); t.fararClips = Clips(4); t.zannemikhamClips = Clips(4);
        t.biapaeinClip = new AudioClip("biapaein", 1f);
        t.popup2X = Off("popup2X");
        return t;
    }

    static motakka StartTug()
    {
        Fresh(false);
        motakka t = null;
        SceneKit.Open("m_motakka", () => t = BuildTug());
        // Runs through the countdown so that input is accepted from here on.
        EngineHost.Run(4.05f);                               // the 3-2-1 countdown
        Assert.False(t.cdStart.activeSelf);
        return t;
    }

    /// <summary>
    /// The bar's position: wins are checked at 1.5 or more, and the losses in these tests at below
    /// -1.8.
    /// </summary>
    static float Bar(motakka t) { return t.barAnim.GetComponent<SkeletonAnimator>().skeleton.FindBone("maye_bone").X; }

    // One frame, with the girl's clips: the angry clip calls StartAngry, the pull clip ends with EndAngry after 0.6 s.
    static float pullAt;
    /// <summary>
    /// Replays the girl's crossfades from the shared cursor: an angry one sends StartAngry at once,
    /// and a pull records its time so that EndAngry follows 0.6 seconds later; -1 means no pull is
    /// pending.
    /// </summary>
    static void GirlFrame(motakka t)
    {
        Animator g = t.girl.GetComponent<Animator>();
        for (; seen < g.Calls.Count; seen++)
        {
            if (g.Calls[seen] == "CrossFade motaka_asabani") t.girl.gameObject.SendMessage("StartAngry");
            else if (g.Calls[seen] == "CrossFade motaka_keshidan") pullAt = Time.time;
        }
        // Uses Time.time, so the 0.6-second delay follows scaled game time.
        if (pullAt >= 0 && Time.time >= pullAt + 0.6f) { t.girl.gameObject.SendMessage("EndAngry"); pullAt = -1f; }
        EngineHost.Step();
    }

    [Fact]
    public void TugWonByTappingAndHoldingThroughEveryPull()
    {
        motakka t = StartTug();
        // Capped at 1800 frames: the test holds whenever a pull is pending, and otherwise releases
        // and taps every fourth frame.
        for (int frame = 0; frame < 1800 && !t.endMenu.activeSelf; frame++)
        {
            if (pullAt >= 0) t.Hold();
            else
            {
                t.Release();
                if (frame % 4 == 0) t.ButtonL();
            }
            GirlFrame(t);
        }
        Assert.True(t.endMenu.activeSelf);
        Assert.True(Bar(t) >= 1.5f);
        // Confirms that at least one pull happened and was held through.
        Assert.True(t.girl.GetComponent<Animator>().Calls.FindAll(s => s == "CrossFade motaka_keshidan").Count > 0);
        Assert.Equal("+10", t.trophyText.text);
        Assert.Equal("+ 15", t.xpText.text);
        Assert.Equal("+1000", t.prizeText.text);
        AssertPrefs(1500, 35, 15);
        Assert.True(ghasrManager.wonGame);
        Assert.True(t.popup2X.activeSelf);
        AssertSubmitHandled();
    }

    [Fact]
    public void TugLostToAPullWhileNotHolding()
    {
        motakka t = StartTug();
        // With no input for up to 600 frames, a pull catches the player not holding.
        for (int frame = 0; frame < 600 && !t.endMenu.activeSelf; frame++) GirlFrame(t);
        Assert.True(t.endMenu.activeSelf);
        Assert.Equal(LoseText, t.endText.text);
        Assert.Equal("0", t.prizeText.text);
        Assert.Equal("0", t.trophyText.text);
        Assert.Same(t.avatarLoseSprites[2], t.avatarImageEnd.sprite);
        // On a loss the girl ends in the "motaka_shadi" state.
        Assert.Equal("motaka_shadi", t.girl.GetComponent<Animator>().CurrentState);
        Assert.False(t.popup2X.activeSelf);
        AssertPrefs(500, 20, 5);
        Assert.False(ghasrManager.wonGame);
    }

    [Fact]
    public void TugTapsAreBlockedWhileSheIsAngryOrWhileHoldingAndHoldingPastMinus18Loses()
    {
        motakka t = StartTug();
        // While she is angry, a tap leaves the bar at -0.3.
        t.girl.gameObject.SendMessage("StartAngry");
        t.ButtonL();
        Assert.Equal(-0.3f, Bar(t), 4);
        t.girl.gameObject.SendMessage("EndAngry");
        // Once she calms down, a tap moves it by 0.04, from -0.3 to -0.26.
        t.ButtonL();
        Assert.Equal(-0.26f, Bar(t), 4);
        // While holding, a tap has no effect.
        t.Hold();
        t.ButtonL();
        Assert.Equal(-0.26f, Bar(t), 4);
        // Holding with no pull pending lets the bar fall below -1.8 within 3 seconds, and the game
        // is lost.
        Assert.True(EngineHost.RunUntil(() => t.endText.text == LoseText, 3f));
        Assert.True(Bar(t) < -1.8f);
        Assert.Equal("0", t.prizeText.text);
    }
}
