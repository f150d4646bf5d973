/*
 * Builds the cave, well, dive and reading-corner scenes by hand inside a scripted engine host,
 * then checks frame by frame what the scripts under test must do. Open resets the static flags and
 * builds a shared base: the coin manager, the camera, the canvas, a floor and a player. It then
 * runs each test's build callback and stores the objects in static fields that the test reads
 * afterwards. Touch and Leave move the player and step one frame so that enter and exit triggers
 * fire. Timing assertions measure simulated seconds with Run and RunUntil, so the thresholds
 * follow the scripts' delays.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

// The cave "abr", the well "m_chah", the dive and the reading corner "m_vey": coin runs, hazards, exits and the camera shake.
public class CaveAndWellTests
{
    /// <summary>
    /// Shared between Open, the helpers and the tests, and replaced on every Open, so a test reads
    /// only what its own scene built.
    /// </summary>
    static mapManager Map;
    static SidescrollControl2 Player;
    static GameObject Canvas, Cam;

    // What each of these scenes holds: the run's coin manager (only GetCoin/SaveCoins are used, so its map Start stays off),
    // the main camera with its shake, the canvas, the loading object and the player on a floor whose top is y = 0.
    static void Open(string scene, Action build = null)
    {
        SceneKit.Fresh();
        // myChar = 1 matches PlayerAnim, which reads the player's child 1 (char1) among the five
        // Animator children added below.
        myBacktory.myChar = 1;
        myBacktory.isLogin = false;
        // Both return flags are cleared, so later assertions on them see only what this run set.
        mapManager.cameFromAbr = mapManager.cameFromVey = false;
        SceneKit.Open(scene, () =>
        {
            Canvas = SceneKit.Obj("Canvas");
            SceneKit.Add<LevelLoader>("LoadingObject");
            Cam = SceneKit.Add<ReadyScript>("Main Camera").gameObject;
            Cam.tag = "MainCamera";
            Cam.AddComponent<Camera>();
            Cam.transform.position = new Vector3(0, 5, -10);
            Map = SceneKit.Add<mapManager>("manager");
            Map.enabled = false;
            Map.coinText = SceneKit.Text("coinText", Canvas);
            // A 1000-wide, 1-thick box centred at y -0.5 gives the floor the top at y 0 that the
            // player starts above.
            SceneKit.Obj("ground").AddComponent<BoxCollider>().size = new Vector3(1000, 1, 10);
            GameObject.Find("ground").transform.position = new Vector3(0, -0.5f, 0);
            GameObject p = SceneKit.Obj("player");
            p.tag = "Player";
            p.transform.position = new Vector3(0, 1, 0);
            p.AddComponent<CharacterController>();
            Player = p.AddComponent<SidescrollControl2>();
            Player.jumpSfx = p.AddComponent<AudioSource>();
            Player.jumpClips = Clips();
            // Five Animator children char0 to char4; only the one at index 1 is read, through
            // PlayerAnim.
            for (int i = 0; i < 5; i++)
                SceneKit.Add<Animator>("char" + i, p);
            Player.canMove = true;
            if (build != null) build();
        });
    }

    static AudioClip[] Clips() { return Enumerable.Range(0, 5).Select(i => new AudioClip("clip" + i, 1)).ToArray(); }

    /// <summary>
    /// A 2x2x4 trigger box, so an object placed at x spans x - 1 to x + 1; Touch puts the player at
    /// x - 0.5, which is inside it.
    /// </summary>
    static GameObject Trigger(string name, float x, float y = 1, GameObject parent = null)
    {
        GameObject go = SceneKit.Obj(name, parent);
        go.transform.position = new Vector3(x, y, 0);
        BoxCollider box = go.AddComponent<BoxCollider>();
        box.isTrigger = true;
        box.size = new Vector3(2, 2, 4);
        return go;
    }

    // The player steps onto the object from its left (or away from everything) and one frame passes.
    static void Touch(GameObject go) { Player.transform.position = new Vector3(go.transform.position.x - 0.5f, 1, 0); EngineHost.Step(); }
    /// <summary>
    /// x = -50 lies outside every trigger these tests place (the nearest edge is at x 4), so exit
    /// events fire for whatever the player was in.
    /// </summary>
    static void Leave() { Player.transform.position = new Vector3(-50, 1, 0); EngineHost.Step(); }

    static string Active { get { return SceneManager.GetActiveScene().name; } }
    static Animator PlayerAnim { get { return Player.transform.GetChild(1).GetComponent<Animator>(); } }

    [Fact]
    public void WalkingIntoTheManStampsTheCaveCooldownShakesAndLoadsTheCave()
    {
        ensanTrigger man = null;
        Open("M_Map", () =>
        {
            GameObject go = Trigger("ensan", 5);
            go.AddComponent<Animator>();
            go.AddComponent<AudioSource>();
            man = go.AddComponent<ensanTrigger>();
            man.controller = Player;
            man.akhClips = Clips();
        });
        Vector3 camAt = Cam.transform.position;
        EngineHost.KeyDown(KeyCode.D);
        // Holding D walks the player right from x 0 toward the man at x 5; canMove turning false
        // marks the hit, allowed within 2 seconds.
        Assert.True(EngineHost.RunUntil(() => !Player.canMove, 2));
        EngineHost.KeyUp(KeyCode.D);
        Assert.Equal("die_rooh2", PlayerAnim.CurrentState);
        Assert.Equal("Zadan2", man.GetComponent<Animator>().CurrentState);
        // lastUseAbr holds a seconds count as a string; a difference between -5 and 0 means it was
        // stamped during the last 5 seconds and not ahead of now.
        Assert.InRange(double.Parse(PlayerPrefs.GetString("lastUseAbr")) - man.ConvertDateTimeToSeconds(DateTime.Now), -5, 0);

        // Timeline after the hit: at 0.9 s the camera is off its rest point and clip 1 has played;
        // by 1.5 s the camera is back and the scene is still M_Map; by 3.1 s the cave is loaded.
        EngineHost.Run(0.9f);
        Assert.NotEqual(camAt, Cam.transform.position);
        Assert.Same(man.akhClips[1], man.GetComponent<AudioSource>().LastPlayed);
        EngineHost.Run(0.6f);
        Assert.Equal(camAt, Cam.transform.position);
        Assert.Equal("M_Map", Active);
        EngineHost.Run(1.6f);
        Assert.Equal("abr", Active);
    }

    static abrManager Cave;
    static SmoothFollow2D Follow;

    /// <summary>
    /// Adds camera following and an abrManager wired to the player's transform, the camera and five
    /// wake clips, before any extra build.
    /// </summary>
    static void OpenCave(Action build = null)
    {
        Open("abr", () =>
        {
            Follow = Cam.AddComponent<SmoothFollow2D>();
            Follow.target = Player.gameObject;
            Cave = SceneKit.Add<abrManager>("abrManager");
            Cave.gameObject.AddComponent<AudioSource>();
            Cave.chars = Player.transform;
            Cave.camera = Cam.GetComponent<Camera>();
            Cave.wakeClips = Clips();
            if (build != null) build();
        });
    }

    [Fact]
    public void TheCaveWakesThePlayerWidensTheCameraBouncesCloudsAndScrollsTheMenu()
    {
        GameObject cloud = null;
        abrMoveMenu menu = null;
        OpenCave(() =>
        {
            cloud = Trigger("cloud", 10);
            cloud.AddComponent<abrBounce>();
            menu = SceneKit.Add<abrMoveMenu>("menu");
            menu.speed = 2; menu.end = -5; menu.distance = 10;
        });
        // The wake state is set as soon as the cave opens, before any time passes.
        Assert.Equal("die_rooh_in", PlayerAnim.CurrentState);
        EngineHost.Run(1.6f);
        Assert.Same(Cave.wakeClips[1], Cave.GetComponent<AudioSource>().LastPlayed);
        // At 1.6 s the field of view is still 60 and the menu is left of -2.5; within 2 more
        // seconds the view reaches 80 and the menu ends between 0 and 5.
        Assert.Equal(60f, Cave.camera.fieldOfView);
        Assert.True(menu.transform.position.x < -2.5f);
        Assert.True(EngineHost.RunUntil(() => Cave.camera.fieldOfView >= 80, 2));
        Assert.True(menu.transform.position.x > 0 && menu.transform.position.x < 5);

        Touch(cloud);
        float lowest = 1;
        // Tracks the cloud's lowest y over 20 frames: the bounce is expected to dip to 0 and
        // settle at 0.4.
        for (int i = 0; i < 20; i++) { EngineHost.Step(); lowest = Math.Min(lowest, cloud.transform.position.y); }
        Assert.Equal(0f, lowest, 3);
        Assert.Equal(0.4f, cloud.transform.position.y, 3);
    }

    [Fact]
    public void FallingInTheCaveBanksThePickupsAndReturnsToTheMap()
    {
        GameObject pit = null;
        OpenCave(() => pit = Trigger("death", 20, -5));
        // The death trigger gets camFollow after Open returns, so reaching it can switch Follow
        // off.
        pit.AddComponent<abrDeathTrigger>().camFollow = Follow;
        PlayerPrefs.SetInt("coins", 10);
        // Two pickups of 1 on top of 10 banked coins: the frame the player reaches the pit at (20,
        // -5) must store 12.
        Map.GetCoin(1);
        Map.GetCoin(1);
        Player.transform.position = new Vector3(20, -5, 0);
        EngineHost.Step();
        Assert.Equal(12, PlayerPrefs.GetInt("coins"));
        Assert.False(Follow.enabled);
        // The return is delayed: the scene is still abr at 2.9 s and M_Map by 3.1 s, with
        // cameFromAbr set.
        EngineHost.Run(2.9f);
        Assert.Equal("abr", Active);
        EngineHost.Run(0.2f);
        Assert.Equal("M_Map", Active);
        Assert.True(mapManager.cameFromAbr);
    }

    [Fact]
    public void LeavingTheCaveBanksTheRunsCoinsThroughSaveCoins()
    {
        OpenCave();
        PlayerPrefs.SetInt("coins", 10);
        Map.GetCoin(5);
        // Exit banks at once (10 + 5 = 15) and hides the canvas; the scene switch shows only after
        // the next step.
        Cave.Exit();
        Assert.Equal(15, PlayerPrefs.GetInt("coins"));
        Assert.False(Canvas.activeSelf);
        EngineHost.Step();
        Assert.Equal("M_Map", Active);
        Assert.True(mapManager.cameFromAbr);
    }

    static chahEndTrigger End(float x)
    {
        // The exit trigger's two canvas objects start inactive, so the tests can see the trigger
        // show them.
        chahEndTrigger end = Trigger("end", x).AddComponent<chahEndTrigger>();
        end.enterButton = SceneKit.Obj("enterButton", Canvas, false);
        end.popup2X = SceneKit.Obj("popup2X", Canvas, false);
        return end;
    }

    [Fact]
    public void WellCoinsAndChestsCountPickupsThatTheEndBanks()
    {
        GameObject coin = null, chest = null;
        chahEndTrigger end = null;
        Open("m_chah", () =>
        {
            // The coin pickup is expected to find and play this source by its name, sfxCoin.
            SceneKit.Add<AudioSource>("sfxCoin").clip = new AudioClip("coin", 1);
            coin = SceneKit.Obj("coin");
            chest = SceneKit.Obj("chest");
            foreach (GameObject go in new[] { coin, chest })
            {
                go.AddComponent<SphereCollider>().isTrigger = true;
                go.AddComponent<Animator>();
            }
            coin.transform.position = new Vector3(10, 1, 0);
            coin.AddComponent<platformCoin>();
            chest.transform.position = new Vector3(20, 1, 0);
            chest.AddComponent<platformChest>();
            end = End(30);
        });
        PlayerPrefs.SetInt("coins", 100);
        Touch(coin);
        // The coin adds 1 to Map.coins and the chest adds 30 (31 in all), while collectedCoins
        // counts pickups: 2.
        Assert.Equal(1, Map.coins);
        Assert.True(GameObject.Find("sfxCoin").GetComponent<AudioSource>().isPlaying);
        Touch(chest);
        Assert.Equal(31, Map.coins);
        Assert.Equal(2, Map.collectedCoins);
        Assert.Equal("open", chest.GetComponent<Animator>().CurrentState);
        EngineHost.Run(3.1f);
        // Unity's null comparison: both pickups are expected to be destroyed within 3.1 s of being
        // taken.
        Assert.True(coin == null && chest == null);

        Touch(end.gameObject);
        Assert.True(end.enterButton.activeSelf);
        end.JustExit();
        // JustExit banks collectedCoins, not coins: 100 + 2 = 102.
        Assert.Equal(102, PlayerPrefs.GetInt("coins"));
        EngineHost.Step();
        Assert.Equal("M_Map", Active);
        // Leaving the well does not mark the cave as the origin.
        Assert.False(mapManager.cameFromAbr);
    }

    // The shake that four scripts send to "Main Camera" as "DoShake", through a bullet from a shooting platform.
    [Fact]
    public void ABulletHitShakesTheCameraAndItComesBackAfter()
    {
        shooterPlatform shooter = null;
        Open("m_chah", () =>
        {
            GameObject bullet = EngineHost.NewPrefab("bullet", typeof(BoxCollider), typeof(bulletPlatform));
            bullet.GetComponent<BoxCollider>().isTrigger = true;
            bulletPlatform b = bullet.GetComponent<bulletPlatform>();
            b.enabled = false; b.speed = 10; b.destroyDelay = 5;
            shooter = SceneKit.Add<shooterPlatform>("shooter");
            shooter.transform.position = new Vector3(10, 1, 0);
            shooter.bulletPrefab = bullet;
            shooter.delay = 3;
        });
        Vector3 camAt = Cam.transform.position;
        // The shooter sits at x 10 with delay 3 and the player at x 0, so the first hit, seen as
        // the camera leaving its rest point, must come between 3.5 and 4.2 s, with the bullet
        // already destroyed.
        Assert.True(EngineHost.RunUntil(() => Cam.transform.position != camAt, 5));
        Assert.InRange(Time.time, 3.5f, 4.2f);
        Assert.Null(UnityEngine.Object.FindObjectOfType<bulletPlatform>());
        EngineHost.Run(0.6f);
        // The shake lasts under 0.6 s and puts the camera back exactly where it was.
        Assert.Equal(camAt, Cam.transform.position);
    }

    [Fact]
    public void WellPlatformsCarryAndLetThroughAndPigeonsFlyOff()
    {
        GameObject mover = null, oneWay = null, pigeon = null;
        Open("m_chah", () =>
        {
            // The moving platform: deltaX 4, speed 6, delayTime 1.
            mover = Trigger("mover", 20, 0.5f);
            movingPlatform m = mover.AddComponent<movingPlatform>();
            m.deltaX = 4; m.speed = 6; m.delayTime = 1;
            oneWay = SceneKit.Obj("oneWay");
            oneWay.transform.position = new Vector3(30, 3, 0);
            oneWay.AddComponent<BoxCollider>().size = new Vector3(4, 0.5f, 4);
            // The second box is a trigger 2 units below the solid top: centre y 3 - 2 = 1 and size
            // 2 span y 0 to 2, which holds the player standing at y 1.
            BoxCollider below = oneWay.AddComponent<BoxCollider>();
            below.isTrigger = true; below.center = new Vector3(0, -2, 0); below.size = new Vector3(4, 2, 4);
            oneWay.AddComponent<platformTrigger>();
            pigeon = Trigger("pigeon", 40);
            pigeon.AddComponent<Animator>();
            pigeon.AddComponent<kabootarChah>().dir = new Vector2(0, 3);
        });
        Touch(mover);
        EngineHost.Run(1);
        // After touching at x 19.5 and waiting 1 s, the player must be parented to the platform
        // and carried past x 20.5; leaving unparents it.
        Assert.Same(mover.transform, Player.transform.parent);
        Assert.True(Player.transform.position.x > 20.5f);
        Leave();
        Assert.Null(Player.transform.parent);

        Touch(oneWay);
        // GetComponent returns the first BoxCollider, the solid top: it turns off while the player
        // is in the trigger below and back on after Leave.
        Assert.False(oneWay.GetComponent<BoxCollider>().enabled);
        Leave();
        Assert.True(oneWay.GetComponent<BoxCollider>().enabled);

        Touch(pigeon);
        Assert.Equal("fly", pigeon.GetComponent<Animator>().CurrentState);
        EngineHost.Run(1);
        // From y 1 with dir (0, 3) the pigeon must be above 3.5 one second after the touch, and
        // inactive by 10.1 s.
        Assert.True(pigeon.transform.position.y > 3.5f);
        EngineHost.Run(9.1f);
        Assert.False(pigeon.activeSelf);
    }

    // Three executioners under randomObjects, two shown; the player touches a shown one after collecting 15 coins.
    [Theory]
    [InlineData(true)]
    [InlineData(false)]
    public void TheExecutionerTakesTenCoinsAndInTheWellFallsAndIsReplaced(bool isChah)
    {
        GameObject group = null;
        Open("m_chah", () =>
        {
            group = SceneKit.Obj("risks");
            // One inactive Animator shared by all three executioners.
            Animator coinAnim = SceneKit.Add<Animator>("coinAnim", null, false);
            for (int i = 0; i < 3; i++)
            {
                // Placed at x 20, 40 and 60 under the group that randomObjects draws from.
                GameObject go = Trigger("jallad" + i, 20 + 20 * i, 1, group);
                go.AddComponent<Animator>();
                go.AddComponent<AudioSource>();
                jalladGhasr j = go.AddComponent<jalladGhasr>();
                j.controller = Player; j.coinAnim = coinAnim; j.isChah = isChah; j.akhClips = Clips();
            }
            group.AddComponent<randomObjects>().required = 2;
        });
        Map.GetCoin(15);
        // The first executioner that randomObjects left active is the one the player walks into.
        GameObject jallad = Enumerable.Range(0, 3).Select(i => group.transform.GetChild(i).gameObject).First(g => g.activeSelf);
        float x = jallad.transform.position.x;
        Touch(jallad);
        Assert.False(Player.canMove);
        Assert.Equal("zarbe_khordan3", PlayerAnim.CurrentState);
        // The hit throws the player to x - 7 at once; 2.1 s later it is at x - 8 with 15 - 10 = 5
        // coins and can move again.
        Assert.Equal(x - 7, Player.transform.position.x, 3);
        EngineHost.Run(2.1f);
        Assert.Equal(5, Map.coins);
        Assert.True(Player.canMove);
        Assert.Equal(x - 8, Player.transform.position.x, 3);
        Assert.Equal(isChah ? "dood_shodan" : "zarbe_zadan2", jallad.GetComponent<Animator>().CurrentState);
        // In the well the executioner plays its falling state and its collider turns off;
        // elsewhere it keeps its collider.
        Assert.Equal(!isChah, jallad.GetComponent<BoxCollider>().enabled);
        EngineHost.Run(2);
        // Two seconds later the well counts three active executioners, as a new one is shown;
        // elsewhere it stays at two.
        Assert.Equal(isChah ? 3 : 2, Enumerable.Range(0, 3).Count(i => group.transform.GetChild(i).gameObject.activeSelf));
    }

    // Exit offers the 2X popup in the well and the cave (its JustExit banks); elsewhere Exit banks and goes back at once.
    [Theory]
    [InlineData("m_chah")]
    [InlineData("abr")]
    [InlineData("m_vey")]
    public void TheEndTriggerOffersThePopupOnlyInTheWellAndTheCave(string scene)
    {
        chahEndTrigger end = null;
        Open(scene, () => end = End(30));
        PlayerPrefs.SetInt("coins", 100);
        // Three pickups this run: the reading corner banks them at Exit (100 to 103), while the
        // well and the cave wait for JustExit.
        Map.collectedCoins = 3;
        end.Exit();
        bool popup = scene != "m_vey";
        Assert.Equal(popup, end.popup2X.activeSelf);
        Assert.Equal(popup ? 100 : 103, PlayerPrefs.GetInt("coins"));
        if (popup)
            end.JustExit();
        Assert.Equal(103, PlayerPrefs.GetInt("coins"));
        EngineHost.Step();
        Assert.Equal("M_Map", Active);
        // Only leaving the cave sets cameFromAbr.
        Assert.Equal(scene == "abr", mapManager.cameFromAbr);
    }

    [Fact]
    public void TheDiveClimbsJumpsOnceThereSteersAndStopsOnContact()
    {
        // The dive builds its own small scene without Open: no player, manager or floor.
        SceneKit.Fresh();
        Camera cam = SceneKit.Add<Camera>("Main Camera");
        cam.tag = "MainCamera";
        // The diver starts at y 20 with a trigger box; the branch below is a 6-wide solid at y 5.
        GameObject character = Trigger("char", 0, 20);
        character.AddComponent<Animator>();
        shirjeh dive = SceneKit.Add<shirjeh>("dive");
        dive.camTransform = cam.transform;
        dive.charTransform = character.transform;
        dive.charAnimator = character.GetComponent<Animator>();
        character.AddComponent<shirjeCharTrigger>().manager = dive;
        GameObject branch = SceneKit.Obj("branch");
        branch.transform.position = new Vector3(0, 5, 0);
        branch.AddComponent<BoxCollider>().size = new Vector3(6, 1, 4);
        branch.AddComponent<shirjehShakheh>().isDerakht = true;
        EngineHost.Step();

        dive.Button();
        // The first Button call, before any input, does not start the fall.
        Assert.False(dive.isFalling);
        EngineHost.MouseDown(0, new Vector3(900, 300, 0));
        EngineHost.Step();
        EngineHost.MouseUp(0);
        // After a click at screen x 900 the camera must climb to y 23.6 within 4 s.
        Assert.True(EngineHost.RunUntil(() => cam.transform.position.y >= 23.6f, 4));
        dive.Button();
        // The second Button call is the one jump and sets the dive state.
        Assert.Equal("shirjeh", dive.charAnimator.CurrentState);
        EngineHost.MouseDown(0, new Vector3(900, 300, 0));
        EngineHost.Run(0.5f);
        // Held at screen x 900 the diver moves right past 0.9 in 0.5 s; held at x 100 it moves
        // left past -0.9 within 1 s.
        Assert.True(character.transform.position.x > 0.9f);
        EngineHost.MouseDown(0, new Vector3(100, 300, 0));
        EngineHost.Run(1);
        Assert.True(character.transform.position.x < -0.9f);
        EngineHost.MouseUp(0);
        // Landing on the branch sets "death"; half a second later neither the diver nor the camera
        // has moved in y.
        Assert.True(EngineHost.RunUntil(() => dive.charAnimator.CurrentState == "death", 5));
        float y = character.transform.position.y, camY = cam.transform.position.y;
        EngineHost.Run(0.5f);
        Assert.Equal(y, character.transform.position.y);
        Assert.Equal(camY, cam.transform.position.y);
    }

    [Fact]
    public void TheReaderSitsHearsTheAudioAndOpensAndClosesTheBook()
    {
        veyVey seat = null;
        Open("m_vey", () =>
        {
            GameObject go = Trigger("vey", 10);
            go.AddComponent<Animator>();
            go.AddComponent<AudioSource>().clip = new AudioClip("story", 60);
            seat = go.AddComponent<veyVey>();
            seat.book = SceneKit.Obj("book", null, false);
            seat.bookPanel = SceneKit.Obj("bookPanel", Canvas, false);
            seat.bookPanel2 = SceneKit.Obj("bookPanel2", Canvas, false);
        });
        // Opening m_vey sets cameFromVey by itself, before any touch.
        Assert.True(mapManager.cameFromVey);
        Touch(seat.gameObject);
        Assert.Equal("neshaste_ketabbaz", seat.GetComponent<Animator>().CurrentState);
        // The story audio starts within 3.1 s, and the book stays hidden until about 5.1 s, when
        // it and both panels show.
        EngineHost.Run(3.1f);
        Assert.True(seat.GetComponent<AudioSource>().isPlaying);
        Assert.False(seat.book.activeSelf);
        EngineHost.Run(2);
        Assert.True(seat.book.activeSelf && seat.bookPanel.activeSelf && seat.bookPanel2.activeSelf);
        // CloseBook hides all three and sets the closing state.
        seat.CloseBook();
        Assert.False(seat.book.activeSelf || seat.bookPanel.activeSelf || seat.bookPanel2.activeSelf);
        Assert.Equal("neshaste_ketabkhab", seat.GetComponent<Animator>().CurrentState);
    }

    [Fact]
    public void TheDoorAndTheEnableTriggerShowWhatTheyHoldOnlyWhileThePlayerIsInside()
    {
        doorVey door = null;
        GameObject zone = null;
        Open("m_vey", () =>
        {
            door = Trigger("door", 10).AddComponent<doorVey>();
            door.enterButton = SceneKit.Obj("enterButton", Canvas, false);
            zone = Trigger("zone", 20);
            zone.AddComponent<enableTrigger>();
            SceneKit.Obj("sign", zone);
        });
        GameObject sign = zone.transform.GetChild(0).gameObject;
        // The zone's child is hidden as soon as the scene opens.
        Assert.False(sign.activeSelf);
        Touch(door.gameObject);
        Assert.True(door.enterButton.activeSelf);
        Touch(zone);
        // Touching the zone puts the player at x 19.5, outside the door's box (x 9 to 11), so the
        // door's exit hides its button.
        Assert.False(door.enterButton.activeSelf);
        Assert.True(sign.activeSelf);
        Leave();
        Assert.False(sign.activeSelf);
    }
}
