using UnityEngine;

/// <summary>
/// The judge "Wey" in the pose match: plays his hit sound on each judged pick.
/// </summary>
public class Wey_Controller : MonoBehaviour
{
    public AudioClip hitClip;

    public void playSound()
    {
        GetComponent<AudioSource>().PlayOneShot(hitClip);
    }
}
