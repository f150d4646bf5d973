/*
 * Builds the town map scene by hand in MapScene and tests mapManager, the player controllers,
 * xpManager and exitMap against it. MapScene.Fresh resets the app's static flags on top of
 * SceneKit.Fresh. MapScene.Open loads "M_Map" with Build as its setup. Each test calls Fresh once
 * and may call Open again to see what a later visit reads back from PlayerPrefs. Open fails the
 * test if any exception was logged while the scene started. Timed behaviour advances only through
 * EngineHost.Step, Run and RunUntil.
 */
using System;
using GameAnalyticsSDK;
using Spine.Unity;
using TapsellPlusSDK;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

// The town map "M_Map" as its scene file holds it, with the fields the inspector sets.
class MapScene
{
    /// <summary>
    /// Handles to the objects Build creates, so tests reach them without searching the scene.
    /// </summary>
    public mapManager manager;
    public SidescrollControl2 player;
    public GameObject canvas;
    public Transform cam;
    public gamesUI games;
    public exitMap exit;
    public xpManager xp;
    public dailyMoney prize;
    public mapTakhfif sign;
    /// <summary>
    /// The two shop buttons: power 11 at 300 coins, then power 12 at 2000.
    /// </summary>
    public powerInit[] powers;
    public mapRoom ghasrRoom;

    /// <summary>A fresh install, and the app's static state as at a fresh launch.</summary>
    public static void Fresh()
    {
        SceneKit.Fresh();
        // These statics outlive a scene load. Without this reset, a return, zoom or video flag
        // left by one test would change how the next test's scene starts.
        SpinWheel.isZoom = false;
        mapManager.cameFromAbr = mapManager.cameFromChah = mapManager.cameFromVey = false;
        mapManager.usedVideoForRespin = false;
        myTapsell.isVideoForCoin = myTapsell.isVideoForSpin = myTapsell.isVideoForDouble = false;
        myBacktory.myChar = 0;
    }

    public static MapScene Open(Action<MapScene> more = null)
    {
        MapScene s = new MapScene();
        // Build, then the optional more callback, is given as the scene's setup. The fields of s
        // are filled by it, so the returned MapScene is complete only once Open has run.
        SceneKit.Open("M_Map", () => { s.Build(); if (more != null) more(s); });
        // Any log line starting with Exception fails the test here, so a component that throws
        // while starting is caught by every test that opens the scene.
        Assert.DoesNotContain(EngineHost.Logs, l => l.StartsWith("Exception"));
        return s;
    }

    /// <summary>Double-based seconds stamp as the app stores it, moved back by ago seconds.</summary>
    public string Stamp(double ago)
    {
        // Uses the manager's own ConvertDateTimeToSeconds, so the stamp has the unit and text form
        // the app parses. For example, Stamp(3598) against a 3600 s cooldown leaves 2 s to run.
        return "" + (manager.ConvertDateTimeToSeconds(DateTime.Now) - ago);
    }

    /// <summary>
    /// Map panels hang under the canvas and start hidden unless active is true.
    /// </summary>
    GameObject Panel(string name, bool active = false) { return SceneKit.Obj(name, canvas, active); }

    static AudioClip[] Clips(int n)
    {
        AudioClip[] clips = new AudioClip[n];
        for (int i = 0; i < n; i++) clips[i] = new AudioClip("clip" + i, 1f);
        return clips;
    }

    /// <summary>
    /// Makes n siblings named name0 to name(n-1) under parent, in index order.
    /// </summary>
    static GameObject[] Panels(string name, int n, GameObject parent, bool active)
    {
        GameObject[] list = new GameObject[n];
        for (int i = 0; i < n; i++) list[i] = SceneKit.Obj(name + i, parent, active);
        return list;
    }

