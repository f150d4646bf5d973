/*
 * Drives myTapsell's rewarded-video and native-banner paths through scene managers that the tests
 * build by hand. Boot creates the myTapsell object that persists across scenes, each SceneKit.Open
 * callback rebuilds one scene's objects, and each fact then calls a manager's entry point and runs
 * frames with Watch. Every video path is expected to show the loading overlay before the ad and
 * hide it afterwards, whether the ad pays out or fails. Coins live in PlayerPrefs under "coins"
 * and are also checked on the CoinText label, so each manager's coinText must point at that label.
 * Static flags on the managers are reset before each scene, because statics outlive scene loads.
 */
using System;
using GameAnalyticsSDK;
using Spine.Unity;
using TapsellPlusSDK;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

// Rewarded videos and native banners through the object holding myTapsell, kept across scenes.
public class AdsTests
{
    // The first scene's object holding myTapsell; its Start keeps it across scene loads.
    static myTapsell Boot()
    {
        // Fresh clears the previous test's scene. The two statics are reset because they would
        // otherwise carry over the previous test's init state and native ad.
        SceneKit.Fresh();
        myTapsell.tapsellInited = false;
        myTapsell.nativeAd = null;
        myTapsell tapsell = SceneKit.Add<myTapsell>("tapsell");
        // One frame lets myTapsell's Start run before any scene asks it for an ad.
        EngineHost.Step();
        return tapsell;
    }

    // What every scene here holds: the canvas, the loading overlay, the coin counter and its Spine coin, and the camera.
    static GameObject Common()
    {
        GameObject canvas = SceneKit.Obj("Canvas");
        // The overlay starts inactive. Tests read it through Overlay to check that it is on while
        // an ad is pending and off afterwards.
        SceneKit.Add<loading>("loading").loadingPage = SceneKit.Obj("loadingPage", null, false);
        SceneKit.Text("CoinText", canvas, "0");
        // The coin animation starts disabled, so a test can tell that a reward switched it on.
        SceneKit.Add<SkeletonGraphic>("coins", canvas).enabled = false;
        Camera camera = SceneKit.Add<Camera>("Main Camera");
        // The MainCamera tag is what Camera.main looks for.
        camera.gameObject.tag = "MainCamera";
        SceneKit.Add<LevelLoader>("LoadingObject");
        return canvas;
    }

    // The player's controller: only its held-input flags are read, so it is kept off.
    static SidescrollControl2 Player()
    {
        SidescrollControl2 player = SceneKit.Add<SidescrollControl2>("chars");
        player.enabled = false;
        // isL is set so that the coin-video test can check the ad releases the held left input.
        player.isL = true;
        return player;
    }

    /// <summary>
    /// Overlay looks the loading component up on every call, because each scene load replaces it.
    /// </summary>
    static GameObject Overlay { get { return UnityEngine.Object.FindObjectOfType<loading>().loadingPage; } }

    // The ad fills, opens, rewards and closes over the next frames.
    static void Watch() { EngineHost.Run(0.1f); }

