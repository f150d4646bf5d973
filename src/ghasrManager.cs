/*
 * Runs a hub scene where the player picks one of six mini-games and pays coins to play each. Start
 * reads PlayerPrefs to choose which popups to show and restores the character and camera x from a
 * static that survives scene loads. It also rebuilds each game's lock state. StartGame counts
 * plays and, at maxPlayTimes, stores a time stamp; a later Start compares that stamp with the
 * clock and either runs a countdown coroutine or clears the lock. The balance lives only in the
 * "coins" preference, which every buy, sell and reward method edits and copies into coinText.
 */
using GameAnalyticsSDK;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Backtory.Core.Public;

public class ghasrManager : MonoBehaviour
{
    /// <summary>
    /// Plays allowed per game before its lock appears; StartGame writes the time stamp when the
    /// count equals exactly this value.
    /// </summary>
    public int maxPlayTimes;
    /// <summary>
    /// Lock length in seconds, compared with the difference of two ConvertDateTimeToSeconds
    /// results.
    /// </summary>
    public int requiredTime;
    public Transform charTransform;
    public Text coinText;
    public Text lifeText;
    /// <summary>
    /// Static, so it survives scene reloads; zero means unset, and Start replaces it with 15.
    /// </summary>
    public static float lastCharX ;

    //power section
    public GameObject[] PowerButtons;

    /// <summary>
    /// Read by StartGame and BuyGame but never assigned in this class, so both must be set before
    /// those methods run; gameLevelId indexes the playedTime, lastPlayed and unlockGame keys,
    /// mainLocks and dbId.
    /// </summary>
    public static string gameLevelName;
    public static int gameLevelId;
    /// <summary>
    /// Index cleared by UnlockGameWithVideo; not assigned in this class.
    /// </summary>
    public static int currentLockedId;

    /// <summary>
    /// locks[i] are play-count locks whose parent holds the BoxCollider that is re-enabled when the
    /// lock clears; mainLocks are purchase locks hidden by the unlockGame keys.
    /// </summary>
    public GameObject[] locks;
    public GameObject[] mainLocks;
    public TextMesh[] lockTimeerTexts;

    /// <summary>
    /// Seconds left on each game's lock; each TimerN counts down only its own field.
    /// </summary>
    private int remainigSec0, remainigSec1, remainigSec2, remainigSec3, remainigSec4, remainigSec5;

    /// <summary>
    /// Row ids in the Backtory "games" table, indexed by gameLevelId.
    /// </summary>
    public string[] dbId;

    public myBacktory backtoryManager;

    public GameObject noCoinUI;
    public GameObject descUI;
    public GameObject registerUI;
    public GameObject rateUI;
    public GameObject specialOfferUI;
    public GameObject specialOfferButton;

    /// <summary>
    /// Static flags last only for the running session, unlike PlayerPrefs, so each popup shows at
    /// most once per launch even though Start runs on every entry to the scene.
    /// </summary>
    public static bool wonGame;
    public static bool seenRegPopup;
    public static bool seenRatePopup;
    public static bool seenSpecialOffer;
    public static bool isNotFirstEnter;

    //native addUI
    public GameObject addUI;
    public Text title, desc, button;
    public Image image;


