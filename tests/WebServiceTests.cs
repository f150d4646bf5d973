/*
 * Runs a WebStandin.dll child process on a free loopback port and shares that one server across
 * every test in WebServiceTests through xUnit's class fixture. Each test builds its scene objects
 * by hand with SceneKit, calls a game component, and steps EngineHost until the asynchronous
 * request has landed in UI text, PlayerPrefs or the active scene. Leaderboard ids and user names
 * get random suffixes so tests that share the server's state never collide. Stop and Start let a
 * test take the service away and bring it back on a new port.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Threading.Tasks;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Runs the web stand-in (WebStandin.dll, copied next to the test assembly by Tests.csproj) as a child process on a
/// free port and points WWW at it through WEB_STANDIN_URL. One for the whole test class.
/// </summary>
public class WebStandinProcess : IDisposable
{
    /// <summary>
    /// Static, so every fixture instance shares one client; Put and Delete block on Result and
    /// return only after the service has answered.
    /// </summary>
    static readonly HttpClient client = new HttpClient();
    Process process;
    public string Url;

    public WebStandinProcess()
    {
        Start();
    }

    public void Start()
    {
        // Binding port 0 makes the OS choose a free port; the probe is stopped right away so the
        // child process can bind that number itself.
        TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        int port = ((IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();

        // Uses the executable named by DOTNET_HOST_PATH when it is set, else dotnet from the
        // search path.
        ProcessStartInfo info = new ProcessStartInfo(Environment.GetEnvironmentVariable("DOTNET_HOST_PATH") ?? "dotnet");
        info.ArgumentList.Add(Path.Combine(AppContext.BaseDirectory, "WebStandin.dll"));
        info.ArgumentList.Add(port.ToString());
        info.RedirectStandardOutput = true;
        // Redirecting standard output requires UseShellExecute to be false.
        info.UseShellExecute = false;
        process = Process.Start(info);
        string line;
        // Skips log lines until the announcement; ReadLine returns null once the child's output
        // closes, which the next check turns into an exception.
        while ((line = process.StandardOutput.ReadLine()) != null && !line.StartsWith("listening on "))
        {
        }
        if (line == null)
            throw new InvalidOperationException("the web stand-in did not start");
        // Keep reading its log so the child never blocks on a full pipe.
        StreamReader output = process.StandardOutput;
        Task.Run(() => output.ReadToEnd());
        // The trailing slash is trimmed so that Put and Delete, which append "/files/" + name,
        // never produce a double slash.
        Url = line.Substring("listening on ".Length).TrimEnd('/');
        // Process-wide, so a Start after Stop re-points requests at the new port.
        Environment.SetEnvironmentVariable("WEB_STANDIN_URL", Url);
    }

    public void Stop()
    {
        // Waiting for exit before Dispose makes sure the old server is gone, so requests made
        // after Stop fail until Start runs again.
        process.Kill();
        process.WaitForExit();
        process.Dispose();
    }

    /// <summary>Stores a file in the stand-in's store (PUT /files/name).</summary>
    public void Put(string name, byte[] data)
    {
        // EnsureSuccessStatusCode throws on a non-success answer, so a failed upload stops the
        // test here.
        client.PutAsync(Url + "/files/" + name, new ByteArrayContent(data)).Result.EnsureSuccessStatusCode();
    }

    public void Delete(string name)
    {
        // The status is ignored and the response is only disposed, so deleting a name that is not
        // stored does not fail.
        client.DeleteAsync(Url + "/files/" + name).Result.Dispose();
    }

    public void Dispose()
    {
        Stop();
        // Cleared so code run after this class cannot reach a server that has been killed.
        Environment.SetEnvironmentVariable("WEB_STANDIN_URL", null);
    }
}

public class WebServiceTests : IClassFixture<WebStandinProcess>
{
    readonly WebStandinProcess web;

    public WebServiceTests(WebStandinProcess web)
    {
        this.web = web;
        // xUnit builds a new class instance for each test, so every test starts from a fresh scene
        // while keeping the one shared server.
        SceneKit.Fresh();
    }

    static string Unique(string prefix)
    {
        // Appends the first 8 hex characters of a new GUID, so Unique("lb") gives "lb" plus 8 hex
        // digits.
        return prefix + Guid.NewGuid().ToString("N").Substring(0, 8);
    }

    static void Until(Func<bool> cond)
    {
        // Limited to 30 seconds of engine time, so a request that never finishes fails the
        // assertion instead of hanging the run.
        Assert.True(EngineHost.RunUntil(cond, 30f));
    }

    // The leaderboard page's api object, as the scene and the inspector set it: popups and eight rows a column.
    static api BuildApi(string board)
    {
        GameObject canvas = SceneKit.Obj("Canvas");
        api a = SceneKit.Add<api>("api", canvas);
        a.leaderBoardID = board;
        // Loading and error panels start inactive so that tests can wait on them becoming active.
        a.loadingUI = SceneKit.Obj("loading", canvas, false);
        a.RegisterUI = SceneKit.Obj("register", canvas);
        a.errorUI = SceneKit.Obj("error", canvas, false);
        a.errorText = SceneKit.Text("errorText", a.errorUI);
        a.usernameInput = SceneKit.Add<InputField>("username", a.RegisterUI);
        a.passwordInput = SceneKit.Add<InputField>("password", a.RegisterUI);
        a.lbUI = SceneKit.Obj("lb", canvas);
        a.ranksUI = SceneKit.Obj("ranks", a.lbUI).transform;
        a.namesUI = SceneKit.Obj("names", a.lbUI).transform;
        a.scoresUI = SceneKit.Obj("scores", a.lbUI).transform;
        for (int i = 0; i < 8; i++)
        {
            SceneKit.Text("rank" + i, a.ranksUI.gameObject);
            SceneKit.Text("name" + i, a.namesUI.gameObject);
            SceneKit.Text("score" + i, a.scoresUI.gameObject);
        }
        a.myRank = SceneKit.Text("myRank", a.lbUI);
        // One engine step before returning, so the objects built here have had a frame before any
        // test calls api.
        EngineHost.Step();
        return a;
    }

    static string Row(Transform column, int i)
    {
        // Children keep creation order, so index i is the row made at loop pass i, from 0 to 7.
        return column.GetChild(i).GetComponent<Text>().text;
    }

    // Signs up through the popup with the given trophy score and waits for the board that follows.
    static void SignUp(api a, string tag, int trophy)
    {
        PlayerPrefs.SetInt("trophy", trophy);
        a.RegisterUI.SetActive(true);
        // "?" marks the rank as unset; the wait ends only once a board response has overwritten it
        // and the loading panel is hidden again.
        a.myRank.text = "?";
        a.usernameInput.text = tag;
        a.passwordInput.text = "secret1";
        a.TryRegister();
        Until(() => a.myRank.text != "?" && !a.loadingUI.activeSelf);
    }

    [Fact]
    public void GamertagSignUpStoresTheTokenClosesThePopupSubmitsAndShowsTheBoard_TakenNameAndShortPasswordShowTheirMessages()
    {
        api a = BuildApi(Unique("lb"));
        string tag = Unique("reza");
        SignUp(a, tag, 1500);

        Assert.False(string.IsNullOrEmpty(PlayerPrefs.GetString("token")));
        Assert.Equal(tag, PlayerPrefs.GetString("userName"));
        Assert.Equal(1, PlayerPrefs.GetInt("registered"));
        Assert.False(a.RegisterUI.activeSelf);
        Assert.Equal(tag, Row(a.namesUI, 0));
        Assert.Equal("1500", Row(a.scoresUI, 0));
        Assert.Equal("1", a.myRank.text);

        a.TryRegister();
        Until(() => a.errorUI.activeSelf);
        Assert.Equal("نام کاربری تکراری است", a.errorText.text);

        // The panel is hidden first so the next wait ends on the new message rather than on the
        // one already shown.
        a.errorUI.SetActive(false);
        a.usernameInput.text = Unique("ali");
        // A fresh name with a three-letter password keeps the short-password message apart from
        // the taken-name one.
        a.passwordInput.text = "abc";
        a.TryRegister();
        Until(() => a.errorUI.activeSelf);
        Assert.Equal("پسورد باید حداقل 6 حرف باشد", a.errorText.text);
    }

    [Fact]
    public void ALaterTrophySubmitReplacesTheUsersScore()
    {
        api a = BuildApi(Unique("lb"));
        SignUp(a, Unique("sara"), 100);

        PlayerPrefs.SetInt("trophy", 700);
        // Log lines persist and sign-up already submitted once, so the wait counts only success
        // lines logged after this point.
        int before = EngineHost.Logs.FindAll(l => l.Contains("success SubmitScore")).Count;
        a.TrySubmitScore();
        Until(() => EngineHost.Logs.FindAll(l => l.Contains("success SubmitScore")).Count > before);
        a.TryShowLB();
        Until(() => Row(a.scoresUI, 0) == "700");
        // Row 1 still shows "-", so the 700 replaced the 100 instead of adding a second entry.
        Assert.Equal("-", Row(a.namesUI, 1));
    }

    [Fact]
    public void TheBoardPageOpensTheRegisterPopupWithoutATokenAndShowsTheRowsAndMyRankWithOne()
    {
        api a = BuildApi(Unique("lb"));
        // Built inactive so that activating the page is what runs lbManager; with no token stored
        // yet, that opens the register popup.
        GameObject page = SceneKit.Obj("lbPage", null, false);
        lbManager lb = page.AddComponent<lbManager>();
        lb.registerPopup = a.RegisterUI;
        lb.loadingPage = SceneKit.Obj("lbLoading", null, false);
        a.RegisterUI.SetActive(false);
        page.SetActive(true);
        Assert.True(a.RegisterUI.activeSelf);
        // Deactivated so the later SetActive(true) sets the page off again.
        page.SetActive(false);

        string best = Unique("best");
        string mine = Unique("mine");
        SignUp(a, best, 900);
        // Two users on one board with 900 and 300; the stored account is the last signed up, so my
        // rank is 2.
        SignUp(a, mine, 300);
        a.myRank.text = "?";
        page.SetActive(true);
        Until(() => a.myRank.text != "?");
        Assert.Equal("2", a.myRank.text);
        Assert.Equal(new[] { "1", best, "900" }, new[] { Row(a.ranksUI, 0), Row(a.namesUI, 0), Row(a.scoresUI, 0) });
        Assert.Equal(new[] { "2", mine, "300" }, new[] { Row(a.ranksUI, 1), Row(a.namesUI, 1), Row(a.scoresUI, 1) });
    }

    [Fact]
    public void PhoneLeaderboardRegistersTheNumberThenTheUserSubmitsAndLoadsTheTopOfEachBoard()
    {
        GameObject canvas = SceneKit.Obj("Canvas");
        LeaderManager m = SceneKit.Add<LeaderManager>("leader", canvas);
        m.leaderBoardID = Unique("q");
        m.leaderBoardID2 = Unique("p");
        m.leaderBoardID3 = Unique("t");
        m.loading = SceneKit.Obj("loading", canvas, false);
        m.loadingIntro = SceneKit.Obj("loadingIntro", canvas, false);
        m.tryAgain = SceneKit.Obj("tryAgain", canvas);
        m.input_phone = SceneKit.Add<InputField>("phone", canvas);
        m.txt_regMessage = SceneKit.Text("regMessage", canvas);
        m.txt_MyScore = SceneKit.Text("myScore", canvas);
        m.txt_MyRank = SceneKit.Text("myRank", canvas);
        m.txt_title = SceneKit.Text("title", canvas);
        m.txt_topPlayers = new Text[9];
        m.txt_topPlayersScore = new Text[9];
        for (int i = 0; i < 9; i++)
        {
            m.txt_topPlayers[i] = SceneKit.Text("player" + i, canvas);
            m.txt_topPlayersScore[i] = SceneKit.Text("playerScore" + i, canvas);
        }
        // This score is what the first board submits, so it later shows both as the top score and
        // as my score.
        m.myScore = 42;
        EngineHost.Step();

        // A ten-digit number is rejected locally: the message is set synchronously and no WWW
        // request is in flight.
        m.input_phone.text = "0912345678";
        m.register();
        Assert.Equal("شماره موبایل صحیح نیست", m.txt_regMessage.text);
        Assert.Equal(0, WWW.InFlight);

        // Next's upper bound is exclusive, so the suffix is always nine digits and the number
        // always has 11.
        string mobile = "09" + new System.Random().Next(100000000, 999999999);
        m.input_phone.text = mobile;
        m.register();
        Until(() => PlayerPrefs.HasKey("num"));
        Assert.Equal(mobile, PlayerPrefs.GetString("num"));
        Assert.Equal("شماره با موفقیت ثبت شد", m.txt_regMessage.text);

        // Without "user" the first board asks for the account (checkRegister), then submits and loads the top.
        m.changeLeaderboard(1);
        // Rank 1 because the board id is new and this user is its only entry.
        Until(() => m.txt_MyRank.text == "1");
        Assert.False(string.IsNullOrEmpty(PlayerPrefs.GetString("user")));
        Assert.StartsWith("INV", PlayerPrefs.GetString("invitation"));
        Assert.Equal(new[] { mobile, "42", "42" }, new[] { m.txt_topPlayers[0].text, m.txt_topPlayersScore[0].text, m.txt_MyScore.text });

        PlayerPrefs.SetFloat("Highscore", 77);
        m.changeLeaderboard(2);
        Until(() => m.txt_MyScore.text == "77");
        Assert.Equal("77", m.txt_topPlayersScore[0].text);
        Assert.Equal("برترین ها (مسابقه تصویری )", m.txt_title.text);
        Assert.False(m.loading.activeSelf);
    }

    [Fact]
    public void ConnectionCheckLogsOutWhenTheServiceStopsAndRetryAndReturnHomeWork()
    {
        // isLogin is static, so it is set here and cleared at the end to keep other tests
        // unaffected.
        myBacktory.isLogin = true;
        GameObject canvas = SceneKit.Obj("Canvas");
        LevelLoader loader = SceneKit.Add<LevelLoader>("LoadingObject");
        loader.loadingPage = SceneKit.Obj("loadingPage", null, false);
        connectionChecker checker = SceneKit.Add<connectionChecker>("checker");
        checker.noConnectionUI = SceneKit.Obj("noConnection", canvas, false);
        checker.retryUI = SceneKit.Obj("retry", canvas);
        EngineHost.Step();
        // retryUI starts active; its hiding marks the first successful check.
        Until(() => !checker.retryUI.activeSelf);
        EngineHost.Run(1f);
        Assert.True(myBacktory.isLogin);
        Assert.False(checker.noConnectionUI.activeSelf);

        // The finally restarts the server even when an assertion fails, so the remaining tests in
        // the class still have a service, now on a new port.
        web.Stop();
        try
        {
            Until(() => checker.noConnectionUI.activeSelf);
            Assert.False(myBacktory.isLogin);
        }
        finally
        {
            web.Start();
        }

        // Retry shows retryUI synchronously; it hides again only after a check against the
        // restarted service succeeds.
        checker.Retry();
        Assert.True(checker.retryUI.activeSelf);
        Until(() => !checker.retryUI.activeSelf);
        Assert.False(checker.noConnectionUI.activeSelf);

        // ReturnHome hides the Canvas and shows the loading page at once, while m_main becomes the
        // active scene only after the next step.
        checker.ReturnHome();
        Assert.False(canvas.activeSelf);
        Assert.True(loader.loadingPage.activeSelf);
        EngineHost.Step();
        Assert.Equal("m_main", SceneManager.GetActiveScene().name);
        myBacktory.isLogin = false;
    }

    // The map's weekly cup: hidden sprite and collider until the week file says an event is on.
    static SpriteRenderer OpenMapWithCup()
    {
        SpriteRenderer cup = null;
        SceneKit.Open("M_Map", () =>
        {
            cup = SceneKit.Add<SpriteRenderer>("ghab");
            cup.enabled = false;
            cup.gameObject.AddComponent<BoxCollider>().enabled = false;
            cup.gameObject.AddComponent<weeklyGame>();
        });
        return cup;
    }

    [Fact]
    public void WeeklyEventShowsTheCupAndSetsItsIdsOnlyWhenTheFileSaysOne()
    {
        // Fields are split on '&': here the second field 1 turns the cup on, the third becomes
        // weekGameId and the fourth weekLbId.
        web.Put("week.txt", System.Text.Encoding.UTF8.GetBytes("x&1&7&week-lb"));
        SpriteRenderer cup = OpenMapWithCup();
        Until(() => cup.enabled);
        Assert.True(cup.GetComponent<BoxCollider>().enabled);
        Assert.Equal(7, weeklyGame.weekGameId);
        Assert.Equal("week-lb", weeklyGame.weekLbId);

        web.Put("week.txt", System.Text.Encoding.UTF8.GetBytes("x&0&8&other"));
        cup = OpenMapWithCup();
        // Nothing visible changes when the event is off, so the logged response text is the sign
        // that the answer arrived, and one more step lets it be handled.
        Until(() => EngineHost.Logs.Exists(l => l.Contains("x&0&8&other")));
        EngineHost.Step();
        Assert.False(cup.enabled);
        Assert.Equal(100, weeklyGame.weekGameId);

        web.Delete("week.txt");
        cup = OpenMapWithCup();
        Until(() => EngineHost.Logs.Exists(l => l.Contains("404")));
        Assert.False(cup.enabled);
        Assert.False(cup.GetComponent<BoxCollider>().enabled);
    }

    [Fact]
    public void RewardImageBecomesTheSpriteAndTheLoadingPageHidesOnSuccessAndFailure()
    {
        // Width and height differ, so the size checks show that the loaded image kept its axes.
        web.Put("reward.png", new Texture2D(16, 8).EncodeToPNG());
        loadRewardimg loader = SceneKit.Add<loadRewardimg>("reward");
        loader.img = SceneKit.Add<Image>("img");
        loader.loadingPage = SceneKit.Obj("loadingPage", null, false);
        EngineHost.Step();

        loader.StartLoad("http://storage.example/files/reward.png");
        Assert.True(loader.loadingPage.activeSelf);
        Until(() => !loader.loadingPage.activeSelf);
        Assert.Equal(16, loader.img.sprite.texture.width);
        Assert.Equal(8, loader.img.sprite.texture.height);

        // Cleared so the null check after the failed load proves that nothing was assigned.
        loader.img.sprite = null;
        loader.StartLoad("http://storage.example/files/missing.png");
        Until(() => !loader.loadingPage.activeSelf);
        Assert.Null(loader.img.sprite);
    }
}