    /// <summary>
    /// Builds the M_Map scene's manager. The statics it resets (came-from flags, respin use, wheel
    /// zoom) are shared across scenes and would leak between tests.
    /// </summary>
    static mapManager Map()
    {
        GameObject canvas = Common();
        Player();
        SceneKit.Add<SpinWheel>("wheel");
        PlayerPrefs.SetInt("playedM_Map", 1);
        myBacktory.myChar = 0;
        mapManager.cameFromAbr = mapManager.cameFromChah = mapManager.cameFromVey = false;
        mapManager.usedVideoForRespin = false;
        SpinWheel.isZoom = false;

        mapManager m = SceneKit.Add<mapManager>("manager");
        // With requiredTime 3600, a timestamp that SecondsAgo writes 60 or 100 seconds back is
        // still inside the cooldown. That is why the house, well and spin start locked in the
        // tests below.
        m.requiredTime = 3600;
        m.coinText = GameObject.Find("CoinText").GetComponent<Text>();
        m.unlockerGhar = SceneKit.Obj("unlockerGhar", null, false);
        m.unlockerGharBut = SceneKit.Add<addUnlockButton>("unlockerGharBut").gameObject;
        m.unlockerGharBut.GetComponent<addUnlockButton>().isGhar = true;
        m.ensanAvalie = SceneKit.Obj("ensanAvalie");
        m.gharDar = SceneKit.Obj("gharDar", null, false);
        m.abrTimer = SceneKit.Add<TextMesh>("abrTimer", null, false);
        m.unlockerChah = SceneKit.Obj("unlockerChah", null, false);
        m.unlockerChahBut = SceneKit.Add<addUnlockButton>("unlockerChahBut").gameObject;
        m.chahCollider = SceneKit.Add<BoxCollider>("chah");
        m.chahDar = SceneKit.Obj("chahDar", null, false);
        m.chahTimer = SceneKit.Add<TextMesh>("chahTimer", null, false);
        m.spinTimer = SceneKit.Obj("spinTimer", null, false);
        m.spinTimerText = SceneKit.Add<TextMesh>("spinTimerText", m.spinTimer);
        m.respinUI = SceneKit.Obj("respinUI", canvas, false);
        m.noRespinUI = SceneKit.Obj("noRespinUI", canvas, false);
        m.addUI = SceneKit.Obj("addUI", canvas, false);
        m.bannerGiftButton = SceneKit.Obj("bannerGiftButton", canvas, false);
        m.title = SceneKit.Text("title", m.addUI);
        m.desc = SceneKit.Text("desc", m.addUI);
        m.button = SceneKit.Text("button", m.addUI);
        m.image = SceneKit.Add<Image>("image", m.addUI);
        return m;
    }

    // The palace with booth 0 locked after maxPlayTimes plays.
    static ghasrManager Palace()
    {
        GameObject canvas = Common();
        SidescrollControl2 player = Player();
        PlayerPrefs.SetInt("descShown", 1);
        ghasrManager.wonGame = false;

        ghasrManager g = SceneKit.Add<ghasrManager>("manager");
        g.maxPlayTimes = 3;
        g.requiredTime = 3600;
        g.charTransform = player.transform;
        g.coinText = GameObject.Find("CoinText").GetComponent<Text>();
        GameObject booth = SceneKit.Obj("booth0");
        booth.AddComponent<BoxCollider>().enabled = false;
        g.locks = new[] { SceneKit.Obj("lock0", booth, false) };
        g.lockTimeerTexts = new[] { SceneKit.Add<TextMesh>("lockTimer0", booth) };
        g.addUI = SceneKit.Obj("addUI", canvas, false);
        g.title = SceneKit.Text("title", g.addUI);
        g.desc = SceneKit.Text("desc", g.addUI);
        g.button = SceneKit.Text("button", g.addUI);
        g.image = SceneKit.Add<Image>("image", g.addUI);
        return g;
    }

    /// <summary>
    /// Uses the manager's own ConvertDateTimeToSeconds, so the stamp is on the same scale the
    /// manager compares against. It is returned as a string because the cooldown stamps are stored
    /// with SetString. For example, if now converts to 5000, SecondsAgo(m, 60) gives "4940".
    /// </summary>
    static string SecondsAgo(mapManager m, int seconds)
    {
        return "" + (m.ConvertDateTimeToSeconds(DateTime.Now) - seconds);
    }

