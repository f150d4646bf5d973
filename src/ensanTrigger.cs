/*
 * When the Player enters this trigger, plays a hit animation and clears the controller's movement
 * flags. It plays the death animation of the character picked by myBacktory.myChar and saves the
 * time as lastUseAbr. Invoke then shakes the camera and plays that character's sound after 0.8 s,
 * and loads the abr scene after 3 s. SavePlayData reads a Backtory games object and saves it with
 * its count raised by one.
 */
using UnityEngine;
using Backtory.Core.Public;

public class ensanTrigger : MonoBehaviour
{

    public SidescrollControl2 controller;
    public AudioClip[] akhClips;

    // Use this for initialization
    void Start()
    {

    }

    void OnTriggerEnter(Collider obj)
    {
        if (obj.tag == "Player")
        {
            GetComponent<Animator>().CrossFade("Zadan2", 0);
            controller.canMove = false;
            controller.isL = false;
            controller.isR = false;
            controller.isChatr = false;

            // The character index picks a child of the controller's object and later the clip in
            // akhClips, so both must be ordered alike.
            controller.gameObject.transform.GetChild(myBacktory.myChar).GetComponent<Animator>().CrossFade("die_rooh2", 0);
            // Stored as a decimal string of the seconds that ConvertDateTimeToSeconds returns.
            PlayerPrefs.SetString("lastUseAbr", "" + ConvertDateTimeToSeconds(System.DateTime.Now));

            Invoke("CameraShake", 0.8f);
            Invoke("GotoAbrLevel", 3);

            GameAnalyticsSDK.GameAnalytics.NewDesignEvent("openScreen:cave");
        }
    }

    void CameraShake()
    {
        GameObject.Find("Main Camera").SendMessage("DoShake");
        GetComponent<AudioSource>().clip = akhClips[myBacktory.myChar];
        GetComponent<AudioSource>().Play();
    }

    void GotoAbrLevel()
    {
        GameObject.Find("Canvas").SetActive(false);
        GameObject.Find("LoadingObject").SendMessage("LoadNextLevelWithName", "abr");
    }



    /// <summary>
    /// Adds whole days times 86,400 to the hour, minute and second and drops fractions of a second;
    /// for example, 00:01:30.7 UTC on the day after DateTime.MinValue gives 86,490.
    /// </summary>
    public double ConvertDateTimeToSeconds(System.DateTime dateTimeToConvert)
    {
        // Counted in UTC from 1 January of year 1, as mapManager reads it back.
        dateTimeToConvert = dateTimeToConvert.ToUniversalTime();
        int secondsInMinute = 60;
        int secondsInHour = 60 * secondsInMinute;
        int secondsInDay = 24 * secondsInHour;

        double numberOfSeconds = ((dateTimeToConvert.Date - System.DateTime.MinValue).TotalDays * secondsInDay) +
                                  (dateTimeToConvert.Hour * secondsInHour) +
                                  (dateTimeToConvert.Minute * secondsInMinute) +
                                   dateTimeToConvert.Second;

        return numberOfSeconds;
    }

    void SavePlayData()
    {
        BacktoryQuery query = new BacktoryQuery("games");

        query.GetInBackground("5a41ee85c7501400013a6a4a", response =>
        {

            if (response.Successful)
            {
                BacktoryObject game = response.Body;

                // The count is read as text, parsed and written back one higher; the save starts
                // only after the read succeeds.
                game["count"] = int.Parse(game["count"].ToString())+1;

                game.SaveInBackground(response2 =>
                {
                    if (response2.Successful)
                    {
                        Debug.Log(response2.Successful);
                    }
                    else
                        Debug.Log(response2.Code);
                });

            }
            else
                Debug.Log("failed; " + response.Message);
        });
    }
}
