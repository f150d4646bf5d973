/*
 * Exercises myBacktory's account, leaderboard, matchmaking and score calls against BacktoryServer,
 * whose users, boards and rivals the tests set up directly. Scene builds a fresh scene with the
 * account pages wired into myBacktory. In game scenes it also adds a ManagerRecorder named
 * "manager" to capture what myBacktory sends there. Backend replies arrive on later frames, so
 * each call is followed by Frames(n) before its outcome is checked, and the loading page is
 * expected to be on between a request and its reply. Login state lives in the static isLogin, in
 * BacktoryUser.CurrentUser and in the PlayerPrefs keys "registered", "myUsername" and "myPass".
 */
using System.Collections.Generic;
using System.Linq;
using Backtory.Core.Public;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// The game scene's "manager" as the host's part: records the messages myBacktory sends it.
class ManagerRecorder : MonoBehaviour
{
    /// <summary>
    /// Entries are kept in arrival order as "Method argument". The methods are private, so only
    /// Unity's name-based messages reach them.
    /// </summary>
    public readonly List<string> Got = new List<string>();
    void GetPlayerName0(string name) { Got.Add("GetPlayerName0 " + name); }
    void GetPlayerName1(string name) { Got.Add("GetPlayerName1 " + name); }
    void GetMyTurn(int turn) { Got.Add("GetMyTurn " + turn); }
    void StartGame() { Got.Add("StartGame"); }
    void StartGameAI() { Got.Add("StartGameAI"); }
    /// <summary>
    /// The dictionary is rendered as key=value pairs joined by commas, so {move: 3} is recorded as
    /// "GetEventArray move=3".
    /// </summary>
    void GetEventArray(Dictionary<string, string> data) { Got.Add("GetEventArray " + string.Join(",", data.Select(kv => kv.Key + "=" + kv.Value))); }
    void EnemyLeft(string name) { Got.Add("EnemyLeft " + name); }
    void RecieveCurrentScore(int score) { Got.Add("RecieveCurrentScore " + score); }
}

public class BacktoryTests
{
    /// <summary>
    /// The board id that AddTotallScore writes to. The last test defines it with DefineBoard before
    /// adding to it.
    /// </summary>
    const string TotalBoard = "5bb1ff13e4b0f623513e0d4f";

    // The account pages of the main menu (or the backend object of a game scene) with the fields the inspector sets.
    static myBacktory Scene(string scene)
    {
        SceneKit.Fresh();
        myBacktory.isLogin = false;
        myBacktory b = null;
        SceneKit.Open(scene, () =>
        {
            GameObject canvas = SceneKit.Obj("Canvas");
            b = SceneKit.Add<myBacktory>("backtory");
            b.registerPage = SceneKit.Obj("registerPage", canvas);
            b.usernameInput = SceneKit.Add<InputField>("usernameInput", b.registerPage);
            b.passwordInput = SceneKit.Add<InputField>("passwordInput", b.registerPage);
            b.loginPage = SceneKit.Obj("loginPage", canvas);
            b.usernameLoginInput = SceneKit.Add<InputField>("usernameLoginInput", b.loginPage);
            b.passwordLoginInput = SceneKit.Add<InputField>("passwordLoginInput", b.loginPage);
            b.loginFailUI = SceneKit.Obj("loginFailUI", canvas, false);
            b.failTextUI = SceneKit.Text("failText", b.loginFailUI);
            b.retryButtonUI = SceneKit.Obj("retryButton", b.loginFailUI);
            b.dialogUI = SceneKit.Obj("dialogUI", canvas, false);
            b.loadingPage = SceneKit.Obj("loadingPage", canvas, false);
            b.LogText = SceneKit.Text("LogText", canvas);
            b.levelUI = SceneKit.Obj("levelUI", canvas, false);
            // LevelUIController gets four character positions. They are left at zero because only
            // the page's active state is checked.
            b.levelUI.AddComponent<LevelUIController>().charPoses = new Vector2[4];
            // Only game scenes get the recorder, so Got() is called only in tests that use a game
            // scene.
            if (scene != "m_main") SceneKit.Add<ManagerRecorder>("manager");
        });
        return b;
    }

    /// <summary>
    /// Backend replies are delivered on later frames, so tests step a fixed number of frames before
    /// asserting.
    /// </summary>
    static void Frames(int n) { for (int i = 0; i < n; i++) EngineHost.Step(); }

