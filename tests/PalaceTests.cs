/*
 * Tests the palace scene and the character and boost screens by building each scene by hand inside
 * SceneKit.Open, then driving it with simulated keys, engine steps and direct method calls. Fresh
 * resets storage and the app's static fields before every test. OpenPalace wires a ghasrManager to
 * six booth triggers, a door, an executioner trigger, an exit and an inactive level UI, and
 * OpenScreens builds the main-menu or map variant. State passes between scenes through PlayerPrefs
 * and static fields such as lastCharX and gameLevelName, which tests check after a scene load or a
 * reopen.
 */
using System;
using Spine.Unity;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

// The palace "ghasr" (booths, locks, executioner, door, exits) and the character and boost screens.
public class PalaceTests
{
    /// <summary>
    /// Scene names in booth order: index i is booth i's id, and booth i stands at x 25 + 10·i.
    /// </summary>
    static readonly string[] Games = { "PiazKhori", "Yoga", "m_risk", "m_ashghal", "m_motakka", "Morq_Par" };
    /// <summary>
    /// Lock time in seconds, 3672 = 1 h 1 min 12 s. A booth locked 10 s ago therefore shows about
    /// "1 : 1 : 1" one second later.
    /// </summary>
    const int RequiredTime = 3672;

    /// <summary>
    /// References OpenPalace fills in so tests can reach the built scene's parts.
    /// </summary>
    class Palace
    {
        public ghasrManager manager;
        public GameObject canvas, loadingScreen, enterButton, videoButton, doorButton;
        public Text title;
        public SidescrollControl2 player;
        public lbManager lb;
        public Animator door, jallad, coinAnim;
        public LevelUIController levelUI;
        public exitGhasr exit;
    }

    class Screens
    {
        public LevelUIController ui; public SidescrollControl2 player; public exitGhasr exit; public mapManager map;
    }

    // A fresh install in a fresh process: the app's statics start at their defaults.
    static void Fresh()
    {
        // These statics outlive scene loads, so each is reset here to keep one test's state out of
        // the next.
        SceneKit.Fresh();
        ghasrManager.wonGame = ghasrManager.seenRegPopup = ghasrManager.seenRatePopup = false;
        ghasrManager.seenSpecialOffer = ghasrManager.isNotFirstEnter = false;
        ghasrManager.lastCharX = ghasrManager.gameLevelId = ghasrManager.currentLockedId = myBacktory.myChar = 0;
        ghasrManager.gameLevelName = myBacktory.gameLevelName = null;
        myBacktory.isLogin = myBacktory.power1Active = myBacktory.power2Active = myBacktory.power3Active = false;
    }

    static double Now()
    {
        // Uses a throwaway inactive ghasrManager only for its ConvertDateTimeToSeconds, so stored
        // times use the same scale the manager reads.
        return SceneKit.Add<ghasrManager>("clock", null, false).ConvertDateTimeToSeconds(DateTime.Now);
    }

    static void Lock(int booth, double lastPlayed)
    {
        // A play count of 3 equals the maxPlayTimes OpenPalace sets, so the booth has reached its
        // limit. The time of the last play is stored as a string of seconds.
        PlayerPrefs.SetInt("playedTime" + booth, 3);
        PlayerPrefs.SetString("lastPlayed" + booth, "" + lastPlayed);
    }

    static GameObject Page(string name, GameObject parent)
    {
        return SceneKit.Obj(name, parent, false);
    }

    static GameObject Loading()
    {
        // The loading page starts inactive, and tests expect it active once a game or exit starts
        // loading.
        LevelLoader loader = SceneKit.Add<LevelLoader>("LoadingObject");
        loader.loadingPage = Page("loadingScreen", loader.gameObject);
        return loader.loadingPage;
    }