    void Build()
    {
        // Creates the objects in dependency order: camera, ground and canvas first, then the
        // player and the manager with its panels. The room triggers, games panel, shop, exit, xp,
        // prize and sign come last.
        GameObject camera = SceneKit.Obj("Main Camera");
        camera.tag = "MainCamera";
        camera.AddComponent<Camera>().orthographic = true;
        cam = camera.transform;
        cam.position = new Vector3(0, 3.4f, -30);

        // The ground box's top face is at y = -1 (center -1.5, height 1) and spans x -200 to 200,
        // wide enough for every room and test spot.
        BoxCollider ground = SceneKit.Add<BoxCollider>("ground");
        ground.center = new Vector3(0, -1.5f, 0);
        ground.size = new Vector3(400, 1, 10);

        canvas = SceneKit.Obj("Canvas");
        GameObject loader = SceneKit.Obj("LoadingObject");
        loader.AddComponent<LevelLoader>().loadingPage = SceneKit.Obj("loadingScreen", loader, false);
        SceneKit.Add<myTapsell>("tapsell");
        SceneKit.Add<loading>("loading").loadingPage = Panel("adLoading");
        SceneKit.Add<SkeletonGraphic>("coins", canvas);
        // The wheel sits at (200, 10). The spin test expects the camera to move there when zoomed.
        SceneKit.Add<SpinWheel>("wheel").transform.position = new Vector3(200, 10, 0);

        GameObject chars = SceneKit.Obj("chars");
        chars.tag = "Player";
        chars.AddComponent<CharacterController>();
        // Five character children, whose index is matched against myBacktory.myChar, with five
        // jump clips in the same order for ChangeChar to pick from.
        for (int i = 0; i < 5; i++) SceneKit.Add<Animator>("char" + i, chars);
        player = chars.AddComponent<SidescrollControl2>();
        player.canMove = true;
        player.jumpSfx = chars.AddComponent<AudioSource>();
        player.jumpClips = Clips(5);

        manager = SceneKit.Add<mapManager>("manager");
        manager.gameObject.AddComponent<AudioSource>();
        mapManager m = manager;
        m.chars = chars;
        m.buttonEnter = Panel("buttonEnter");
        m.storeUI = Panel("storeUI");
        m.gamesUI = Panel("gamesUI");
        m.lbUI = Panel("lbUI");
        m.charSelectUI = Panel("charSelectUI");
        m.tamashaUI = Panel("tamashaUI");
        m.noCoinUI = Panel("noCoinUI");
        m.exitUI = Panel("exitUI");
        m.popupDesc = Panel("popupDesc", true);
        m.respinUI = Panel("respinUI");
        m.noRespinUI = Panel("noRespinUI");
        m.specialOfferButton = Panel("specialOffer");
        m.addUI = Panel("addUI");
        m.bannerGiftButton = Panel("bannerGift");
        m.title = SceneKit.Text("title", canvas);
        m.desc = SceneKit.Text("desc", canvas);
        m.button = SceneKit.Text("button", canvas);
        m.image = SceneKit.Add<Image>("image", canvas);
        m.coinText = SceneKit.Text("CoinText", canvas);
        m.lifeText = SceneKit.Text("lifeText", canvas);
        m.npcAtash = SceneKit.Obj("npcAtash");
        m.npc2 = SceneKit.Obj("npc2");
        m.unlockerGhar = SceneKit.Obj("unlockerGhar", null, false);
        m.unlockerGharBut = SceneKit.Obj("unlockerGharBut");
        m.unlockerChah = SceneKit.Obj("unlockerChah", null, false);
        m.unlockerChahBut = SceneKit.Obj("unlockerChahBut");
        m.ensanAvalie = SceneKit.Obj("ensanAvalie");
        m.gharDar = SceneKit.Obj("gharDar", null, false);
        m.chahDar = SceneKit.Obj("chahDar", null, false);
        m.chahTimer = SceneKit.Add<TextMesh>("chahTimer", null, false);
        m.abrTimer = SceneKit.Add<TextMesh>("abrTimer", null, false);
        m.spinTimer = SceneKit.Obj("spinTimer", null, false);
        m.spinTimerText = SceneKit.Add<TextMesh>("spinTimerText", m.spinTimer);
        // The cooldown in seconds that the abr and chah stamps are measured against.
        m.requiredTime = 3600;
        m.wakeClips = Clips(5);
        // Indexed from 0. The cup room with weeklyGame.weekGameId 2 loads levelNames[2], m_risk.
        m.levelNames = new string[] { "PiazKhori", "Yoga", "m_risk", "m_ashghal", "m_nado", "m_motakka" };
        m.camTarget = SceneKit.Obj("camTarget", camera).transform;
        // The three buttons hidden during the tutorial, and seven intro panels with camIntros[i] =
        // (10 * i, 1, 0) as the camera target for each.
        m.uiButtons = Panels("uiButton", 3, canvas, true);
        m.intros = Panels("intro", 7, canvas, false);
        m.camIntros = new Vector3[7];
        for (int i = 0; i < 7; i++) m.camIntros[i] = new Vector3(10 * i, 1, 0);
        m.activeSprite = new Sprite();
        m.deactiveSprite = new Sprite();
        m.rightButtons = new RectTransform[5];
        // Five side buttons. The selected one is checked at 260 by 216 with activeSprite, and the
        // others at 216 by 216.
        for (int i = 0; i < 5; i++) m.rightButtons[i] = SceneKit.Add<Image>("right" + i, canvas).rectTransform;

        string[] rooms = { "ghasr", "store", "lb", "spin", "tamasha", "m_chah", "m_vey" };
        // Trigger x positions by room. ghasr at x 6 is what walking right reaches. m_chah at -30
        // and m_vey at -50 are also the return spots tested later.
        float[] xs = { 6, -12, 20, 30, 40, -30, -50 };
        for (int i = 0; i < rooms.Length; i++)
        {
            BoxCollider box = SceneKit.Add<BoxCollider>("room_" + rooms[i]);
            box.isTrigger = true;
            box.size = new Vector3(2, 4, 4);
            box.transform.position = new Vector3(xs[i], 0, 0);
            mapRoom room = box.gameObject.AddComponent<mapRoom>();
            room.currentRoom = rooms[i];
            room.manager = manager;
            // Only the m_chah trigger is handed to the manager, which disables it while its
            // cooldown runs.
            if (rooms[i] == "m_chah") m.chahCollider = box;
            if (rooms[i] == "ghasr")
            {
                ghasrRoom = room;
                room.popUp = Panel("roomPopup");
                room.descText = SceneKit.Text("roomDesc", room.popUp);
                room.desc = "games";
            }
        }

        games = m.gamesUI.AddComponent<gamesUI>();
        games.charsPageRect = SceneKit.Add<Image>("gamesPage", m.gamesUI).rectTransform;
        // Seven power panels and seven locks, index equal to game id.
        games.powerPanels = Panels("powers", 7, m.gamesUI, false);
        games.locks = Panels("lock", 7, m.gamesUI, true);
        games.locks[0].SetActive(false);
        games.locks[1].SetActive(false);
        games.locks[2].SetActive(false);
        // Starts with an empty entry so game ids are 1-based: id 2 loads Yoga.
        games.levelNames = new string[] { "", "PiazKhori", "Yoga", "m_risk", "m_ashghal", "m_nado", "m_motakka" };
        games.enterButton = SceneKit.Obj("enterGame", m.gamesUI);
        games.descUI = SceneKit.Obj("gamesDesc", m.gamesUI, false);

        powers = new powerInit[] { PowerButton(11, 300), PowerButton(12, 2000) };

        exit = SceneKit.Add<exitMap>("exit", canvas);
        // The windows Exit closes first, before it leaves the map.
        exit.uiWindows = new GameObject[] { m.storeUI, m.gamesUI, m.lbUI, m.charSelectUI, m.respinUI, m.noCoinUI };

        xp = SceneKit.Add<xpManager>("xp", canvas);
        xp.levelText = SceneKit.Text("levelText", canvas);
        xp.xpText = SceneKit.Text("xpText", canvas);
        xp.xpBar = SceneKit.Add<Image>("xpBar", canvas).rectTransform;
        xp.lock2 = SceneKit.Obj("lock2");
        xp.lock3 = SceneKit.Obj("lock3");
        xp.lock4 = SceneKit.Obj("lock4");
        xp.lock5 = SceneKit.Obj("lock5");
        xp.unlockUI = Panel("unlockUI");
        xp.gameName = SceneKit.Text("gameName", xp.unlockUI);
        xp.levelTextUnlock = SceneKit.Text("levelUnlock", xp.unlockUI);
        // At 200 xp the unlock panel names gameNames[1], paired with lock2.
        xp.gameNames = new string[] { "piaz", "yoga", "risk", "ashghal" };

        prize = SceneKit.Add<dailyMoney>("dailyPrize", canvas);
        // Seconds between two paying daily prize claims.
        prize.requiredTime = 86400;

        sign = SceneKit.Add<mapTakhfif>("takhfif");
        sign.gameObject.AddComponent<Animator>();
        sign.gameObject.AddComponent<AudioSource>();
        sign.audioClips = Clips(3);
        // The sign instantiates this prefab, found later as coin(Clone).
        sign.coinPrefab = EngineHost.NewPrefab("coin", typeof(Animator));
    }