    static List<string> Got() { return GameObject.Find("manager").GetComponent<ManagerRecorder>().Got; }

    /// <summary>
    /// Three frames cover creating the user, logging in and opening the level UI. Afterwards the
    /// name and password are stored, the register page is closed and the loading page is hidden.
    /// </summary>
    [Fact]
    public void RegisterCreatesTheUserStoresItLogsInAndOpensTheLevelUI()
    {
        myBacktory b = Scene("m_main");
        b.usernameInput.text = "sara";
        b.passwordInput.text = "pw1";
        b.RegisterButton();
        Assert.True(b.loadingPage.activeSelf);
        Frames(3);
        Assert.Equal(1, PlayerPrefs.GetInt("registered"));
        Assert.Equal("sara", PlayerPrefs.GetString("myUsername"));
        Assert.Equal("pw1", PlayerPrefs.GetString("myPass"));
        Assert.False(b.registerPage.activeSelf);
        Assert.True(myBacktory.isLogin);
        Assert.Equal("sara", BacktoryUser.CurrentUser.Username);
        Assert.False(b.loadingPage.activeSelf);
        Assert.True(b.levelUI.activeSelf);
    }

    /// <summary>
    /// A name that already exists on the server shows the fail text with no retry button, and
    /// nothing is stored or logged in. An empty password only writes a log line: no request is
    /// made, no loading page is shown and no user named "new" is created.
    /// </summary>
    [Fact]
    public void RegisterWithATakenUsernameShowsTheFailTextAndAnEmptyFieldOnlyLogs()
    {
        myBacktory b = Scene("m_main");
        BacktoryServer.AddUser("sara", "other");
        b.usernameInput.text = "sara";
        b.passwordInput.text = "pw1";
        b.RegisterButton();
        Frames(3);
        Assert.True(b.loginFailUI.activeSelf);
        // The expected label is compared exactly as the code writes it.
        Assert.Equal("!ﺖﺳﺍ ﻯﺭﺍﺮﻜﺗ ﺕﺎﻋﺎﻠﻃﺍ", b.failTextUI.text);
        Assert.False(b.retryButtonUI.activeSelf);
        Assert.False(PlayerPrefs.HasKey("registered"));
        Assert.Null(BacktoryUser.CurrentUser);

        b.loginFailUI.SetActive(false);
        b.usernameInput.text = "new";
        b.passwordInput.text = "";
        b.RegisterButton();
        Frames(3);
        Assert.Contains("Log: Enter Infos!", EngineHost.Logs);
        Assert.False(b.loadingPage.activeSelf);
        Assert.False(b.loginFailUI.activeSelf);
        Assert.Null(BacktoryServer.FindUser("new"));
    }

    /// <summary>
    /// A wrong password leaves isLogin false and shows the fail text. The right one logs in, closes
    /// the login page and stores the password. Logout then clears BacktoryUser.CurrentUser.
    /// </summary>
    [Fact]
    public void LoginWithTheRightPasswordLogsInAWrongOneShowsFailAndLogoutClearsTheUser()
    {
        myBacktory b = Scene("m_main");
        BacktoryServer.AddUser("sara", "pw1");
        b.usernameLoginInput.text = "sara";
        b.passwordLoginInput.text = "bad";
        b.LoginButton();
        Frames(2);
        Assert.False(myBacktory.isLogin);
        Assert.True(b.loginFailUI.activeSelf);
        Assert.Equal("ﺩﻭﺭﻭ ﺭﺩ ﺎﻄﺧ ", b.failTextUI.text);
        Assert.Null(BacktoryUser.CurrentUser);

        b.passwordLoginInput.text = "pw1";
        b.LoginButton();
        Frames(2);
        Assert.True(myBacktory.isLogin);
        Assert.Equal("sara", BacktoryUser.CurrentUser.Username);
        Assert.False(b.loginPage.activeSelf);
        Assert.Equal("pw1", PlayerPrefs.GetString("myPass"));

        b.LogoutButton();
        Frames(2);
        Assert.Null(BacktoryUser.CurrentUser);
    }

