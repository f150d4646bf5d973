using UnityEngine;

/// <summary>
/// A player of the pose match: plays its sad, happy, win and lose sounds.
/// </summary>
public class AroosiPlayer : MonoBehaviour
{
    public AudioClip sadClip;
    public AudioClip happyClip;
    public AudioClip winClip;
    public AudioClip loseClip;

    public void playSadSound()
    {
        GetComponent<AudioSource>().PlayOneShot(sadClip);
    }

    public void playHappySound()
    {
        GetComponent<AudioSource>().PlayOneShot(happyClip);
    }

    public void playWinSound()
    {
        GetComponent<AudioSource>().PlayOneShot(winClip);
    }

    public void playLoseSound()
    {
        GetComponent<AudioSource>().PlayOneShot(loseClip);
    }
}