    // The player on a floor whose top is y = 0, with five character models.
    static SidescrollControl2 Player()
    {
        // A box 1 unit tall centred at y −0.5 puts the floor top at y 0, and the player starts
        // above it at y 1.
        GameObject ground = SceneKit.Obj("ground");
        ground.transform.position = new Vector3(0, -0.5f, 0);
        ground.AddComponent<BoxCollider>().size = new Vector3(1000, 1, 10);
        GameObject p = SceneKit.Obj("player");
        p.tag = "Player";
        p.transform.position = new Vector3(0, 1, 0);
        p.AddComponent<CharacterController>();
        SidescrollControl2 c = p.AddComponent<SidescrollControl2>();
        c.jumpSfx = p.AddComponent<AudioSource>();
        c.jumpClips = new AudioClip[] { new AudioClip(), new AudioClip(), new AudioClip(), new AudioClip(), new AudioClip() };
        // The five animators are the player's children in order. Tests use GetChild(i) to check
        // which character model is active.
        for (int i = 0; i < 5; i++)
            SceneKit.Add<Animator>("char" + i, p);
        c.canMove = true;
        return c;
    }

    /// <summary>
    /// A 4-high trigger box centred at y 2, so the player walks through it and fires its enter and
    /// exit events.
    /// </summary>
    static BoxCollider Trigger(string name, float x, float width)
    {
        GameObject go = SceneKit.Obj(name);
        go.transform.position = new Vector3(x, 2, 0);
        BoxCollider box = go.AddComponent<BoxCollider>();
        box.isTrigger = true;
        box.size = new Vector3(width, 4, 4);
        return box;
    }

    // The character carousel and boost screen, as the inspector sets it in every scene.
    static LevelUIController LevelUI(GameObject canvas, bool isMain, bool active)
    {
        LevelUIController ui = SceneKit.Add<LevelUIController>("levelUI", canvas, active);
        GameObject o = ui.gameObject;
        ui.isMain = isMain;
        ui.charsPageRect = SceneKit.Add<RectTransform>("charsPage", o);
        ui.chars = new SkeletonGraphic[4];
        ui.charPoses = new Vector2[4];
        // Characters sit 300 units apart and charPoses hold the negative offsets. Showing
        // character i scrolls charsPage to −300·i, so character 3 lands at −900.
        for (int i = 0; i < 4; i++)
        {
            ui.chars[i] = SceneKit.Add<SkeletonGraphic>("skin" + i, ui.charsPageRect.gameObject);
            ui.chars[i].transform.localPosition = new Vector3(300 * i, 0, 0);
            ui.charPoses[i] = new Vector2(-300 * i, 0);
        }
        ui.char1Transform = ui.chars[0].transform; ui.char2Transform = ui.chars[1].transform;
        ui.char3Transform = ui.chars[2].transform; ui.char4Transform = ui.chars[3].transform;
        ui.lock1 = SceneKit.Obj("lock1", o); ui.lock2 = SceneKit.Obj("lock2", o);
        ui.lock3 = SceneKit.Obj("lock3", o); ui.lock4 = SceneKit.Obj("lock4", o);
        ui.tik1 = Page("tik1", o); ui.tik2 = Page("tik2", o); ui.tik3 = Page("tik3", o);
        ui.confirmUI = Page("confirm", o); ui.noCoinUI = Page("noCoin", o); ui.exitButton = SceneKit.Obj("exitButton", o);
        ui.buyButton = Page("buyButton", o); ui.buyPage = Page("buyPage", o);
        ui.demo = Page("demo", o); ui.demoDialog = Page("demoDialog", o);
        ui.jalladAnim = SceneKit.Add<SkeletonGraphic>("jalladAnim", o);
        ui.mardAnim = SceneKit.Add<SkeletonGraphic>("mardAnim", o);
        ui.lightAnim = SceneKit.Add<SkeletonGraphic>("lightAnim", o);
        ui.zanNemikham = SceneKit.Add<AudioSource>("zanNemikham", o);
        ui.zanNemikham.clip = new AudioClip("zan", 2);
        ui.coinText = SceneKit.Text("uiCoins", o);
        // descText starts as "old" so that clearing it when the UI opens can be seen.
        ui.descText = SceneKit.Text("desc", o, "old");
        return ui;
    }