    // A shop button: its children are the icon, the plus, the label and the tick, as powerInit reads them.
    powerInit PowerButton(int id, int price)
    {
        GameObject b = SceneKit.Obj("power" + id, manager.storeUI);
        b.AddComponent<Button>();
        foreach (string child in new[] { "icon", "plus", "label", "tick" }) SceneKit.Obj(child, b);
        powerInit p = b.AddComponent<powerInit>();
        // The id picks the PlayerPrefs key, so id 11 stores hasPower11.
        p.id = id;
        p.price = price;
        return p;
    }
}

public class MapTests
{
    [Fact]
    public void FirstVisitHidesTheButtonsAndTheTutorialStepsToItsEnd()
    {
        MapScene.Fresh();
        MapScene s = MapScene.Open();
        mapManager m = s.manager;
        // Opening once marks playedM_Map, hides the three buttons, shows intro 0 and sends the
        // Step_06 event.
        Assert.Equal(1, PlayerPrefs.GetInt("playedM_Map"));
        Assert.All(m.uiButtons, b => Assert.False(b.activeSelf));
        Assert.True(m.intros[0].activeSelf);
        Assert.Contains("design:Start:Step_06", GameAnalytics.Events);

        for (int i = 1; i <= 6; i++)
        {
            // Each call shows intro i, hides the one before and moves camTarget to camIntros[i -
            // 1], so the camera stays one step behind the panel.
            m.NextIntro();
            Assert.True(m.intros[i].activeSelf);
            Assert.False(m.intros[i - 1].activeSelf);
            Assert.Equal(m.camIntros[i - 1], m.camTarget.localPosition);
        }
        Assert.Contains("design:Start:Step_07", GameAnalytics.Events);
        Assert.Contains("design:NewStart:Step_13", GameAnalytics.Events);
        Assert.False(PlayerPrefs.HasKey("endTutor"));
        // The call after intro 6 ends the tutorial. It shows the buttons and stores endTutor as
        // the float 1.
        m.NextIntro();
        Assert.All(m.uiButtons, b => Assert.True(b.activeSelf));
        Assert.Equal(1f, PlayerPrefs.GetFloat("endTutor"));

        // A second visit shows no tutorial.
        MapScene s2 = MapScene.Open();
        Assert.All(s2.manager.uiButtons, b => Assert.True(b.activeSelf));
        Assert.False(s2.manager.intros[0].activeSelf);
    }

