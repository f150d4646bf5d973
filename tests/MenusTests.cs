/*
 * Drives the menu, level-loading, video, sharing and small helper scripts through whole frames.
 * Each test calls SceneKit.Fresh, builds a scene whose contents are made in the SceneKit.Open
 * callback, then feeds input or time through EngineHost and checks the active scene, component
 * state or the recorded Android calls. Static values such as UI.gameScene, the myBacktory power
 * flags and Time.timeScale are not part of any scene, so tests set or assert them explicitly.
 * Within a test the steps depend on order, because each later scene load starts from what the
 * earlier steps left behind.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.Video;
using Xunit;

public class MenusTests
{
    /// <summary>
    /// Puts a LevelLoader on an object named LoadingObject. The tests that change scene from inside
    /// a level add it before the scripts that load scenes.
    /// </summary>
    static GameObject Loader()
    {
        return SceneKit.Add<LevelLoader>("LoadingObject").gameObject;
    }

    [Fact]
    public void RoomMenuLoadsEachRoomAndRoutesGamesThroughLogin()
    {
        SceneKit.Fresh();
        // UI.gameScene is static and is not reset by loading a scene. Clearing it first keeps the
        // Assert.Null after the Morq_Par load from seeing a value left by another test.
        UI.gameScene = null;
        GameObject canvas = null;
        // Three buttons with level numbers 2, 1 and 12. Room 2 is expected to go through login,
        // room 1 to load directly, and room 12 to leave the menu where it is.
        levelButton risk = null, morq = null, none = null;
        SceneKit.Open("m_main", () =>
        {
            canvas = SceneKit.Add<UI>("Canvas").gameObject;
            risk = SceneKit.Add<levelButton>("risk");
            risk.number = 2;
            morq = SceneKit.Add<levelButton>("morq");
            morq.number = 1;
            none = SceneKit.Add<levelButton>("none");
            none.number = 12;
        });

        canvas.GetComponent<UI>().Exit();
        Assert.True(Application.quitCalled);

        // Number 12 matches no room, so after a frame the active scene is still m_main.
        EngineHost.Tap(none.gameObject);
        EngineHost.Step();
        Assert.Equal("m_main", SceneManager.GetActiveScene().name);

        EngineHost.Tap(morq.gameObject);
        EngineHost.Step();
        Assert.Equal("Morq_Par", SceneManager.GetActiveScene().name);
        // A direct room load never sets UI.gameScene, which is why it is still null here.
        Assert.Null(UI.gameScene);

        // Morq_Par has replaced the menu, so m_main is reopened with a new button and canvas
        // before room 2 is tapped.
        SceneKit.Open("m_main", () => { risk = SceneKit.Add<levelButton>("risk"); risk.number = 2; SceneKit.Add<UI>("Canvas"); });
        EngineHost.Tap(risk.gameObject);
        EngineHost.Step();
        Assert.Equal("login", SceneManager.GetActiveScene().name);
        // Login is shown first, and the intended game scene, m_risk, is kept in UI.gameScene for
        // use after login.
        Assert.Equal("m_risk", UI.gameScene);

    }

    [Fact]
    public void AClickLoadsTheNextSceneInBuildOrder()
    {
        SceneKit.Fresh();
        // A LoadLevelOnClick on the loader reacts to a left mouse press. From M_Map the next scene
        // in build order is ghasr.
        SceneKit.Open("M_Map", () => Loader().AddComponent<LoadLevelOnClick>());
        EngineHost.MouseDown(0, Vector3.zero);
        EngineHost.Step();
        Assert.Equal("ghasr", SceneManager.GetActiveScene().name);
    }

    [Fact]
    public void GameExitAsksFirstThenGoesToTheMapAndRetryReloadsWithoutPowers()
    {
        SceneKit.Fresh();
        exit gameExit = null;
        SceneKit.Open("Yoga", () =>
        {
            Loader();
            gameExit = SceneKit.Add<exit>("Canvas");
            // The popup starts inactive, so seeing it active after Escape shows that the key
            // opened it rather than leaving the level.
            gameExit.popupExit = SceneKit.Obj("popupExit", null, false);
        });
        // Escape is pressed and released over two frames, and the popup is checked only after the
        // release frame.
        EngineHost.KeyDown(KeyCode.Escape);
        EngineHost.Step();
        EngineHost.KeyUp(KeyCode.Escape);
        EngineHost.Step();
        Assert.True(gameExit.popupExit.activeSelf);

        gameExit.ExitYes();
        EngineHost.Step();
        Assert.Equal("M_Map", SceneManager.GetActiveScene().name);

        // The reopened scene has no popup assigned, yet calling Exit directly still goes to M_Map.
        SceneKit.Open("Yoga", () => { Loader(); gameExit = SceneKit.Add<exit>("Canvas"); });
        gameExit.Exit();
        EngineHost.Step();
        Assert.Equal("M_Map", SceneManager.GetActiveScene().name);

        SceneKit.Open("Yoga", () => { Loader(); gameExit = SceneKit.Add<exit>("Canvas"); });
        // All three static power flags are set, so RetryLevel can be seen clearing every one of
        // them before it reloads Yoga.
        myBacktory.power1Active = myBacktory.power2Active = myBacktory.power3Active = true;
        gameExit.RetryLevel();
        EngineHost.Step();
        Assert.False(myBacktory.power1Active || myBacktory.power2Active || myBacktory.power3Active);
        Assert.Equal("Yoga", SceneManager.GetActiveScene().name);
    }

    [Fact]
    public void TutorialPausesTheFirstPlayOnlyUntilClosed()
    {
        SceneKit.Fresh();
        inGameTutor tutor = null;
        float seen = 0;
        SceneKit.Open("Yoga", () =>
        {
            // Two tutors share one inactive panel: one sits on the panel itself and the other on a
            // separate starter object.
            GameObject panel = SceneKit.Obj("tutorPanel", null, false);
            tutor = panel.AddComponent<inGameTutor>();
            tutor.tutorUI = panel;
            SceneKit.Add<inGameTutor>("starter").tutorUI = panel;
        });
        // On the first play the panel is shown and time is frozen with timeScale 0.
        Assert.True(tutor.gameObject.activeSelf);
        Assert.Equal(0, Time.timeScale);
        seen = Time.time;
        // With timeScale at 0, a second of frames leaves Time.time unchanged.
        EngineHost.Run(1);
        Assert.Equal(seen, Time.time);
        tutor.Close();
        Assert.Equal(1, Time.timeScale);
        Assert.False(tutor.gameObject.activeSelf);

        // On the second load of Yoga in the same run the panel stays hidden and timeScale stays 1,
        // so only the first play is paused.
        SceneKit.Open("Yoga", () =>
        {
            GameObject panel = SceneKit.Obj("tutorPanel", null, false);
            SceneKit.Add<inGameTutor>("starter").tutorUI = panel;
        });
        Assert.False(GameObject.Find("starter").GetComponent<inGameTutor>().tutorUI.activeSelf);
        Assert.Equal(1, Time.timeScale);
    }

    [Fact]
    public void ShareSendsAScreenshotThenOnceAVideoLink()
    {
        SceneKit.Fresh();
        // The call record is cleared before each phase, so each Contains check sees only the calls
        // from that phase.
        AndroidJavaObject.Calls.Clear();
        Share share = null;
        SceneKit.Open("M_Map", () => { share = SceneKit.Add<Share>("share"); share.aparatUrls = new[] { "video0", "video1" }; });
        // Screenshots are counted as png files in persistentDataPath. The first share should add
        // exactly one, put the message in as an extra and start an activity.
        int before = Directory.GetFiles(Application.persistentDataPath, "*.png").Length;
        share.ShareIt("link");
        EngineHost.Step();
        Assert.Equal(before + 1, Directory.GetFiles(Application.persistentDataPath, "*.png").Length);
        Assert.Contains(AndroidJavaObject.Calls, c => c.Member == "putExtra" && c.Args.Contains("link"));
        Assert.Contains(AndroidJavaObject.Calls, c => c.Member == "startActivity");

        AndroidJavaObject.Calls.Clear();
        // Choosing video index 1 makes the next share plain text made of the link video1, a
        // newline and then the message. It is checked without stepping a frame.
        share.ShareVideoLink(1);
        share.ShareIt("text");
        Assert.Contains(AndroidJavaObject.Calls, c => c.Member == "putExtra" && c.Args.Contains("video1\ntext"));
        Assert.Contains(AndroidJavaObject.Calls, c => c.Member == "setType" && c.Args.Contains("text/plain"));

        AndroidJavaObject.Calls.Clear();
        // The link is used only once. The next share sends the message as an exact argument, with
        // no link in front of it.
        share.ShareIt("again");
        EngineHost.Step();
        Assert.Contains(AndroidJavaObject.Calls, c => c.Member == "putExtra" && c.Args.Contains("again"));
    }

    [Fact]
    public void StreamedVideoPlaysOncePreparedAndStopsAndRestartsTheMusic()
    {
        SceneKit.Fresh();
        StreamVideo stream = null;
        AudioSource music = null;
        SceneKit.Open("M_Map", () =>
        {
            // Looping music is already playing, so the test can see Play stop it and Close start
            // it again.
            music = SceneKit.Add<AudioSource>("music");
            music.clip = new AudioClip("music", 100);
            music.loop = true;
            music.Play();
            stream = SceneKit.Add<StreamVideo>("video");
            stream.gameObject.AddComponent<AudioSource>();
            stream.image = SceneKit.Add<RawImage>("screen");
            stream.clipUrl = "http://127.0.0.1/clip.mp4";
        });
        stream.Play();
        Assert.False(music.isPlaying);
        VideoPlayer player = stream.GetComponent<VideoPlayer>();
        Assert.Equal("http://127.0.0.1/clip.mp4", player.url);
        // Play does not start the video at once. After 0.2 s the player is prepared and playing,
        // and its texture is shown on the RawImage.
        EngineHost.Run(0.2f);
        Assert.True(player.isPlaying);
        Assert.Same(player.texture, stream.image.texture);

        stream.Stop();
        Assert.False(player.isPlaying);
        stream.Play();
        Assert.True(player.isPlaying);
        // Playing again after Stop reuses the same VideoPlayer instead of adding a second one.
        Assert.Single(stream.GetComponents<VideoPlayer>());
        stream.Close();
        Assert.True(music.isPlaying);
    }

    [Fact]
    public void LocalVideoHidesWhenItsClipEndsAndTheIntroPlaysOncePerRun()
    {
        SceneKit.Fresh();
        localVideo local = null;
        SceneKit.Open("m_main", () =>
        {
            local = SceneKit.Add<localVideo>("localVideo");
            local.audioSource = local.gameObject.AddComponent<AudioSource>();
            local.videoPlayer = local.gameObject.AddComponent<VideoPlayer>();
            // The clip lasts 2 s. At 1 s it is still showing with a texture, and by 2.5 s it has
            // ended and its object is hidden.
            local.videoPlayer.clip = new VideoClip { length = 2 };
            local.image = SceneKit.Add<RawImage>("screen");
            SceneKit.Add<Menu_Controller>("intro");
        });
        // Opening the scene with the intro controller marks the intro as seen in PlayerPrefs.
        Assert.Equal(1, PlayerPrefs.GetInt("seenVideo"));
        EngineHost.Run(1);
        Assert.True(local.gameObject.activeSelf);
        Assert.NotNull(local.image.texture);
        EngineHost.Run(1.5f);
        Assert.False(local.gameObject.activeSelf);

        // Handheld.Movies lists the movies that were played. Reopening m_main adds none, so the
        // intro plays once per run.
        Assert.Single(Handheld.Movies);
        SceneKit.Open("m_main", () => SceneKit.Add<Menu_Controller>("intro"));
        Assert.Single(Handheld.Movies);
    }

    [Fact]
    public void CameraVideoSlowsDownAtEachLoopPoint()
    {
        SceneKit.Fresh();
        SceneKit.Open("m_main", () =>
        {
            SceneKit.Add<Camera>("Main Camera").tag = "MainCamera";
            SceneKit.Add<videoPlayer>("player");
        });
        VideoPlayer player = GameObject.Find("Main Camera").GetComponent<VideoPlayer>();
        Assert.True(player.isLooping);
        EngineHost.Run(1.2f);
        // By 1.2 s the looping camera video has reached a loop point and slowed to 0.1. The speed
        // is compared to four decimal places.
        Assert.Equal(0.1f, player.playbackSpeed, 4);
    }

    [Fact]
    public void PinchZoomStaysWithinItsLimits()
    {
        SceneKit.Fresh();
        Camera cam = null;
        SceneKit.Open("M_Map", () =>
        {
            cam = SceneKit.Add<Camera>("Main Camera");
            cam.orthographic = true;
            cam.orthographicSize = 3;
            SceneKit.Add<PinchZoom>("zoom").cam = cam;
            Object.FindObjectOfType<PinchZoom>().orthoZoomSpeed = 0.01f;
        });
        // Fingers moving together zoom out: the size grows, up to 5 at the most.
        EngineHost.SetTouches(new Touch { position = new Vector2(0, 0), deltaPosition = new Vector2(10, 0) },
                              new Touch { position = new Vector2(100, 0), deltaPosition = new Vector2(-10, 0) });
        EngineHost.Step();
        // The expected 3.2 fits this pinch: the previous finger positions, position minus delta,
        // are -10 and 110, which is 120 apart. Now they are 100 apart, and that 20-unit drop times
        // 0.01 adds 0.2 to the size of 3.
        Assert.Equal(3.2f, cam.orthographicSize, 3);
        for (int i = 0; i < 10; i++)
        {
            EngineHost.SetTouches(new Touch { position = new Vector2(0, 0), deltaPosition = new Vector2(10, 0) },
                                  new Touch { position = new Vector2(100, 0), deltaPosition = new Vector2(-10, 0) });
            EngineHost.Step();
        }
        // Ten more steps of 0.2 would reach 5.2, so the size is held at the upper limit of 5.
        Assert.Equal(5, cam.orthographicSize);
        for (int i = 0; i < 10; i++)
        {
            // Both fingers start at x = 50 and end 100 apart, so each step takes 100 × 0.01 = 1
            // off the size. The size goes 5, 4, 3, 2 and then stays at the lower limit of 2.
            EngineHost.SetTouches(new Touch { position = new Vector2(0, 0), deltaPosition = new Vector2(-50, 0) },
                                  new Touch { position = new Vector2(100, 0), deltaPosition = new Vector2(50, 0) });
            EngineHost.Step();
        }
        Assert.Equal(2, cam.orthographicSize);
    }

    [Fact]
    public void SmallHelpersDoTheirPart()
    {
        SceneKit.Fresh();
        SmoothFollow2D follow = null;
        randomObjects random = null;
        GameObject door = null, player = null, temporary = null;
        Text shaped = null, row = null;
        leaderSlot slot = null;
        loading page = null;
        SceneKit.Open("M_Map", () =>
        {
            follow = SceneKit.Add<SmoothFollow2D>("Main Camera");
            follow.transform.position = new Vector3(0, 0, -10);
            follow.target = SceneKit.Obj("target");
            follow.target.transform.position = new Vector3(10, 4, 0);
            SpriteRenderer sprite = SceneKit.Add<SpriteRenderer>("sprite");
            sprite.gameObject.AddComponent<RendererSortingLayer>().SortLayer = 7;
            SceneKit.Add<Reporter>("reporter").gameObject.AddComponent<ReporterGUI>();
            temporary = SceneKit.Add<destroy>("temporary").gameObject;
            random = SceneKit.Add<randomObjects>("random");
            // Of the five children, exactly the required number, two, stay active.
            random.required = 2;
            for (int i = 0; i < 5; i++) SceneKit.Obj("child" + i, random.gameObject);
            door = SceneKit.Add<BoxCollider>("door").gameObject;
            door.GetComponent<BoxCollider>().isTrigger = true;
            door.AddComponent<enableTrigger>();
            SceneKit.Obj("button", door);
            player = SceneKit.Add<CharacterController>("player").gameObject;
            player.tag = "Player";
            // The player starts 20 units away, outside the trigger, so the door's button child
            // begins hidden. It should show while the player is inside and hide again once the
            // player leaves.
            player.transform.position = new Vector3(20, 0, 0);
            shaped = SceneKit.Text("shaped", null, "سلام");
            // faconverter reshapes the Text it points at, while FaConvertor writes its own string
            // into its object's Text. Both results must equal Fa.faConvert of the input and differ
            // from the raw input.
            shaped.gameObject.AddComponent<faconverter>().txt = shaped;
            row = SceneKit.Text("row");
            row.gameObject.AddComponent<FaConvertor>().txt = "سلام";
            slot = SceneKit.Add<leaderSlot>("slot");
            slot.bg = SceneKit.Add<Image>("bg");
            slot.Icon = SceneKit.Add<Image>("icon");
            slot.profileRank = SceneKit.Text("rank");
            slot.profileXp = SceneKit.Text("xp");
            slot.profileName = SceneKit.Text("name");
            page = SceneKit.Add<loading>("loading");
            page.loadingPage = SceneKit.Obj("loadingPage", null, false);
        });
        // 1.5 s of frames lets every helper start and update several times before the checks.
        EngineHost.Run(1.5f);
        // The camera closes in on the target in x and y and keeps its own depth.
        Assert.InRange(follow.transform.position.x, 9.5f, 10f);
        Assert.InRange(follow.transform.position.y, 3.8f, 4f);
        Assert.Equal(-10, follow.transform.position.z);
        Assert.Equal(7, Object.FindObjectOfType<SpriteRenderer>().sortingOrder);
        Assert.True(Object.FindObjectOfType<Reporter>().DrawCount > 0);
        Assert.Equal(2, random.transform.Cast<Transform>().Count(t => t.gameObject.activeSelf));

        Assert.False(door.transform.GetChild(0).gameObject.activeSelf);
        player.transform.position = Vector3.zero;
        EngineHost.Step();
        Assert.True(door.transform.GetChild(0).gameObject.activeSelf);
        player.transform.position = new Vector3(20, 0, 0);
        EngineHost.Step();
        Assert.False(door.transform.GetChild(0).gameObject.activeSelf);

        // The destroy script removes its object after a delay. Assert.False on the reference works
        // because a destroyed Unity object converts to false.
        EngineHost.Run(1);
        Assert.Null(GameObject.Find("temporary"));
        Assert.False(temporary);

        Assert.Equal(System.Collections.Fa.faConvert("سلام"), shaped.text);
        Assert.Equal(shaped.text, row.text);
        Assert.NotEqual("سلام", shaped.text);

        // Rank 2 gets the background colour (1, 0.3, 0), and the name is shown converted like the
        // other texts.
        slot.setSlotConfig(2, 40, "سلام", null);
        Assert.Equal("2", slot.profileRank.text);
        Assert.Equal(shaped.text, slot.profileName.text);
        Assert.Equal(new Color(1, 0.3f, 0, 1), slot.bg.color);
        // Rank 4 gets the grey background, and a null name leaves the earlier name in place.
        slot.setSlotConfig(4, 10, null, null);
        Assert.Equal(new Color(0.8f, 0.8f, 0.8f, 1), slot.bg.color);
        Assert.Equal(shaped.text, slot.profileName.text);

        page.Show();
        Assert.True(page.loadingPage.activeSelf);
        // The loading page hides itself within 10.1 s of Show.
        EngineHost.Run(10.1f);
        Assert.False(page.loadingPage.activeSelf);
    }
}