    /// <summary>
    /// A known name opens the dialog. An unknown name and an empty one both show the same fail text
    /// and leave the loading page hidden.
    /// </summary>
    [Fact]
    public void ForgotPasswordOpensTheDialogForAKnownUserAndShowsFailForAnUnknownOrEmptyOne()
    {
        myBacktory b = Scene("m_main");
        BacktoryServer.AddUser("sara", "pw1");
        b.usernameLoginInput.text = "sara";
        b.ForgotPassword();
        Frames(2);
        Assert.True(b.dialogUI.activeSelf);
        Assert.False(b.loginFailUI.activeSelf);

        foreach (string name in new[] { "nobody", "" })
        {
            // The fail UI is hidden before each pass, so each pass's assertion sees only that
            // pass's result.
            b.loginFailUI.SetActive(false);
            b.usernameLoginInput.text = name;
            b.ForgotPassword();
            Frames(2);
            Assert.True(b.loginFailUI.activeSelf);
            Assert.Equal("!ﺖﺳﺍ ﻩﺎﺒﺘﺷﺍ ﻯﺮﺑﺭﺎﻛ ﻡﺎﻧ", b.failTextUI.text);
            Assert.False(b.loadingPage.activeSelf);
        }
    }

    /// <summary>
    /// The first guest login takes the name and password the backend generated, sets guest and
    /// registered, and grants 450 coins because no coins key exists yet. A second guest login
    /// creates a different user but leaves an existing balance of 20 untouched.
    /// </summary>
    [Fact]
    public void GuestLoginStoresTheBackendsCredentialsGivesCoinsOnlyWhenMissingAndOpensTheLevelUI()
    {
        myBacktory b = Scene("m_main");
        b.GuestLoginButton();
        Frames(2);
        string name = PlayerPrefs.GetString("myUsername");
        Assert.Equal(BacktoryUser.CurrentUser.Username, name);
        Assert.Equal(BacktoryServer.FindUser(name).Password, PlayerPrefs.GetString("myPass"));
        Assert.NotEqual("", PlayerPrefs.GetString("myPass"));
        Assert.Equal(1, PlayerPrefs.GetInt("guest"));
        Assert.Equal(1, PlayerPrefs.GetInt("registered"));
        Assert.Equal(450, PlayerPrefs.GetInt("coins"));
        Assert.True(myBacktory.isLogin);
        Assert.True(b.levelUI.activeSelf);

        PlayerPrefs.SetInt("coins", 20);
        b.GuestLoginButton();
        Frames(2);
        Assert.NotEqual(name, PlayerPrefs.GetString("myUsername"));
        Assert.Equal(20, PlayerPrefs.GetInt("coins"));

        // The guest completes its account with the name and password typed on the register page.
        b.usernameInput.text = "sara";
        b.passwordInput.text = "pw9";
        b.CompleteGuestRegistration();
        Assert.True(b.loadingPage.activeSelf);
        Frames(2);
        Assert.False(b.loadingPage.activeSelf);
        Assert.Equal("pw9", BacktoryServer.FindUser("sara").Password);
    }

    /// <summary>
    /// Before registering, OpenLevelUI stores the level index, opens the register and bot pages and
    /// hides the level list. Once "registered" and the credentials are in PlayerPrefs, it opens the
    /// login page with both fields filled from them.
    /// </summary>
    [Fact]
    public void ChoosingAGameBeforeLoginOpensTheRegisterPageOrTheLoginPagePrefilled()
    {
        SceneKit.Fresh();
        GameObject levels = SceneKit.Obj("levels");
        LevelsUIController c = levels.AddComponent<LevelsUIController>();
        c.registerUI = SceneKit.Obj("registerUI", null, false);
        c.loginUI = SceneKit.Obj("loginUI", null, false);
        c.botUI = SceneKit.Obj("botUI", null, false);
        c.usernameLoginInput = SceneKit.Add<InputField>("user");
        c.passwordLoginInput = SceneKit.Add<InputField>("pass");
        EngineHost.Step();

        c.OpenLevelUI(4);
        Assert.Equal(4, myBacktory.gameLevelIndex);
        Assert.True(c.registerUI.activeSelf);
        Assert.False(c.loginUI.activeSelf);
        Assert.True(c.botUI.activeSelf);
        Assert.False(levels.activeSelf);

        PlayerPrefs.SetInt("registered", 1);
        PlayerPrefs.SetString("myUsername", "sara");
        PlayerPrefs.SetString("myPass", "pw1");
        c.registerUI.SetActive(false);
        levels.SetActive(true);
        c.OpenLevelUI(7);
        Assert.Equal(7, myBacktory.gameLevelIndex);
        Assert.True(c.loginUI.activeSelf);
        Assert.False(c.registerUI.activeSelf);
        Assert.Equal("sara", c.usernameLoginInput.text);
        Assert.Equal("pw1", c.passwordLoginInput.text);
    }