    void Start()
    {
        // After a win the win count grows. From the third win on, while no specialOffer key
        // exists, the offer popup opens once per launch and its button shows; for example, a count
        // of 2 becomes 3, which passes the > 2 test.
        if (wonGame)
        {
            PlayerPrefs.SetInt("winCount", PlayerPrefs.GetInt("winCount") + 1);

            if (PlayerPrefs.GetInt("winCount") > 2 && !PlayerPrefs.HasKey("specialOffer"))
            {

                if (!seenSpecialOffer)
                {
                    specialOfferUI.SetActive(true);
                }
                seenSpecialOffer = true;

                specialOfferButton.SetActive(true);
            }
        }

        // Repeats the button check without needing a win, so the offer button also appears on
        // ordinary visits.
        if (PlayerPrefs.GetInt("winCount") > 2 && !PlayerPrefs.HasKey("specialOffer"))
        {
            specialOfferButton.SetActive(true);
        }

        if (PlayerPrefs.GetInt("registered") != 1 && wonGame && !seenRegPopup)
        {
            seenRegPopup = true;

            registerUI.SetActive(true);

            GameAnalytics.NewDesignEvent("Register:Start");
        }

        // Needs more than three sessions, a win, no prompt yet this launch, and no rate key, which
        // Ratecafe sets.
        if (PlayerPrefs.GetInt("session") > 3 && wonGame && !seenRatePopup && !PlayerPrefs.HasKey("rate"))
        {
            seenRatePopup = true;

            rateUI.SetActive(true);
        }

        // Cleared only after every popup check has read it, so a plain return to this scene shows
        // none of them.
        wonGame = false;

        // Games 1 and 2 are marked unlocked on every start; only 0, 3, 4 and 5 are checked for
        // purchase locks.
        PlayerPrefs.SetInt("unlockGame1", 1);
        PlayerPrefs.SetInt("unlockGame2", 1);

        if (PlayerPrefs.GetInt("unlockGame0") == 1)
        {
            mainLocks[0].SetActive(false);
        }

        if (PlayerPrefs.GetInt("unlockGame3") == 1)
        {
            mainLocks[3].SetActive(false);
        }

        if (PlayerPrefs.GetInt("unlockGame4") == 1)
        {
            mainLocks[4].SetActive(false);
        }

        if (PlayerPrefs.GetInt("unlockGame5") == 1)
        {
            mainLocks[5].SetActive(false);
        }

        RefreshCoinUI();

        // Zero stands for no saved position, so the first visit places the character and camera at
        // x = 15.
        if (lastCharX == 0)
        {
            lastCharX = 15;
        }

        // Only x is restored; y and z keep their scene values, and the camera moves to the same x.
        charTransform.position = new Vector3(lastCharX, charTransform.position.y, charTransform.position.z);
        Camera.main.transform.position = new Vector3(lastCharX, Camera.main.transform.position.y, Camera.main.transform.position.z);

        // A game whose play count has reached maxPlayTimes is locked. If requiredTime seconds have
        // passed since its lastPlayed stamp, the lock clears at once; otherwise it gets a
        // countdown.
        for (int i = 0; i < locks.Length; i++)
        {
            if (PlayerPrefs.GetInt("playedTime" + i) >= maxPlayTimes)
            {
                locks[i].SetActive(true);
                if (i == 0)
                {
                    // lastPlayed0 holds, as text, the seconds value StartGame wrote when the count
                    // reached maxPlayTimes.
                    double lastTime = double.Parse(PlayerPrefs.GetString("lastPlayed0"));

                    if (ConvertDateTimeToSeconds(System.DateTime.Now) - lastTime < requiredTime)
                    {
                        Debug.Log("is lock " + lastTime);
                        // For example, with requiredTime 3600 and a stamp 1000 seconds old, 2600
                        // seconds are left for Timer0 to count down.
                        remainigSec0 = requiredTime - System.Convert.ToInt32(ConvertDateTimeToSeconds(System.DateTime.Now) - lastTime);
                        StartCoroutine(Timer0());
                    }
                    else //timer finished
                    {
                        // Resetting the count to zero stops the lock returning on the next Start;
                        // re-enabling the parent collider lets the game be chosen again.
                        PlayerPrefs.SetInt("playedTime0", 0);
                        locks[0].SetActive(false);
                        locks[0].transform.parent.GetComponent<BoxCollider>().enabled = true;
                    }
                }
                else if (i == 1)
                {
                    // Same steps as index 0, using lastPlayed1, remainigSec1 and Timer1; the
                    // branches for 2 to 5 repeat the pattern with their own index.
                    double lastTime = double.Parse(PlayerPrefs.GetString("lastPlayed1"));

                    if (ConvertDateTimeToSeconds(System.DateTime.Now) - lastTime < requiredTime)
                    {
                        Debug.Log("is lock " + lastTime);
                        remainigSec1 = requiredTime - System.Convert.ToInt32(ConvertDateTimeToSeconds(System.DateTime.Now) - lastTime);
                        StartCoroutine(Timer1());
                    }
                    else //timer finished
                    {
                        PlayerPrefs.SetInt("playedTime1", 0);
                        locks[1].SetActive(false);
                        locks[1].transform.parent.GetComponent<BoxCollider>().enabled = true;
                    }
                }
                else if (i == 2)
                {
                    double lastTime = double.Parse(PlayerPrefs.GetString("lastPlayed2"));

                    if (ConvertDateTimeToSeconds(System.DateTime.Now) - lastTime < requiredTime)
                    {
                        Debug.Log("is lock " + lastTime);
                        remainigSec2 = requiredTime - System.Convert.ToInt32(ConvertDateTimeToSeconds(System.DateTime.Now) - lastTime);
                        StartCoroutine(Timer2());
                    }
                    else //timer finished
                    {
                        PlayerPrefs.SetInt("playedTime2", 0);
                        locks[2].SetActive(false);
                        locks[2].transform.parent.GetComponent<BoxCollider>().enabled = true;
                    }
                }
                else if (i == 3)
                {
                    double lastTime = double.Parse(PlayerPrefs.GetString("lastPlayed3"));

                    if (ConvertDateTimeToSeconds(System.DateTime.Now) - lastTime < requiredTime)
                    {
                        Debug.Log("is lock " + lastTime);
                        remainigSec3 = requiredTime - System.Convert.ToInt32(ConvertDateTimeToSeconds(System.DateTime.Now) - lastTime);
                        StartCoroutine(Timer3());
                    }
                    else //timer finished
                    {
                        PlayerPrefs.SetInt("playedTime3", 0);
                        locks[3].SetActive(false);
                        locks[3].transform.parent.GetComponent<BoxCollider>().enabled = true;
                    }
                }
                else if (i == 4)
                {
                    double lastTime = double.Parse(PlayerPrefs.GetString("lastPlayed4"));

                    if (ConvertDateTimeToSeconds(System.DateTime.Now) - lastTime < requiredTime)
                    {
                        Debug.Log("is lock " + lastTime);
                        remainigSec4 = requiredTime - System.Convert.ToInt32(ConvertDateTimeToSeconds(System.DateTime.Now) - lastTime);
                        StartCoroutine(Timer4());
                    }
                    else //timer finished
                    {
                        PlayerPrefs.SetInt("playedTime4", 0);
                        locks[4].SetActive(false);
                        locks[4].transform.parent.GetComponent<BoxCollider>().enabled = true;
                    }
                }
                else if (i == 5)
                {
                    double lastTime = double.Parse(PlayerPrefs.GetString("lastPlayed5"));

                    if (ConvertDateTimeToSeconds(System.DateTime.Now) - lastTime < requiredTime)
                    {
                        Debug.Log("is lock " + lastTime);
                        remainigSec5 = requiredTime - System.Convert.ToInt32(ConvertDateTimeToSeconds(System.DateTime.Now) - lastTime);
                        StartCoroutine(Timer5());
                    }
                    else //timer finished
                    {
                        PlayerPrefs.SetInt("playedTime5", 0);
                        locks[5].SetActive(false);
                        locks[5].transform.parent.GetComponent<BoxCollider>().enabled = true;
                    }
                }
            }
        }

        // Shows the intro panel only while descShown is below 1, that is, on the very first visit;
        // the counter then rises, so the panel never shows again.
        if (PlayerPrefs.GetInt("descShown") < 1)
        {
            descUI.SetActive(true);
            PlayerPrefs.SetInt("descShown", PlayerPrefs.GetInt("descShown") + 1);

            GameAnalytics.NewDesignEvent("openScreen:castle");
            GameAnalytics.NewDesignEvent("NewStart:Step_09");
        }
        // isNotFirstEnter starts false and is set just below, so a native banner is requested on
        // every entry except the first of each launch.
        if (isNotFirstEnter)
        {
            FindObjectOfType<myTapsell>().RequestNativeBannerAdGhasr();
        }
        isNotFirstEnter = true;
        GameAnalytics.NewDesignEvent("NewStart:Step_08");
    }

