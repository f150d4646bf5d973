// The host's part for the start: builds the main menu scene "m_main" as Unity would load it, plays it
// through the engine stand-in and presses what a user presses. Not part of the app.
using System;
using UnityEngine;
using UnityEngine.SceneManagement;

public static class Program
{
    // The scenes in build order, as the loader's LoadNextLevel(int) reads them.
    public static readonly string[] Scenes = { "m_main", "M_Map", "ghasr", "abr", "m_chah", "m_vey", "PiazKhori", "Yoga", "m_risk", "m_ashghal", "m_nado", "DoNaEmdadi", "m_motakka", "Duel", "Morq_Par" };

    public static void Main()
    {
        mainManager manager = StartApp();
        Console.WriteLine("coins: " + PlayerPrefs.GetInt("coins") + ", session: " + PlayerPrefs.GetInt("session"));
        EngineHost.Run(7.5f);
        Console.WriteLine("menu music playing: " + manager.GetComponent<AudioSource>().isPlaying);
        manager.ButtonOnline();
        Console.WriteLine("level UI shown: " + manager.levelUI.activeSelf);
        // On the first session ButtonOnline opens the level UI, where the user goes on to the map;
        // later sessions go to the map at once.
        if (manager.levelUI.activeSelf)
            manager.GotoMain();
        Console.WriteLine("Canvas shown: " + manager.levelUI.transform.parent.gameObject.activeSelf);
        EngineHost.Step();
        Console.WriteLine("scene opened by the loader: " + SceneManager.GetActiveScene().name);
    }

    /// <summary>Starts the app on its first scene, "m_main", and returns the scene's mainManager.</summary>
    public static mainManager StartApp()
    {
        EngineHost.BuildScenes.AddRange(Scenes);
        SceneManager.sceneLoaded += (scene, mode) => { if (scene.name == "m_main") BuildMainMenu(); };
        SceneManager.LoadScene("m_main");
        EngineHost.Step();
        EngineHost.Step();
        return UnityEngine.Object.FindObjectOfType<mainManager>();
    }

    /// <summary>The objects of the scene "m_main", with the fields the inspector sets.</summary>
    public static void BuildMainMenu()
    {
        GameObject canvas = new GameObject("Canvas");
        GameObject backtory = new GameObject("backtory");
        myBacktory backend = backtory.AddComponent<myBacktory>();

        GameObject managerObject = new GameObject("manager");
        managerObject.AddComponent<AudioSource>();
        mainManager manager = managerObject.AddComponent<mainManager>();
        manager.myBacktory = backend;
        manager.menuClip = new AudioClip();
        manager.registerPage = Page("registerPage", canvas);
        manager.loginPage = Page("loginPage", canvas);
        manager.fisrPage = Page("fisrPage", canvas);
        manager.levelUI = Page("levelUI", canvas);
        manager.loadingPage = Page("loadingPage", canvas);
        manager.vasRegPage = Page("vasRegPage", canvas);
        manager.myText = Page("myText", canvas);
        manager.video = Page("video", canvas);

        GameObject loadingObject = new GameObject("LoadingObject");
        loadingObject.AddComponent<LevelLoader>().loadingPage = Page("loadingScreen", loadingObject);
    }

    static GameObject Page(string name, GameObject parent)
    {
        GameObject page = new GameObject(name);
        page.transform.SetParent(parent.transform);
        page.SetActive(false);
        return page;
    }
}