    static Palace OpenPalace()
    {
        Palace p = new Palace();
        SceneKit.Open("ghasr", () =>
        {
            GameObject canvas = p.canvas = SceneKit.Obj("Canvas");
            p.loadingScreen = Loading();
            ReadyScript cam = SceneKit.Add<ReadyScript>("Main Camera");
            cam.tag = "MainCamera";
            cam.gameObject.AddComponent<Camera>();
            p.player = Player();
            // A myTapsell is added only when none exists yet, so reopening the palace never adds a
            // second one.
            if (UnityEngine.Object.FindObjectOfType<myTapsell>() == null)
                SceneKit.Add<myTapsell>("tapsell");

            ghasrManager m = p.manager = SceneKit.Add<ghasrManager>("manager");
            // maxPlayTimes 3 matches the count Lock writes, and requiredTime is the lock length
            // that the countdown tests measure.
            m.maxPlayTimes = 3; m.requiredTime = RequiredTime; m.charTransform = p.player.transform;
            m.coinText = SceneKit.Text("coins", canvas);
            m.noCoinUI = Page("noCoinUI", canvas); m.descUI = Page("descUI", canvas);
            m.registerUI = Page("registerUI", canvas); m.rateUI = Page("rateUI", canvas);
            m.specialOfferUI = Page("specialOfferUI", canvas); m.specialOfferButton = Page("specialOfferButton", canvas);
            m.addUI = Page("addUI", canvas); m.image = SceneKit.Add<Image>("adImage", canvas);
            m.title = SceneKit.Text("adTitle", canvas); m.desc = SceneKit.Text("adDesc", canvas);
            m.button = SceneKit.Text("adButton", canvas);
            m.PowerButtons = new GameObject[6]; m.locks = new GameObject[6]; m.mainLocks = new GameObject[6];
            m.lockTimeerTexts = new TextMesh[6];
            p.enterButton = Page("enterButton", canvas); p.videoButton = Page("videoButton", canvas);
            p.title = SceneKit.Text("levelTitle", canvas);
            p.lb = SceneKit.Add<lbManager>("lb", canvas, false);
            for (int i = 0; i < 6; i++)
            {
                // Booth i sits at x 25 + 10·i with width 4. Booth 1 therefore spans 33 to 37, and
                // lastCharX is expected near its left edge.
                GameObject booth = Trigger("booth" + i, 25 + 10 * i, 4).gameObject;
                m.locks[i] = Page("lock" + i, booth);
                m.lockTimeerTexts[i] = SceneKit.Add<TextMesh>("timer" + i, m.locks[i]);
                m.mainLocks[i] = SceneKit.Obj("mainLock" + i, booth);
                m.PowerButtons[i] = Page("power" + i, canvas);
                ghabTrigger t = booth.AddComponent<ghabTrigger>();
                t.levelName = Games[i]; t.id = i; t.levelTitle = "game" + i; t.levelTitleText = p.title;
                t.enterButton = p.enterButton; t.videoButton = p.videoButton; t.lockObject = m.locks[i];
                t.lbManager = p.lb; t.lbId = "lb" + i;
            }

            // The door trigger spans x 13 to 17, and a player entering after a win is placed at x
            // 15.
            BoxCollider door = Trigger("door", 15, 4);
            p.door = door.gameObject.AddComponent<Animator>();
            p.doorButton = Page("doorButton", canvas);
            door.gameObject.AddComponent<doorGhasr>().enterButton = p.doorButton;

            // The executioner trigger is 2 wide at the origin, lowered to y 1, to the left of
            // where the player starts.
            BoxCollider jallad = Trigger("jallad", 0, 2);
            jallad.transform.position = new Vector3(0, 1, 0);
            p.jallad = jallad.gameObject.AddComponent<Animator>();
            jallad.gameObject.AddComponent<AudioSource>();
            jalladGhasr j = jallad.gameObject.AddComponent<jalladGhasr>();
            j.controller = p.player; j.isGhasr = true;
            j.coinAnim = p.coinAnim = SceneKit.Add<Animator>("coinAnim", null, false);

            p.exit = SceneKit.Add<exitGhasr>("exit", canvas);
            p.levelUI = LevelUI(canvas, false, false);
            p.levelUI.exit = p.exit; p.levelUI.GhasrManager = m;
            // The exit and the level UI point at each other, so Escape can first close the level
            // UI and only then leave.
            p.exit.levelUI = p.levelUI.gameObject;
        });
        return p;
    }