    /// <summary>
    /// Hides the Canvas, then asks LoadingObject by message to load M_Map; GameObject.Find returns
    /// only active objects, so both must be active when this runs.
    /// </summary>
    public void ExitDoor()
    {
        GameObject.Find("Canvas").SetActive(false);
        GameObject.Find("LoadingObject").SendMessage("LoadNextLevelWithName", "M_Map");
    }


    /// <summary>
    /// Hides every power button, then shows the one at id, so exactly one stays visible; id must
    /// lie inside the array.
    /// </summary>
    void SetPowerButton(int id)
    {
        for (int i = 0; i < PowerButtons.Length; i++)
        {
            PowerButtons[i].SetActive(false);
        }
        PowerButtons[id].SetActive(true);
    }

    /// <summary>
    /// Deducts price only when the balance covers it; otherwise nothing changes and no message
    /// shows.
    /// </summary>
    public void BuyPower(int price)
    {
        if (PlayerPrefs.GetInt("coins") >= price)
        {
            PlayerPrefs.SetInt("coins", PlayerPrefs.GetInt("coins") - price);
            coinText.text = "" + PlayerPrefs.GetInt("coins");
        }
    }


    /// <summary>
    /// Adds price back with no upper limit checked.
    /// </summary>
    public void SellPower(int price)
    {
        PlayerPrefs.SetInt("coins", PlayerPrefs.GetInt("coins") + price);
        coinText.text = "" + PlayerPrefs.GetInt("coins");
    }