    /// <summary>
    /// Builds a column of eight Text children named after the column, for example "ranks0" to
    /// "ranks7", which the leaderboard fills row by row.
    /// </summary>
    static Transform Column(string name)
    {
        GameObject col = SceneKit.Obj(name);
        for (int i = 0; i < 8; i++) SceneKit.Text(name + i, col);
        return col.transform;
    }

    /// <summary>
    /// Reads row i of a column by child index, so the children's order is the row order.
    /// </summary>
    static string Row(Transform col, int i) { return col.GetChild(i).GetComponent<Text>().text; }

    [Fact]
    public void LeaderboardShowsTheTopEightAndTheUsersOwnRankOrZeroWithoutAScore()
    {
        SceneKit.Fresh();
        BacktoryServer.AddUser("me", "pw");
        BacktoryServer.SetCurrentUser("me");
        BacktoryServer.DefineBoard("all", "nakhori", "score");
        // Nine players score 100, 90, down to 20. The user's 15 comes after all of them, so the
        // user's rank is 10. Only the top eight (p0 with 100 to p7 with 30) fit in the rows.
        for (int i = 0; i < 9; i++) BacktoryServer.SetScore("all", "p" + i, 100 - i * 10);
        BacktoryServer.SetScore("weekly", "p0", 5);
        GameObject go = SceneKit.Obj("lb", null, false);
        lbManager lb = go.AddComponent<lbManager>();
        lb.lbID = "all"; lb.lbIdDaily = "daily"; lb.lbIdWeekly = "weekly"; lb.lbIdMonthly = "monthly";
        lb.registerPopup = SceneKit.Obj("registerPopup", null, false);
        lb.loadingPage = SceneKit.Obj("loadingPage", null, false);
        lb.myRankText = SceneKit.Text("myRank");
        lb.ranksUI = Column("ranks"); lb.namesUI = Column("names"); lb.scoresUI = Column("scores");
        go.SetActive(true);
        myBacktory b = SceneKit.Add<myBacktory>("backtory");
        // DefineBoard tied the pair ("nakhori", "score") to board "all", so this 15 lands on that
        // board.
        b.SendScore("nakhori", "score", 15);
        EngineHost.Step();

        lb.LoadLB(0);
        Assert.True(lb.loadingPage.activeSelf);
        Frames(2);
        Assert.False(lb.loadingPage.activeSelf);
        Assert.Equal("1", Row(lb.ranksUI, 0));
        Assert.Equal("p0", Row(lb.namesUI, 0));
        Assert.Equal("100", Row(lb.scoresUI, 0));
        Assert.Equal("8", Row(lb.ranksUI, 7));
        Assert.Equal("p7", Row(lb.namesUI, 7));
        Assert.Equal("30", Row(lb.scoresUI, 7));
        Assert.Equal("10", lb.myRankText.text);

        // On the weekly board p0 has 5. The user's 9 puts "me" first and p0 second, and the third
        // row is left empty.
        b.SendScore("weekly", "score", 9);
        EngineHost.Step();
        lb.LoadLB(2);
        Frames(2);
        Assert.Equal("me", Row(lb.namesUI, 0));
        Assert.Equal("p0", Row(lb.namesUI, 1));
        Assert.Equal("", Row(lb.namesUI, 2));
        Assert.Equal("1", lb.myRankText.text);

        // ShowLb loads a view where the user has no score. The rows come back empty, the rank
        // reads "0", and the server's 417 error is logged.
        lb.ShowLb();
        Frames(2);
        Assert.Equal("", Row(lb.namesUI, 0));
        Assert.Equal("0", lb.myRankText.text);
        Assert.Contains("Log: GetCurrentScore Error: 417", EngineHost.Logs);
    }

