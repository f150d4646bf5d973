/*
 * Plays two app starts through EngineHost. The first start stores 4500 coins and session 1, starts
 * the music between 6.5 and 7.5 seconds, and goes from the level panel through the loading screen
 * to M_Map one step later. A second start reloads the changed prefs and counts session 2. It keeps
 * the 4200 coins and skips the level panel.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class StartTests
{
    [Fact]
    public void FirstStartGivesCoinsAndOpensTheMapAndASecondStartFindsTheSameCoins()
    {
        EngineHost.Reset();
        // appOpen is static and outlives scene loads, so it is cleared before each start to make
        // the manager count a new session.
        mainManager.appOpen = false;
        mainManager manager = Program.StartApp();
        Assert.Equal(4500, PlayerPrefs.GetInt("coins"));
        Assert.Equal(1, PlayerPrefs.GetInt("session"));

        EngineHost.Run(6.5f);
        Assert.False(manager.GetComponent<AudioSource>().isPlaying);
        EngineHost.Run(1f);
        Assert.True(manager.GetComponent<AudioSource>().isPlaying);

        manager.ButtonOnline();
        Assert.True(manager.levelUI.activeSelf);
        manager.GotoMain();
        Assert.Null(GameObject.Find("Canvas"));
        Assert.True(GameObject.Find("loadingScreen").activeSelf);
        Assert.Equal("m_main", SceneManager.GetActiveScene().name);
        EngineHost.Step();
        Assert.Equal("M_Map", SceneManager.GetActiveScene().name);

        PlayerPrefs.SetInt("coins", 4200);
        EngineHost.ReloadPlayerPrefs();
        mainManager.appOpen = false;
        SceneManager.LoadScene("m_main");
        EngineHost.Step();
        EngineHost.Step();
        manager = Object.FindObjectOfType<mainManager>();
        Assert.Equal(2, PlayerPrefs.GetInt("session"));
        Assert.Equal(4200, PlayerPrefs.GetInt("coins"));
        manager.ButtonOnline();
        Assert.False(manager.levelUI.activeSelf);
        EngineHost.Step();
        Assert.Equal("M_Map", SceneManager.GetActiveScene().name);
    }
}
