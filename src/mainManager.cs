/*
 * Runs the title menu. On start it counts sessions once per process, gives new installs starting
 * coins, starts menu music after seven seconds and logs GameAnalytics design events. Buttons open
 * the registration page, or on the first session the level UI, or otherwise hand off to the
 * loading object to load the map scene; Escape quits.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using GameAnalyticsSDK;

#pragma warning disable 0067
#pragma warning disable 0618

public class mainManager : MonoBehaviour
{
    public InputField usernameLoginInput;
    public InputField passwordLoginInput;
    public GameObject registerPage;
    public GameObject loginPage;
    public GameObject fisrPage;
    public GameObject levelUI;
    public myBacktory myBacktory;
    public GameObject loadingPage;

    public AudioClip menuClip;
    public GameObject vasRegPage;
    public GameObject myText;
    public GameObject video;
    float videoStartTime;
    float videoFinishTime;
    float duration;
    /// <summary>
    /// Static, so it stays true across scene reloads and the session count rises only once per run.
    /// </summary>
    public static bool appOpen;
    private int closeCount = 0;

    void Start()
    {
        myBacktory.myChar=1;
    if (!appOpen) {
        appOpen = true;
        PlayerPrefs.SetInt("session", PlayerPrefs.GetInt("session") + 1);
    }

    Application.targetFrameRate=60;
    StartCoroutine(PlayMusic());

        // The "newUser" key marks a first launch; 4500 coins are granted only then.
        if (!PlayerPrefs.HasKey("newUser"))
        {
            PlayerPrefs.SetInt("coins", 4500);
            PlayerPrefs.SetInt("newUser", 1);
        }
        GameAnalytics.Initialize();
 GameAnalytics.NewDesignEvent ("Start:Step_01");
GameAnalytics.NewDesignEvent ("NewStart:Step_01");
    }

    IEnumerator PlayMusic()
    {
       yield return new WaitForSeconds(7f);
        GetComponent<AudioSource>().clip = menuClip;
        GetComponent<AudioSource>().loop = true;
        GetComponent<AudioSource>().Play();
    }

    public void ButtonStart()
    {
        vasRegPage.SetActive(true);
    }

    public void ButtonOnline()
    {
        // A session count of 1 sends a first-time player to the level UI instead of the map.
        if (PlayerPrefs.GetInt("session") == 1)
        {
            levelUI.SetActive(true);
        }
        else
        {
            GotoMain();
        }

        GameAnalytics.NewDesignEvent("Start:Step_02");
        GameAnalytics.NewDesignEvent("Start:Step_03");
        GameAnalytics.NewDesignEvent("Start:Step_04");
        GameAnalytics.NewDesignEvent("NewStart:Step_02");
    }

    public void GotoMain()
    {
        Debug.Log("mychar"+myBacktory.myChar);
        GameObject.Find("Canvas").SetActive(false);
        // Finds both objects by name, so a scene must contain "Canvas" and "LoadingObject" when
        // this is called.
        GameObject.Find("LoadingObject").SendMessage("LoadNextLevelWithName", "M_Map");
    }

    void Update()
    {
        if (Input.GetKey(KeyCode.Escape))
        {
            Quit();
        }
        
    }


    public void Quit()
    {
        Application.Quit();
    }
    /// <summary>
    /// The fifth call reveals myText; later calls change nothing, since the count passes 5.
    /// </summary>
    public void ClosePage2(){
        closeCount = closeCount + 1;
        if (closeCount == 5){
            myText.SetActive(true);
        }    
    }

}
