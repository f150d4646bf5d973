/*
 * Plays the clip already set on the assigned VideoPlayer as soon as the object starts, sending its
 * sound to the given AudioSource and marking seenVideo in PlayerPrefs. Update waits for
 * preparation, shows the texture and starts playback once. When playback has stopped, it
 * deactivates the whole object.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using Backtory;

public class localVideo : MonoBehaviour
{

    public RawImage image;
    public AudioSource audioSource;

    private bool isPlaying;
    public UnityEngine.Video.VideoClip videoToPlay;

    public UnityEngine.Video.VideoPlayer videoPlayer;
    public UnityEngine.Video.VideoSource videoSource;

    public GameObject prizePage;
    private bool done;
    private bool canCheck;
    void Start () 
    {
        PlayerPrefs.SetInt("seenVideo",1);
        StartCoroutine(playVideo());
    }
	
	public void Play()
    {
        // isPlaying is set on the first run and never cleared here, so once playback has begun
        // Play does nothing.
        if (!isPlaying)
        {
            StartCoroutine(playVideo());
        }
    }
    public void Stop()
    {
        // Stopping makes isPlaying false, so the next Update check hides the object.
        videoPlayer.Stop();
        PlayerPrefs.SetInt("seenVideo",1);
    }
    public void Resume()
    {
        videoPlayer.Play();
    }

    IEnumerator playVideo()
    {
        isPlaying = true;


        videoPlayer.playOnAwake = false;
        audioSource.playOnAwake = false;
        audioSource.Pause();

        videoPlayer.source = UnityEngine.Video.VideoSource.VideoClip;
        videoPlayer.audioOutputMode = UnityEngine.Video.VideoAudioOutputMode.AudioSource;

        videoPlayer.EnableAudioTrack(0, true);
        videoPlayer.SetTargetAudioSource(0, audioSource);

        Debug.Log(videoPlayer.isPrepared);
        videoPlayer.Prepare();
        Debug.Log(videoPlayer.isPrepared);

        Debug.Log("Preparing Video");

        canCheck = true;
        yield return new WaitForEndOfFrame();

    }

    void Update()
    {
        if (canCheck)
        {
            if (videoPlayer.isPrepared && done == false)
            {
                done = true;
                image.texture = videoPlayer.texture;
                videoPlayer.Play();
                audioSource.Play();
            }
            // Once playback has started, isPlaying turning false, whether the clip ended or Stop
            // was called, closes the video by deactivating this object.
            if (videoPlayer.isPlaying == false && done == true)
            {
                Debug.Log(videoPlayer.isPlaying);
                gameObject.SetActive(false);
            }
        }

    }
}
