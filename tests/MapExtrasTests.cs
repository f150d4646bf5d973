/*
 * Exercises the town map's side features through MapScene. Each test resets the app with
 * MapScene.Fresh, seeds PlayerPrefs keys such as coins and hasPower, opens the scene, and then
 * either calls panel, shop and prize methods directly or taps objects through EngineHost. Time
 * moves only through EngineHost.Step and EngineHost.Run, so checks on animations, delays and scene
 * loads come right after those calls. The townsfolk, fountain and cart tests build their own
 * objects after the scene opens. They need one Step so those components start before they are
 * moved or tapped.
 */
using System;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

// The games panel, power shop, daily prize, discount sign and townsfolk on the town map (scene from MapScene).
public class MapExtrasTests
{
    [Fact]
    public void GamesPanelPagesAndOpensAGameWithItsBoughtPowers()
    {
        // A power flag left on from an earlier run must be cleared by opening the games panel. On
        // this first open the description panel also shows.
        MapScene.Fresh();
        PlayerPrefs.SetInt("coins", 600);
        PlayerPrefs.SetInt("hasPower21", 1);
        PlayerPrefs.SetInt("hasPower23", 1);
        myBacktory.power2Active = true;
        MapScene s = MapScene.Open();
        s.manager.CheckButton(2);
        EngineHost.Step();
        Assert.False(myBacktory.power2Active);
        Assert.True(s.games.descUI.activeSelf);

        // On a second open of the scene the description stays hidden and the panel starts on game
        // 1, whose power panel is shown.
        s = MapScene.Open();
        gamesUI g = s.games;
        s.manager.CheckButton(2);
        EngineHost.Step();
        Assert.False(g.descUI.activeSelf);
        Assert.True(g.powerPanels[1].activeSelf);

        // Game 2 is playable because Build turns off locks 0 to 2, and a lock's index equals its
        // game id, so the enter button shows.
        g.NextGame();
        Assert.Equal(2, g.currentGameId);
        Assert.True(g.enterButton.activeSelf);
        Assert.True(g.powerPanels[2].activeSelf);
        Assert.False(g.powerPanels[1].activeSelf);
        // After one second the page rect has slid to an x between 990 and 1000.
        EngineHost.Run(1f);
        Assert.InRange(g.charsPageRect.anchoredPosition.x, 990f, 1000f);
        // Game 3 still has its lock, so the enter button hides, and stepping back to game 2 brings
        // it back.
        g.NextGame();
        Assert.False(g.enterButton.activeSelf);
        g.PrevGame();
        Assert.True(g.enterButton.activeSelf);

        // Opening game 2 with hasPower21 and hasPower23 set turns on powers 1 and 3 and spends
        // both stored powers. It also takes 500 coins, so 600 - 500 = 100. The canvas hides at
        // once, and games.levelNames[2], Yoga, loads on the next Step.
        g.OpenGame();
        Assert.True(myBacktory.power1Active && myBacktory.power3Active);
        Assert.False(myBacktory.power2Active);
        Assert.Equal(0, PlayerPrefs.GetInt("hasPower21"));
        Assert.Equal(0, PlayerPrefs.GetInt("hasPower23"));
        Assert.Equal(100, PlayerPrefs.GetInt("coins"));
        Assert.False(s.canvas.activeSelf);
        EngineHost.Step();
        Assert.Equal("Yoga", SceneManager.GetActiveScene().name);
    }

    [Fact]
    public void AGameWithTooFewCoinsShowsNoCoinAndKeepsThePowers()
    {
        // 499 is one short of the 500 a game costs above. OpenGame must show noCoinUI and leave
        // the coins, the stored power, the power flag and the current scene as they were.
        MapScene.Fresh();
        PlayerPrefs.SetInt("coins", 499);
        PlayerPrefs.SetInt("hasPower11", 1);
        MapScene s = MapScene.Open();
        s.manager.CheckButton(2);
        EngineHost.Step();
        s.games.OpenGame();
        Assert.True(s.manager.noCoinUI.activeSelf);
        Assert.Equal(499, PlayerPrefs.GetInt("coins"));
        Assert.Equal(1, PlayerPrefs.GetInt("hasPower11"));
        Assert.False(myBacktory.power1Active);
        EngineHost.Step();
        Assert.Equal("M_Map", SceneManager.GetActiveScene().name);
    }