    /// <summary>
    /// 1200 + 500 = 1700 after the theatre video. A second video in the palace gives 1700 + 500 =
    /// 2200. Both are paid through the same myTapsell instance, which survives the scene change.
    /// </summary>
    [Fact]
    public void CoinVideoInTheTheatreAndInThePalaceGives500Each()
    {
        myTapsell tapsell = Boot();
        SceneKit.Open("M_Map", () => Map());
        PlayerPrefs.SetInt("coins", 1200);
        mapManager map = UnityEngine.Object.FindObjectOfType<mapManager>();
        map.currentRoom = "tamasha";
        // EnterRoom for "tamasha" requests the video at once, so the overlay is already on before
        // any frame runs.
        map.EnterRoom();
        Assert.True(Overlay.activeSelf);
        Watch();

        Assert.Equal(1700, PlayerPrefs.GetInt("coins"));
        Assert.Equal("1700", GameObject.Find("CoinText").GetComponent<Text>().text);
        SkeletonGraphic coin = GameObject.Find("coins").GetComponent<SkeletonGraphic>();
        Assert.True(coin.enabled);
        Assert.Equal("score", coin.AnimationState.GetAnimation(0));
        // The analytics event records the 500 coins as a videoAd reward resource.
        Assert.Contains("resource:Source:coin:500:reward:videoAd", GameAnalytics.Events);
        Assert.False(Overlay.activeSelf);
        // isL has gone false, so the reward also released the player's held input.
        Assert.False(UnityEngine.Object.FindObjectOfType<SidescrollControl2>().isL);

        SceneKit.Open("ghasr", () => Palace());
        // Assert.Same proves the palace uses the first scene's myTapsell and not a new copy.
        Assert.Same(tapsell, UnityEngine.Object.FindObjectOfType<myTapsell>());
        UnityEngine.Object.FindObjectOfType<ghasrManager>().PlayAddVideo();
        Watch();
        Assert.Equal(2200, PlayerPrefs.GetInt("coins"));
        Assert.Equal("2200", GameObject.Find("CoinText").GetComponent<Text>().text);
        Assert.False(Overlay.activeSelf);
    }

    /// <summary>
    /// playedTime0 = 3 reaches maxPlayTimes, and lastPlayed0 is only 60 of the required 3600
    /// seconds old, so booth 0 starts locked. Watching the video resets the play count to 0, hides
    /// the lock and re-enables the booth collider.
    /// </summary>
    [Fact]
    public void UnlockByVideoInThePalaceFreesTheLockedBooth()
    {
        Boot();
        // Both statics are reset so that the palace treats this as a fresh first entry with booth
        // 0 as its locked booth.
        ghasrManager.isNotFirstEnter = false;
        ghasrManager.currentLockedId = 0;
        PlayerPrefs.SetInt("playedTime0", 3);
        SceneKit.Open("ghasr", () =>
        {
            ghasrManager g = Palace();
            // The stamp is written while the scene is built, using the new palace's converter. The
            // assertion on locks[0] below shows it is in place when the palace checks its locks.
            PlayerPrefs.SetString("lastPlayed0", "" + (g.ConvertDateTimeToSeconds(DateTime.Now) - 60));
        });
        ghasrManager palace = UnityEngine.Object.FindObjectOfType<ghasrManager>();
        Assert.True(palace.locks[0].activeSelf);

        // isGhasr sends this button's tap to the palace's unlock, not to the map's.
        addUnlockButton unlock = SceneKit.Add<addUnlockButton>("unlockGame");
        unlock.isGhasr = true;
        EngineHost.Tap(unlock.gameObject);
        Assert.True(Overlay.activeSelf);
        Watch();

        Assert.Equal(0, PlayerPrefs.GetInt("playedTime0"));
        Assert.False(palace.locks[0].activeSelf);
        Assert.True(GameObject.Find("booth0").GetComponent<BoxCollider>().enabled);
        Assert.False(Overlay.activeSelf);
    }

    /// <summary>
    /// Both stamps are 60 seconds old, so the house door is shown and the well collider is off.
    /// Each unlock clears only its own stamp to an empty string, so the well keeps its cooldown
    /// until its own video is watched.
    /// </summary>
    [Fact]
    public void UnlockByVideoOnTheMapEndsTheHouseAndWellCooldowns()
    {
        Boot();
        SceneKit.Open("M_Map", () =>
        {
            mapManager m = Map();
            PlayerPrefs.SetString("lastUseAbr", SecondsAgo(m, 60));
            PlayerPrefs.SetString("lastUseChah", SecondsAgo(m, 60));
        });
        mapManager map = UnityEngine.Object.FindObjectOfType<mapManager>();
        Assert.True(map.gharDar.activeSelf);
        Assert.False(map.chahCollider.enabled);

        EngineHost.Tap(map.unlockerGharBut);
        Assert.True(Overlay.activeSelf);
        Watch();
        Assert.False(map.gharDar.activeSelf);
        Assert.False(map.unlockerGharBut.activeSelf);
        Assert.Equal("", PlayerPrefs.GetString("lastUseAbr"));
        Assert.NotEqual("", PlayerPrefs.GetString("lastUseChah"));
        Assert.False(Overlay.activeSelf);

        EngineHost.Tap(map.unlockerChahBut);
        Watch();
        Assert.True(map.chahCollider.enabled);
        Assert.False(map.chahDar.activeSelf);
        Assert.Equal("", PlayerPrefs.GetString("lastUseChah"));
        Assert.False(Overlay.activeSelf);
    }