    // "m_main" (isMain) or the map's character panel, with a player and, on the map, the map manager for CanBuy.
    static Screens OpenScreens(string scene)
    {
        Screens s = new Screens();
        SceneKit.Open(scene, () =>
        {
            GameObject canvas = SceneKit.Obj("Canvas");
            Loading();
            s.player = Player();
            // isMain is true only for "m_main". The level UI is active here, unlike in the palace.
            s.ui = LevelUI(canvas, scene == "m_main", true);
            s.exit = SceneKit.Add<exitGhasr>("exit", canvas);
            s.exit.levelUI = s.ui.gameObject;
            s.ui.exit = s.exit;
            if (scene == "M_Map")
            {
                // Only CanBuy of the map manager is used here; its own Start (the map's jobs) stays off.
                s.map = SceneKit.Add<mapManager>("mapManager");
                s.map.enabled = false;
                s.map.coinText = SceneKit.Text("mapCoins", canvas);
                s.map.noCoinUI = Page("mapNoCoin", canvas);
            }
        });
        return s;
    }

    static void Walk(KeyCode key, Func<bool> until)
    {
        // Holds the key until the condition holds (5 s at most), then releases it and steps once
        // so the release is processed before the next action.
        EngineHost.KeyDown(key);
        Assert.True(EngineHost.RunUntil(until, 5));
        EngineHost.KeyUp(key);
        EngineHost.Step();
    }

    [Fact]
    public void EnteringAfterAWinPlacesThePlayerAndShowsEachPromptOnce()
    {
        Fresh();
        // Two earlier wins, session 4 and game 3 already unlocked. Entering after a win raises
        // winCount to 3, opens every prompt and leaves only booth 3's main lock off.
        PlayerPrefs.SetInt("winCount", 2);
        PlayerPrefs.SetInt("session", 4);
        PlayerPrefs.SetInt("unlockGame3", 1);
        ghasrManager.wonGame = true;
        Palace p = OpenPalace();
        Assert.Equal(3, PlayerPrefs.GetInt("winCount"));
        Assert.True(p.manager.specialOfferUI.activeSelf && p.manager.specialOfferButton.activeSelf);
        Assert.True(p.manager.registerUI.activeSelf && p.manager.rateUI.activeSelf && p.manager.descUI.activeSelf);
        Assert.False(p.manager.mainLocks[3].activeSelf);
        Assert.True(p.manager.mainLocks[0].activeSelf);
        // After a win, the player and camera start at the door, x 15.
        Assert.Equal(15f, p.player.transform.position.x);
        Assert.Equal(15f, Camera.main.transform.position.x);

        // A second entry after a win counts 4 wins and shows the offer button alone, with no
        // prompt opening again.
        ghasrManager.wonGame = true;
        p = OpenPalace();
        Assert.Equal(4, PlayerPrefs.GetInt("winCount"));
        Assert.True(p.manager.specialOfferButton.activeSelf);
        Assert.False(p.manager.specialOfferUI.activeSelf || p.manager.registerUI.activeSelf);
        Assert.False(p.manager.rateUI.activeSelf || p.manager.descUI.activeSelf);
    }

    [Fact]
    public void ABoothAtItsPlayLimitShowsItsLockAndCountsDownToReopenAndAnExpiredLockOpensAtOnce()
    {
        Fresh();
        double now = Now();
        // Booth 0 was locked 10 s ago, booth 1 locks until 3 s from now, and booth 2 expired 5 s
        // ago. Only booth 2 opens on entry and has its count reset to 0.
        Lock(0, now - 10);
        Lock(1, now - RequiredTime + 3);
        Lock(2, now - RequiredTime - 5);
        Palace p = OpenPalace();
        Assert.True(p.manager.locks[0].activeSelf && p.manager.locks[1].activeSelf);
        Assert.False(p.manager.locks[2].activeSelf);
        Assert.Equal(0, PlayerPrefs.GetInt("playedTime2"));
        EngineHost.Run(1.05f);
        // 3672 − 10 − 1 = 3661 s reads "1 : 1 : 1", or "1 : 1 : 0" if a further second has passed.
        Assert.Contains(p.manager.lockTimeerTexts[0].text, new[] { "1 : 1 : 1", "1 : 1 : 0" });
        // Booth 1 reopens within its remaining 3 s and has its play count cleared, while booth 0
        // stays locked.
        Assert.True(EngineHost.RunUntil(() => !p.manager.locks[1].activeSelf, 4));
        Assert.Equal(0, PlayerPrefs.GetInt("playedTime1"));
        Assert.True(p.manager.locks[0].activeSelf);
    }