    /// <summary>
    /// Each play costs 50 coins. The play counter for gameLevelId rises, and when it equals
    /// maxPlayTimes the current seconds are stored as text for Start to compare later; with
    /// maxPlayTimes 3, the third play writes the stamp.
    /// </summary>
    public void StartGame()
    {
        if (PlayerPrefs.GetInt("coins") >= 50)
        {
            PlayerPrefs.SetInt("coins", PlayerPrefs.GetInt("coins") - 50);

            PlayerPrefs.SetInt("playedTime" + gameLevelId, PlayerPrefs.GetInt("playedTime" + gameLevelId) + 1);

            if (PlayerPrefs.GetInt("playedTime" + gameLevelId) == maxPlayTimes)
            {
                PlayerPrefs.SetString("lastPlayed" + gameLevelId, "" + ConvertDateTimeToSeconds(System.DateTime.Now));
            }

            GameObject.Find("Canvas").SetActive(false);

            GameObject.Find("LoadingObject").SendMessage("LoadNextLevelWithName", gameLevelName);

            // Logs the 50 coins as spent on starting a game.
            GameAnalytics.NewResourceEvent(GAResourceFlowType.Sink, "coin", 50, "game", "start");
        }
        else
        {
            noCoinUI.SetActive(true);
        }
    }

    /// <summary>
    /// Returns whole seconds: the day count since DateTime.MinValue times 86400, plus the hours,
    /// minutes and seconds of the time, with fractions of a second dropped. For example, one day
    /// after MinValue at 01:00:30 gives 86400 + 3600 + 30 = 90030. Only differences of two results
    /// are used.
    /// </summary>
    public double ConvertDateTimeToSeconds(System.DateTime dateTimeToConvert)
    {
        // Counted in UTC from 1 January of year 1, so daylight saving and leap days keep the count right.
        dateTimeToConvert = dateTimeToConvert.ToUniversalTime();
        int secondsInMinute = 60;
        int secondsInHour = 60 * secondsInMinute;
        int secondsInDay = 24 * secondsInHour;
        double totalSecs = (dateTimeToConvert.Date - System.DateTime.MinValue).TotalDays * secondsInDay + dateTimeToConvert.Hour * secondsInHour + dateTimeToConvert.Minute * secondsInMinute + dateTimeToConvert.Second;
        return totalSecs;
    }

    /// <summary>
    /// Counts remainigSec0 down by one each second, starting a new copy of itself after each tick
    /// instead of looping. The decrement comes before the display and check; a value of 3725 after
    /// the decrement shows 1 : 2 : 5. At zero it resets the play count, hides the lock and
    /// re-enables the parent collider, as the finished branch in Start does.
    /// </summary>
    System.Collections.IEnumerator Timer0()
    {
        yield return new WaitForSeconds(1);

        remainigSec0--;

        int remainingHours = remainigSec0 / 3600;
        int remainingMins = (remainigSec0 % 3600) / 60;
        int remainingSecs = remainigSec0 % 60;

        lockTimeerTexts[0].text = "" + remainingHours + " : " + remainingMins + " : " + remainingSecs;

        if (remainigSec0 > 0)
        {
            StartCoroutine(Timer0());
        }
        else
        {
            PlayerPrefs.SetInt("playedTime0", 0);
            locks[0].SetActive(false);
            locks[0].transform.parent.GetComponent<BoxCollider>().enabled = true;
        }
    }

    /// <summary>
    /// Same as Timer0, but for remainigSec1, lockTimeerTexts[1] and locks[1]; Timer2 to Timer5
    /// repeat it for their own index.
    /// </summary>
    System.Collections.IEnumerator Timer1()
    {
        yield return new WaitForSeconds(1);

        remainigSec1--;

        int remainingHours = remainigSec1 / 3600;
        int remainingMins = (remainigSec1 % 3600) / 60;
        int remainingSecs = remainigSec1 % 60;

        lockTimeerTexts[1].text = "" + remainingHours + " : " + remainingMins + " : " + remainingSecs;

        if (remainigSec1 > 0)
        {
            StartCoroutine(Timer1());
        }
        else
        {
            PlayerPrefs.SetInt("playedTime1", 0);
            locks[1].SetActive(false);
            locks[1].transform.parent.GetComponent<BoxCollider>().enabled = true;
        }
    }

