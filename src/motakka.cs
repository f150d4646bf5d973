/*
 * Runs a timed minigame in which the player raises a progress value by tapping and must be holding
 * whenever the opponent pulls. Start picks the character model, sets Spine bone positions, hides
 * unowned power buttons and starts CountDown, which then schedules the anger loop and the speech
 * loop with Invoke. GetAngry plays an animation, and shortly after, PullRope calls EndLose unless
 * Hold has set isHolding; if the player is holding, another GetAngry is scheduled instead. ButtonL
 * pushes barEndBone.X up and Update drains it while holding. EndWin and EndLose cancel pending
 * invokes, set ended, show results and open the end menu after three seconds.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Spine.Unity;
using Spine;
using System;
using Backtory.Core.Public;
using UnityEngine.SceneManagement;
using GameAnalyticsSDK;

public class motakka : MonoBehaviour
{
	private Animator charAnim;
    private Animator girlAnim;
    private Animator motakaAnim;
    public Transform chars;
    public Transform girl;
    public Transform motaka;
    private bool isHolding;
    private bool started;
    private bool ended;
    public bool isAngry;
    public bool hasPower2X;
    public Text endText;
	public Text prizeText;
	public Text trophyText;
    public Text xpText;
    public GameObject plus;
    public Animator buttonPowerAnim1;
    public Animator buttonPowerAnim2;
    public Animator buttonPowerAnim3;
    public Animator barAnim;
    private Bone ropeEndBone;
    private Bone barEndBone;
    public SpriteRenderer avatarImage1;
    public Image avatarImageEnd;
    public Sprite[] avatarSprites;
    public Sprite[] avatarLoseSprites;
    public GameObject endMenu;
    public GameObject cd3;
    public GameObject cd2;
    public GameObject cd1;
    public GameObject cdStart;
    public myBacktory backtory;
    public AudioSource girlAudio;
    public AudioSource charAudio;
    public AudioClip[] girlStartClips;
    public AudioClip[] girlLoseClips;
    public AudioClip[] girlWinClips;
    public AudioClip[] tekanmadeClips;
    public AudioClip[] arambashClips;
    public AudioClip[] oftadamClips;
    public AudioClip[] fararClips;
    public AudioClip[] zannemikhamClips;
    public AudioClip biapaeinClip;
    private int plusScore;
    public GameObject popup2X;
    public string dbId;
    public string lbId;

    // Use this for initialization
    void Start()
    {

		// Children 0 to 3 of chars are the candidates, and all but myChar are hidden; myChar also
		// indexes the avatar sprite arrays and each per-character clip array.
		charAnim = chars.GetChild(myBacktory.myChar).GetComponent<Animator>();
		for(int i=0; i<4;i++)
		{
			if(i != myBacktory.myChar)
			{
				chars.GetChild(i).gameObject.SetActive(false);
			}
		}
        charAnim.CrossFade("motaka_idle", 0f);
        girlAnim = girl.GetComponent<Animator>();
        girlAnim.CrossFade("motaka_idle", 0f);

        // The Spine bones are looked up by name once and then moved directly; barEndBone.X starts
        // at -0.3 and is the progress value that ButtonL raises, Update lowers and the win and
        // loss checks read.
        ropeEndBone = girl.GetComponent<SkeletonAnimator>().skeleton.FindBone("bone_target_nakh");
        ropeEndBone.Y = 20;
        ropeEndBone.X = -17;

        barEndBone = barAnim.GetComponent<SkeletonAnimator>().skeleton.FindBone("maye_bone");
        barEndBone.X = -0.3f;


        motakaAnim = motaka.GetComponent<Animator>();

        avatarImage1.sprite = avatarSprites[myBacktory.myChar];
        avatarImageEnd.sprite = avatarSprites[myBacktory.myChar];

        // Power buttons the player does not own stay hidden for the whole round.
        if (!myBacktory.power1Active)
        {
            buttonPowerAnim1.gameObject.SetActive(false);
        }
        if (!myBacktory.power2Active)
        {
            buttonPowerAnim2.gameObject.SetActive(false);
        }
        if (!myBacktory.power3Active)
        {
            buttonPowerAnim3.gameObject.SetActive(false);
        }

        StartCoroutine(CountDown());
        girlAudio.clip = girlStartClips[UnityEngine.Random.Range(0, girlStartClips.Length)];
        girlAudio.Play();

        GameAnalytics.NewDesignEvent("openScreen:motakka");

    }

    /// <summary>
    /// Five 0.8-second steps mean input is accepted about 4 seconds after Start; Hold and ButtonL
    /// ignore calls until started is set.
    /// </summary>
    IEnumerator CountDown()
    {
        yield return new WaitForSeconds(0.8f);

        cd3.SetActive(true);
        yield return new WaitForSeconds(0.8f);
        cd3.SetActive(false);
        cd2.SetActive(true);
        yield return new WaitForSeconds(0.8f);
        cd2.SetActive(false);
        cd1.SetActive(true);
        yield return new WaitForSeconds(0.8f);
        cd1.SetActive(false);
        cdStart.SetActive(true);
        yield return new WaitForSeconds(0.8f);
        cdStart.SetActive(false);

        started = true;

        // Two independent Invoke chains begin here: the anger and pull loop, and the speech loop,
        // which reschedules itself every 3.5 to 5.5 seconds.
        Invoke("GetAngry", UnityEngine.Random.Range(0.5f, 1.5f));
        Invoke("PlaySpeechSound", UnityEngine.Random.Range(2.5f, 3.5f));
    }

    void GetAngry()
    {
        girlAnim.CrossFade("motaka_asabani", 0f);
        // With rand 0.8, the pull animation starts at 0.8 seconds and PullRope checks isHolding at
        // 1.3 seconds.
        float rand = UnityEngine.Random.Range(0.3f, 1.3f);
        Invoke("PullRopeAnim", rand);
        
        Invoke("PullRope", rand+0.5f);
    }

    void PullRopeAnim()
    {
        girlAnim.CrossFade("motaka_keshidan", 0f);
    }

    void PullRope()
    {
        // A loss needs isHolding to be false at the moment of the check; if ended is already set,
        // nothing happens and the loop stops.
        if (!isHolding)
        {
            if (!ended)
            {
                EndLose();
            }
        }
        else
        {
            Invoke("GetAngry", UnityEngine.Random.Range(1.2f, 2.2f));
        }
    }

    void PlaySpeechSound()
    {
        // The integer overload yields 0 to 3, so each branch has equal odds and one clip always
        // plays.
        int rand = UnityEngine.Random.Range(0, 4);
        if (rand == 0)
        {
            girlAudio.clip = biapaeinClip;
            girlAudio.Play();
        }else if (rand == 1)
        {
            charAudio.clip = tekanmadeClips[myBacktory.myChar];
            charAudio.Play();
        }
        else if (rand == 2)
        {
            charAudio.clip = arambashClips[myBacktory.myChar];
            charAudio.Play();
        }
        else if (rand == 3)
        {
            charAudio.clip = zannemikhamClips[myBacktory.myChar];
            charAudio.Play();
        }

        Invoke("PlaySpeechSound", UnityEngine.Random.Range(3.5f, 5.5f));
    }

    public void Hold()
    {
        if (!ended && started)
        {
            charAnim.CrossFade("motaka_gerftan", 0f);
            motakaAnim.CrossFade("motaka_gerftan", 0f);
            isHolding = true;
        }

    }

    public void Release()
    {
        // Unlike Hold, this checks only ended, not started.
        if (!ended)
        {
            charAnim.CrossFade("motaka_velkardan", 0f);
            motakaAnim.CrossFade("motaka_velkardan", 0f);
            isHolding = false;
        }
    }

    public void ButtonL()
    {
        // Taps count only while the round is live and the player is neither angry nor holding;
        // isAngry is set through motakkhaGirl's StartAngry and EndAngry.
        if (!isAngry && !ended && !isHolding && started)
        {
            // Each tap adds 0.04, or 0.08 with hasPower2X; from -0.3, about 45 plain taps reach
            // 1.5, and the next tap calls EndWin.
            if (barEndBone.X < 1.5f)
            {
                charAnim.CrossFade("motaka_zarbe", 0f);
                barEndBone.X += 0.04f;
                if (hasPower2X) barEndBone.X+=0.04f;
            }
            else
            {
                EndWin();
            }
        }

    }

    public void ButtonPower1()
    {
        hasPower2X = true;
        buttonPowerAnim1.CrossFade("actived", 0f);
        // The doubled tap lasts five seconds, after which EndPower1 clears it and hides the
        // button.
        Invoke("EndPower1", 5);
    }

    void EndPower1()
    {
        hasPower2X = false;
        buttonPowerAnim1.gameObject.SetActive(false);
    }

    public void ButtonPower2()
    {
        // The jump of 0.7 is capped at 1.45, just under the 1.5 win line, so a tap is still needed
        // to win; for example, 1.0 becomes 1.45.
        if(barEndBone.X + 0.7f < 1.45f)
        {
            barEndBone.X += 0.7f;
        }else
        {
            barEndBone.X = 1.45f;
        }
        
        buttonPowerAnim2.gameObject.SetActive(false);
    }
    public void ButtonPower3()
    {
        buttonPowerAnim3.CrossFade("actived", 0f);
        girlAnim.CrossFade("motaka_chasb", 0f);
        // Cancelling the three pending calls stops the current pull cycle, so no loss check fires
        // during the five seconds; EndPower3 restarts the loop 1 to 2 seconds later.
        CancelInvoke("GetAngry");
        CancelInvoke("PullRopeAnim");
        CancelInvoke("PullRope");
        Invoke("EndPower3", 5);
    }

    void EndPower3()
    {
        buttonPowerAnim3.gameObject.SetActive(false);
        girlAnim.CrossFade("motaka_idle", 0f);
        Invoke("GetAngry", UnityEngine.Random.Range(1f, 2f));
    }

    void EndWin()
    {
        Debug.Log("EndWin");
        ghasrManager.wonGame = true;
        // With no name given, CancelInvoke stops every pending call on this component, including
        // the speech loop and power timers, before the end-of-round calls below are scheduled.
        CancelInvoke();
        ended = true;
        Invoke("OpenEndWindow", 3f);
        girlAnim.CrossFade("motaka_khoroj", 0f);
        charAnim.CrossFade("motaka_khoroj", 0f);
        motakaAnim.CrossFade("motaka_khoroj", 0f);

        Invoke("PlayGirlEndAudioWin", 0.5f);

        charAudio.clip = fararClips[myBacktory.myChar];
        charAudio.Play();


        // Rewards go straight into the PlayerPrefs counters: 15 xp, 1000 coins and plusScore,
        // which is 10 trophies.
        trophyText.text = "+10";
        PlayerPrefs.SetInt("xp", PlayerPrefs.GetInt("xp") + 15);
        xpText.text = "+ 15";
        prizeText.text = "+1000";
        PlayerPrefs.SetInt("coins",PlayerPrefs.GetInt("coins") + 1000);


        plusScore = 10;
        PlayerPrefs.SetInt("trophy", PlayerPrefs.GetInt("trophy") + plusScore);

        Invoke("Open2X", 2);

        FindObjectOfType<api>().TrySubmitScore();

        GameAnalytics.NewResourceEvent(GameAnalyticsSDK.GAResourceFlowType.Source, "coin", 1000, "win", "motakka");
        GameAnalytics.NewDesignEvent("result:win:motakka");

    }


    void Open2X()
    {
        popup2X.SetActive(true);
    }


    void EndLose()
    {
        Debug.Log("EndLose");
        CancelInvoke();
        ended = true;
        Invoke("OpenEndWindow", 3f);
        endText.text = "!ﻰﺘﺧﺎﺑ"; 
        avatarImageEnd.sprite = avatarLoseSprites[myBacktory.myChar];
        // A loss grants nothing: the texts show 0 and no PlayerPrefs counter changes.
        prizeText.text = "0";
        trophyText.text = "0";
        charAnim.CrossFade("oftadan_ab", 0f);
        girlAnim.CrossFade("motaka_shadi", 0f);
        motakaAnim.CrossFade("motaka_keshidan_akhar", 0f);


        Invoke("PlayGirlEndAudioLose", 0.5f);
        charAudio.clip = oftadamClips[myBacktory.myChar];
        charAudio.Play();


        GameAnalytics.NewDesignEvent("result:lose:motakka");
    }

    void RecieveCurrentScore(int currentScore){
        Debug.Log("RecieveCurrentScore :"+ currentScore);
        // The sent score is clamped at zero, so current 5 plus 10 sends 15, and a negative total
        // sends 0.
        if (currentScore + plusScore > 0)
        {
            backtory.SendScore("motakka", "score", currentScore + plusScore);
        }
        else
        {
            backtory.SendScore("motakka", "score", 0);
        }
    }

    void PlayGirlEndAudioWin()
    {
        girlAudio.clip = girlLoseClips[UnityEngine.Random.Range(0, girlLoseClips.Length)];
        girlAudio.Play();
    }
    void PlayGirlEndAudioLose()
    {
        girlAudio.clip = girlWinClips[UnityEngine.Random.Range(0, girlWinClips.Length)];
        girlAudio.Play();
    }

    IEnumerator SaveVasScore(int point, int score)
    {
        yield return new WaitForEndOfFrame();
        FindObjectOfType<myBacktory>().CallEndGame(point,score);
    }

    void OpenEndWindow()
    {
        endMenu.SetActive(true);
    }

    /// <summary>
    /// Fetches object dbId from the games class, adds 1 to the integer field named by data and
    /// saves it; both steps run asynchronously and only log their outcome.
    /// </summary>
    void SaveWinLoseData(string data){
        BacktoryQuery myQuery = new BacktoryQuery("games");
        myQuery.GetInBackground(dbId, (IBacktoryResponse<BacktoryObject> response) =>
        {
            if (response.Successful)
            {
                var myObject = response.Body;
                // int.Parse throws if the stored field is not an integer string.
                myObject[data] = int.Parse(myObject[data].ToString()) + 1;
                myObject.SaveInBackground(response2 =>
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

    // Update is called once per frame
    void Update()
    {
        if (isHolding)
        {
            // Holding drains 0.7 per second, so from 1.45 it takes about 4.6 seconds of holding to
            // pass the -1.8 loss line.
            barEndBone.X -= Time.deltaTime * 0.7f;
        }




        // The ended check stops EndLose from running twice.
        if (barEndBone.X < -1.8f && !ended)
        {
            EndLose();

        }

        // The checks run in order, so the highest passed threshold wins; between 0 and 0.5 the
        // previous value stays, so falling from 0.7 to 0.3 keeps power 2.
        if (barEndBone.X < 0)
        {
            motakaAnim.SetInteger("power", 1);

        }
        if (barEndBone.X > 0.5f)
        {
            motakaAnim.SetInteger("power", 2);

        }
        if (barEndBone.X > 1)
        {
            motakaAnim.SetInteger("power", 3);

        }
    }

}