    [Theory]
    [InlineData("abr", 124f)]
    [InlineData("chah", -30f)]
    [InlineData("vey", -50f)]
    public void AReturnPutsPlayerAndCameraAtItsSpotOnce(string from, float x)
    {
        MapScene.Fresh();
        // myChar 1 makes child 1 the one whose Animator plays the revive, and the wake sound is
        // wakeClips[1].
        myBacktory.myChar = 1;
        mapManager.cameFromAbr = from == "abr";
        mapManager.cameFromChah = from == "chah";
        mapManager.cameFromVey = from == "vey";
        MapScene s = MapScene.Open();
        // Each return flag places the camera and the player at its spot and is then cleared, so a
        // later open starts normally.
        Assert.Equal(x, s.cam.position.x);
        Assert.False(mapManager.cameFromAbr || mapManager.cameFromChah || mapManager.cameFromVey);
        Assert.InRange(s.player.transform.position.x, x - 0.5f, x + 0.5f);
        if (from != "abr") return;

        // From the cave the revive plays; the wake sound comes at 1.5 s and control at 3 s.
        Assert.False(s.player.enabled);
        Assert.Equal("die_rooh_in", s.player.transform.GetChild(1).GetComponent<Animator>().CurrentState);
        EngineHost.Run(1.6f);
        Assert.Same(s.manager.wakeClips[1], s.manager.GetComponent<AudioSource>().LastPlayed);
        Assert.False(s.player.enabled);
        EngineHost.Run(1.5f);
        Assert.True(s.player.enabled);
    }