    /// <summary>
    /// A spin stamp 100 seconds old keeps the wheel on cooldown, so entering "spin" offers
    /// respinUI. The video sets SpinWheel.isZoom and writes a newer stamp. A second TryRespin gets
    /// noRespinUI, because the video respin is allowed once.
    /// </summary>
    [Fact]
    public void RespinByVideoZoomsOnTheWheelOnceAndRestampsIt()
    {
        Boot();
        SceneKit.Open("M_Map", () => Map());
        mapManager map = UnityEngine.Object.FindObjectOfType<mapManager>();
        string used = SecondsAgo(map, 100);
        PlayerPrefs.SetString("lastUseSpin", used);
        map.currentRoom = "spin";
        map.EnterRoom();
        Assert.True(map.respinUI.activeSelf);

        map.TryRespin();
        Watch();
        Assert.True(SpinWheel.isZoom);
        // Both stamps are strings of seconds, so they are parsed before comparing. The rewritten
        // stamp must be later than the one written 100 seconds back.
        Assert.True(double.Parse(PlayerPrefs.GetString("lastUseSpin")) > double.Parse(used));
        Assert.False(Overlay.activeSelf);

        map.TryRespin();
        Assert.True(map.noRespinUI.activeSelf);
    }

    /// <summary>
    /// The prize label shows "+1000". After the video, coins go 1300 + 1000 = 2300 and the label is
    /// rewritten to "+2000". The logged NullReferenceException does not stop the payout, the hidden
    /// popup or the hidden overlay.
    /// </summary>
    [Fact]
    public void DoubleRewardAfterAWonGameAddsTheShownCoinsThoughTheGameHasNoPlayerController()
    {
        Boot();
        popupDouble popup = null;
        SceneKit.Open("PiazKhori", () =>
        {
            GameObject canvas = Common();
            popup = SceneKit.Add<popupDouble>("popupDouble", canvas);
            popup.prizeText = SceneKit.Text("prize", popup.gameObject, "+1000");
        });
        PlayerPrefs.SetInt("coins", 1300);
        popup.Accept();
        Assert.True(Overlay.activeSelf);
        Watch();

        Assert.Equal(2300, PlayerPrefs.GetInt("coins"));
        Assert.Equal("+2000", popup.prizeText.text);
        Assert.False(popup.gameObject.activeSelf);
        Assert.False(Overlay.activeSelf);
        Assert.Contains(EngineHost.Logs, l => l.Contains("NullReferenceException"));
    }

    /// <summary>
    /// The asserted 106 is 100 plus 6, which by the test's name is the collected coins counted
    /// twice.
    /// </summary>
    [Fact]
    public void DoubleRewardInTheWellAddsTheCollectedCoinsTwiceAndLoadsTheMap()
    {
        Boot();
        mapManager well = null;
        popupDouble popup = null;
        SceneKit.Open("m_chah", () =>
        {
            GameObject canvas = Common();
            Player();
            well = SceneKit.Add<mapManager>("manager");
            well.coinText = GameObject.Find("CoinText").GetComponent<Text>();
            popup = SceneKit.Add<popupDouble>("popupDouble", canvas);
            popup.prizeText = SceneKit.Text("prize", popup.gameObject);
        });
        well.GetCoin(10);
        well.GetCoin(10);
        well.GetCoin(10);
        // Coins are set after the GetCoin calls, so whatever those calls stored is overwritten and
        // 100 is the base Accept adds to.
        PlayerPrefs.SetInt("coins", 100);

        // Accept loads M_Map. This handler builds the map's objects when it loads. It is removed
        // afterwards so that later scene loads in other tests do not run it.
        Action<Scene, LoadSceneMode> mapScene = (s, mode) => { if (s.name == "M_Map") Map(); };
        SceneManager.sceneLoaded += mapScene;
        popup.Accept();
        Watch();
        SceneManager.sceneLoaded -= mapScene;

        Assert.Equal("M_Map", SceneManager.GetActiveScene().name);
        Assert.Equal(106, PlayerPrefs.GetInt("coins"));
        Assert.Equal("106", GameObject.Find("CoinText").GetComponent<Text>().text);
    }

