/*
 * Runs a word-tapping minigame. Update walks the chosen character in until its x reaches 0, then
 * starts play. Each tapped word button calls ButtonText, which moves indexTransform left or right
 * by the word and by whether the king is looking; kingSee is toggled by the KingShow and KingHide
 * loop. ChangeFill mirrors the marker's x on two bars, and CheckWinLose ends the round at ±240. A
 * rotating timer hand punishes idle play through Ponish, and three timed powers change the rules.
 * EndWin and EndLose cancel every pending Invoke, update stored values and open the end menu.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Spine.Unity;
using ArabicSupport;
using Backtory.Core.Public;
using Backtory.Core.Unity;

public class eshghoolaneh : MonoBehaviour
{
    public string lbId;

    public Transform chars;
    public Transform king;
    public Transform bar;
    public Transform sentencePos;
    public Animator kingAnim;
    public Animator girlAnim;
    private Animator charAnim;
    private int currentChar;
    private int score;
    private bool started;
    private bool gameStarted;
    private bool ended;
    private bool hasPower1;
    private bool hasPower2;
    private bool hasPower3;

    public float speed;

    public Text scoreText;
    public Text hudNameText;
    public Text trophyText;
    public Text xpText;
    public Text prizeText;
    public Transform[] buttons;
    public GameObject sentence1;
    public GameObject sentence2;
    public GameObject sentenceMove;
    public GameObject wordsPage;
    public GameObject sentenceBlob;
    private bool canMove;
    private bool sentense;
    private bool kingSee;
    public AudioSource music;
    public AudioSource button;
    public AudioSource coin;

    public Animator buttonPowerAnim1;
    public Animator buttonPowerAnim2;
    public Animator buttonPowerAnim3;

    /// <summary>
    /// Scales only the rightward step for a bad word tapped while the king is away; Powre2Enable
    /// sets it to 2 for five seconds, so 40 becomes 80.
    /// </summary>
    private int powerMultiplier = 1;

    public GameObject endMenu;
    public Sprite[] avatarSprites;
    public Sprite[] avatarLoseSprites;
    public Image avatarImage;
    public Image avatarImageEnd;

    public myBacktory backtory;

    public string dbId;

    public AudioSource girlAudio;
    public AudioSource charAudio;

    public AudioClip girlHappyClip, girlSadClip;
    public AudioClip[] ahmaghClips;
    public AudioClip[] bahooshClips;
    public AudioClip[] chaghClips;
    public AudioClip[] khoshtipClips;
    public AudioClip[] zeshtClips;
    public AudioClip[] zibaClips;
    public AudioClip[] zanNemikhamClips;
    public AudioClip[] magarZoorClips;

    public string[] words;
    /// <summary>
    /// The order of this list is the order of the button labels; RandomButtonPoses reshuffles it in
    /// place after each tap.
    /// </summary>
    private List<string> wordsArray = new List<string>()
    {
        "ﭗﯿﺗ ﺵﻮﺧ", "ﻖﻤﺣﺍ", "ﺎﺒﯾﺯ", "ﺖﺷﺯ", "ﺵﻮﻫﺎﺑ", "ﻕﺎﭼ"

    };
    /// <summary>
    /// Membership here decides each tap's direction; any word not listed takes the bad-word branch.
    /// </summary>
    private List<string> goodWordsArray = new List<string>()
    {

        "ﭗﯿﺗ ﺵﻮﺧ",
        "ﺎﺒﯾﺯ",  "ﺵﻮﻫﺎﺑ"

    };
    private List<string> badWordsArray = new List<string>()
    {

        "ﻖﻤﺣﺍ", "ﺖﺷﺯ", "ﻕﺎﭼ"

    };
    public Text[] buttonTexts;

    private float health;

    public Transform indexTransform;
    public Transform fillR;
    public Transform fillL;
    public Transform timerHand;

    public GameObject popup2X;

    // Start is called before the first frame update
    void Start()
    {

        currentChar = 0;
        // chars needs at least four children, one per character index, and myBacktory.myChar picks
        // the one that stays active and drives charAnim.
        charAnim = chars.GetChild(myBacktory.myChar).GetComponent<Animator>();
        for (int i = 0; i < 4; i++)
        {

            if (i != myBacktory.myChar)
            {

                chars.GetChild(i).gameObject.SetActive(false);

            }

        }

        charAnim.CrossFade("vorood_loop", 0);
        charAnim.GetComponent<SkeletonAnimator>().Skeleton.SetAttachment("daste_gol", "daste_gol");
        avatarImage.sprite = avatarSprites[myBacktory.myChar];
        avatarImageEnd.sprite = avatarSprites[myBacktory.myChar];
        // Starts the king's show/hide cycle, which runs until CancelInvoke in EndWin or EndLose.
        KingShow();
        Invoke("PlayStartVoice", .5f);

        if (myBacktory.isLogin)
        {

            hudNameText.text = BacktoryUser.CurrentUser.Username;

        }

        //button power
        if (!myBacktory.power1Active)
        {
            // Each power whose myBacktory flag is off has its button hidden for the whole round.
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
        GameAnalyticsSDK.GameAnalytics.NewDesignEvent("openScreen:eshgh");
    }

    void PlayStartVoice()
    {

        // The int overload of Random.Range excludes the upper bound, so voice is only 0 or 1.
        int voice = Random.Range(0, 2);
        if (voice == 0)
        {

            charAudio.clip = zanNemikhamClips[myBacktory.myChar];

        }
        else if (voice == 1)
        {

            charAudio.clip = magarZoorClips[myBacktory.myChar];

        }
        charAudio.Play();

    }

    public void Button(int id)
    {

    }

    void KingShow()
    {

        kingSee = true;
        kingAnim.CrossFade("sarak_in", 0);
        // Because 5f is a float, the float overload is used, so the king stays visible for 2 to 5
        // seconds before KingHide.
        Invoke("KingHide", Random.Range(2, 5f));

    }

    void KingHide()
    {

        kingSee = false;
        kingAnim.CrossFade("sarak_out", 0);
        // Schedules KingShow again, so the two methods keep alternating.
        Invoke("KingShow", Random.Range(2, 5f));

    }

    public void ButtonText(Text text)
    {
        // The first tap sets gameStarted, which Update needs before it runs the timer hand and the
        // idle penalty.
        if (!gameStarted)
            gameStarted = true;
        PlayWordAudio(text.text);
        charAnim.CrossFade("harfzadan", 0);

        if (kingSee)
        {

            // While the king is looking, a good word leaves the marker where it is and a bad word
            // pushes it 80 toward the -240 loss line.
            if (goodWordsArray.Contains(text.text))
            {
                //good answer and look
                girlAnim.CrossFade("idel5", 0);
                // This branch wins only if the marker already sits at 240 or beyond.
                if (indexTransform.localPosition.x >= 240)
                {

                    EndWin();

                }
                charAnim.CrossFade("ghalb", 0);
                kingAnim.CrossFade("sarak_loop_shad", 0);

            }
            else
            {

                indexTransform.Translate(Vector2.left * 80);
                charAnim.CrossFade("zarbe_khordan5", 0);
                kingAnim.CrossFade("sarak_loop_narahat", 0);

            }

        }
        else
        {
            // While the king is away, power 3 moves any word, good or bad, 40 toward the win line.
            if (hasPower3)
            {
                indexTransform.Translate(Vector2.right * 40);
                girlAnim.CrossFade("idel4", 0);
                charAnim.CrossFade("zarbe_khordan5",0);

            }
            else if (goodWordsArray.Contains(text.text))
            {

                // A good word while the king is away costs 40, and a bad one gains 40 times
                // powerMultiplier. For example, from 200 a bad word under power 2 reaches 280, and
                // CheckWinLose calls EndWin.
                indexTransform.Translate(Vector2.left * 40);
                charAnim.CrossFade("ghalb", 0);

            }
            else
            {

                indexTransform.Translate(Vector2.right * 40 * powerMultiplier);
                girlAnim.CrossFade("idel4", 0);
                charAnim.CrossFade("zarbe_khordan5", 0);

            }

        }

        // The fill and the win/loss check read the new marker position, and ResetTimer restarts
        // the idle countdown on every tap.
        ChangeFill();
        CheckWinLose();
        ResetTimer();




        // Cancelling the pending RemoveText first keeps the flying text visible for a full second
        // after the latest tap rather than the first.
        CancelInvoke("RemoveText");
        sentenceMove.GetComponent<Text>().text = text.text;
        sentenceMove.transform.position = text.transform.position;
        // While canMove is set, Update lerps sentenceMove from the tapped button toward
        // sentencePos.
        canMove = true;
        Invoke("RemoveText", 1f);

        // Power 1 keeps the button labels fixed by skipping the reshuffle.
        if (!hasPower1)
        {

            RandomButtonPoses();

        }
    }

    void ChangeFill()
    {

        // Each bar's x scale is the marker's x divided by 10, so x = 120 gives fillR a scale of 12
        // and fillL 0.
        if (indexTransform.localPosition.x > 0)
        {

            fillR.localScale = new Vector3(indexTransform.localPosition.x / 10, 1, 1);
            fillL.localScale = new Vector3(0, 1, 1);

        }
        else if (indexTransform.localPosition.x < 0)
        {

            fillR.localScale = new Vector3(0, 1, 1);
            // x is negative here, so fillL gets a negative scale; x = -80 gives -8.
            fillL.localScale = new Vector3(indexTransform.localPosition.x / 10, 1, 1);

        }
        else if (indexTransform.localPosition.x == 0)
        {

            fillR.localScale = new Vector3(0, 1, 1);
            fillL.localScale = new Vector3(0, 1, 1);

        }

    }

    void CheckWinLose()
    {

        // Requiring started and not ended keeps either end from running before the walk-in
        // finishes or a second time after the round is over.
        if (indexTransform.localPosition.x <= -240 && started && !ended)
        {

            EndLose();

        }
        if (indexTransform.localPosition.x >= 240 && started && !ended)
        {

            EndWin();

        }

    }

    void ResetTimer()
    {
        timerHand.localRotation = Quaternion.identity;

    }

    /// <summary>
    /// The idle penalty called from Update. It moves the marker 40 toward the loss line, then runs
    /// the same fill, check and timer reset as a tap.
    /// </summary>
    void Ponish()
    {

        print("ponish");
        indexTransform.Translate(Vector2.left * 40);
        ChangeFill();
        CheckWinLose();
        ResetTimer();

    }

    /// <summary>
    /// Picks a clip by the text's position in words, entries 0 to 5, and indexes each clip array by
    /// the current character. Text matching none of the six keeps the previous clip.
    /// </summary>
    void PlayWordAudio(string text)
    {

        if (text == words[0])
        {

            charAudio.clip = khoshtipClips[myBacktory.myChar];

        }
        else if (text == words[1])
        {

            charAudio.clip = ahmaghClips[myBacktory.myChar];

        }
        else if (text == words[2])
        {

            charAudio.clip = zibaClips[myBacktory.myChar];

        }
        else if (text == words[3])
        {

            charAudio.clip = zeshtClips[myBacktory.myChar];

        }
        else if (text == words[4])
        {

            charAudio.clip = bahooshClips[myBacktory.myChar];

        }
        else if (text == words[5])
        {

            charAudio.clip = chaghClips[myBacktory.myChar];

        }

        // Play is called only when the source is idle.
        if (!charAudio.isPlaying)
        {

            charAudio.Play();

        }

    }

    void RemoveText()
    {
        sentenceMove.GetComponent<Text>().text = string.Empty;
    }

    void RandomButtonPoses()
    {
        List<string> shuffled = new List<string>();
        // Words are drawn at random until none is left, so all six come back in a new order.
        for (int i = wordsArray.Count; i > 0; i--)
        {
            int index = Random.Range(0, wordsArray.Count);
            shuffled.Add(wordsArray[index]);
            wordsArray.RemoveAt(index);
        }
        for (int i = 0; i < shuffled.Count; i++)
        {
            wordsArray.Add(shuffled[i]);
        }
        // buttonTexts can hold at most six entries, the size of wordsArray.
        for (int i = 0; i < buttonTexts.Length; i++)
        {

            buttonTexts[i].text = wordsArray[i];

        }

    }

    /// <summary>
    /// Called once from Update when the walk-in ends; it shows the word buttons and the sentence
    /// bubble.
    /// </summary>
    void StartGame()
    {

        wordsPage.SetActive(true);
        sentenceBlob.SetActive(true);
        currentChar = 1;
        sentence1.SetActive(true);
        sentense = true;

    }

    /// <summary>
    /// ChangeChar1 and ChangeChar2 call each other after 1.5 to 5.5 seconds (Random.value * 4 +
    /// 1.5), flipping currentChar between 1 and 2. The chain stops rescheduling while power 3 is
    /// active.
    /// </summary>
    void ChangeChar2()
    {

        currentChar = 2;
        if (!hasPower3)
        {

            Invoke("ChangeChar1", Random.value * 4 + 1.5f);

        }

    }

    void ChangeChar1()
    {

        currentChar = 1;
        if (!hasPower3)
        {

            Invoke("ChangeChar2", Random.value * 4 + 1.5f);

        }

    }

    /// <summary>
    /// ChangeSentence1 and ChangeSentence2 swap the two sentence objects and the sentense flag
    /// every 7 seconds, each scheduling the other.
    /// </summary>
    void ChangeSentence2()
    {

        sentence1.SetActive(false);
        sentence2.SetActive(true);
        sentense = false;
        Invoke("ChangeSentence1", 7);

    }

    void ChangeSentence1()
    {

        sentence1.SetActive(true);
        sentence2.SetActive(false);
        sentense = true;
        Invoke("ChangeSentence2", 7);

    }

    void EndLose()
    {

        // buttons needs at least six entries; each one is moved to the world origin.
        for (int i = 0; i < 6; i++)
        {
            buttons[i].position = Vector2.zero;

        }

        // CancelInvoke with no argument drops every pending Invoke on this component, including
        // the king loop. It has to run before OpenEndMenu is scheduled, or that call would be
        // dropped too.
        CancelInvoke();
        wordsPage.SetActive(false);
        sentenceBlob.SetActive(false);
        // Setting ended stops Update's game logic and keeps CheckWinLose from ending the round
        // again.
        ended = true;
        Invoke("OpenEndMenu", 4);
        avatarImageEnd.sprite = avatarLoseSprites[myBacktory.myChar];
        prizeText.text = "0";
        trophyText.text = "0";
        charAnim.CrossFade("lose", 0);
        kingAnim.CrossFade("raghs", 0);
        girlAnim.CrossFade("shadi_gool", 0);
        girlAudio.clip = girlHappyClip;
        girlAudio.Play();



        GameAnalyticsSDK.GameAnalytics.NewDesignEvent("result:lose:eshgh");


    }

    void EndWin()
    {
        // wonGame is a static field on ghasrManager, so it outlives this scene.
        ghasrManager.wonGame = true;
        for (int i = 0; i < 6; i++)
        {
            buttons[i].position = Vector2.zero;

        }

        CancelInvoke();
        wordsPage.SetActive(false);
        sentenceBlob.SetActive(false);
        ended = true;
        Invoke("OpenEndMenu", 4);
        trophyText.text = "+10";
        // PlayerPrefs.GetInt returns 0 for a missing key, so the first win stores 15 xp.
        PlayerPrefs.SetInt("xp", PlayerPrefs.GetInt("xp") + 15);
        xpText.text = "+ 15";
        charAnim.CrossFade("win", 0);
        girlAnim.CrossFade("lose2_gol", 0);
        girlAudio.clip = girlSadClip;
        girlAudio.Play();
        prizeText.text = "+1000";
        // The 2X popup appears at 2 seconds, before the end menu at 4.
        Invoke("Open2X", 2f);
        PlayerPrefs.SetInt("coins", PlayerPrefs.GetInt("coins") + 1000);


        // RecieveCurrentScore also adds plusScore to the score it receives.
        plusScore = 10;
        PlayerPrefs.SetInt("trophy", PlayerPrefs.GetInt("trophy") + plusScore);
        FindObjectOfType<api>().TrySubmitScore();
        GameAnalyticsSDK.GameAnalytics.NewResourceEvent(GameAnalyticsSDK.GAResourceFlowType.Source, "coin", 1000, "win", "eshgh");
        GameAnalyticsSDK.GameAnalytics.NewDesignEvent("result:win:eshgh");

    }

    void Open2X()
    {

        popup2X.SetActive(true);

    }
    int plusScore;
    /// <summary>
    /// Sends the received score plus plusScore, never below 0. With plusScore at 10, a score of 5
    /// sends 15 and -20 sends 0; before EndWin sets it, plusScore is 0.
    /// </summary>
    void RecieveCurrentScore(int currentScore)
    {
        Debug.Log("RecieveCurrentScore :" + currentScore);
        if (currentScore + plusScore > 0)
        {
            backtory.SendScore("eshghoolaneh", "score", currentScore + plusScore);
        }
        else
        {
            backtory.SendScore("eshghoolaneh", "score", 0);
        }

    }
    void OpenEndMenu()
    {

        endMenu.SetActive(true);

    }

    /// <summary>
    /// hasPower1 lasts 5 seconds, after which EndPower1 also hides its button.
    /// </summary>
    public void Powre1Enable()
    {

        hasPower1 = true;
        buttonPowerAnim1.CrossFade("actived", 0);
        Invoke("EndPower1", 5);

    }

    void EndPower1()
    {

        hasPower1 = false;
        buttonPowerAnim1.CrossFade("notactived", 0);
        buttonPowerAnim1.gameObject.SetActive(false);

    }

    /// <summary>
    /// Doubles the bad-word step for 5 seconds; EndPower2 then restores 1 and hides the button.
    /// </summary>
    public void Powre2Enable()
    {

        powerMultiplier = 2;
        buttonPowerAnim2.CrossFade("actived", 0);
        Invoke("EndPower2", 5);

    }

    void EndPower2()
    {

        powerMultiplier = 1;
        buttonPowerAnim2.CrossFade("notactived", 0);
        buttonPowerAnim2.gameObject.SetActive(false);

    }

    /// <summary>
    /// Power 3 lasts 2 seconds, shorter than the other two powers.
    /// </summary>
    public void Powre3Enable()
    {

        buttonPowerAnim3.CrossFade("actived", 0);
        hasPower3 = true;
        Invoke("EndPower3", 2);

    }

    void EndPower3()
    {

        hasPower3 = false;
        buttonPowerAnim3.CrossFade("notactived", 0);
        buttonPowerAnim3.gameObject.SetActive(false);

    }
    /// <summary>
    /// Loads the games record dbId in the background and adds one to the field named by data. The
    /// field is read through ToString and int.Parse, so it must hold a plain integer; 7 is saved as
    /// 8. Failures are only logged.
    /// </summary>
    void SaveWinLoseData(string data)
    {
        BacktoryQuery query = new BacktoryQuery("games");
        query.GetInBackground(dbId, (response) =>
        {
            if (response.Successful)
            {
                BacktoryObject game = response.Body;
                game[data] = int.Parse(game[data].ToString()) + 1;
                game.SaveInBackground((response2) =>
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

        // Each of the three game blocks needs the walk-in done (started), the round still running
        // (!ended) and a first tap (gameStarted).
        if (started && !ended && gameStarted)
        {
            speed += Time.deltaTime * .02f;

        }

        if (started && !ended && gameStarted)
        {

            timerHand.Rotate(Vector3.back * Time.deltaTime * 120);

        }

        if (started && !ended && gameStarted)
        {

            // Rotating along Vector3.back lowers z, so eulerAngles.z wraps from 0 to 360 and falls
            // at 120 degrees per second. It enters the 2 to 10 window about 2.9 seconds after a
            // reset (350 / 120), and Ponish resets it at once.
            if (timerHand.eulerAngles.z > 2 && timerHand.eulerAngles.z < 10)
            {

                Ponish();

            }

        }

        if (canMove)
        {

            // Covers 20% of the remaining distance each frame, so the glide speed depends on frame
            // rate.
            sentenceMove.transform.position = Vector2.Lerp(sentenceMove.transform.position, sentencePos.position, .2f);

        }



        // During the walk-in, chars moves left until its local x reaches 0.
        if (chars.localPosition.x > 0 && !started && !ended)
        {

            chars.Translate(Vector3.left * Time.deltaTime * 10);

        }

        // Runs once, because setting started makes both walk-in conditions false.
        if (chars.localPosition.x <= 0 && !started && !ended)
        {

            charAnim.CrossFade("vorood_end", 0);
            StartGame();
            started = true;
            music.Play();

        }

    }

}