    [Fact]
    public void RunningCooldownsShowTheirTimersAndUnlockAtZero()
    {
        MapScene.Fresh();
        MapScene s = MapScene.Open();
        // Abr has 2 s and chah 3 s left of their 3600 s cooldown, and the spin has 2 s left of
        // 86400. The second Open reads these stamps.
        PlayerPrefs.SetString("lastUseAbr", s.Stamp(3600 - 2));
        PlayerPrefs.SetString("lastUseChah", s.Stamp(3600 - 3));
        PlayerPrefs.SetString("lastUseSpin", s.Stamp(86400 - 2));
        mapManager m = MapScene.Open().manager;
        Assert.True(m.unlockerGhar.activeSelf);
        Assert.False(m.ensanAvalie.activeSelf);
        Assert.True(m.gharDar.activeSelf);
        Assert.True(m.unlockerChah.activeSelf);
        Assert.False(m.chahCollider.enabled);
        Assert.True(m.chahDar.activeSelf);
        Assert.True(m.spinTimer.activeSelf);

        EngineHost.Run(1.05f);
        // After 1.05 s chah has about 1.95 s left and abr about 0.95 s. The patterns accept either
        // second each way.
        Assert.Matches(@"^0 : 0 : [12]$", m.chahTimer.text);
        Assert.Matches(@"^0 : 0 : [01]$", m.abrTimer.text);
        // Three more seconds take all three past zero. Everything unlocks and the stored stamps
        // are emptied.
        EngineHost.Run(3f);
        Assert.False(m.abrTimer.gameObject.activeSelf);
        Assert.True(m.ensanAvalie.activeSelf);
        Assert.False(m.gharDar.activeSelf || m.unlockerGhar.activeSelf || m.unlockerGharBut.activeSelf);
        Assert.True(m.chahCollider.enabled);
        Assert.False(m.chahDar.activeSelf || m.unlockerChah.activeSelf || m.chahTimer.gameObject.activeSelf);
        Assert.False(m.spinTimer.activeSelf);
        Assert.Equal("", PlayerPrefs.GetString("lastUseAbr"));
        Assert.Equal("", PlayerPrefs.GetString("lastUseChah"));
        Assert.Equal("", PlayerPrefs.GetString("lastUseSpin"));
    }

    [Fact]
    public void ExpiredCooldownsShowNoTimerAndTheSpinStampIsCleared()
    {
        MapScene.Fresh();
        MapScene s = MapScene.Open();
        // Stamps 10 s past their limits. The rooms open without a timer, lastUseAbr keeps its
        // value, and the expired spin stamp is emptied.
        string abr = s.Stamp(3600 + 10);
        PlayerPrefs.SetString("lastUseAbr", abr);
        PlayerPrefs.SetString("lastUseChah", abr);
        PlayerPrefs.SetString("lastUseSpin", s.Stamp(86400 + 10));
        mapManager m = MapScene.Open().manager;
        Assert.False(m.unlockerGhar.activeSelf || m.abrTimer.gameObject.activeSelf);
        Assert.True(m.ensanAvalie.activeSelf);
        Assert.True(m.chahCollider.enabled);
        Assert.False(m.unlockerChah.activeSelf || m.chahTimer.gameObject.activeSelf);
        Assert.False(m.spinTimer.activeSelf);
        Assert.Equal(abr, PlayerPrefs.GetString("lastUseAbr"));
        Assert.Equal("", PlayerPrefs.GetString("lastUseSpin"));
    }

    [Fact]
    public void PlayerShowsItsCharacterWalksJumpsAndChangesCharacter()
    {
        MapScene.Fresh();
        myBacktory.myChar = 2;
        MapScene s = MapScene.Open();
        Transform t = s.player.transform;
        // myChar 2 shows only child 2, whose Animator the movement checks read.
        for (int i = 0; i < 5; i++) Assert.Equal(i == 2, t.GetChild(i).gameObject.activeSelf);
        Animator anim = t.GetChild(2).GetComponent<Animator>();

        float x = t.position.x;
        // ButtonR moves the player more than 2 units right in 0.2 s while running. ButtonRUp
        // returns to idle after one Step, and key A does the same to the left.
        s.player.ButtonR();
        EngineHost.Run(0.2f);
        Assert.True(t.position.x > x + 2);
        Assert.Equal("run", anim.CurrentState);
        s.player.ButtonRUp();
        EngineHost.Step();
        Assert.Equal("idle", anim.CurrentState);

        x = t.position.x;
        EngineHost.KeyDown(KeyCode.A);
        EngineHost.Run(0.2f);
        Assert.True(t.position.x < x - 2);
        EngineHost.KeyUp(KeyCode.A);
        EngineHost.Step();
        Assert.Equal("idle", anim.CurrentState);

        float y = t.position.y;
        // JumpButton enters jump1 and lifts more than 3 units in 0.3 s. The second press in the
        // air plays no second jump clip, and after 2 s the player is back within 0.01 of the start
        // height.
        s.player.JumpButton();
        Assert.Equal("jump1", anim.CurrentState);
        EngineHost.Run(0.3f);
        Assert.True(t.position.y > y + 3);
        s.player.JumpButton();
        EngineHost.Run(2f);
        Assert.InRange(t.position.y, y - 0.01f, y + 0.01f);
        Assert.Single(s.player.jumpSfx.PlayedClips);

        // ChangeChar stores the new index in myBacktory.myChar, shows only child 4 and loads
        // jumpClips[4] as the jump sound.
        s.player.ChangeChar(4);
        Assert.Equal(4, myBacktory.myChar);
        for (int i = 0; i < 5; i++) Assert.Equal(i == 4, t.GetChild(i).gameObject.activeSelf);
        Assert.Same(s.player.jumpClips[4], s.player.jumpSfx.clip);
    }