    /// <summary>
    /// One Step after opening lets the native ad fill. The gift button then shows while addUI stays
    /// hidden, holding the ad's title, button text and 640-wide landscape image. ShowBanner pays 2
    /// coins (50 becomes 52) and swaps the gift button for the ad.
    /// </summary>
    [Fact]
    public void NativeBannerOnTheMapShowsTheGiftThatGivesTwoCoinsAndPassesTheClick()
    {
        Boot();
        SceneKit.Open("M_Map", () => Map());
        EngineHost.Step();
        mapManager map = UnityEngine.Object.FindObjectOfType<mapManager>();
        Assert.True(map.bannerGiftButton.activeSelf);
        Assert.False(map.addUI.activeSelf);
        Assert.Equal("Ad title", map.title.text);
        Assert.Equal("Open", map.button.text);
        Assert.Equal(640, map.image.sprite.texture.width);

        PlayerPrefs.SetInt("coins", 50);
        map.ShowBanner();
        Assert.Equal(52, PlayerPrefs.GetInt("coins"));
        Assert.Equal("52", map.coinText.text);
        Assert.True(map.addUI.activeSelf);
        Assert.False(map.bannerGiftButton.activeSelf);

        map.BannerClick();
        // The click is counted on the static myTapsell.nativeAd, which Boot cleared at the start.
        Assert.Equal(1, myTapsell.nativeAd.Clicks);
    }

    /// <summary>
    /// With isNotFirstEnter true, the palace shows addUI directly. With the landscape image turned
    /// off, the portrait one is used, which the 640-pixel height confirms.
    /// </summary>
    [Fact]
    public void NativeBannerInThePalaceOpensTheAdAndFallsBackToThePortraitImage()
    {
        Boot();
        ghasrManager.isNotFirstEnter = true;
        TapsellPlus.NativeLandscapeImage = false;
        SceneKit.Open("ghasr", () => Palace());
        EngineHost.Step();
        ghasrManager palace = UnityEngine.Object.FindObjectOfType<ghasrManager>();
        Assert.True(palace.addUI.activeSelf);
        Assert.Equal("Ad title", palace.title.text);
        Assert.Equal(640, palace.image.sprite.texture.height);

        palace.BannerClick();
        Assert.Equal(1, myTapsell.nativeAd.Clicks);
    }

    /// <summary>
    /// NextError makes the next ad request fail with "no fill". Coins stay at 1200, the overlay is
    /// hidden, and no "resource:" analytics event is sent.
    /// </summary>
    [Fact]
    public void AVideoThatFailsToFillLogsTheErrorHidesTheOverlayAndGivesNothing()
    {
        Boot();
        SceneKit.Open("M_Map", () => Map());
        PlayerPrefs.SetInt("coins", 1200);
        TapsellPlus.NextError = "no fill";
        UnityEngine.Object.FindObjectOfType<mapManager>().PlayAddVideo();
        Assert.True(Overlay.activeSelf);
        Watch();

        Assert.Contains(EngineHost.Logs, l => l.Contains("requestAd Error no fill"));
        Assert.False(Overlay.activeSelf);
        Assert.Equal(1200, PlayerPrefs.GetInt("coins"));
        Assert.DoesNotContain(GameAnalytics.Events, e => e.StartsWith("resource:"));
    }
}