    [Fact]
    public void WalkingPastBoothsOffersTheVideoAtALockedOneAndTheGameAtAnOpenOne()
    {
        Fresh();
        // Booth 0 is locked as of now and booth 1 is open.
        Lock(0, Now());
        Palace p = OpenPalace();
        EngineHost.KeyDown(KeyCode.D);
        // Walking right, the locked booth offers only the video and records its id as
        // currentLockedId.
        Assert.True(EngineHost.RunUntil(() => p.videoButton.activeSelf, 3));
        Assert.Equal(0, ghasrManager.currentLockedId);
        Assert.False(p.enterButton.activeSelf);
        // At the open booth the enter button replaces the video button. The booth's scene name,
        // id, title and leaderboard id are published, and only its power button is shown.
        Assert.True(EngineHost.RunUntil(() => p.enterButton.activeSelf, 3));
        Assert.False(p.videoButton.activeSelf);
        Assert.Equal("Yoga", ghasrManager.gameLevelName);
        Assert.Equal("Yoga", myBacktory.gameLevelName);
        Assert.Equal(1, ghasrManager.gameLevelId);
        Assert.Equal("game1", p.title.text);
        Assert.Equal("lb1", p.lb.lbID);
        Assert.InRange(ghasrManager.lastCharX, 32f, 34f);
        for (int i = 0; i < 6; i++)
            Assert.Equal(i == 1, p.manager.PowerButtons[i].activeSelf);
        Assert.True(EngineHost.RunUntil(() => !p.enterButton.activeSelf, 3));
        EngineHost.KeyUp(KeyCode.D);
    }

    [Fact]
    public void StartingAGameTakes50CoinsCountsThePlayAndComesBackLockedAtTheBooth()
    {
        Fresh();
        // 120 coins and two plays already made at the Yoga booth.
        PlayerPrefs.SetInt("coins", 120);
        PlayerPrefs.SetInt("playedTime1", 2);
        Palace p = OpenPalace();
        Walk(KeyCode.D, () => ghasrManager.gameLevelName == "Yoga");
        // Starting costs 50 (120 → 70) and counts the third play, which reaches the limit, and
        // stores its time. The canvas gives way to the loading page, and the scene loads on the
        // next step.
        p.manager.StartGame();
        Assert.Equal(70, PlayerPrefs.GetInt("coins"));
        Assert.Equal(3, PlayerPrefs.GetInt("playedTime1"));
        Assert.True(PlayerPrefs.HasKey("lastPlayed1"));
        Assert.False(p.canvas.activeSelf);
        Assert.True(p.loadingScreen.activeSelf);
        EngineHost.Step();
        Assert.Equal("Yoga", SceneManager.GetActiveScene().name);

        // On return the player stands at the saved lastCharX, and the Yoga booth is locked because
        // it reached three plays.
        p = OpenPalace();
        Assert.Equal(ghasrManager.lastCharX, p.player.transform.position.x);
        Assert.True(p.manager.locks[1].activeSelf);
    }

    [Fact]
    public void TooFewCoinsNeitherStartNorBuyAGame()
    {
        Fresh();
        PlayerPrefs.SetInt("coins", 40);
        Palace p = OpenPalace();
        Walk(KeyCode.D, () => p.enterButton.activeSelf);
        // With 40 of the 50 coins, only the no-coin page opens: nothing is spent, no play is
        // counted, and no scene loads.
        p.manager.StartGame();
        Assert.True(p.manager.noCoinUI.activeSelf);
        Assert.Equal(40, PlayerPrefs.GetInt("coins"));
        Assert.Equal(0, PlayerPrefs.GetInt("playedTime0"));
        EngineHost.Step();
        Assert.Equal("ghasr", SceneManager.GetActiveScene().name);
    }

