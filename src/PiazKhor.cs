using UnityEngine;

/// <summary>
/// Represents the human eater, whose ps field the king reads through the controller to decide
/// whether to punish. canClick gates the eat animations and is cleared by the king's hit and by the
/// blind item.
/// </summary>
public class PiazKhor : MonoBehaviour
{
    public enum playerState
    {
        idle,
        isEating
    }

    public PiazKhoriController piazKhoriController;
    public playerState ps;
    private AudioSource _audio;
    [SerializeField] private AudioClip[] audios;
    public bool canClick = false;

    // Start is called before the first frame update
    void Start()
    {
        piazKhoriController = FindObjectOfType<PiazKhoriController>();
        _audio = GetComponent<AudioSource>();
    }

    public void Play()
    {
        // Integer Range(0,2) picks clip 0 or 1.
        _audio.clip = audios[UnityEngine.Random.Range(0,2)];
        _audio.Play();
    }

    // Update is called once per frame
    void Update()
    {
    }

    public void eat()
    {
        ps = playerState.isEating;
        // Leaves a running clip alone, so repeated eat calls don't restart the chewing sound;
        // Range(3,5) picks clip 3 or 4.
        if (!_audio.isPlaying)
        {
            _audio.clip = audios[UnityEngine.Random.Range(3,5)];
            _audio.Play();
        }
    }

    public void idle()
    {
        ps = playerState.idle;
    }

    #region Sounds

    public void PlayWinSound()
    {
        _audio.clip = audios[5];
        _audio.Play();
    }
    
    public void PlayLoseSound()
    {
        _audio.clip = audios[6];
        _audio.Play();
    }
    #endregion

    public void PlayEatAnimation()
    {

        if (canClick)
        {
          
            // With doubleOnion set on the controller, the "double" trigger replaces the normal
            // "eat" trigger.
            if (piazKhoriController.doubleOnion)
            {

                GetComponent<Animator>().SetTrigger("double");
            }
            else
            {
                GetComponent<Animator>().SetTrigger("eat");
            }
        }
    }

    public void Stop()
    {
        StopAllCoroutines();
    }

    public void StopAudio()
    {
        _audio.Stop();
    }

    #region Item Blind King

    public void blindKing()
    {
      piazKhoriController.BlindItem();
    }
    #endregion
    #region Item BlindItem

    public void blindItem()
    {
        GetComponent<Animator>().SetTrigger("smoke");
        // Clearing canClick stops further eat animations until something sets it again.
        canClick = false;
    }
    #endregion

    public void HitSound()
    {
        _audio.clip = audios[2];
        _audio.loop = false;
        _audio.Play();
    }
}