    System.Collections.IEnumerator Timer2()
    {
        yield return new WaitForSeconds(1);

        remainigSec2--;

        int remainingHours = remainigSec2 / 3600;
        int remainingMins = (remainigSec2 % 3600) / 60;
        int remainingSecs = remainigSec2 % 60;

        lockTimeerTexts[2].text = "" + remainingHours + " : " + remainingMins + " : " + remainingSecs;

        if (remainigSec2 > 0)
        {
            StartCoroutine(Timer2());
        }
        else
        {
            PlayerPrefs.SetInt("playedTime2", 0);
            locks[2].SetActive(false);
            locks[2].transform.parent.GetComponent<BoxCollider>().enabled = true;
        }
    }

    System.Collections.IEnumerator Timer3()
    {
        yield return new WaitForSeconds(1);

        remainigSec3--;

        int remainingHours = remainigSec3 / 3600;
        int remainingMins = (remainigSec3 % 3600) / 60;
        int remainingSecs = remainigSec3 % 60;

        lockTimeerTexts[3].text = "" + remainingHours + " : " + remainingMins + " : " + remainingSecs;

        if (remainigSec3 > 0)
        {
            StartCoroutine(Timer3());
        }
        else
        {
            PlayerPrefs.SetInt("playedTime3", 0);
            locks[3].SetActive(false);
            locks[3].transform.parent.GetComponent<BoxCollider>().enabled = true;
        }
    }

    System.Collections.IEnumerator Timer4()
    {
        yield return new WaitForSeconds(1);

        remainigSec4--;

        int remainingHours = remainigSec4 / 3600;
        int remainingMins = (remainigSec4 % 3600) / 60;
        int remainingSecs = remainigSec4 % 60;

        lockTimeerTexts[4].text = "" + remainingHours + " : " + remainingMins + " : " + remainingSecs;

        if (remainigSec4 > 0)
        {
            StartCoroutine(Timer4());
        }
        else
        {
            PlayerPrefs.SetInt("playedTime4", 0);
            locks[4].SetActive(false);
            locks[4].transform.parent.GetComponent<BoxCollider>().enabled = true;
        }
    }

    System.Collections.IEnumerator Timer5()
    {
        yield return new WaitForSeconds(1);

        remainigSec5--;

        int remainingHours = remainigSec5 / 3600;
        int remainingMins = (remainigSec5 % 3600) / 60;
        int remainingSecs = remainigSec5 % 60;

        lockTimeerTexts[5].text = "" + remainingHours + " : " + remainingMins + " : " + remainingSecs;

        if (remainigSec5 > 0)
        {
            StartCoroutine(Timer5());
        }
        else
        {
            PlayerPrefs.SetInt("playedTime5", 0);
            locks[5].SetActive(false);
            locks[5].transform.parent.GetComponent<BoxCollider>().enabled = true;
        }
    }

    /// <summary>
    /// c may be negative; no lower bound is checked before the new balance is stored and shown.
    /// </summary>
    public void GetCoin(int c)
    {
        PlayerPrefs.SetInt("coins", PlayerPrefs.GetInt("coins") + c);

        coinText.text = "" + PlayerPrefs.GetInt("coins");
    }

    public void RefreshCoinUI()
    {
        coinText.text = "" + PlayerPrefs.GetInt("coins");
    }


    /// <summary>
    /// Shows the given value without reading or writing the stored balance.
    /// </summary>
    void GetYourCoin(int currentCoins)
    {
        coinText.text = "" + currentCoins;
    }

    public void SaveCoins()
    {
    }

    /// <summary>
    /// Clears every other myTapsell purpose flag and sets only isVideoForCoin, so exactly one
    /// purpose is marked when the video is shown.
    /// </summary>
    public void PlayAddVideo()
    {
        myTapsell.isVideoUnlockChah = false;
        myTapsell.isVideoUnlockGhar = false;
        myTapsell.isVideoForSpin = false;
        myTapsell.isVideoForUnlockGame = false;
        myTapsell.isVideoForCoin = true;
        myTapsell.isVideoForDouble = false;

        FindObjectOfType<myTapsell>().ShowVideo("YOUR_TAPSELL_ZONE_ID");
    }


