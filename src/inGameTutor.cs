/*
 * Shows tutorUI and pauses time the first time each scene loads, using a per-scene played flag;
 * Close resumes time, hides this object and logs an analytics event.
 */
using UnityEngine;

public class inGameTutor : MonoBehaviour
{

    public GameObject tutorUI;
    void Start()
    {
        if(PlayerPrefs.GetInt("played"+ Application.loadedLevelName)==0)
        {
            PlayerPrefs.SetInt("played" + Application.loadedLevelName, 1);
            tutorUI.SetActive(true);
            Time.timeScale = 0;
        }
    }

    public void Close()
    {
        Time.timeScale = 1;
        gameObject.SetActive(false);

        GameAnalyticsSDK.GameAnalytics.NewDesignEvent("NewStart:Step_06");
    }
}