    [Fact]
    public void TheOtherScenesControllersWalkAndJump()
    {
        MapScene.Fresh();
        MapScene.Open();
        GameObject a = SceneKit.Obj("mapChar");
        // Both extra characters start far left of every room trigger. A 0.2 s run lets them settle
        // before heights are read.
        a.transform.position = new Vector3(-100, 0, 0);
        a.AddComponent<CharacterController>();
        Animator animA = a.AddComponent<Animator>();
        CharControllerMap map = a.AddComponent<CharControllerMap>();
        GameObject b = SceneKit.Obj("sideChar");
        b.transform.position = new Vector3(-150, 0, 0);
        b.AddComponent<CharacterController>();
        SideController side = b.AddComponent<SideController>();
        side.animator = b.AddComponent<Animator>();
        side.charTransform = b.transform;
        EngineHost.Run(0.2f);

        float y = a.transform.position.y;
        // The map controller's jump rises more than 0.2 in 0.2 s and lands within 1.5 s. Moving
        // right flips localScale x to -0.8, and releasing returns to idle.
        map.ButtonJump();
        EngineHost.Run(0.2f);
        Assert.True(a.transform.position.y > y + 0.2f);
        EngineHost.Run(1.5f);
        Assert.InRange(a.transform.position.y, y - 0.01f, y + 0.01f);
        map.ButtonRDown();
        EngineHost.Run(0.2f);
        Assert.True(a.transform.position.x > -98);
        Assert.Equal(-0.8f, a.transform.localScale.x);
        map.ButtonRUp();
        Assert.Equal("idle", animA.CurrentState);

        y = b.transform.position.y;
        // The side controller's jump rises more than 1 in 0.1 s. ButtonL then runs it left past x
        // -152.
        side.jumpButton();
        EngineHost.Run(0.1f);
        Assert.True(b.transform.position.y > y + 1);
        EngineHost.Run(1f);
        side.ButtonL();
        EngineHost.Run(0.2f);
        Assert.True(b.transform.position.x < -152);
        Assert.Equal("run", side.animator.CurrentState);
        // Placed at x -199 at its start height, it ends 0.1 to 1 below that height after 0.2 s.
        b.transform.position = new Vector3(-199, y, 0);
        EngineHost.Run(0.2f);
        Assert.InRange(b.transform.position.y, y - 1, y - 0.1f);
    }

    [Fact]
    public void WalkingIntoARoomShowsEnterWhichOpensTheGamesPanel()
    {
        MapScene.Fresh();
        // A preset playedM_Map skips the tutorial, so the player can walk straight away.
        PlayerPrefs.SetInt("playedM_Map", 1);
        MapScene s = MapScene.Open();
        mapManager m = s.manager;
        s.player.ButtonR();
        // Walking right reaches the ghasr trigger within 2 s and shows the enter button and the
        // room popup with its desc text. Walking on past it hides both.
        Assert.True(EngineHost.RunUntil(() => m.buttonEnter.activeSelf, 2));
        Assert.Equal("ghasr", m.currentRoom);
        Assert.True(s.ghasrRoom.popUp.activeSelf);
        Assert.Equal("games", s.ghasrRoom.descText.text);
        Assert.True(EngineHost.RunUntil(() => !m.buttonEnter.activeSelf, 2));
        Assert.False(s.ghasrRoom.popUp.activeSelf);
        s.player.ButtonRUp();

        // EnterRoom in ghasr opens gamesUI and marks side button 2 as selected with the larger
        // size and activeSprite.
        m.EnterRoom();
        Assert.True(m.gamesUI.activeSelf);
        Assert.Equal(new Vector2(260, 216), m.rightButtons[2].sizeDelta);
        Assert.Same(m.activeSprite, m.rightButtons[2].GetComponent<Image>().sprite);
        Assert.Contains("design:button:games", GameAnalytics.Events);
    }