    [Fact]
    public void BuyingAGameUnlocksItAtItsPriceUntilTheCoinsRunShort()
    {
        Fresh();
        PlayerPrefs.SetInt("coins", 2500);
        Palace p = OpenPalace();
        Walk(KeyCode.D, () => p.enterButton.activeSelf);
        // Buying booth 0 costs 1000 (2500 → 1500), stores its unlock and hides its main lock.
        p.manager.BuyGame();
        Assert.Equal(1, PlayerPrefs.GetInt("unlockGame0"));
        Assert.False(p.manager.mainLocks[0].activeSelf);
        Assert.Equal("1500", p.manager.coinText.text);

        // Walking on to booth 3, its purchase is refused with 1500 coins, so no coins are taken.
        Walk(KeyCode.D, () => ghasrManager.gameLevelId == 3);
        p.manager.BuyGame();
        Assert.True(p.manager.noCoinUI.activeSelf);
        Assert.Equal(0, PlayerPrefs.GetInt("unlockGame3"));
        Assert.Equal(1500, PlayerPrefs.GetInt("coins"));
    }

    [Fact]
    public void PowersTradeCoinsAndTheExecutionerKnocksThePlayerBackForTen()
    {
        Fresh();
        PlayerPrefs.SetInt("coins", 100);
        Palace p = OpenPalace();
        // 100 − 30 = 70. The 100-coin power is then refused, and selling the 30 back restores 100.
        p.manager.BuyPower(30);
        p.manager.BuyPower(100);
        Assert.Equal("70", p.manager.coinText.text);
        p.manager.SellPower(30);
        Assert.Equal(100, PlayerPrefs.GetInt("coins"));

        // Walking left into the executioner strikes the player: movement stops at x 7 and 10 coins
        // are taken (100 → 90).
        Walk(KeyCode.A, () => p.jallad.CurrentState == "zarbe_zadan2");
        Assert.False(p.player.canMove);
        Assert.Equal(7f, p.player.transform.position.x);
        Assert.Equal("zarbe_khordan3", p.player.transform.GetChild(0).GetComponent<Animator>().CurrentState);
        Assert.True(EngineHost.RunUntil(() => Camera.main.transform.position.x != 15f, 2.5f));
        Assert.Equal("90", p.manager.coinText.text);
        Assert.Equal(90, PlayerPrefs.GetInt("coins"));
        Assert.Equal("zarbe", p.coinAnim.CurrentState);
        // After 0.6 s the player can move again at x 8 and the camera is back at 15.
        EngineHost.Run(0.6f);
        Assert.True(p.player.canMove);
        Assert.Equal(8f, p.player.transform.position.x, 3);
        Assert.Equal(15f, Camera.main.transform.position.x);
    }

    [Fact]
    public void TheDoorOpensOnlyAfterTheFirstLeavingAndLeadsToTheMap()
    {
        Fresh();
        Palace p = OpenPalace();
        Assert.Null(p.door.CurrentState);
        // Walking right off the door trigger leaves the door untouched. It opens only when the
        // player comes back to it, and closes when the player walks on to the left.
        Walk(KeyCode.D, () => p.player.transform.position.x > 18f);
        Assert.Null(p.door.CurrentState);
        Walk(KeyCode.A, () => p.doorButton.activeSelf);
        Assert.Equal("doorGhasrOpen", p.door.CurrentState);
        Walk(KeyCode.A, () => !p.doorButton.activeSelf);
        Assert.Equal("doorGhasrClose", p.door.CurrentState);

        // Leaving by the door hides the canvas and loads the map on the next step.
        p.manager.ExitDoor();
        Assert.False(p.canvas.activeSelf);
        EngineHost.Step();
        Assert.Equal("M_Map", SceneManager.GetActiveScene().name);
    }

