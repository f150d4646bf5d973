/*
 * Runs the king, who faces either the player's side (positive x scale, isTurningLeft) or the bot's
 * side (negative x scale, isTurningRight) and punishes whichever eater he catches. changeTurn
 * fires the "turnAround" trigger every 4 or 5 seconds, and the public turn methods set kingTurn
 * from the scale sign. checkKingStatus runs every frame: it hits the watched side if that side is
 * eating, and holds waitForCheck true through the penalty so that turning pauses. Items from
 * PiazKhoriController force a turn toward the bot (ItemChangeKingTurn) or blind the king
 * (ItemBlindKing), and SoundManager sequences his voice clips.
 */
using System.Collections;
using UnityEngine;

public class King : MonoBehaviour
{
    public enum KingTurn
    {
        isTurningLeft,
        isTurningRight,
        idle
    }

    public KingTurn kingTurn;
    private bool angry;
    public PiazKhoriController piazKhoriController;
    private WaitForSeconds wfs = new WaitForSeconds(2);
    private WaitForSeconds wfs2 = new WaitForSeconds(4);
    private WaitForSeconds wfs3 = new WaitForSeconds(5);
    WaitForSeconds[] wfss;

    private WaitForEndOfFrame wfeof = new WaitForEndOfFrame();

    public GameObject leftDamage;
    public GameObject rightDamage;
    /// <summary>
    /// Indexed 0–2 for turn voices, 3 die, 4 finishing, 5 looping background, 6 wonder and 7 angry,
    /// so at least eight clips are needed.
    /// </summary>
    [SerializeField] private AudioClip[] _audios;
    private AudioSource _audio;
    private int leftAnimationHash = Animator.StringToHash("KingAnimationLeft");
    private int rightAnimationHash = Animator.StringToHash("KingAnimationRight");
    private int angryAnimHash = Animator.StringToHash("Angry");
    /// <summary>
    /// Stays true only while checkKingStatus waits out a penalty, since the flag is cleared before
    /// each frame yield; this blocks changeTurn and turnAround from flipping the king
    /// mid-punishment.
    /// </summary>
    private bool waitForCheck = false;
    private bool waitForBlindItem = false;
    /// <summary>
    /// Set when the turn item fires, so the next turnAround() call faces right instead of flipping.
    /// </summary>
    private bool changeTurnItem = false;
    public Coroutine CT;

    private void OnEnable()
    {
        _audio = GetComponent<AudioSource>();
        kingAnimator = GetComponent<Animator>();
        kingAnimator.CrossFade("idel",0);
    }

    private Animator kingAnimator;
    private Coroutine SM;
    /// <summary>
    /// Advanced before use and wrapped at 3, so successive turn voices go 1, 2, 0, 1 and so on.
    /// </summary>
    private int Sindex;

    public AudioSource Chomagh;
    void Start()
    {
        wfss = new WaitForSeconds[] { wfs, wfs2, wfs3 };
        CT = StartCoroutine(changeTurn());
        StartCoroutine(checkKingStatus());
    }
    #region other Animation finishingAnimationSound dieAnimationSound
    /// <summary>
    /// Stops every coroutine on this object, including the turn and check loops, then plays clip 4
    /// once.
    /// </summary>
    public void finishingAnimationSound()
    {
        StopCoroutine(SM);
        StopAllCoroutines();
        _audio.clip = _audios[4];
        _audio.loop = false;
        _audio.Play();
    }

    public void dieAnimationSound()
    {
        _audio.clip = _audios[3];
        _audio.loop = false;
        _audio.Play();
    }
    #endregion
    /// <summary>
    /// Plays the next turn voice after a 0.5 s delay, waits for its length plus that delay, then
    /// switches to looping clip 5.
    /// </summary>
    IEnumerator SoundManager()
    {
        _audio.loop = false;
        Sindex++;
        if (Sindex == 3)
        {
            Sindex = 0;
        }
        _audio.clip = _audios[Sindex];
        _audio.PlayDelayed(.5f);
        yield return new WaitForSeconds( _audio.clip.length +.5f);
        _audio.clip = _audios[5];
        _audio.loop = true;
        _audio.Play();
    }

    void Update()
    {
        #region changeTurn King

        // The controller raises this flag, and clearing it here makes the item act once per
        // request.
        if (piazKhoriController.changeKingTurn)
        {
            StartCoroutine(ItemChangeKingTurn());
            changeTurnItem = true;
            piazKhoriController.changeKingTurn = false;
        }

        #endregion

    }

    IEnumerator changeTurn()
    {
        while (true)
        {
            if (!waitForCheck)
            {
                if (!waitForBlindItem)
                {
                    kingAnimator.CrossFade("idle", 0);
                    kingAnimator.SetTrigger("turnAround");
                    // Integer Random.Range excludes the upper bound, so this picks index 1 or 2, a
                    // 4 or 5 second wait.
                    yield return wfss[Random.Range(1, 3)];
                    if (SM!=null)
                    {
                        StopCoroutine(SM);

                    }
                    SM = StartCoroutine(SoundManager());
                }
            }
            yield return null;
        }
    }

    IEnumerator ItemChangeKingTurn()
    {
        // Halts the regular turn loop so that only the item decides the facing until itemTime has
        // passed and CT is restarted.
        StopCoroutine(CT);
        Debug.Log("turn changed");

        // If the king already faces right, no trigger fires and he simply stays facing the bot.
        if (kingTurn != KingTurn.isTurningRight)
        {
            kingAnimator.SetTrigger("turnAround");
        }

        yield return new WaitForSeconds(piazKhoriController.itemTime);
        CT = StartCoroutine(changeTurn());
    }