    [Fact]
    public void ThePowerShopSellsEachPowerOnceAndShowsItsTickLater()
    {
        // The first shop button is power 11 at 300 coins and the second is power 12 at 2000, as
        // MapScene.PowerButton builds them.
        MapScene.Fresh();
        PlayerPrefs.SetInt("coins", 1000);
        MapScene s = MapScene.Open();
        s.manager.CheckButton(0);
        EngineHost.Step();
        powerInit p = s.powers[0];
        Button b = p.GetComponent<Button>();
        Assert.True(p.plus.activeSelf);
        Assert.False(p.tik.activeSelf);
        // Press reports whether the click went through. The first press buys for 1000 - 300 = 700,
        // hides the plus and icon children and shows the tick. The second press is refused and
        // coins stay 700.
        Assert.True(b.Press());
        Assert.Equal(700, PlayerPrefs.GetInt("coins"));
        Assert.Equal(1, PlayerPrefs.GetInt("hasPower11"));
        Assert.False(p.plus.activeSelf || p.transform.GetChild(0).gameObject.activeSelf);
        Assert.True(p.tik.activeSelf);
        Assert.False(b.Press());
        Assert.Equal(700, PlayerPrefs.GetInt("coins"));
        // Power 12 costs 2000, more than the 700 left, so it shows noCoinUI and writes no
        // hasPower12 key.
        s.powers[1].GetComponent<Button>().Press();
        Assert.True(s.manager.noCoinUI.activeSelf);
        Assert.False(PlayerPrefs.HasKey("hasPower12"));

        // A new scene reads the bought power back from PlayerPrefs. It shows the tick and disables
        // the button, while the unbought power keeps its plus.
        s = MapScene.Open();
        s.manager.CheckButton(0);
        Assert.True(s.powers[0].tik.activeSelf);
        Assert.False(s.powers[0].GetComponent<Button>().enabled);
        Assert.True(s.powers[1].plus.activeSelf);
        Assert.False(s.powers[1].tik.activeSelf);
    }

    [Fact]
    public void TheDailyPrizePaysAtOnceAndAgainAfterItsTime()
    {
        MapScene.Fresh();
        MapScene s = MapScene.Open();
        // Each claim pays 400 and writes a lastPrize stamp.
        s.prize.GiveMoney();
        Assert.Equal(400, PlayerPrefs.GetInt("coins"));
        Assert.NotEqual("", PlayerPrefs.GetString("lastPrize"));
        // The stamp is moved back 86400 + 5 seconds, five past the prize's requiredTime, so the
        // next claim pays again and coins reach 800.
        PlayerPrefs.SetString("lastPrize", "" + (s.prize.ConvertDateTimeToSeconds(DateTime.Now) - 86400 - 5));
        s.prize.GiveMoney();
        Assert.Equal(800, PlayerPrefs.GetInt("coins"));
    }

    [Fact]
    public void ADailyPrizeClaimedBeforeItsTimePaysNothing()
    {
        MapScene.Fresh();
        MapScene s = MapScene.Open();
        s.prize.GiveMoney();
        string stamp = PlayerPrefs.GetString("lastPrize");
        // A second claim straight after the first pays nothing and leaves the lastPrize stamp
        // unchanged.
        s.prize.GiveMoney();
        Assert.Equal(400, PlayerPrefs.GetInt("coins"));
        Assert.Equal(stamp, PlayerPrefs.GetString("lastPrize"));
    }

    [Fact]
    public void TheDiscountSignGivesOneCoinOnTheSeventhTap()
    {
        MapScene.Fresh();
        // clickedTimes is a private static counter that outlives a scene load, so it is set back
        // to 0 by reflection before counting starts.
        typeof(mapTakhfif).GetField("clickedTimes", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).SetValue(null, 0);
        PlayerPrefs.SetInt("coins", 10);
        MapScene s = MapScene.Open();
        GameObject sign = s.sign.gameObject;
        EngineHost.Tap(sign);
        EngineHost.Tap(sign);
        Assert.Equal("takhfif1", sign.GetComponent<Animator>().CurrentState);
        // Taps 3 to 7 are spaced 1.05 s apart. After tap 6 no coin has been paid yet.
        for (int i = 0; i < 5; i++)
        {
            EngineHost.Run(1.05f);
            EngineHost.Tap(sign);
        }
        Assert.Equal(10, PlayerPrefs.GetInt("coins"));
        EngineHost.Run(1.05f);
        // The seventh tap raises coins from 10 to 11, refreshes the coin text and spawns a coin
        // clone. The clone is gone after 2.1 s, and a further tap pays nothing.
        EngineHost.Tap(sign);
        Assert.Equal(11, PlayerPrefs.GetInt("coins"));
        Assert.Equal("11", s.manager.coinText.text);
        Assert.NotNull(GameObject.Find("coin(Clone)"));
        EngineHost.Run(2.1f);
        Assert.Null(GameObject.Find("coin(Clone)"));
        EngineHost.Tap(sign);
        Assert.Equal(11, PlayerPrefs.GetInt("coins"));
    }