    [Fact]
    public void EscapeClosesTheLevelUIThenLeavesForTheMapAndTheMapLeavesForTheMenu()
    {
        Fresh();
        Palace p = OpenPalace();
        // The call log is cleared first, so only the calls Ratecafe makes are checked.
        AndroidJavaObject.Calls.Clear();
        p.manager.Ratecafe();
        Assert.Equal(1, PlayerPrefs.GetInt("rate"));
        Assert.Contains(AndroidJavaObject.Calls, c => c.Member == "parse" && (string)c.Args[0] == "bazaar://details?id=com.GARNEFEN.DirinShahh");
        Assert.Contains(AndroidJavaObject.Calls, c => c.Member == "startActivity");

        p.levelUI.Open();
        Assert.True(p.exit.levelUIIsopen);
        // The first Escape closes only the open level UI. The second, with it closed, leaves for
        // the map.
        EngineHost.KeyUp(KeyCode.Escape);
        EngineHost.Step();
        Assert.False(p.levelUI.gameObject.activeSelf);
        Assert.True(p.canvas.activeSelf);
        EngineHost.KeyUp(KeyCode.Escape);
        EngineHost.Step();
        Assert.Equal("M_Map", SceneManager.GetActiveScene().name);

        Screens map = OpenScreens("M_Map");
        // The map's exit leads back to the main menu.
        map.exit.Exit();
        EngineHost.Step();
        Assert.Equal("m_main", SceneManager.GetActiveScene().name);
    }

    [Fact]
    public void TheCarouselStopsAtBothEndsAndSwitchesOnlyToOwnedCharacters()
    {
        Fresh();
        // Character 3 is owned. The main menu starts with character 1 selected, and locks 2 and 4
        // are off while locks 1 and 3 are on.
        PlayerPrefs.SetInt("HasChar3", 1);
        Screens s = OpenScreens("m_main");
        Assert.Equal(1, myBacktory.myChar);
        Assert.True(s.ui.lock1.activeSelf && s.ui.lock3.activeSelf);
        Assert.False(s.ui.lock2.activeSelf || s.ui.lock4.activeSelf);

        // Moving to the unowned character 2 plays its "lose" animation and shows the buy button,
        // but keeps character 1 selected.
        s.ui.NextChar();
        Assert.Equal("lose", s.ui.chars[2].AnimationState.GetAnimation(0));
        Assert.Equal("idel", s.ui.chars[1].AnimationState.GetAnimation(0));
        Assert.True(s.ui.buyButton.activeSelf);
        Assert.Equal(1, myBacktory.myChar);
        // The second NextChar reaches character 3, and the third stops there at the end. The owned
        // character 3 becomes selected and active on the player.
        s.ui.NextChar();
        s.ui.NextChar();
        Assert.Equal(3, s.ui.currentChar);
        Assert.False(s.ui.buyButton.activeSelf);
        Assert.Equal(3, myBacktory.myChar);
        Assert.True(s.player.transform.GetChild(3).gameObject.activeSelf);
        Assert.False(s.player.transform.GetChild(1).gameObject.activeSelf);
        EngineHost.Run(2f);
        // After 2 s the page has scrolled to −300·3 = −900.
        Assert.InRange(s.ui.charsPageRect.anchoredPosition.x, -901f, -899f);

        // Four steps back stop at character 0, which is unowned, so the buy button shows.
        for (int i = 0; i < 4; i++)
            s.ui.PrevChar();
        Assert.Equal(0, s.ui.currentChar);
        Assert.True(s.ui.buyButton.activeSelf);
    }

    [Fact]
    public void BuyingACharacterNeeds5000CoinsAndSwitchesTheMapCharacter()
    {
        Fresh();
        PlayerPrefs.SetInt("coins", 4000);
        Screens s = OpenScreens("M_Map");
        s.ui.NextChar();
        // 4000 coins fall short of the 5000 price, so the map's no-coin page opens and nothing
        // changes.
        s.ui.TryBuyChar();
        Assert.True(s.map.noCoinUI.activeSelf);
        Assert.Equal(0, PlayerPrefs.GetInt("HasChar1"));
        Assert.Equal(0, myBacktory.myChar);

        PlayerPrefs.SetInt("coins", 6000);
        // With 6000, the purchase leaves 1000, marks character 1 owned and switches the map player
        // to it.
        s.ui.TryBuyChar();
        Assert.Equal(1, PlayerPrefs.GetInt("HasChar1"));
        Assert.Equal("1000", s.map.coinText.text);
        Assert.False(s.ui.buyButton.activeSelf || s.ui.lock2.activeSelf);
        Assert.Equal(1, myBacktory.myChar);
        Assert.True(s.player.transform.GetChild(1).gameObject.activeSelf);
    }

