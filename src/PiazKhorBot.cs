using System.Collections;
using UnityEngine;

/// <summary>
/// Represents the computer eater, which ticks every 0.15 s and eats only while the game has started
/// and the king is neither facing right nor idle. The king punishes it through ps, which becomes
/// isEating only via eat(); the loop only resets ps to idle.
/// </summary>
public class PiazKhorBot : MonoBehaviour
{
    public enum playerState
    {
        idle,
        isEating
    }

    private bool EAT;
    public PiazKhoriController piazKhoriController;
    public playerState ps;
    private WaitForSeconds wfs = new WaitForSeconds(0.15f);
    private AudioSource _audio;
    [SerializeField] private AudioClip[] audios;

    // Start is called before the first frame update
    void Start()
    {
        piazKhoriController = FindObjectOfType<PiazKhoriController>();
        EAT = false;
        StartCoroutine(click());
        _audio = GetComponent<AudioSource>();
    }

    public void Play()
    {
        _audio.clip = audios[UnityEngine.Random.Range(0, 2)];
        _audio.Play();
    }


    // Update is called once per frame
    void Update()
    {
    }

    IEnumerator click()
    {
        while (true)
        {
            // Facing right means the king watches the bot, so the bot stops at once.
            if (piazKhoriController.kingStatus() == King.KingTurn.isTurningRight)
            {
                EAT = false;
                ps = playerState.idle;
            }
            else if (piazKhoriController.kingStatus() == King.KingTurn.idle)
            {
                EAT = false;
                ps = playerState.idle;
            }
            else if (piazKhoriController.StartGame)
            {
                EAT = true;
                // Each eating tick adds a bot point directly; SpawnPiaz only plays the bot's eat
                // animation.
                piazKhoriController.ScoreUp(false);
            }

            // EAT keeps its previous value when no branch above matches, for example when the king
            // faces left before StartGame is set.
            if (EAT)
            {
                piazKhoriController.SpawnPiaz(false);
            }

            // A 0.15 s tick gives about six or seven bot points per second while eating.
            yield return wfs;
        }
    }

    public void eat()
    {
        ps = playerState.isEating;
        if (!_audio.isPlaying)
        {
            // Clip 3 or 4, started only when nothing is already playing.
            _audio.clip = audios[UnityEngine.Random.Range(3,5)];
            _audio.Play();
        }
    }

    public void idle()
    {
        ps = playerState.idle;
    }

    public void PlayEatAnimation()
    {
    }

    public void Stop()
    {
        StopAllCoroutines();
    }

    public void StopAudio()
    {
        _audio.Stop();
    }

    public void HitSound()
    {
        _audio.clip = audios[2];
        _audio.loop = false;
        _audio.Play();
    }
}