    [Theory]
    [InlineData("m_chah", "m_chah")]
    [InlineData("m_vey", "m_vey")]
    [InlineData("cup", "m_risk")]
    [InlineData("abr", "abr")]
    [InlineData(null, "ghasr")]
    public void EnterRoomLoadsTheRoomsScene(string room, string scene)
    {
        MapScene.Fresh();
        MapScene s = MapScene.Open();
        // weekGameId is used only for the cup room. A null room goes through GotoGhasr instead of
        // EnterRoom.
        weeklyGame.weekGameId = 2;
        s.manager.currentRoom = room;
        if (room == null) s.manager.GotoGhasr();
        else s.manager.EnterRoom();
        Assert.False(s.canvas.activeSelf);
        EngineHost.Step();
        Assert.Equal(scene, SceneManager.GetActiveScene().name);
        // Only m_chah sets cameFromChah and writes a lastUseChah stamp, and only m_vey sets
        // cameFromVey.
        Assert.Equal(room == "m_chah", mapManager.cameFromChah);
        Assert.Equal(room == "m_chah", PlayerPrefs.GetString("lastUseChah") != "");
        Assert.Equal(room == "m_vey", mapManager.cameFromVey);
    }

    [Fact]
    public void EnterRoomAndTheSideButtonsSwitchThePanels()
    {
        MapScene.Fresh();
        mapManager m = MapScene.Open().manager;
        GameObject[] panels = { m.storeUI, m.lbUI, m.gamesUI, m.charSelectUI };
        // Asserts that exactly the given panel, out of the four, is active.
        Action<GameObject> only = p => { foreach (GameObject q in panels) Assert.Equal(q == p, q.activeSelf); };

        m.currentRoom = "store";
        m.EnterRoom();
        only(m.storeUI);
        m.currentRoom = "lb";
        m.EnterRoom();
        only(m.lbUI);
        Assert.False(m.popupDesc.activeSelf);
        // CheckButton(3) switches to charSelectUI. It enlarges side button 3 to 260 by 216 and
        // returns button 1 to 216 by 216.
        m.CheckButton(3);
        only(m.charSelectUI);
        Assert.Equal(new Vector2(216, 216), m.rightButtons[1].sizeDelta);
        Assert.Equal(new Vector2(260, 216), m.rightButtons[3].sizeDelta);
        // The invite room leaves the current panel as it is and loads no scene.
        m.currentRoom = "invite";
        m.EnterRoom();
        only(m.charSelectUI);
        EngineHost.Step();
        Assert.Equal("M_Map", SceneManager.GetActiveScene().name);
        Assert.Contains("design:openScreen:shop", GameAnalytics.Events);
        Assert.Contains("design:openScreen:lb", GameAnalytics.Events);
    }

    [Fact]
    public void TheWheelZoomsOnceADayThenOffersARespin()
    {
        MapScene.Fresh();
        MapScene s = MapScene.Open();
        mapManager m = s.manager;
        Vector3 home = s.cam.position;
        m.currentRoom = "spin";
        // The first entry in a day zooms the camera onto the wheel at (200, 10) and keeps its z.
        // It stamps lastUseSpin and starts a timer that reads 23 : 59 : 58 or 59 after 1.05 s.
        m.EnterRoom();
        Assert.True(SpinWheel.isZoom);
        Assert.Equal(new Vector3(200, 10, home.z), s.cam.position);
        Assert.NotEqual("", PlayerPrefs.GetString("lastUseSpin"));
        Assert.True(m.spinTimer.activeSelf);
        EngineHost.Run(1.05f);
        Assert.Matches(@"^23 : 59 : 5[89]$", m.spinTimerText.text);

        // CheckButton(0) leaves the zoom and restores the camera. A second entry within the day
        // opens respinUI and does not zoom.
        m.CheckButton(0);
        Assert.False(SpinWheel.isZoom);
        Assert.Equal(home, s.cam.position);
        m.EnterRoom();
        Assert.True(m.respinUI.activeSelf);
        Assert.False(SpinWheel.isZoom);
    }

    [Fact]
    public void TheTheatrePlaysTheCoinVideo()
    {
        MapScene.Fresh();
        PlayerPrefs.SetInt("coins", 100);
        mapManager m = MapScene.Open().manager;
        m.currentRoom = "tamasha";
        // The theatre requests a rewarded video for coins. Within 2 s the reward turns 100 coins
        // into 600 and updates the coin text.
        m.EnterRoom();
        Assert.True(myTapsell.isVideoForCoin);
        Assert.Contains("rewarded:YOUR_TAPSELL_ZONE_ID", TapsellPlus.Requests);
        Assert.True(EngineHost.RunUntil(() => PlayerPrefs.GetInt("coins") == 600, 2));
        Assert.Equal("600", m.coinText.text);
        Assert.Contains("design:openScreen:theatre", GameAnalytics.Events);
    }