    /// <summary>
    /// Clears the lock at currentLockedId the same way a finished timer does.
    /// </summary>
    public void UnlockGameWithVideo()
    {
        PlayerPrefs.SetInt("playedTime" + currentLockedId, 0);
        locks[currentLockedId].SetActive(false);
        locks[currentLockedId].transform.parent.GetComponent<BoxCollider>().enabled = true;
    }

    /// <summary>
    /// Games 0 and 5 cost 1000 coins, and games 3 and 4 cost 2000. A purchase stores unlockGame for
    /// that id, which Start reads on later visits to hide the matching mainLocks entry.
    /// </summary>
    public void BuyGame()
    {
        int price = 0;
        if (gameLevelId == 0 || gameLevelId == 5)
        {
            price = 1000;
        }
        else if (gameLevelId == 4 || gameLevelId == 3)
        {
            price = 2000;
        }

        if (PlayerPrefs.GetInt("coins") >= price)
        {
            PlayerPrefs.SetInt("unlockGame" + gameLevelId, 1);
            mainLocks[gameLevelId].SetActive(false);

            PlayerPrefs.SetInt("coins", PlayerPrefs.GetInt("coins") - price);

            coinText.text = "" + PlayerPrefs.GetInt("coins");

            GameAnalytics.NewResourceEvent(GAResourceFlowType.Sink, "coin", price, "unlock", "game" + gameLevelId);
        }
        else
        {
            noCoinUI.SetActive(true);
        }
    }

    /// <summary>
    /// Fetches the current game's row from the "games" table by dbId. It adds one to count, and one
    /// to each cpN whose power flag on myBacktory is set, then saves the row. Both steps run in the
    /// background and only log their outcome.
    /// </summary>
    void SavePlayData()
    {
        var query = new BacktoryQuery("games");

        //fetch
        query.GetInBackground(dbId[gameLevelId], response =>
        {
            if (response.Successful)
            {
                var gameRow = response.Body;

                // Fields come back as objects, so each is turned to text and parsed before the
                // increment.
                gameRow["count"] = int.Parse(gameRow["count"].ToString()) + 1;

                if (myBacktory.power1Active)
                {
                    gameRow["cp1"] = int.Parse(gameRow["cp1"].ToString()) + 1;
                }
                if (myBacktory.power2Active)
                {
                    gameRow["cp2"] = int.Parse(gameRow["cp2"].ToString()) + 1;
                }
                if (myBacktory.power3Active)
                {
                    gameRow["cp3"] = int.Parse(gameRow["cp3"].ToString()) + 1;
                }

                gameRow.SaveInBackground(response2 =>
                {
                    if (response2.Successful)
                    {
                        Debug.Log(response2.Successful);
                    }
                    else
                    {
                        Debug.Log(response2.Code);
                    }
                });
            }
            else
            {
                Debug.Log("failed; " + response.Message);
            }
        });
    }

    /// <summary>
    /// Sets the rate key first, so the prompt in Start never returns even if the store cannot be
    /// opened. It then builds an Android intent for a store details page and starts it from Unity's
    /// current activity.
    /// </summary>
    public void Ratecafe()
    {
        PlayerPrefs.SetInt("rate", 1);
        AndroidJavaObject intent = new AndroidJavaObject("android.content.Intent");
        AndroidJavaClass uriClass = new AndroidJavaClass("android.net.Uri");
        AndroidJavaClass intentClass = new AndroidJavaClass("android.content.Intent");

        intent.Call<AndroidJavaObject>("setAction", intentClass.GetStatic<string>("ACTION_EDIT"));
        intent.Call<AndroidJavaObject>("setData", uriClass.CallStatic<AndroidJavaObject>("parse", "bazaar://details?id=com.GARNEFEN.DirinShahh"));
        intent.Call<AndroidJavaObject>("setPackage", "com.farsitel.bazaar");

        AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity");
        jo.Call("startActivity", intent);
    }

    //NativeAdd Manager

    public void ShowNativeAdd(string titleText,string descText,string actionText,Texture2D banner)
    {
        // Fills the ad panel with the given texts, builds a sprite covering the whole banner
        // texture with its pivot at the bottom-left corner, then shows the panel.
        title.text = titleText;
        desc.text = descText;
        button.text = actionText;
        image.sprite = Sprite.Create(banner, new Rect(0, 0, banner.width, banner.height), Vector2.zero);

        addUI.SetActive(true);
    }
    public void BannerClick()
    {
        // Passes the click on to the static myTapsell.nativeAd.
        myTapsell.nativeAd.clicked();
    }


}
