using System;
using Backtory.Core.Public;
using GameAnalyticsSDK;
using TapsellPlusSDK;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

// Builds the objects a scene would hold, as the scene file and the inspector would set them.
static class SceneKit
{
    /// <summary>A clean engine, backend, ad service and analytics, as at a fresh install.</summary>
    public static void Fresh()
    {
        EngineHost.Reset();
        BacktoryServer.Reset();
        TapsellPlus.ResetHost();
        GameAnalytics.ResetHost();
        EngineHost.BuildScenes.AddRange(Program.Scenes);
    }

    /// <summary>Loads the scene, lets build() make its objects, and runs Awake and Start.</summary>
    public static void Open(string scene, Action build)
    {
        Action<Scene, LoadSceneMode> handler = (s, mode) => { if (s.name == scene) build(); };
        SceneManager.sceneLoaded += handler;
        SceneManager.LoadScene(scene);
        EngineHost.Step();
        SceneManager.sceneLoaded -= handler;
        EngineHost.Step();
    }

    public static GameObject Obj(string name, GameObject parent = null, bool active = true)
    {
        GameObject go = new GameObject(name);
        if (parent != null) go.transform.SetParent(parent.transform);
        go.SetActive(active);
        return go;
    }

    public static T Add<T>(string name, GameObject parent = null, bool active = true) where T : Component
    {
        GameObject go = Obj(name, parent, active);
        return go.GetComponent<T>() ?? go.AddComponent<T>();
    }

    public static Text Text(string name, GameObject parent = null, string text = "")
    {
        Text t = Add<Text>(name, parent);
        t.text = text;
        return t;
    }
}
