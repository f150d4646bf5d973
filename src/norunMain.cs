/*
 * Runs a four-lane race minigame in which the player's lane and three rival lanes move along x
 * every frame, driven by per-lane speeds. A "king" object jumps to one of four y positions every
 * two seconds, and while canPull is true the lane it occupies is pushed right, away from the win
 * line. Start picks which of four child models each lane shows, and CountDown then sets started
 * and starts the self-rescheduling RandomKing loop. Update applies speeds and punishments and
 * checks the x thresholds. The player passing -9.2 calls EndWin, while the player passing 6.6 or
 * any rival passing -9.2 calls EndLose. Timed powers set flags that later Invoke calls clear.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Backtory.Core.Public;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using GameAnalyticsSDK;

public class norunMain : MonoBehaviour
{
    /// <summary>
    /// char1 is the player's lane and char2 to char4 are the rivals. Each has four children, one
    /// per character, and Start deactivates all but one of them. Moving left heads for the win line
    /// at x -9.2, and moving right heads for the loss line at 6.6.
    /// </summary>
    public Transform char1, char2, char3 ,char4;
    public Transform king;



    public Animator char1Anim, char2Anim, char3Anim, char4Anim;
    public Animator girlAnim;

    /// <summary>
    /// Per-lane x velocity in units per second, index 0 for the player and 1 to 3 for the rivals,
    /// applied by Update through Translate. It needs at least four entries. Index 0 changes only in
    /// Hold, Release and the finish checks; indices 1 to 3 are rewritten by Update each frame.
    /// </summary>
    public float [] speed;
    /// <summary>
    /// Four y values the king can take, where index i is lane i. The exact float comparisons with
    /// king.position.y match because RandomKing copies these values straight into the position.
    /// </summary>
    public float[] kingPos;
    public float speedRun, speedWalk, speedPuniush;
    /// <summary>
    /// Starts at 0, so the first random pick in RandomKing can never land on the player's lane.
    /// </summary>
    int prevKingPos;

    bool started;
    bool isHolding;
    /// <summary>
    /// Each flag turns true once its lane crosses a threshold, so EndWin, EndLose or finished++
    /// fire only on the first crossing.
    /// </summary>
    bool p1finish, p2finish, p3finish, p4finish;
    bool isPower1, isPower2, is2X;
    bool p1won, p2won, p3won, p4won;

    /// <summary>
    /// Counts rivals that crossed the right-hand threshold at 6.6, at most once each.
    /// </summary>
    public int finished;
    /// <summary>
    /// Grows by 20 per second while the player races. Its floor is shown in scoreText and it
    /// reduces plusScore at the end.
    /// </summary>
    float score;

    public Text endText, scoreText, highscoretTxt, trophyText, xpText;
    public Text hudNameText, prizeText;
    public AudioSource tashvigh, start, music;

    public Animator buttonPowerAnim1, buttonPowerAnim2, buttonPowerAnim3;

    public myBacktory backtory;
    public string dbId;
    public Sprite [] avatarSprites;
    public Sprite[] avatarLoseSprites;
    public Image avatarImage1,avatarImageEnd;

    public GameObject endPage;
    public Animator kingAnim;


    public GameObject cd3,cd2,cd1,cdStart;
    public GameObject endEffect;
    public GameObject prizeUI;

    /// <summary>
    /// Gates all king punishments in Update. It is set false in RandomKing and is never set true in
    /// this class.
    /// </summary>
    public bool canPull;

    public string lbID;
    /// <summary>
    /// Child index shown in each rival lane, also used to index charAyClips.
    /// </summary>
    public int rndChar2,rndChar3,rndChar4;

    /// <summary>
    /// isFirst is true until a firstWin key exists, and isSecond is true only after that until a
    /// secondWin key exists. Either one switches the race into its eased mode.
    /// </summary>
    bool isFirst,isSecond;

    public  GameObject popup2X;

    // Start is called before the first frame update
    void Start()
    {

        if (PlayerPrefs.HasKey("firstWin") == false)
        {
            isFirst = true;

        }else if(PlayerPrefs.HasKey("secondWin") == false)
        {
            isSecond = true;
        }

        // myBacktory.myChar is the player's character index, 0 to 3, reused as child index, sprite
        // index and voice clip index.
        char1Anim = char1.GetChild(myBacktory.myChar).GetComponent<Animator>();
        kingAnim = king.transform.GetChild(0).GetComponent<Animator>();

        for (int i =0;i < 4;i++)
        {
            if (i != myBacktory.myChar)
            {
                char1.GetChild(i).gameObject.SetActive(false);
            }
        }


        // Builds the list 0..3 and removes the player's index. Because the list is in order,
        // otherChars[myChar] equals myChar. For example, myChar 2 leaves [0,1,3], so the rivals
        // show characters 0, 1 and 3.
        List<int> otherChars = new List<int>();
        otherChars.Add(0);
        otherChars.Add(1);
        otherChars.Add(2);
        otherChars.Add(3);

        otherChars.Remove(otherChars[myBacktory.myChar]);

        rndChar2 = (otherChars[0]);
        char2Anim = char2.GetChild(rndChar2).GetComponent<Animator>();
        for (int i = 0; i < 4; i++)
        {
            if (i != rndChar2)
            {
                char2.GetChild(i).gameObject.SetActive(false);
            }
        }

        rndChar3 = (otherChars[1]);
        char3Anim = char3.GetChild(rndChar3).GetComponent<Animator>();
        for (int i = 0; i < 4; i++)
        {
            if (i != rndChar3)
            {
                char3.GetChild(i).gameObject.SetActive(false);
            }
        }

        rndChar4 = (otherChars[2]);
        char4Anim = char4.GetChild(rndChar4).GetComponent<Animator>();
        for (int i = 0; i < 4; i++)
        {
            if (i != rndChar4)
            {
                char4.GetChild(i).gameObject.SetActive(false);
            }
        }

        char1Anim.CrossFade("amade", 0);
        char2Anim.CrossFade("amade", 0);
        char3Anim.CrossFade("amade", 0);
        char4Anim.CrossFade("amade", 0);

        avatarImage1.sprite = avatarSprites[myBacktory.myChar];
        avatarImageEnd.sprite = avatarSprites[myBacktory.myChar];

        highscoretTxt.text = "" + PlayerPrefs.GetInt("hscore_nado");

        // power1Active hides buttonPowerAnim3, and power3Active hides buttonPowerAnim1, while
        // power2Active maps to buttonPowerAnim2.
        if (myBacktory.power1Active== false)
        {
            buttonPowerAnim3.gameObject.SetActive(false);
        }
        if (myBacktory.power2Active == false)
        {
            buttonPowerAnim2.gameObject.SetActive(false);
        }
        if (myBacktory.power3Active == false)
        {
            buttonPowerAnim1.gameObject.SetActive(false);
        }


        // Input and movement check started, so everything stays idle until CountDown finishes.
        StartCoroutine(CountDown());

        if (myBacktory.isLogin)
        {
           
            hudNameText.text = BacktoryUser.CurrentUser.Username;
        }
        GameAnalytics.NewDesignEvent("openScreen:nado");

        //funnel
        GameAnalytics.NewDesignEvent("NewStart:Step_05");


    }

  


    /// <summary>
    /// Runs five steps of 0.8 s, so started becomes true after about 4 s, and the first king move
    /// comes 2 s after that.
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
        start.Play();
        yield return new WaitForSeconds(0.8f);
        cdStart.SetActive(false);
        started = true;
        char1Anim.CrossFade("run", 0);
        // RandomKing reschedules itself, so this one call starts a loop that lasts until
        // CancelInvoke in EndLose or EndWin.
        Invoke("RandomKing", 2);
        music.Play();

        girlAnim.CrossFade("shadi_gool", 0);
        // girlClips needs at least four entries, because index 3 is used here.
        girlAudio.clip = girlClips[3];
        girlAudio.Play();
    }

    int currentKingClip;
    /// <summary>
    /// Range(0, 3) on integers excludes 3, so each of the three branches can be chosen. Each clip
    /// array is indexed by the player's character.
    /// </summary>
    void RandomCharVoice()
    {
        int rnd = UnityEngine.Random.Range(0, 3);
        if (rnd == 0)
        {
            charAudio.clip = charNemikhamClips[myBacktory.myChar];
        }else if (rnd == 1)
        {
            charAudio.clip = charMagarClips[myBacktory.myChar];
        }else if (rnd == 2)
        {
            charAudio.clip = charVelamClips[myBacktory.myChar];
        } 
        charAudio.Play();
    }

    /// <summary>
    /// While held, the player stands still, and Update also skips the king's push on the player.
    /// </summary>
    public void Hold()
    {
        if (started)
        {
            isHolding = true;
            speed[0] = 0;
        }
    }

    public void Release()
    {
        if (started)
        {
            isHolding = false;
            // After release the player drifts left at 0.3 per second, toward the win line.
            speed[0] = -0.3f;
        }
    }

    /// <summary>
    /// Each press moves the player 0.1 left, or 0.2 with is2X or eased mode, when the king is not
    /// on the player's lane. When the king is on it and Power1 is off, the press moves the player
    /// 0.1 right instead. With Power1 on and the king on the lane, a press does nothing.
    /// </summary>
    public void RunButton()
    {
        if (started)
        {
            if (king.position.y != kingPos[0])
            {
                char1.Translate(Vector2.left * .1f);
            

                if (is2X || isFirst || isSecond)
                {
                    char1.Translate(Vector2.left * .1f);
                }
            }
           
        }

        if(started)
        {
            if (king.position.y == kingPos[0] && isPower1 == false)
            {
                char1.Translate(Vector2.right * .1f);
            }
        }

    }

    void RandomKing()
    {
        // Cleared on every jump, so the newly chosen lane is not pushed until canPull is set true
        // again.
        canPull = false;
        kingAnim.CrossFade("idel_jaroo_keshi", 0);

        // Range(0, 4) yields 0 to 3, and the loop rerolls until the result differs from the
        // previous spot.
        int rnd = UnityEngine.Random.Range(0, 4);
        while (rnd == prevKingPos)
        {
            rnd = UnityEngine.Random.Range(0, 4);
        }

        // In eased mode, the king is forced onto the first rival lane, checked in order 2, 3, 4,
        // whose x has passed -1.3 toward the win line. This override may repeat the previous
        // position.
        if (isFirst || isSecond)
        {

            if(char2.position.x < -1.3f)
            {
                rnd = 1;
            }
            else if(char3.position.x < -1.3f)
            {
                rnd = 2;
            }
            else if (char4.position.x < -1.3f)
            {
                rnd = 3;
            }

        }

        if (isPower1 == false)
        {
            char1Anim.CrossFade("run", 0);
        }
       

        if (isPower1)
        {
            char1Anim.CrossFade("walk_ahani", 0);
        }

        prevKingPos = rnd;

        king.position = new Vector2(king.position.x, kingPos[rnd]);


        //play kingaudio
        kingAudio.clip = kingClips[currentKingClip];
        currentKingClip++;
        if (currentKingClip > 2)
            currentKingClip = 0;


        kingAudio.Play();
        Invoke("RandomKing", 2);
    }

    /// <summary>
    /// Only plays an animation and a voice for the lane the king is on. Speeds are changed in
    /// Update, not here.
    /// </summary>
    public void PullAnim()
    {
        if (started)
        {
            if (king.position.y == kingPos[0])
            {
                if (isPower1 == false)
                {
                    char1Anim.CrossFade("keshide_shodan3", 0);
                }
                if (isPower1)
                {
                    char1Anim.CrossFade("walk_ahani", 0);
                }

                RandomCharVoice();
            }

            else if (king.position.y == kingPos[1])
            {
                if (started)
                {
                    if (p2finish == false)
                    {
                        char2Anim.CrossFade("keshide_shodan3", 0);
                        charAudio.clip = charAyClips[rndChar2];
                        charAudio.Play();
                    }

                }
            }
            else if (king.position.y == kingPos[2])
            {
                if (started)
                {
                    if (p3finish == false)
                    {
                        char3Anim.CrossFade("keshide_shodan3", 0);
                        charAudio.clip = charAyClips[rndChar3];
                        charAudio.Play();
                    }

                }
            }
            else if (king.position.y == kingPos[3])
            {
                if (started)
                {
                    if (p4finish == false)
                    {
                        char4Anim.CrossFade("keshide_shodan3", 0);
                        charAudio.clip = charAyClips[rndChar4];
                        charAudio.Play();
                    }

                }
            }
        }
    }


    void EndLose()
    {
        Debug.Log("EndLose");
        // With score 320, floor(320/150) is 2, so plusScore becomes -6. The trophy text still
        // shows 0.
        plusScore = (-4 - Mathf.FloorToInt(score / 150));
        trophyText.text = "0";
        char1Anim.CrossFade("idle", 0);
        char2Anim.CrossFade("idle", 0);
        char3Anim.CrossFade("idle", 0);
        char4Anim.CrossFade("idle", 0);
        girlAnim.CrossFade("dast_zadan", 0);
        kingAnim.CrossFade("idel_jaroo", 0);
        // Clearing started freezes movement and scoring in Update. CancelInvoke also stops
        // RandomKing and any pending power-end timers.
        started = false;
        start.Play();
        CancelInvoke();
        endPage.gameObject.SetActive(true);
        endText.text = "!ﻰﺘﺧﺎﺑ";
        avatarImageEnd.sprite = avatarLoseSprites[myBacktory.myChar];

        girlAudio.clip = girlClips[2];
        girlAudio.Play();


        prizeText.text = "0";

        GameAnalytics.NewDesignEvent("result:lose:nado");



    }

    void EndWin()
    {
        Debug.Log("EndWin");
        // Marks the first win and then the second win, so eased mode lasts for the player's first
        // two wins.
        if (PlayerPrefs.HasKey("firstWin") == false)
        {
            PlayerPrefs.SetInt("firstWin", 1);
        }
        else if(PlayerPrefs.HasKey("secondWin") == false)
        {
            PlayerPrefs.SetInt("secondWin", 1);
        }
        ghasrManager.wonGame = true;

        // With score 450, the result is 12 minus 4, giving 8. This value is also added to the
        // stored trophy count below.
        plusScore = (12 - Mathf.FloorToInt(score / 100));
        trophyText.text = "+" +plusScore ;
        PlayerPrefs.SetInt("xp",PlayerPrefs.GetInt("xp")+10);
        xpText.text = "+ 10";
        char1Anim.CrossFade("idle", 0);
        char2Anim.CrossFade("idle", 0);
        char3Anim.CrossFade("idle", 0);
        char4Anim.CrossFade("idle", 0);
        girlAnim.CrossFade("lose2_gol", 0);
        kingAnim.CrossFade("idel_jaroo", 0);
        started = false;
        start.Play();
        // Open2X is scheduled after this CancelInvoke, so it is not cancelled by it.
        CancelInvoke();
        endPage.gameObject.SetActive(true);
        endEffect.SetActive(true);
        prizeUI.SetActive(true);

        endText.text = "!ﻯﺩﺮﺑ";

        girlAudio.clip = girlClips[0];
        girlAudio.Play();

        PlayerPrefs.SetInt("coins",PlayerPrefs.GetInt("coins")+1000);

        prizeText.text = ("+1000");

        Invoke("Open2X",2);
        PlayerPrefs.SetInt("trophy", PlayerPrefs.GetInt("trophy")+ plusScore);

        // Calls TrySubmitScore on the api component found in the scene.
        FindObjectOfType<api>().TrySubmitScore();

        GameAnalytics.NewResourceEvent(GAResourceFlowType.Source, "coin", 1000, "win", "nado");
        GameAnalytics.NewDesignEvent("result:win:nado");

        //funnel
        GameAnalytics.NewDesignEvent("NewStart:Step_07");


    }

    void Open2X()
    {
        popup2X.SetActive(true);
    }

    /// <summary>
    /// Sends the sum of the stored score and plusScore, clamped at zero. For example, 3 plus -6
    /// sends 0.
    /// </summary>
    void RecieveCurrentScore(int currentScore)
    {
        Debug.Log("RecieveCurrentScore :" + currentScore);
        if (currentScore + plusScore > 0)
        {
            backtory.SendScore("nado", "score", currentScore + plusScore);
        }
        else
        {
            backtory.SendScore("nado", "score", 0);
        }
    }

    /// <summary>
    /// For 10 s the player is neither pushed back by Update nor pushed right by RunButton.
    /// EndPower1 hides the button afterwards, so the power can be used once.
    /// </summary>
    public void Power1()
    {
        isPower1 = true;
        char1Anim.CrossFade("walk_ahani", 0);
        buttonPowerAnim1.CrossFade("actived", 0);
        Invoke("EndPower1", 10);
    }
    void EndPower1()
    {
        isPower1 = false;
        buttonPowerAnim1.CrossFade("notactived", 0);
        buttonPowerAnim1.gameObject.SetActive(false);
        char1Anim.CrossFade("run", 0);

    }

    /// <summary>
    /// For 6 s, rivals not under the king get speed 0 in Update. The lane under the king is still
    /// punished.
    /// </summary>
    public void Power2()
    {
        isPower2 = true;
        char2Anim.CrossFade("chasb", 0);
        char3Anim.CrossFade("chasb", 0);
        char4Anim.CrossFade("chasb", 0);
        buttonPowerAnim2.CrossFade("actived", 0);
        Invoke("EndPower2", 6);
    }

    void EndPower2()
    {
        isPower2 = false;
        buttonPowerAnim2.CrossFade("notactived", 0);
        buttonPowerAnim2.gameObject.SetActive(false);
    }

    /// <summary>
    /// Doubles the RunButton step for 4 s, after which the button is hidden.
    /// </summary>
    public void Power2X()
    {
        is2X = true;
        buttonPowerAnim3.CrossFade("actived", 0);
        Invoke("End2X", 4);
    }

    void End2X()
    {
        is2X = false;
        buttonPowerAnim3.gameObject.SetActive(false);
    }

    /// <summary>
    /// Fetches the "games" record with id dbId, parses the named field as an int, adds one and
    /// saves it. Both steps run asynchronously through callbacks, and a failure is only logged.
    /// </summary>
    void SaveWinLoseData(string data)
    {

        BacktoryQuery query = new BacktoryQuery("games");
        query.GetInBackground(dbId, (IBacktoryResponse<BacktoryObject> response) =>
        {
            if (response.Successful)
            {
                var game = response.Body;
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

        // Translate is in local space. A positive speed moves right, toward the loss line, and a
        // negative speed moves left.
        if (started)
        {
            char1.Translate(speed[0] * Time.deltaTime, 0,0);
            char2.Translate(speed[1] * Time.deltaTime, 0, 0);
            char3.Translate(speed[2] * Time.deltaTime, 0, 0);
            char4.Translate(speed[3] * Time.deltaTime, 0, 0);

         
        }

        //push to win
        if (started)
        {
            // The king pushes the player right at 2 units per second, or 1 in eased mode. Holding,
            // Power1 or a false canPull prevents the push.
            if (king.position.y == kingPos[0] && isHolding == false && isPower1 == false && canPull == true)
            {
                if (isFirst || isSecond)
                {
                    char1.Translate(Vector2.right * 1 * Time.deltaTime);
                }
                else
                {
                    char1.Translate(Vector2.right * 2 * Time.deltaTime);
                }
            }
            
        }

        //punish
        if(king.position.y == kingPos[1] && canPull == true)
        {
            // The rival under the king gets speedPuniush, or 1.5 times that in eased mode. The
            // sign comes from the inspector value.
            if (started)
            {
                if (p2finish == false)
                {
                    if (isFirst || isSecond)
                    {
                        speed[1] = speedPuniush * 1.5f;
                    }
                    else
                    {
                        speed[1] = speedPuniush;
                    }
                }
            }
         
        }
        else
        {
            // This branch runs every frame for every lane not being punished. It restores run
            // speed, or zero while Power2 is active.
            if (started)
            {
                if (p2finish == false)
                {
                    if (isPower2 == false)
                    {
                        char2Anim.CrossFade("run", 0);
                        speed[1] = speedRun;
                    }
                    else if (isPower2)
                    {
                        char2Anim.CrossFade("chasb", 0);
                        speed[1] = 0;
                    }

                }
            }
           
        }

        if (king.position.y == kingPos[2] && canPull == true)
        {
            if (started)
            {
                if (p3finish == false)
                {
                    if (isFirst || isSecond)
                    {
                        speed[2] = speedPuniush * 1.5f;
                    }
                    else
                    {
                        speed[2] = speedPuniush;
                    }
                }
            }
           
        }
        else
        {
            if (started)
            {
                if (p3finish == false)
                {
                    if (isPower2 == false)
                    {
                        char3Anim.CrossFade("run", 0);
                        speed[2] = speedRun;
                    }
                    else if (isPower2)
                    {
                        char3Anim.CrossFade("chasb", 0);
                        speed[2] = 0;
                    }
                }
            }
           

        }

        if (king.position.y == kingPos[3] && canPull == true)
        {
            if (started)
            {
                if (p4finish == false)
                {
                    if (isFirst || isSecond)
                    {
                        speed[3] = speedPuniush * 1.5f;
                    }
                    else
                    {
                        speed[3] = speedPuniush;
                    }

                }
            }
         
        }
        else
        {
            if (started)
            {
                if (p4finish == false)
                {
                    if (isPower2 == false)
                    {
                        char4Anim.CrossFade("run", 0);
                        speed[3] = speedRun;
                    }
                    else if (isPower2)
                    {
                        char4Anim.CrossFade("chasb", 0);
                        speed[3] = 0;
                    }
                }
            }
          

        }

        //score calculation
        if(char1.position.x > 6.6f)
        {
            // These threshold checks are not gated by started. The finish flags keep EndLose and
            // EndWin to one call, and speeds stop changing once started is false.
            if (p1finish == false)
            {  
                EndLose();
            }

            p1finish = true;
            speed[0] = 0;
            char1Anim.CrossFade("idle", 0);
        }

        if (char1.position.x < -9.2f)
        {
            if (p1finish == false)
            {
               
                EndWin();
            }

            p1finish = true;
            p1won = true;
            speed[0] = 0;
            char1Anim.CrossFade("idle", 0);
        }

        // A rival reaching the right edge only counts toward finished. A rival reaching x -9.2
        // ends the race as a loss for the player.
        if (char2.position.x > 6.6f)
        {
            if (p2finish == false)
            {
                finished++;
            }

            p2finish = true;
            speed[1] = 0;
            char2Anim.CrossFade("idle", 0);
        }

        if (char2.position.x < -9.2f)
        {
            if (p2finish == false)
            {         
                EndLose();
            }
            p2finish = true;
            p2won = true;
            speed[1] = 0;
            char2Anim.CrossFade("idle", 0);
        }

        if (char3.position.x > 6.6f)
        {
           if (p3finish == false)
            {
                finished++;
            }

            p3finish = true;
            speed[2] = 0;
            char3Anim.CrossFade("idle", 0);
        }

        if (char3.position.x < -9.2f)
        {
            if (p3finish == false)
            {
                EndLose();
            }

            p3finish = true;
            p3won = true;
            speed[2] = 0;
            char3Anim.CrossFade("idle", 0);
        }

        if (char4.position.x > 6.6f)
        {
            if (p4finish == false)
            {
                finished++;
            }

            p4finish = true;
            speed[3] = 0;
            char4Anim.CrossFade("idle", 0);
        }

        if (char4.position.x < -9.2f)
        {
            if (p4finish == false)
            {
                EndLose();
            }

            p4finish = true;
            p4won = true;
            speed[3] = 0;
            char4Anim.CrossFade("idle", 0);
        }

        // Scoring stops once the player finishes. For example, a 15 s race gives a score of 300.
        if (p1finish == false)
        {
            if (started)
            {
                if (p1finish == false)
                {
                    score += Time.deltaTime * 20;
                    scoreText.text = "" + Mathf.FloorToInt(score);
                }
            }
            
        }

    }

    /// <summary>
    /// Set by EndLose or EndWin and read by RecieveCurrentScore.
    /// </summary>
    int plusScore;
    public AudioSource kingAudio;
    public AudioSource girlAudio;
    public AudioSource charAudio;

    public AudioClip[] kingClips;
    public AudioClip[] girlClips;

    /// <summary>
    /// These voice clip arrays are indexed by character index 0 to 3.
    /// </summary>
    public AudioClip []charAlfaraClips;
    public AudioClip []charMagarClips;
    public AudioClip []charVelamClips;
    public AudioClip []charNemikhamClips;
    public AudioClip []charAyClips;



    public AudioClip[] winSfx;
    public AudioClip[] loseSfx;
}