    /// <summary>
    /// With no current user, the realtime start fails: the error is logged and the loading page is
    /// hidden again. With "ali" logged in and no rival, matchmaking waits and then starts the bot
    /// game within 15 seconds, never StartGame.
    /// </summary>
    [Fact]
    public void MatchmakingWithNoRivalStartsTheBotGameAndAFailedStartHidesTheLoadingPage()
    {
        myBacktory b = Scene("Duel");
        b.ConnectToServer("duel");
        Frames(2);
        Assert.Contains(EngineHost.Logs, l => l.Contains("Start realtime error!"));
        Assert.False(b.loadingPage.activeSelf);
        BacktoryServer.AddUser("ali", "pw");
        BacktoryServer.SetCurrentUser("ali");
        b.ConnectToServer("duel");
        Assert.True(b.loadingPage.activeSelf);
        Frames(3);
        Assert.Equal("WAITING FOR MATCH...", b.LogText.text);
        Assert.True(EngineHost.RunUntil(() => Got().Contains("StartGameAI"), 15));
        Assert.False(b.loadingPage.activeSelf);
        Assert.DoesNotContain("StartGame", Got());
    }

    /// <summary>
    /// With a rival waiting, the manager gets the rival's name as player 0, the user's as player 1,
    /// turn 2, then StartGame. Events sent by either side arrive as "EventTransfer" at the other
    /// side. The user's own event is also echoed to the manager.
    /// </summary>
    [Fact]
    public void MatchmakingWithARivalStartsTheGameRelaysEventsBothWaysAndReportsTheRivalLeaving()
    {
        myBacktory b = Scene("Duel");
        BacktoryServer.AddUser("ali", "pw");
        BacktoryServer.SetCurrentUser("ali");
        BacktoryServer.Rival rival = BacktoryServer.JoinAsRival("duel", "reza");
        b.ConnectToServer("duel");
        Assert.True(EngineHost.RunUntil(() => Got().Contains("StartGame"), 2));
        Assert.Equal(new[] { "GetPlayerName0 reza", "GetPlayerName1 ali", "GetMyTurn 2", "StartGame" }, Got());
        Assert.True(b.gameStarted);
        Assert.True(rival.GameStarted);
        Assert.False(b.loadingPage.activeSelf);

        b.SendEventArray(new Dictionary<string, string> { { "move", "3" } });
        Frames(2);
        Assert.Equal("EventTransfer", rival.Received.Single().Message);
        Assert.Equal("3", rival.Received.Single().Data["move"]);
        Assert.Contains("GetEventArray move=3", Got());

        rival.Send("EventTransfer", new Dictionary<string, string> { { "move", "5" } });
        Frames(2);
        Assert.Contains("GetEventArray move=5", Got());

        rival.Leave();
        Frames(2);
        // When the rival leaves, the manager gets EnemyLeft with the rival's name as its last
        // message.
        Assert.Equal("EnemyLeft reza", Got().Last());
    }

    /// <summary>
    /// A board with no score for the user reports 0, and after SendScore it reports 42. The total
    /// board adds up: 30 + 20 = 50. Adding -80 would give -30, but the stored total stays at 0.
    /// </summary>
    [Fact]
    public void CurrentScoreIsZeroWithoutAScoreAndTheTotalAddsUpAndNeverGoesBelowZero()
    {
        myBacktory b = Scene("Duel");
        BacktoryServer.AddUser("ali", "pw");
        BacktoryServer.SetCurrentUser("ali");
        b.GetCurrentScore("nado");
        Frames(2);
        Assert.Equal("RecieveCurrentScore 0", Got().Last());
        b.SendScore("nado", "score", 42);
        EngineHost.Step();
        b.GetCurrentScore("nado");
        Frames(2);
        Assert.Equal("RecieveCurrentScore 42", Got().Last());

        BacktoryServer.DefineBoard(TotalBoard, "totall", "score");
        b.AddTotallScore(30);
        Frames(2);
        Assert.Equal(new List<int> { 30 }, BacktoryServer.GetScores(TotalBoard, "ali"));
        b.AddTotallScore(20);
        Frames(2);
        Assert.Equal(new List<int> { 50 }, BacktoryServer.GetScores(TotalBoard, "ali"));
        b.AddTotallScore(-80);
        Frames(2);
        Assert.Equal(new List<int> { 0 }, BacktoryServer.GetScores(TotalBoard, "ali"));
    }
}