    [Fact]
    public void ARunsCoinsAreCountedBankedAndSpent()
    {
        MapScene.Fresh();
        PlayerPrefs.SetInt("coins", 1000);
        mapManager m = MapScene.Open().manager;
        Assert.Equal("1000", m.coinText.text);
        // The run's coin count does not go below zero: 30 - 80 gives 0, then +40 shows 40 on the
        // coin text.
        m.GetCoin(30);
        m.GetCoin(-80);
        Assert.Equal(0, m.coins);
        m.GetCoin(40);
        Assert.Equal("40", m.coinText.text);
        // SaveCoins adds the run's 40 to the stored 1000. CanBuy(600) then takes 600 from 1040,
        // leaving 440, and updates the text.
        m.SaveCoins();
        Assert.Equal(1040, PlayerPrefs.GetInt("coins"));
        m.RefreshCoinUI();
        Assert.Equal("1040", m.coinText.text);
        Assert.True(m.CanBuy(600));
        Assert.Equal(440, PlayerPrefs.GetInt("coins"));
        Assert.Equal("440", m.coinText.text);
    }

    [Fact]
    public void CanBuyWithTooFewCoinsShowsNoCoinAndTakesNothing()
    {
        MapScene.Fresh();
        PlayerPrefs.SetInt("coins", 499);
        mapManager m = MapScene.Open().manager;
        // 499 is one short of 500, so nothing is taken and noCoinUI shows.
        Assert.False(m.CanBuy(500));
        Assert.True(m.noCoinUI.activeSelf);
        Assert.Equal(499, PlayerPrefs.GetInt("coins"));
    }

    [Fact]
    public void XpGivesTheLevelAndBarAndOpensEachLockOnce()
    {
        MapScene.Fresh();
        PlayerPrefs.SetInt("xp", 200);
        // 200 xp is level 3 with 65 of 250 into it. The bar width is 65 / 250 of 300, which is 78.
        // Locks 2 and 3 are open, 4 and 5 closed, and the unlock panel and unlock2 key appear.
        xpManager xp = MapScene.Open().xp;
        Assert.Equal("3", xp.levelText.text);
        Assert.Equal("65 / 250", xp.xpText.text);
        Assert.Equal(78f, xp.xpBar.sizeDelta.x, 3);
        Assert.False(xp.lock2.activeSelf || xp.lock3.activeSelf);
        Assert.True(xp.lock4.activeSelf && xp.lock5.activeSelf);
        Assert.True(xp.unlockUI.activeSelf);
        Assert.Equal("yoga", xp.gameName.text);
        Assert.Equal("3", xp.levelTextUnlock.text);
        Assert.Equal(1, PlayerPrefs.GetInt("unlock2"));

        // Reopening finds unlock2 already stored and shows no unlock panel.
        xp = MapScene.Open().xp;
        Assert.False(xp.lock3.activeSelf);
        Assert.False(xp.unlockUI.activeSelf);
    }

    [Fact]
    public void TheTopLevelOpensEveryLockWithAFullBar()
    {
        MapScene.Fresh();
        PlayerPrefs.SetInt("xp", 6000);
        // 6000 xp reaches level 12, the top. The bar is full at 265 / 265, or 300 wide, and every
        // lock is open.
        xpManager xp = MapScene.Open().xp;
        Assert.Equal("12", xp.levelText.text);
        Assert.Equal("265 / 265", xp.xpText.text);
        Assert.Equal(300f, xp.xpBar.sizeDelta.x, 3);
        Assert.False(xp.lock2.activeSelf || xp.lock3.activeSelf || xp.lock4.activeSelf || xp.lock5.activeSelf);
        Assert.Equal("5", xp.levelTextUnlock.text);
    }

    [Fact]
    public void ExitClosesAWindowFirstStaysWhileZoomedThenGoesToTheMenu()
    {
        MapScene.Fresh();
        MapScene s = MapScene.Open();
        s.manager.CheckButton(0);
        // Exit first closes the open store window and keeps the canvas.
        s.exit.Exit();
        Assert.False(s.manager.storeUI.activeSelf);
        Assert.True(s.canvas.activeSelf);

        s.manager.currentRoom = "spin";
        s.manager.EnterRoom();
        // While the wheel is zoomed, Exit neither hides the canvas nor leaves the scene.
        s.exit.Exit();
        EngineHost.Step();
        Assert.True(s.canvas.activeSelf);
        Assert.Equal("M_Map", SceneManager.GetActiveScene().name);

        UnityEngine.Object.FindObjectOfType<SpinWheel>().ExitZoom();
        // After ExitZoom, Exit hides the canvas and m_main loads on the next Step.
        s.exit.Exit();
        Assert.False(s.canvas.activeSelf);
        EngineHost.Step();
        Assert.Equal("m_main", SceneManager.GetActiveScene().name);
    }
}
