/*
 * Streams a video from clipUrl into a RawImage. The first Play adds a VideoPlayer, routes its
 * audio to this object's AudioSource and starts asynchronous preparation. Update then polls until
 * preparation finishes, shows the texture and plays once. Play also stops the AudioSource on the
 * object named "music", and Close restarts it. TryGiveCoin pays a daily prize, storing the time of
 * the last payment in PlayerPrefs as seconds from ConvertDateTimeToSeconds.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using Backtory;

public class StreamVideo : MonoBehaviour {


    public RawImage image;
    public string clipUrl;
    AudioSource audioSource;
    UnityEngine.Video.VideoPlayer videoPlayer;
    UnityEngine.Video.VideoSource videoSource;

    private bool isPlaying;

    public GameObject prizePage;
    private bool done;
    private bool canCheck;
    void Start () 
    {
      
    }
	
	public void Play()
    {
        // Only the first call builds and prepares the player; any later call just resumes it.
        if (!isPlaying)
        {
            StartCoroutine(playVideo());
        }
        else
        {
            Resume();
        }

        GameObject.Find("music").GetComponent<AudioSource>().Stop();
    }
    public void Stop()
    {
        videoPlayer.Pause();
    }
    public void Resume()
    {
        videoPlayer.Play();
    }

    IEnumerator playVideo()
    {
        isPlaying = true;
        // The VideoPlayer is created here, so Stop and Resume need Play to have run first.
        videoPlayer = gameObject.AddComponent<UnityEngine.Video.VideoPlayer>();
        audioSource = GetComponent<AudioSource>();

        videoPlayer.playOnAwake = false;
        audioSource.playOnAwake = false;
        audioSource.Pause();

        videoPlayer.source = UnityEngine.Video.VideoSource.Url;
        videoPlayer.url = clipUrl;
        videoPlayer.audioOutputMode = UnityEngine.Video.VideoAudioOutputMode.AudioSource;

        videoPlayer.EnableAudioTrack(0, true);
        videoPlayer.SetTargetAudioSource(0, audioSource);

        Debug.Log(videoPlayer.isPrepared);
        videoPlayer.Prepare();
        Debug.Log(videoPlayer.isPrepared);

        Debug.Log("Preparing Video");

        // Prepare does not finish at once, so canCheck hands the wait over to Update.
        canCheck = true;
        yield return new WaitForEndOfFrame();

    }

    void Update()
    {
        if (canCheck)
        {
            // done makes the texture setup and start happen once; after that Update only logs the
            // playing state.
            if (videoPlayer.isPrepared && done == false)
            {
                done = true;
                image.texture = videoPlayer.texture;
                videoPlayer.Play();
                audioSource.Play();
            }
            if(done)
            Debug.Log(videoPlayer.isPlaying);
        }
    }

    public void Close()
    {
        GameObject.Find("music").GetComponent<AudioSource>().Play();
    }

    void TryGiveCoin()
    {
            
        // GetString returns an empty string for a missing key, so an empty value means no prize
        // was ever given.
        if(PlayerPrefs.GetString("lastClipPrize") != string.Empty) // already got prize 
        {
            double lastclip = double.Parse(PlayerPrefs.GetString("lastClipPrize"));

            // 86400 is the number of seconds in a day, so a new prize needs more than a full day
            // since the stored time.
            if(ConvertDateTimeToSeconds(System.DateTime.Now) - lastclip > 86400)
            {
                PlayerPrefs.SetString("lastClipPrize", string.Empty + ConvertDateTimeToSeconds(System.DateTime.Now));
                FindObjectOfType<myBacktory>().CallEndGame(10,0);
                FindObjectOfType<mapManager>().RefreshCoinUI();
                prizePage.SetActive(true);
            }
        }
        else // havent got prize 
        {
                PlayerPrefs.SetString("lastClipPrize", string.Empty + ConvertDateTimeToSeconds(System.DateTime.Now));
                FindObjectOfType<myBacktory>().CallEndGame(10,0);
                FindObjectOfType<mapManager>().RefreshCoinUI();
                prizePage.SetActive(true);
        }

    }

    /// <summary>
    /// The result counts the seconds since 1 January of year 1, in UTC.
    /// It is only meaningful for subtracting two values.
    /// </summary>
    public double ConvertDateTimeToSeconds(System.DateTime dateTimeToConvert)
    {
        // Counted in UTC from 1 January of year 1, so daylight saving and leap days keep the count right.
        dateTimeToConvert = dateTimeToConvert.ToUniversalTime();
        int secondsInMinute = 60;
        int secondsInHour = 60 * secondsInMinute;
        int secondsInDay = 24 * secondsInHour;
 
        // Whole days since the start are turned into seconds and the time of day is added,
        // dropping fractions of a second; 1 day, 1 hour and 30 seconds gives 86400 + 3600 + 30 =
        // 90030.
        double totalSeconds = ((dateTimeToConvert.Date - System.DateTime.MinValue).TotalDays * secondsInDay) + (dateTimeToConvert.Hour * secondsInHour) + (dateTimeToConvert.Minute * secondsInMinute) + (dateTimeToConvert.Second);
 
        return totalSeconds;
    }



}