    static mapNpc Npc()
    {
        // Builds a townsperson with four child Animators for its looks, a trigger collider for
        // meeting the player, an AudioSource, and one clip in each of the four clip arrays.
        GameObject npc = SceneKit.Obj("npc");
        for (int i = 0; i < 4; i++) SceneKit.Add<Animator>("look" + i, npc);
        npc.AddComponent<BoxCollider>().isTrigger = true;
        npc.AddComponent<AudioSource>();
        mapNpc n = npc.AddComponent<mapNpc>();
        n.audioClips0 = n.audioClips1 = n.audioClips2 = n.audioClips3 = new AudioClip[] { new AudioClip("hi", 1f) };
        return n;
    }

    [Fact]
    public void ATownspersonNeverWearsThePlayersLookAndGreetsOnce()
    {
        MapScene.Fresh();
        MapScene s = MapScene.Open();
        // For each player character 0 to 4, twelve new townsfolk start on one Step. None may take
        // the player's index as npcId, and only the child at npcId may be active.
        for (int c = 0; c < 5; c++)
        {
            myBacktory.myChar = c;
            mapNpc[] npcs = new mapNpc[12];
            for (int i = 0; i < npcs.Length; i++) npcs[i] = Npc();
            EngineHost.Step();
            foreach (mapNpc n in npcs)
            {
                Assert.NotEqual(c, n.npcId);
                for (int i = 0; i < 4; i++) Assert.Equal(i == n.npcId, n.transform.GetChild(i).gameObject.activeSelf);
            }
        }

        mapNpc npc = Npc();
        EngineHost.Step();
        // Moving onto the player changes the active look's Animator state and turns the collider
        // off.
        npc.transform.position = s.player.transform.position;
        EngineHost.Step();
        Assert.StartsWith("salam", npc.transform.GetChild(npc.npcId).GetComponent<Animator>().CurrentState);
        Assert.False(npc.GetComponent<BoxCollider>().enabled);
        // Going away to x 150 and coming back plays no second clip, so the greeting happens once.
        npc.transform.position = new Vector3(150, 0, 0);
        EngineHost.Step();
        npc.transform.position = s.player.transform.position;
        EngineHost.Step();
        Assert.Single(npc.GetComponent<AudioSource>().PlayedClips);
    }

    [Fact]
    public void TheFountainManStopsOnATapAndAHoldLeavesHimStopped()
    {
        MapScene.Fresh();
        MapScene.Open();
        GameObject man = SceneKit.Obj("favare");
        Animator anim = man.AddComponent<Animator>();
        // manFavare is added after the Animator and a Spine SkeletonAnimator, and one Step starts
        // it before the tap.
        man.AddComponent<Spine.Unity.SkeletonAnimator>();
        manFavare f = man.AddComponent<manFavare>();
        EngineHost.Step();
        EngineHost.Tap(man);
        Assert.True(f.isStopped);
        // A press held 0.5 s and then released, sent as raw mouse messages, leaves him stopped
        // with the Animator in end.
        man.SendMessage("OnMouseDown");
        EngineHost.Run(0.5f);
        man.SendMessage("OnMouseUp");
        Assert.True(f.isStopped);
        Assert.Equal("end", anim.CurrentState);
    }

    [Fact]
    public void TheCartWalksOffOnItsFirstTapOnly()
    {
        MapScene.Fresh();
        MapScene.Open();
        GameObject cart = SceneKit.Obj("gari");
        cart.transform.position = new Vector3(60, 5, 0);
        Animator anim = cart.AddComponent<Animator>();
        AudioSource audio = cart.AddComponent<AudioSource>();
        mapGari gari = cart.AddComponent<mapGari>();
        gari.audioClips = new AudioClip[] { new AudioClip("a", 1f), new AudioClip("b", 1f) };
        gari.babooClip = new AudioClip("baboo", 1f);
        EngineHost.Step();

        // A second tap right after the first is ignored: the Animator stays idle and only one clip
        // has played.
        EngineHost.Tap(cart);
        EngineHost.Tap(cart);
        Assert.Equal("idle", anim.CurrentState);
        Assert.Single(audio.PlayedClips);
        // The cart stays at x 60 for the first second, passes x 62 by the second, and plays
        // babooClip as its second sound.
        EngineHost.Run(1f);
        Assert.Equal(60f, cart.transform.position.x);
        EngineHost.Run(1f);
        Assert.True(cart.transform.position.x > 62);
        Assert.Equal(2, audio.PlayedClips.Count);
        Assert.Same(gari.babooClip, audio.LastPlayed);
    }
}