    [Fact]
    public void TheFirstSessionPlaysTheDemoThenLoadsTheFirstGame()
    {
        Fresh();
        PlayerPrefs.SetInt("session", 1);
        Screens s = OpenScreens("m_main");
        // On the first session with the default character, GotoMain starts the demo instead of
        // leaving.
        s.ui.GotoMain();
        Assert.True(s.ui.demo.activeSelf);
        EngineHost.Run(2.2f);
        Assert.Equal("talk", s.ui.jalladAnim.AnimationState.GetAnimation(1));
        Assert.True(s.ui.demoDialog.activeSelf);

        s.ui.ContinueDemo();
        Assert.False(s.ui.demoDialog.activeSelf);
        Assert.Equal("2_demo", s.ui.mardAnim.AnimationState.GetAnimation(1));
        // The demo goes on playing. The scene is still m_main 7.4 s after ContinueDemo and is
        // m_nado 0.3 s later.
        EngineHost.Run(2.1f);
        Assert.True(s.ui.zanNemikham.isPlaying);
        EngineHost.Run(5.3f);
        Assert.Equal("m_main", SceneManager.GetActiveScene().name);
        EngineHost.Run(0.3f);
        Assert.Equal("m_nado", SceneManager.GetActiveScene().name);
    }

    [Fact]
    public void GotoMainOpensTheBuyPageOnAFirstSessionWithAnotherCharacterAndLaterTheMap()
    {
        Fresh();
        PlayerPrefs.SetInt("session", 1);
        PlayerPrefs.SetInt("HasChar0", 1);
        PlayerPrefs.SetInt("coins", 300);
        Screens s = OpenScreens("m_main");
        // PrevChar selects the owned character 0. With it, a first session opens the buy page
        // showing the coins instead of the demo.
        s.ui.PrevChar();
        s.ui.GotoMain();
        Assert.True(s.ui.buyPage.activeSelf);
        Assert.False(s.ui.demo.activeSelf);
        Assert.Equal("300", s.ui.coinText.text);

        // From session 2 on, GotoMain loads the map.
        PlayerPrefs.SetInt("session", 2);
        s = OpenScreens("m_main");
        s.ui.GotoMain();
        EngineHost.Step();
        Assert.Equal("M_Map", SceneManager.GetActiveScene().name);
    }

    [Fact]
    public void BoostsAreClearedOnOpenAndBoughtAfterConfirmingUnlessCoinsRunShort()
    {
        Fresh();
        PlayerPrefs.SetInt("coins", 100);
        myBacktory.power1Active = true;
        Palace p = OpenPalace();
        LevelUIController ui = p.levelUI;
        // Opening clears any boost left active and empties the description.
        ui.Open();
        EngineHost.Step();
        Assert.False(myBacktory.power1Active);
        Assert.Equal("", ui.descText.text);

        // A boost is bought only after confirming: 100 → 50, its tick and flag turn on, and the
        // confirm and exit buttons hide.
        ui.ButtonPower2(50);
        Assert.True(ui.confirmUI.activeSelf);
        ui.ConfirmPruchase();
        Assert.Equal(50, PlayerPrefs.GetInt("coins"));
        Assert.Equal("50", ui.coinText.text);
        Assert.True(ui.tik2.activeSelf && myBacktory.power2Active);
        Assert.False(ui.confirmUI.activeSelf || ui.exitButton.activeSelf);

        // A 70-coin boost with only 50 coins opens the no-coin page and skips the confirm step,
        // leaving coins and the flag unchanged.
        ui.ButtonPower3(70);
        Assert.True(ui.noCoinUI.activeSelf);
        Assert.False(ui.confirmUI.activeSelf || myBacktory.power3Active);
        Assert.Equal(50, PlayerPrefs.GetInt("coins"));
    }
}