    #region Blind King
    public void blindKing()
    {
        StartCoroutine(ItemBlindKing());
    }

    IEnumerator ItemBlindKing()
    {
        _audio.Stop();
        if (SM != null) StopCoroutine(SM);
        bool wondered = false;
        waitForBlindItem = true;

        // Polls each frame until the controller clears blindKing, keeping changeTurn paused
        // through waitForBlindItem.
        while (piazKhoriController.blindKing == true)
        {
            // wondered makes the wonder animation and sound fire once per blind, and only when the
            // king faces the player.
            if (piazKhoriController.blindKing && wondered == false && kingTurn == KingTurn.isTurningLeft)
            {
                waitForBlindItem = true;
                wondered = true;
                kingAnimator.SetTrigger("wonder");
                _audio.clip = _audios[6];
                _audio.loop = false;
                _audio.Play();

            }
            yield return null;
        }

        waitForBlindItem = false;
    }
    #endregion

    IEnumerator checkKingStatus()
    {
        while (true)
        {
            // Set before the checks so that a penalty yield leaves the flag raised for the whole 4
            // s wait.
            waitForCheck = true;
            if(kingTurn == KingTurn.isTurningLeft && piazKhoriController.playerStatus() == PiazKhor.playerState.isEating && ! piazKhoriController.blindKing)
            {
                // Skips the hit while the Angry state is playing, so one catch is not punished
                // again on every frame.
                if (kingAnimator.GetCurrentAnimatorStateInfo(0).shortNameHash != angryAnimHash)
                {
                    leftDamage.SetActive(true);
                    piazKhoriController.player.canClick = false;
                    piazKhoriController.player.GetComponent<Animator>().SetBool("isHit", true);
                    piazKhoriController.player.GetComponent<Animator>().CrossFade("zarbe_khordan",.0f);
                    kingAnimator.SetTrigger("angry");
                    _audio.Stop();
                    _audio.clip = _audios[7];
                    _audio.loop = false;
                    _audio.PlayDelayed(.4f);
                    piazKhoriController.player.StopAudio();
                    if (SM != null) StopCoroutine(SM);
                    // The player cannot click for these 4 seconds; clicking is restored after the
                    // wait.
                    yield return wfs2;
                    piazKhoriController.player.canClick = true;
                }
            }
            else if(kingTurn == KingTurn.isTurningRight && piazKhoriController.botStatus() == PiazKhorBot.playerState.isEating)
            {
                if (kingAnimator.GetCurrentAnimatorStateInfo(0).shortNameHash != angryAnimHash)
                {
                    Debug.Log(piazKhoriController.botStatus());
                    rightDamage.SetActive(true);
                    piazKhoriController.bot.GetComponent<Animator>().CrossFade("zarbe_khordan", .0f);
                    piazKhoriController.bot.GetComponent<Animator>().SetBool("isHit", true);
                    kingAnimator.SetTrigger("angry");
                    piazKhoriController.bot.StopAudio();
                    _audio.Stop();
                    _audio.clip = _audios[7];
                    _audio.loop = false;
                    _audio.PlayDelayed(.4f);
                    if (SM != null) StopCoroutine(SM);
                    yield return wfs2;
                }
            }
            // Runs each frame after any penalty, clearing the damage markers and the hit flags on
            // both eaters.
            waitForCheck = false;
            rightDamage.SetActive(false);
            piazKhoriController.bot.GetComponent<Animator>().SetBool("isHit", false);
            piazKhoriController.player.GetComponent<Animator>().SetBool("isHit", false);
            leftDamage.SetActive(false);
            yield return null;
        }
    }

    #region Turn States
    public void turnRight()
    {
        gameObject.transform.localScale = new Vector2(-.45f, .45f);
        kingTurn = KingTurn.isTurningRight;
    }

    public void turnLeft()
    {
        gameObject.transform.localScale = new Vector2(.45f, .45f);
        kingTurn = KingTurn.isTurningLeft;
    }

    /// <summary>
    /// Normally mirrors the x scale and sets idle until See() reads the new facing; while a penalty
    /// is running nothing changes. With the item flag set, it forces a right-facing scale of -0.45.
    /// </summary>
    public void turnAround()
    {
        if (changeTurnItem)
        {
            changeTurnItem = false;
            gameObject.transform.localScale = new Vector2(-.45f, .45f);
            kingTurn = KingTurn.isTurningRight;
        }
        else
        {
            if(!waitForCheck)
            {
                gameObject.transform.localScale = new Vector2(-1 * transform.localScale.x, .45f);
                kingTurn = KingTurn.idle;
            }
        }
    }
    #endregion

    /// <summary>
    /// Derives the facing from the sign of the x scale: positive means the player's side and
    /// negative the bot's; zero changes nothing.
    /// </summary>
    public void See()
    {
        if (transform.localScale.x > 0)
        {
            kingTurn = KingTurn.isTurningLeft;
        }
        else if (transform.localScale.x < 0)
        {
            kingTurn = KingTurn.isTurningRight;
        }
    }
    public void Stop()
    {
        StopAllCoroutines();
        StopCoroutine(CT);
    }

    /// <summary>
    /// Passes true to the controller when facing the player's side (positive x) and false when
    /// facing the bot.
    /// </summary>
    public void ScoreDown()
    {
        Chomagh.Play();
        if (transform.localScale.x > 0)
        {
         piazKhoriController.ScoreDown(true);
        }
        else if (transform.localScale.x < 0)
        {
         piazKhoriController.ScoreDown(false);
        }
    }
}
